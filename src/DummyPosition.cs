/*
 * Draws a red editor gizmo sphere of radius _size at this transform.
 */
using UnityEngine;

public class DummyPosition : MonoBehaviour
{
    [SerializeField]
    private float _size;
    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawSphere(transform.position, _size);

    }
}
