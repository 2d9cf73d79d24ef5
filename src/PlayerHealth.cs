using UnityEngine;

/// <summary>
/// The player's health for the level, which Gamemanager saves as "Health"; when it runs out the
/// level is lost.
/// </summary>
public class PlayerHealth : MonoBehaviour
{
    #region Private_Variables
    private float _localHealth;
    private Gamemanager _localGamemanager;
    #endregion

    /// <summary>
    /// Static, so it outlives the scene; each level starts it false.
    /// </summary>
    public static bool _playerDeath;

    #region Start
    void Start() {
        _playerDeath = false;
        _localHealth = PlayerPrefs.GetFloat("Health", 0f);
        _localGamemanager = GameObject.FindGameObjectWithTag("Gamemanager").GetComponent<Gamemanager>();
    }
    #endregion

    #region Health
    public void decreaseHealth(float _amount) {
        _localHealth -= _amount;
        if (_localHealth <= 0f && !_playerDeath) {
            _playerDeath = true;
            _localGamemanager.BroadcastMessage("GameDecision", Gamemanager.GameStatus.Lose);
        }
    }
    #endregion
}
