/*
 * An enemy whose behaviour is driven by its Animator and moved by an SWS splineMove. Start finds
 * scene objects by tag and hands this Enemy to each animator state behaviour, so states can call
 * back. It also sets the animator parameters and builds the list of shot targets. When a
 * ShootingFX_Control state is entered, fxRepetitionProperties schedules playFX, which fires a
 * pooled bullet at a random target, and the state's exit cancels it. Bullets call bulletHit, which
 * lowers health by a weapon-specific amount; at zero it drops a rag doll, deactivates and reports
 * to CentralMind. OnDisable either returns the spawn path or destroys the object.
 */
using UnityEngine;
using SWS;
using System;

public class Enemy : MonoBehaviour
{
    [SerializeField]
    private bool _dynamicTerrorist;
    [SerializeField]
    private float _enemyMaxHealth;

    /// <summary>
    /// Damage per hit, indexed by the player's saved "Weapon" value.
    /// </summary>
    [SerializeField]
    private float[] _healthDecreaseFactor;
    
    [SerializeField]
    private Enemy_Type _localEnemyType;
    [SerializeField]
    private Enemy_Alert_Position _localAlertPosition= Enemy_Alert_Position.Crouching;

    [SerializeField]
    private GameObject _localBloodProjector;
    public float _shootingInterval;

    [SerializeField]
    public float _shootImpactFactor;
    [SerializeField]
    private GameObject _shootingLight;
    [SerializeField]
    private ParticleSystem _localParticleSystem;
    [SerializeField]
    private Transform _bulletSpawnPoint;
    /// <summary>
    /// Slot 0 is replaced by the player in Start, and the other slots are filled from objects
    /// tagged "Hit Locations".
    /// </summary>
    [SerializeField]
    private Transform[] _bulletHitPositions;

    [SerializeField]
    private AudioClip _fireAssistanceclip;
    #region Audio
    private AudioSource _generalAudioSource;
    #endregion

    private Animator _localAnimator;
    private AudioClip _animatorShootingClip;
    [HideInInspector]
    public Transform _player;
    [HideInInspector]
    public splineMove _localSplineMove;

    //enemy status
    private bool _localAlertStatus;

    //enemy weapons 
    private Pools _localWeaponPools;
    //central mind reference
    private CentralMind _localCentralMind;

    //life measure
    private float _localHealthMeasure;
    //status of the enemy
    private bool _localDeath;
    //enemy comm source
    private AudioSource _localCommunicationSource;

    /// <summary>
    /// Ensures the assistance clip plays only on the first hit.
    /// </summary>
    private bool _assistanceRequested;

    [SerializeField]
    private EnemyRagDoll _doll=new EnemyRagDoll();

    private GameObject[] _hitlocations;
    #region Rag_Doll_System
    [Serializable]
    public class EnemyRagDoll
    {
        public Rigidbody _ragRigidBody;
        public GameObject _ragDollReference;
        /// <summary>
        /// Detaches the rag doll before activating it, so it is left behind when the enemy
        /// deactivates or is destroyed. It then pushes the rag doll with an impulse along the
        /// bullet's direction at the hit point.
        /// </summary>
        public void deathPhenomen(Vector3 _bulletForward, Vector3 _localGameObjectPosition,float _bulletImpactFactor)
        {
            _ragDollReference.transform.parent = null;
            _ragDollReference.gameObject.SetActive(true);
            this._ragRigidBody.AddForceAtPosition(_bulletForward * _bulletImpactFactor, _localGameObjectPosition, ForceMode.Impulse);
        }
    }
    #endregion

    public enum Enemy_Type
    {
        Static,
        Dynamic
    }

    public enum Enemy_Alert_Position
    {
        Standing,
        Crouching
    }

