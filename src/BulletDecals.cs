using UnityEngine;

/// <summary>
/// Pooled impact decal placed from _localPosition and _localRotation, which must be set before it
/// is enabled.
/// </summary>
public class BulletDecals : MonoBehaviour
{
    [SerializeField]
    private float _decalLifeInterval;
    [HideInInspector]
    public Vector3 _localPosition;
    [HideInInspector]
    public Quaternion _localRotation;
    //availlable for the enities in the pool
    [HideInInspector]
    public bool _availabilityStatus = true;
    void OnEnable()// start initializations when fired
    {
        
        
        transform.position = _localPosition;
        transform.rotation = _localRotation;
      
        Invoke("decalLifePeroid", _decalLifeInterval); // it involces after a specific amount of time
    }

    public void decalLifePeroid() // decal lifeline
    {
        this.gameObject.SetActive(false);

    }

    /// <summary>
    /// The decal is marked free whether it times out or is disabled from outside, and its timer is
    /// cancelled either way.
    /// </summary>
    public void OnDisable()
    {
        _availabilityStatus = true;
        
        CancelInvoke();
    }
}
