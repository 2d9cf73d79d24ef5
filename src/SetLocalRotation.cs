/*
 * Animator state behaviour that turns the enemy to face the player while the state runs. On entry
 * it schedules Enemy.shoot after _shootingInterval, unless the player is dead.
 */
using UnityEngine;

public class SetLocalRotation : StateMachineBehaviour
{
    [SerializeField]
    private float _rotationalSmoothing;

    [HideInInspector]
    public Transform _player;
    [HideInInspector]
    public Transform _enemy;
    [HideInInspector]
    public Enemy _localEnemyReference;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
       
        _player = _localEnemyReference._player;
        _enemy = _localEnemyReference.transform;

        if (!PlayerHealth._playerDeath)
        {
            // Invoked on the Enemy, so the CancelInvoke calls in Enemy also clear it.
            _localEnemyReference.Invoke("shoot", _localEnemyReference._shootingInterval);
        }
        
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {

        Quaternion _lookRotation = Quaternion.LookRotation(_player.position - _enemy.position);
        // A fraction of deltaTime×smoothing, for example 0.02×5 = 0.1, covers 10% of the remaining
        // angle each frame.
        _enemy.rotation = Quaternion.Slerp(_enemy.rotation, _lookRotation, Time.deltaTime * _rotationalSmoothing);
        // Keeps only the yaw, so the enemy stays upright.
        _enemy.rotation = Quaternion.Euler(0.0f, _enemy.transform.eulerAngles.y, 0.0f);
    }
    
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
    }
}