    [HideInInspector]
    public PathManager _spawnPath;
    void Start()
    {
        _hitlocations = GameObject.FindGameObjectsWithTag("Hit Locations");


        // A separate AudioSource added at runtime for communication clips.
        _localCommunicationSource = gameObject.AddComponent<AudioSource>();

        _localHealthMeasure = _enemyMaxHealth;
        _localCentralMind = GameObject.FindGameObjectWithTag("Central Mind").GetComponent<CentralMind>();
        _player = GameObject.FindGameObjectWithTag("Player").transform;
        _localAnimator = this.GetComponent<Animator>();
#region Audio
        _generalAudioSource = gameObject.GetComponent<AudioSource>();
        #endregion
       

        //set the references for animator behaivours
        assignLocalReference();
        assignLocalReferenceForMovementFeedBack();
        assignLocalSprintingReference();
        assignLocalRotation();

        setAnimatorParameters();
        _localSplineMove = this.GetComponent<splineMove>();
        _localWeaponPools = GameObject.FindGameObjectWithTag("Pool").GetComponent<Pools>();

        // With four slots, each shot has a 1 in 4 chance of aiming at the player's transform.
        _bulletHitPositions[0] = this._player;


        //assign hit transfroms
        setHitPositions();



        #region Dynamic_Terrorist_Initializations

        if (_dynamicTerrorist)
        {
            dynamicAlert();
           
        }

        #endregion


    }

    private void setHitPositions()
    {
        // Starts at 1 to keep the player in slot 0, and reads _hitlocations with the same index,
        // so there must be at least _bulletHitPositions.Length tagged objects.
        for (int i=1; i< _bulletHitPositions.Length; i++)
        {
            _bulletHitPositions[i] = _hitlocations[i].transform;
        }
    }

    //make the enemy fight
    public void localAlert()
    {
        // The alert bool is set only the first time; later calls change nothing.
        if (!_localAlertStatus)
        {
            _localAnimator.SetBool(Hashes._alertHash, true);

        }

        _localAlertStatus = true;
    }


    #region Dynamic_Terrorist_Methods

    /// <summary>
    /// Sets the patrol bool first, then sets alert 2 seconds of scaled time later.
    /// </summary>
    public void dynamicAlert()
    {
        if (!_localAlertStatus)
        {
            _localAnimator.SetBool(Hashes._patrolHash, true);

        }

        Invoke("localAlertInvoke", 2.0f);
        _localAlertStatus = true;
    }
    public void localAlertInvoke()
    {
        _localAnimator.SetBool(Hashes._alertHash, true);
    }
    #endregion
   
    
    public void bulletHit(Vector3 _bulletForward, Vector3 _hitPoint)
    {
        if (!_assistanceRequested)
        {
            _localCommunicationSource.PlayOneShot(_fireAssistanceclip);

            _assistanceRequested = true;
        }

        // Example: 100 health with a factor of 30 goes 70, 40, 10, -20, so the fourth hit kills.
        _localHealthMeasure = _localHealthMeasure - _healthDecreaseFactor[PlayerPrefs.GetInt("Weapon", 0)]; 
        

        // _localDeath stops further hits from running the death sequence a second time.
        if (_localHealthMeasure <= 0.0f && !_localDeath)
        {
            // Clears any pending playFX, shoot, patrol or alert calls on this enemy.
            CancelInvoke();
           
            _doll.deathPhenomen(_bulletForward, _hitPoint, _shootImpactFactor);
            // Detached so the blood decal stays after the enemy is gone.
            _localBloodProjector.transform.parent = null;
            _localBloodProjector.SetActive(true);
            // Disabling fires OnDisable, which either recycles the path or destroys this enemy; the
            // death is reported after it, so a replacement can take the freed path.
            this.gameObject.SetActive(false);
            _localCentralMind.localUnitDeath(this.gameObject);

            _localDeath = true;

        }
        

        
    }
    
    //assign local reference for shooting FX purposes
    private void assignLocalReference()
    {
        // GetBehaviours returns the behaviour instances belonging to this Animator, so each enemy
        // wires its own copies.
        ShootingFX_Control[] _localReferencedScript = this._localAnimator.GetBehaviours<ShootingFX_Control>();
        Enemy _localMyself = GetComponent<Enemy>();
        foreach (ShootingFX_Control _localScript in _localReferencedScript)
        {
            _localScript._localEnemyReference = _localMyself;
        }
    }
    //asign local reference of animator contoler to make the animator complete from the animator controller
    public void assignLocalReferenceForMovementFeedBack()
    {
       AnimatorWaypointController[] _localReferencedScript = this._localAnimator.GetBehaviours<AnimatorWaypointController>();
       Enemy _localMyself = GetComponent<Enemy>();
        foreach (AnimatorWaypointController _localScript in _localReferencedScript)
        {
            _localScript._localEnemyScriptReference = _localMyself;
        }
    }
    //assign local reference of animator controller to make the animator complete the rest state on the enemy
    public void assignLocalSprintingReference()
    {
        CharacterToRest[] _localReferencedScript = this._localAnimator.GetBehaviours<CharacterToRest>();
        Enemy _localMyself = GetComponent<Enemy>();
        foreach (CharacterToRest _localScript in _localReferencedScript)
        {
            _localScript._localEnemyScriptReference = _localMyself;
        }
    }
    //set the LocalRotation propertie for the script
    public void assignLocalRotation()
    {
        SetLocalRotation[] _localReferencedScript = this._localAnimator.GetBehaviours<SetLocalRotation>();
        Enemy _localMyself = GetComponent<Enemy>();
        foreach (SetLocalRotation _localScript in _localReferencedScript)
        {
            _localScript._localEnemyReference = _localMyself;
        }
    }
 
