/*
 * Sways the gun model around its starting local position in a figure eight, driven by a phase that
 * advances each physics step. It reads FPSController's grounded and shift state to pick the sway
 * speed, and eases toward the target position.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

public class GunLocalBob : MonoBehaviour
{
    #region Private Variables

    FPSController _localFPSController;

    [SerializeField]
    private float _bobSpeedIdle;
    [SerializeField]
    private float _bobSpeedWalking;
    [SerializeField]
    private float _bobSpeedRunning;
    [SerializeField]
    private float _bobSpeedJumping;
    [SerializeField]
    private float _bobSmoothing;
    [SerializeField]
    private float _bobJumpSmoothing;
    Vector3 _localMidPoint;
    /// <summary>
    /// _localInputCurve is the phase in radians, kept between 0 and 2π. _localBobingSpeed is both
    /// the phase step and the sway amplitude.
    /// </summary>
    float _localInputCurve, _localBobingSpeed;
    #endregion

    #region Getters
    private bool groundedState {
        get { return _localFPSController.grounded; }
    }

    private bool walkingStatus {
        get { return _localFPSController.getWalkingStatus; }
    }
    #endregion

    #region Start
    void Start() {
        // Needs an object tagged Player with an FPSController. The gun's local position at start
        // becomes the rest point.
        _localFPSController = GameObject.FindGameObjectWithTag("Player").GetComponent<FPSController>();
        _localMidPoint = transform.localPosition;
    }
    #endregion

    #region FixedUpdate
    void FixedUpdate() {
        weaponBobbing();
    }
    #endregion

    #region Weapon_Bobbing
    void weaponBobbing() {
        float _bobCurveInput = 0f;
        float _bobInput = 0f;
        Vector3 _finalPosition = Vector3.zero;
        Vector3 _midPoint = Vector3.zero;

        // Vertical sway runs at twice the horizontal frequency. For example, at phase π/4 and
        // speed 0.05 the offsets are about 0.035 across and 0.05 up.
        _bobCurveInput = Mathf.Sin(_localInputCurve * 2f);
        _bobInput = Mathf.Sin(_localInputCurve);
        _localInputCurve += _localBobingSpeed;

        if (_localInputCurve > Mathf.PI * 2f) {
            _localInputCurve -= (Mathf.PI * 2f);
        }

        // When the vertical term is exactly zero, as at phase 0 on the first step, the target is
        // the rest point.
        if (_bobCurveInput != 0f) {
            float _translateHorizontal = _bobInput * _localBobingSpeed;
            float _translateVertical = _bobCurveInput * _localBobingSpeed;
            if (groundedState) {
                _finalPosition = new Vector3(_localMidPoint.x + _translateHorizontal, _localMidPoint.y + _translateVertical, _localMidPoint.z);
            } else {
                // Airborne, only the vertical offset is used.
                _midPoint = new Vector3(_localMidPoint.x, _localMidPoint.y + _translateVertical, _localMidPoint.z);
            }
        } else {
            _finalPosition = _localMidPoint;
            _midPoint = _localMidPoint;
        }

        // The speed chosen here applies from the next step. Moving with shift held uses the
        // running speed, other movement the walking speed, no input the idle speed and airborne
        // the jumping speed.
        if (groundedState) {
            if (CrossPlatformInputManager.GetAxis("Vertical") != 0f || CrossPlatformInputManager.GetAxis("Horizontal") != 0f) {
                _localBobingSpeed = walkingStatus ? _bobSpeedRunning : _bobSpeedWalking;
            } else {
                _localBobingSpeed = _bobSpeedIdle;
            }

            // Inside FixedUpdate, Time.deltaTime is the fixed step, so the ease rate is per
            // physics step.
            transform.localPosition = Vector3.Lerp(transform.localPosition, _finalPosition, Time.deltaTime * _bobSmoothing);
        } else {
            _localBobingSpeed = _bobSpeedJumping;
            transform.localPosition = Vector3.Lerp(transform.localPosition, _midPoint, Time.deltaTime * _bobJumpSmoothing);
        }

    }
    #endregion
}
