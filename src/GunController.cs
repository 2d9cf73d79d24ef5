/*
 * Runs one weapon in a chain of guns, turning Gamemanager's press, release, zoom and switch events
 * into firing, aiming and weapon changes. It keeps clip and reserve ammo, with reloads timed by
 * Invoke. A shot casts a ray from the screen centre, then shoot() plays effects and asks Pools to
 * fire a bullet toward the hit point. Switching runs takeOutGun, which hides this gun after
 * _gunDisableTime; OnDisable then drops the handlers and activates _nextGun, which subscribes and
 * plays its take-in. Update runs the auto-fire timer and eases the gun and camera toward the aimed
 * or normal state every frame.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GunController : MonoBehaviour
{
    #region Public_Items

    public enum Weapon_Type {
        Gun, Rifle, Sniper
    }

    public enum Shooting_Mode {
        Auto, Single
    }

    /// <summary>
    /// The order matches the literal indexes used into _animationList: 0 shoot, 1 reload, 2 take
    /// in, 3 take out. The list therefore needs at least four clip names.
    /// </summary>
    public enum Animation_Type {
        Shoot, Reload, TakeIn, TakeOut
    }

    /// <summary>
    /// Preload makes every shot schedule an ammo check after _preloadTime, which tops the clip up
    /// whenever reserve ammo remains. Otherwise a reload comes from an empty-clip shot with
    /// _autoReloading, from the R key or from take-in.
    /// </summary>
    public enum Loading_Mode {
        Preload, PostLoad
    }

    #endregion

    #region Private_Items

    [Serializable]
    public class AnimationProperties {
        public string[] _animationList;
        public float _animationSpeed;
    }

    [Serializable]
    public class AimingProperties {
        public Vector3 _defaultPosition;
        public Vector3 _aimingPosition;
        public float _aimInSmoothing;
        public float _aimOutSmoothing;
        public bool _aimMode;
    }

    [Serializable]
    public class ShootingFX {
        public ParticleSystem _shootingSystem;
        public GameObject _physicalLight;
    }

    [Serializable]
    public class ShootingClips {
        public AudioClip _shootingClip;
        public AudioClip _reloadingClip;
        public AudioClip _weaponChangeClip;
        public AudioClip _aimingMode;
        public AudioClip _emptyGun;
    }

    [Serializable]
    public class ShootingProperties {
        /// <summary>
        /// _ammoCount is the reserve outside the clip, _currentClipCount is the rounds loaded and
        /// _ammoPerClip is the clip size. The clip size must be above zero for the division in
        /// reloadingComplete.
        /// </summary>
        public int _ammoCount;
        public int _ammoPerClip;
        public int _currentClipCount;
        public Text _ammountCountText;
        public LayerMask _localLayerMask;
        public bool _autoReloading = true;
    }

    [Serializable]
    public class GunMode {
        /// <summary>
        /// The auto-fire counter grows by _increment per second and fires on reaching
        /// _shootingInterval. For example, interval 1 and increment 10 give a shot about every 0.1
        /// s.
        /// </summary>
        public float _shootingInterval;
        public float _increment;
    }
    [Serializable]
    public class SniperScopeProperties {
        public Camera _weaponCamera;
        public Camera _mainCamera;
        public GUITexture _scopeTexture;
        public float _textureFadeInAmmount;
        public float _textureFadeOutAmmount;
        public float _textureTransitionSpeed;
        public float _textureTransitionOutSpeed;
        public float _zoomInSmoothing;
        public float _fieldOfViewNormal;
        public float _zoomFieldOfView;
        public LayerMask _defaultWeaponCameraLayerMask;
        public LayerMask _targetLayerMask;
        /// <summary>
        /// These two are field-of-view thresholds. Below _gunHiddingDistance the weapon camera
        /// switches to _targetLayerMask, and above _gunVisibilityDistance it goes back to its
        /// default mask.
        /// </summary>
        public float _gunHiddingDistance;
        public float _gunVisibilityDistance;
        public GUITexture _simpleCrossHair;

        /// <summary>
        /// Caches the scene objects and records the weapon camera's current culling mask as the
        /// default to restore. It must run before any zoom changes that mask, so Start calls it.
        /// </summary>
        public void setSniperScopeProperties(Camera _weaponCamera, Camera _mainCamera, GUITexture _scopeTexture, GUITexture _crossHair) {
            this._weaponCamera = _weaponCamera;
            this._mainCamera = _mainCamera;
            this._scopeTexture = _scopeTexture;
            this._simpleCrossHair = _crossHair;
            _defaultWeaponCameraLayerMask = _weaponCamera.cullingMask;
        }
    }

    [Serializable]
    public class SimpleScopeProperties {
        /// <summary>
        /// Field of view for the non-sniper zoom; the easing rate still comes from the sniper
        /// _zoomInSmoothing.
        /// </summary>
        public float _defaultFieldOfView = 58f;
        public float _zoomedFieldOfView = 26f;
    }

    [SerializeField]
    private Weapon_Type _gunType;
    [SerializeField]
    private Loading_Mode _loadingMode;
    [SerializeField]
    private Shooting_Mode _gunMode;
    [SerializeField]
    private GunMode _autoGunProperties = new GunMode();
    [SerializeField]
    private AnimationProperties _localAnimationProperties = new AnimationProperties();
    [SerializeField]
    private ShootingClips _localShootingClips = new ShootingClips();
    [SerializeField]
    private AimingProperties _localAimingProperties = new AimingProperties();
    [SerializeField]
    private ShootingFX _localShootingFx = new ShootingFX();
    [SerializeField]
    private ShootingProperties _localShootingProperties = new ShootingProperties();
    [SerializeField]
    private SniperScopeProperties _localSniperScopeProperties = new SniperScopeProperties();
    [SerializeField]
    private SimpleScopeProperties _localScopeProperties = new SimpleScopeProperties();
    [SerializeField]
    private float _preloadTime;
    [SerializeField]
    private GameObject _currentGun;
    [SerializeField]
    private GameObject _nextGun;
    [SerializeField]
    private float _gunEnableTime;
    [SerializeField]
    private float _gunDisableTime;

    [SerializeField]
    private int _weaponNum;
    Animation _localAnimatonComponent;
    AudioSource _localAudioSource;
    /// <summary>
    /// _reloading blocks firing and a second reload until reloadingComplete clears it.
    /// </summary>
    bool _localAimProcessing, _reloading;

    Ray _localRay;
    RaycastHit _localHit;
    Vector3 _hitPosition = Vector3.zero;
    Camera _mainCamera;

    Pools _localPools;
    Transform _shootingPosition;
    CentralMind _localCentralMind;

    /// <summary>
    /// _localAlertStatus limits the CentralMind alert to the first successful shot. _weaponActive
    /// gates the input handlers and shootGun, and is false from take-out until _enableshooting.
    /// </summary>
    bool _localAlertStatus, _weaponActive = true;
    float _localAutoFireCount;
    bool _shoot;
    /// <summary>
    /// Set at the end of Start because on the first activation OnEnable runs before Start. OnEnable
    /// therefore subscribes only on later activations, and handlers are not added twice.
    /// </summary>
    bool _initializeStatus;

    /// <summary>
    /// Static, so all guns share it: true while a sniper is aimed in, reset by Start and by aiming
    /// out.
    /// </summary>
    public static bool _shootingMode = false;
    #endregion

    #region OnEnable
    void OnEnable() {
        // Records this gun's number as the current weapon each time it is enabled.
        PlayerPrefs.SetInt("Weapon", _weaponNum);
        if (_initializeStatus) {
            Gamemanager._gunShootingEventPressed += shootButtonPressed;
            Gamemanager._gunShootingEventReleased += shootButtonReleased;
            Gamemanager._gunZoomingEvent += zoomGun;
            Gamemanager._switchWeapon += takeOutGun;
            takeInGun();
        }
    }
    #endregion

    #region Start
    void Start() {
        _shootingMode = false;
        _shootingPosition = GameObject.FindGameObjectWithTag("Muzzle Point").transform;
        _localPools = GameObject.FindGameObjectWithTag("Pool").GetComponent<Pools>();
        _mainCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
        _localCentralMind = GameObject.FindGameObjectWithTag("Central Mind").GetComponent<CentralMind>();
        _localSniperScopeProperties.setSniperScopeProperties(GameObject.FindGameObjectWithTag("Weapon Camera").GetComponent<Camera>(),
            _mainCamera,
            GameObject.FindGameObjectWithTag("Sniper Scope").GetComponent<GUITexture>(),
            GameObject.FindGameObjectWithTag("Cross Hair").GetComponent<GUITexture>());
        _localAnimatonComponent = GetComponent<Animation>();
        _localAudioSource = gameObject.AddComponent<AudioSource>();
        _localShootingProperties._ammountCountText = GameObject.FindGameObjectWithTag("Ammo Count").GetComponent<Text>();
        Gamemanager._gunShootingEventPressed += shootButtonPressed;
        Gamemanager._gunShootingEventReleased += shootButtonReleased;
        Gamemanager._gunZoomingEvent += zoomGun;
        Gamemanager._switchWeapon += takeOutGun;
        takeInGun();
        _initializeStatus = true;
    }
    #endregion

    #region Update
    void Update() {
        // Single mode fires once per press because the flag is cleared after the shot.
        if (_gunMode == Shooting_Mode.Single) {
            if (_shoot) {
                rayShooting();
                shoot();
                _shoot = false;
            }
        } else {
            if (_shoot) {
                // The counter is not reset on release, so a partly filled counter carries into the
                // next press. A frame that fires does not advance it.
                if (_localAutoFireCount >= _autoGunProperties._shootingInterval) {
                    rayShooting();
                    shoot();
                    _localAutoFireCount = 0f;
                } else {
                    _localAutoFireCount += _autoGunProperties._increment * Time.deltaTime;
                }
            }
        }
        // Lerp by deltaTime times smoothing closes that fraction of the remaining gap each frame.
        // For example, smoothing 6 at 60 fps closes a tenth per frame.
        if (_localAimingProperties._aimMode) {
            aimIn();
        } else {
            aimOut();
        }

        if (Input.GetKeyDown(KeyCode.R)) {
            checkAmmoStatus();
        }
    }

    #endregion

    #region Shoot

    /// <summary>
    /// Fires one round directly while the weapon is active, skipping the auto-fire timer and the
    /// _shoot flag.
    /// </summary>
    public void shootGun() {
        if (_weaponActive) {
            rayShooting();
            shoot();
        }
    }

    void shootButtonPressed() {
        if (_weaponActive) {
            _shoot = true;
        }
    }

    void shootButtonReleased() {
        if (_weaponActive) {
            _shoot = false;
        }
    }

    void zoomGun() {
        // Only flips the flag and plays the sound; the easing happens in Update through aimIn or
        // aimOut.
        _localAimingProperties._aimMode = _localAimingProperties._aimMode ? false : true;
        _localAudioSource.PlayOneShot(_localShootingClips._aimingMode);
    }

    void shoot() {
        // A round fires only with a loaded clip and no reload running. During a reload with rounds
        // still loaded, the call falls to the next branch, where reloadGun does nothing.
        if (_localShootingProperties._currentClipCount > 0 && !_reloading) {
            _localShootingFx._shootingSystem.Play(true);
            _localShootingFx._physicalLight.SetActive(true);
            // The bullet goes from the muzzle toward _hitPosition, which rayShooting sets just
            // before every call.
            _localPools.fireBullet(_hitPosition, _shootingPosition.position);
            _localShootingProperties._currentClipCount--;
            //animation
            _localAnimatonComponent[_localAnimationProperties._animationList[0]].time = 0f;
            _localAnimatonComponent[_localAnimationProperties._animationList[0]].speed = _localAnimationProperties._animationSpeed;
            _localAnimatonComponent.CrossFade(_localAnimationProperties._animationList[0]);
            //audio
            _localAudioSource.PlayOneShot(_localShootingClips._shootingClip);
            if (_loadingMode == Loading_Mode.Preload) { //sets the trigger for reloading when the bullet per clip is finishing..
                Invoke("checkAmmoStatus", _preloadTime);
            }
            // The flag is never cleared in this class, so only the first shot alerts.
            if (!_localAlertStatus) {
                _localCentralMind.alertAvailableUnits();
                _localAlertStatus = true;
            }
        } else if (_localShootingProperties._ammoCount > 0 && _localShootingProperties._currentClipCount < _localShootingProperties._ammoPerClip) {
            if (_localShootingProperties._autoReloading) {
                reloadGun();
            }
        } else {
            // Reached when neither a shot nor a reload can start, for example with clip 0 and
            // reserve 0.
            _localAudioSource.PlayOneShot(_localShootingClips._emptyGun);
        }
    }
    #endregion

    #region Reload
    void reloadGun() {
        // The guard lets repeated triggers (R, Preload checks, empty-clip shots) start only one
        // reload. reloadingComplete is scheduled for the reload clip's length.
        if (!_reloading) {
            _reloading = true;
        _localAnimatonComponent[_localAnimationProperties._animationList[1]].time = 0f;
            _localAnimatonComponent[_localAnimationProperties._animationList[1]].speed = _localAnimationProperties._animationSpeed;
            _localAnimatonComponent.CrossFade(_localAnimationProperties._animationList[1]);
            _localAudioSource.PlayOneShot(_localShootingClips._reloadingClip);
            Invoke("reloadingComplete", _localAnimatonComponent[_localAnimationProperties._animationList[1]].length);
        }
    }
    #endregion

    #region Take_In
    void takeInGun() {
        // The aiming-mode clip doubles as the take-in sound; shooting stays off until
        // _gunEnableTime passes.
        _localAudioSource.PlayOneShot(_localShootingClips._aimingMode);
        _localAnimatonComponent[_localAnimationProperties._animationList[2]].time = 0f;
        _localAnimatonComponent[_localAnimationProperties._animationList[2]].speed = _localAnimationProperties._animationSpeed;
        _localAnimatonComponent.CrossFade(_localAnimationProperties._animationList[2]);
        Invoke("checkAmmoStatus", _gunEnableTime);/* this will look for ammo everytime when the gun is activated :( */
        Invoke("_enableshooting", _gunEnableTime);
    }

    public void _enableshooting() {
        _weaponActive = true;
    }

    #endregion
    #region Take_Out
    void takeOutGun() {
        // Clearing aim mode, the shoot flag and _weaponActive keeps anything from firing while the
        // gun is put away. disableGun follows after _gunDisableTime.
        _localAimingProperties._aimMode = false;
        _weaponActive = false;
        _shoot = false;
        _localAudioSource.PlayOneShot(_localShootingClips._aimingMode);
        _localAnimatonComponent[_localAnimationProperties._animationList[3]].time = 0f;
        _localAnimatonComponent[_localAnimationProperties._animationList[3]].speed = _localAnimationProperties._animationSpeed;
        _localAnimatonComponent.CrossFade(_localAnimationProperties._animationList[3]);
        Invoke("disableGun", _gunDisableTime);
    }

    public void disableGun() {
        // A sniper zoom-out cut short by the take-out is finished here, so the next gun is seen
        // and the scope is gone.
        if (_gunType == Weapon_Type.Sniper) {
            _localSniperScopeProperties._weaponCamera.cullingMask = _localSniperScopeProperties._defaultWeaponCameraLayerMask;
            _localSniperScopeProperties._scopeTexture.color = new Color(1f, 1f, 1f, _localSniperScopeProperties._textureFadeOutAmmount);
        }
        _currentGun.SetActive(false);
    }
    #endregion

    #region Aiming
    void aimIn() {
        // _aimInSmoothing sets how fast the gun moves to the aiming position; a sniper also raises
        // the static _shootingMode.
        transform.localPosition = Vector3.Lerp(transform.localPosition, _localAimingProperties._aimingPosition, Time.deltaTime * _localAimingProperties._aimInSmoothing);
        if (_gunType == Weapon_Type.Sniper) {
            sniperZoomIn();
            _shootingMode = true;
        } else {
            _mainCamera.fieldOfView = Mathf.Lerp(_mainCamera.fieldOfView, _localScopeProperties._zoomedFieldOfView, Time.deltaTime * _localSniperScopeProperties._zoomInSmoothing);
        }
    }

    void aimOut() {
        transform.localPosition = Vector3.Lerp(transform.localPosition, _localAimingProperties._defaultPosition, Time.deltaTime * _localAimingProperties._aimOutSmoothing);
        if (_gunType == Weapon_Type.Sniper) {
            sniperZoomOut();
            _shootingMode = false;
        } else {
            _mainCamera.fieldOfView = Mathf.Lerp(_mainCamera.fieldOfView, _localScopeProperties._defaultFieldOfView, Time.deltaTime * _localSniperScopeProperties._zoomInSmoothing);
        }
    }
    #endregion

    #region Sniper
    void sniperZoomIn() {
        _localSniperScopeProperties._scopeTexture.color = new Color(1f, 1f, 1f, Mathf.Lerp(_localSniperScopeProperties._scopeTexture.color.a, _localSniperScopeProperties._textureFadeInAmmount, Time.deltaTime * _localSniperScopeProperties._textureTransitionSpeed));
        _mainCamera.fieldOfView = Mathf.Lerp(_mainCamera.fieldOfView, _localSniperScopeProperties._zoomFieldOfView, Time.deltaTime * _localSniperScopeProperties._zoomInSmoothing);
        // Once the field of view drops below _gunHiddingDistance, the weapon camera renders only
        // _targetLayerMask. The mask check stops it being reassigned every frame.
        if (_mainCamera.fieldOfView < _localSniperScopeProperties._gunHiddingDistance && _localSniperScopeProperties._weaponCamera.cullingMask != _localSniperScopeProperties._targetLayerMask) {
            _localSniperScopeProperties._weaponCamera.cullingMask = _localSniperScopeProperties._targetLayerMask;
        }
        // The plain crosshair is hidden while the scope texture fades in.
        _localSniperScopeProperties._simpleCrossHair.gameObject.SetActive(false);
    }

    void sniperZoomOut() {
        _localSniperScopeProperties._scopeTexture.color = new Color(1f, 1f, 1f, Mathf.Lerp(_localSniperScopeProperties._scopeTexture.color.a, _localSniperScopeProperties._textureFadeOutAmmount, Time.deltaTime * _localSniperScopeProperties._textureTransitionOutSpeed));
        _mainCamera.fieldOfView = Mathf.Lerp(_mainCamera.fieldOfView, _localSniperScopeProperties._fieldOfViewNormal, Time.deltaTime * _localSniperScopeProperties._zoomInSmoothing);
        // The default mask recorded by setSniperScopeProperties comes back once the view widens
        // past _gunVisibilityDistance.
        if (_mainCamera.fieldOfView > _localSniperScopeProperties._gunVisibilityDistance && _localSniperScopeProperties._weaponCamera.cullingMask == _localSniperScopeProperties._targetLayerMask) {
            _localSniperScopeProperties._weaponCamera.cullingMask = _localSniperScopeProperties._defaultWeaponCameraLayerMask;
        }
        _localSniperScopeProperties._simpleCrossHair.gameObject.SetActive(true);
    }
    #endregion

    #region CheckAmmo

    /// <summary>
    /// Shows the reserve count and starts a reload when reserve ammo exists and the clip is not
    /// full. R, take-in and Preload shots call it.
    /// </summary>
    public void checkAmmoStatus() {

        _localShootingProperties._ammountCountText.text = _localShootingProperties._ammoCount.ToString();
        if (_localShootingProperties._ammoCount > 0 && _localShootingProperties._currentClipCount < _localShootingProperties._ammoPerClip) {
            reloadGun();
        }
    }
    #endregion

    #region ReloadingComplete
    public void reloadingComplete() {
        if (_localShootingProperties._ammoCount > 0) {
            // Integer division is nonzero when the reserve holds at least one full clip, and then
            // the clip is filled completely. For example, reserve 60, clip size 30 and 12 loaded
            // moves 18 rounds and leaves 42.
            if (_localShootingProperties._ammoCount / _localShootingProperties._ammoPerClip != 0) {
                int _localAmmoCount = _localShootingProperties._ammoPerClip - _localShootingProperties._currentClipCount;
                _localShootingProperties._ammoCount -= _localAmmoCount;
                _localShootingProperties._currentClipCount += _localAmmoCount;
            } else {
                // With less than a full clip in reserve only what fits is added; e.g. 10 spare and
                // 25 in a clip of 30 adds 5.
                int _ammoCount = Math.Min(_localShootingProperties._ammoCount % _localShootingProperties._ammoPerClip, _localShootingProperties._ammoPerClip - _localShootingProperties._currentClipCount);
                if (_localShootingProperties._currentClipCount + _ammoCount <= _localShootingProperties._ammoPerClip) {
                    _localShootingProperties._ammoCount -= _ammoCount;
                    _localShootingProperties._currentClipCount += _ammoCount;
                }
            }
        }
        // The display and the _reloading flag are updated even when no ammo moved.
        _localShootingProperties._ammountCountText.text = _localShootingProperties._ammoCount.ToString();
        _reloading = false;
    }
    #endregion

    #region Raycasting
    void rayShooting() {
        // Aims through the centre of the screen, hitting only layers in _localLayerMask.
        _localRay = _mainCamera.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0f));
        if (Physics.Raycast(_localRay, out _localHit, float.PositiveInfinity, _localShootingProperties._localLayerMask)) {
            _hitPosition = _localHit.point;
        } else {
            // With no hit, the target is the point 100000 units ahead along the centre line, so
            // bullets still fly toward the crosshair.
            _hitPosition = _mainCamera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 100000));
        }
    }
    #endregion

    #region OnDisable
    /// <summary>
    /// Runs on any deactivation, including disableGun's. The handlers are removed so only the
    /// active gun reacts, and _nextGun is activated to take over.
    /// </summary>
    void OnDisable() {
        Gamemanager._gunShootingEventPressed -= shootButtonPressed;
        Gamemanager._gunShootingEventReleased -= shootButtonReleased;
        Gamemanager._gunZoomingEvent -= zoomGun;
        Gamemanager._switchWeapon -= takeOutGun;
        _nextGun.SetActive(true);
    }
    #endregion
}
