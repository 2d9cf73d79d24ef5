/*
 * Converts Animator parameter names to integer IDs once in Awake and keeps them in static fields
 * for other scripts. A read before this Awake runs sees zero.
 */
using UnityEngine;

public class Hashes : MonoBehaviour
{
    #region Public Variables

    public static int _alertHash;
    public static int _patrolHash;
    public static int _idleHash;
    public static int _shootHash;
    public static int _moving;
    public static int _standing;

    #endregion

    #region Awake
    private void Awake() {
        _alertHash = Animator.StringToHash("Alert");
        _patrolHash = Animator.StringToHash("Patrol");
        _idleHash = Animator.StringToHash("Idle");
        _shootHash = Animator.StringToHash("Shoot");
        _moving = Animator.StringToHash("Moving");
        _standing = Animator.StringToHash("Standing");
    }
    #endregion
}
