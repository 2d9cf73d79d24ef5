/*
 * Moves a pooled bullet and resolves what it hits. When the pool activates the object, OnEnable
 * places it at _spwanPoint, aims it at _targetPosition, sets a fixed velocity and starts a
 * lifetime timer. Each Update advances the bullet and raycasts the distance it travelled against
 * _localLayerMask, so a fast bullet cannot skip past thin colliders between frames. On a hit it
 * snaps to the hit point and picks impact effects and damage by the collider's tag. The following
 * frame, or the lifetime timer, hands it back through bulletLifeLine, which sets
 * _bulletAvailabilityStatus so the pool can fire it again.
 */
using UnityEngine;


public class Bullet : MonoBehaviour {
    [SerializeField]
    private float _bulletLifeInterval;
    [SerializeField]
    private float _bulletSpeed;
    [SerializeField]
    private float _bulletImpactForce;
    [SerializeField]
    private float _bulletDemage;
    [SerializeField]
    private LayerMask _localLayerMask;
    [HideInInspector]
    public Vector3 _targetPosition;
    [HideInInspector]
    public Vector3 _spwanPoint;

    //global bullet stuff
    private bool _physicsUpdations;
    
    /// <summary>
    /// Set on the frame of a hit; the next Update sees it and retires the bullet, so the bullet
    /// stays drawn at the hit point for one frame.
    /// </summary>
    private bool _hitStatus;

    

    /// <summary>
    /// Start and end of the segment that each frame's raycast checks.
    /// </summary>
    private Vector3 _oldPosition;
    private Vector3 _newPosition;
    private Vector3 _velocity;

    //bullet pool status
    [HideInInspector]
    public bool _bulletAvailabilityStatus = true;
    private Pools _localPools;
    private PlayerHealth _localPlayerHealth;

    void Start()
    {
        // Needs scene objects tagged "Pool" and "Player"; the hit handling below relies on both
        // references.
        _localPools = GameObject.FindGameObjectWithTag("Pool").GetComponent<Pools>();
        _localPlayerHealth = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerHealth>();
    }
	void OnEnable()//when the bullet is fired 
	{
        _bulletAvailabilityStatus = false;
        _physicsUpdations = true;
        _hitStatus = false;
        transform.position = _spwanPoint;
        transform.LookAt(_targetPosition);  
        _newPosition = transform.position;
        _oldPosition = _newPosition;
        _velocity = transform.forward * _bulletSpeed;
        // Retires the bullet after _bulletLifeInterval seconds of scaled time even if it never
        // hits anything.
        Invoke("bulletLifeLine", _bulletLifeInterval);
    }

    void Update()
    {
        if(_physicsUpdations)
        {
            if (_hitStatus)
            {
                _physicsUpdations = false;
               
                bulletLifeLine();
                return;
            }

            // Example: with _bulletSpeed 200 and a 0.02 s frame, the bullet advances 4 units this
            // frame.
            _newPosition += _velocity * Time.deltaTime;

            Vector3 _direction = _newPosition - _oldPosition;
            float _distance = _direction.magnitude;
            RaycastHit _targetHit;
            // The zero-distance guard skips the cast when no time passed, such as while
            // Time.timeScale is 0.
            if (_distance > 0 && Physics.Raycast(_oldPosition, _direction, out _targetHit, _distance, _localLayerMask))
            {
                
                _newPosition = _targetHit.point;
                // Turns the effect's up axis to match the surface normal.
                Quaternion _hitRotation = Quaternion.FromToRotation(Vector3.up, _targetHit.normal);
                _hitStatus = true;
                // A hit on a surface with none of these tags still stops the bullet, but spawns no
                // effect.
                if (_targetHit.collider.gameObject.tag == "Wall")
                {
                    _localPools.fireWallEffect(_targetHit.point, _hitRotation);
                    _localPools.fireDecalEffect(_targetHit.point, _hitRotation);

                }
                else if (_targetHit.collider.gameObject.tag == "Metal")
                {
                    _localPools.fireMetalEffect(_targetHit.point, _hitRotation);
                    _localPools.fireDecalEffect(_targetHit.point, _hitRotation);
                }
                else if (_targetHit.collider.gameObject.tag == "Enemy")
                {
              
                    _localPools.fireBloodEffect(_targetHit.point, _hitRotation);
                    // Damage to an enemy is worked out by Enemy.bulletHit, not from _bulletDemage,
                    // and the collider's object must carry an Enemy component.
                    _targetHit.collider.GetComponent<Enemy>().bulletHit(transform.forward, _targetHit.point);

                }
                else if(_targetHit.collider.gameObject.tag=="Player")
                {
                    // Damage goes to the PlayerHealth cached in Start rather than to a component
                    // on the collider that was hit.
                    _localPlayerHealth.decreaseHealth(_bulletDemage);
                    _localPools.fireBloodEffect(_targetHit.point, _hitRotation);
                }
                
            }
            
        }
           // _oldPosition takes the position from before this frame's move, so each later raycast
           // starts one step behind the drawn bullet; at 4 units a frame it spans 8.
           _oldPosition = transform.position;
       
            transform.position = _newPosition;
          
       
       
    }
    public void bulletLifeLine() // after the life line bullet turn attributes off
    {
        // Cancels the pending lifetime call, so a bullet retired by a hit does not receive a stale
        // call after it is fired again.
        CancelInvoke();
        this.gameObject.SetActive(false);
        _physicsUpdations = false;
        _hitStatus = false;
        _bulletAvailabilityStatus = true;
        transform.position = Vector3.zero;
        transform.rotation = Quaternion.identity;

    }

}