    /// <summary>
    /// Stores the clip that playFX will use; repeating calls keep going until killInvoke or
    /// CancelInvoke stops them.
    /// </summary>
    public void fxRepetitionProperties(float _localAwakeningTime, float _localRepetitionInverval, AudioClip _localReference, bool _localRepeating)
    {
        _animatorShootingClip = _localReference;
        if (_localRepeating)
        {
            InvokeRepeating("playFX", _localAwakeningTime, _localRepetitionInverval);
        }
        else
        {
            Invoke("playFX", _localAwakeningTime);
        }
    }
    public void playFX()
    {
       

        // After stopping the repeats the method carries on, so this call still fires one more
        // bullet.
        if (PlayerHealth._playerDeath)
        {
            CancelInvoke("playFX");
            CancelInvoke("shoot");
            putEnemyToRest();
        }
        _shootingLight.SetActive(true);
        _localParticleSystem.Play(true);
        _generalAudioSource.PlayOneShot(_animatorShootingClip);
        // Pools.fireBullet takes the target first and the muzzle position second.
        _localWeaponPools.fireBullet(_bulletHitPositions[UnityEngine.Random.Range(0, _bulletHitPositions.Length)].position, _bulletSpawnPoint.position);
    }
   
    //to kill repeating invoke calls while exiting animator state 
    public void killInvoke(string _invokeToKill)
    {
        
        CancelInvoke(_invokeToKill);
    }
    //put the enemy in idle
    public void putEnemyToRest()
    {
        _localAnimator.SetTrigger(Hashes._idleHash);
        if (_dynamicTerrorist)
        {
            _localAnimator.SetBool(Hashes._moving, false);
        }
    }
    //timed invoke call to put enemy to patrol sate 
    public void makeEnemyToPatrol(float _localInterval)
    {
        // Only enemies that are neither Static nor dynamic terrorists schedule a patrol.
        if (_localEnemyType == Enemy_Type.Static)
        {
            return;
        }
        if (_dynamicTerrorist)
        {
            return;
        }        
        Invoke("patrol", _localInterval);
    }
    //patrol invoke cancel
    public void cancelPatrolInvoke()
    {
        CancelInvoke("patrol");
        // Resetting the trigger keeps an already-set patrol trigger from firing later.
        _localAnimator.ResetTrigger(Hashes._patrolHash);
    }
    //patrol invoke
    public void patrol()
    {
        _localAnimator.SetTrigger(Hashes._patrolHash);
        // Restarts spline movement that was paused, for example by CharacterToRest.
        _localSplineMove.Resume();
    }
   
   
    //always terrorist will shoot
    public void shoot()
    {
        _localAnimator.SetTrigger(Hashes._shootHash);
    }

    //set the terrorist
    public void setAnimatorParameters()
    {
        
        if (_localEnemyType == Enemy_Type.Dynamic)
        {
           _localAnimator.SetBool(Hashes._moving, true);
        }
        if (_localAlertPosition == Enemy_Alert_Position.Standing)
        {
            _localAnimator.SetBool(Hashes._standing, true);
        }
       
    }
    /// <summary>
    /// Runs on any deactivation, including death. A dynamic terrorist returns its path to
    /// CentralMind so a later spawn can reuse it, and the others are destroyed.
    /// </summary>
    void OnDisable()
    {
        if (_dynamicTerrorist)
        {
            _localCentralMind._availablePaths.Add(_spawnPath);
            gameObject.SetActive(false);
        }
        else
        {
            Destroy(gameObject);
        }
        
        

    }


}
