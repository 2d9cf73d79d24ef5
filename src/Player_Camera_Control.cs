using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

/// <summary>
/// The player's look: "Mouse X" turns the player about its vertical axis and "Mouse Y" tilts the
/// main camera within a limit; the sniper's scope has its own sensitivity.
/// </summary>
public class Player_Camera_Control : MonoBehaviour
{
    #region Private Variables
    [SerializeField]
    private float _lookSensitivity;
    [SerializeField]
    private float _scopeSensitivity;
    [SerializeField]
    private float _verticalLimit;

    private Transform _localCamera;
    private float _localPitch;
    #endregion

    #region Start
    void Start() {
        _localCamera = GameObject.FindGameObjectWithTag("MainCamera").transform;
    }
    #endregion

    #region Update
    void Update() {
        // GunController sets _shootingMode while the sniper's scope is in.
        float _localSensitivity = (GunController._shootingMode ? _scopeSensitivity : _lookSensitivity) * Time.deltaTime;
        transform.rotation = transform.rotation * Quaternion.Euler(0f, CrossPlatformInputManager.GetAxis("Mouse X") * _localSensitivity, 0f);
        _localPitch = Mathf.Clamp(_localPitch - CrossPlatformInputManager.GetAxis("Mouse Y") * _localSensitivity, -_verticalLimit, _verticalLimit);
        _localCamera.localRotation = Quaternion.Euler(_localPitch, 0f, 0f);
    }
    #endregion
}
