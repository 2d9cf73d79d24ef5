/*
 * Drives a rigidbody first-person character every physics step. It probes for ground with a
 * downward ray and builds a velocity from the movement axes and the shift key. It adds any jump to
 * the vertical speed the body already has, swaps the capsule's friction material and adds extra
 * gravity.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;


public class FPSController : MonoBehaviour
{
    #region Public Variables

    /// <summary>
    /// Set by the ground probe and cleared when a jump starts; GunLocalBob reads it to choose its
    /// sway.
    /// </summary>
    public bool grounded {
        get; private set;
    }
    #endregion

    #region Private Variables
    [SerializeField]
    private float _walkSpeed;
    [SerializeField]
    private float _runSpeed;
    [SerializeField]
    private float _strafeSpeed;
    [SerializeField]
    private float _jumpSpeed;
    [SerializeField]
    private bool _walking;
    [SerializeField]
    private AdvancedCharacterControllerSettings _localCharacterControllerSettings = new AdvancedCharacterControllerSettings();

    private CapsuleCollider _localCapsuleCollider;
    private Ray _localRay;
    private Rigidbody _localRigidBody;
    private Vector2 _input;
    private bool _localWalkorRun;
    #endregion

    #region Getters and Setters
    public bool getWalkingStatus {
        get { return _localWalkorRun; }
    }
    #endregion

    #region Start
    private void Start() {
        _localCapsuleCollider = GetComponent<CapsuleCollider>();
        _localRigidBody = GetComponent<Rigidbody>();
        grounded = true;

    }
    #endregion

    #region FixedUpdate
    private void FixedUpdate() {
        _localWalkorRun = Input.GetKey(KeyCode.LeftShift) ? true : false;

        // With _walking true, shift gives _runSpeed and no shift gives _walkSpeed. With it false
        // the two swap, so shift slows the character down. Sideways movement always uses
        // _strafeSpeed.
        float _localMoveSpeed = _walking ? (_localWalkorRun ? _runSpeed : _walkSpeed) : (_localWalkorRun ? _walkSpeed : _runSpeed);

        _localRay = new Ray(transform.position, -transform.up);

        // The ground is re-probed only while grounded or while not rising faster than 0.1. This
        // keeps a jump's upward flight from being read as ground contact right after take-off.
        if (grounded || _localRigidBody.velocity.y < 0.1f) {
            // The ray starts at the object's origin and reaches 0.7 of the capsule height; any
            // non-trigger hit in that range counts as ground.
            RaycastHit[] _hits = Physics.RaycastAll(_localRay, _localCapsuleCollider.height * 0.7f);
            float minDistance = float.PositiveInfinity;
            grounded = false;

            for (int i = 0; i < _hits.Length; i++) {
                if (_hits[i].collider.isTrigger == false && _hits[i].distance < minDistance) {
                    grounded = true;
                    minDistance = _hits[i].distance;
                }
            }
        }

        float _horizontal = CrossPlatformInputManager.GetAxis("Horizontal");
        float _vertical = CrossPlatformInputManager.GetAxis("Vertical");

        _input = new Vector2(_horizontal, _vertical);


        Vector3 _horizontalAndVerticalVelocity = (transform.forward * _input.y * _localMoveSpeed) + (transform.right * _input.x * _strafeSpeed);
        // Vertical speed is kept from the rigidbody so gravity and jumps carry over, while the
        // horizontal part is replaced from input every step.
        float _localRigidBodyVelocityOnYAxis = _localRigidBody.velocity.y;

        bool _jump = Input.GetButton("Jump");

        // Adds _jumpSpeed to the current vertical speed and clears grounded. Together with the 0.1
        // check above, this keeps the probe off until the body stops rising.
        if (grounded && _jump) {
            _localRigidBodyVelocityOnYAxis += _jumpSpeed;
            grounded = false;
        }

        _localRigidBody.velocity = _horizontalAndVerticalVelocity + (transform.up * _localRigidBodyVelocityOnYAxis);

        // Zero friction while moving or airborne lets the capsule slide along surfaces; high
        // friction when standing on the ground keeps it from drifting.
        if (_horizontalAndVerticalVelocity.magnitude > 0f || !grounded) {
            _localCapsuleCollider.material = _localCharacterControllerSettings._zeroFrictionMaterial;
        } else {
            _localCapsuleCollider.material = _localCharacterControllerSettings._highFrictionMaterial;
        }
        // Adds (multiplier - 1) times gravity as extra acceleration. If the rigidbody uses
        // gravity, 2 doubles the pull, 1 adds nothing and values below 1 lighten it.
        _localRigidBody.AddForce(Physics.gravity * (_localCharacterControllerSettings._gravityMultiplier - 1), ForceMode.Acceleration);
    }
    #endregion

    #region Character_Controller_Settings
    [Serializable]
    public class AdvancedCharacterControllerSettings {
        public float _gravityMultiplier;
        public PhysicMaterial _zeroFrictionMaterial;
        public PhysicMaterial _highFrictionMaterial;
    }
    #endregion
}
