using UnityEngine;

/// <summary>
/// Animator state behaviour for the rest state: the enemy is asked to patrol again after the
/// state's interval, and that is cancelled when the state is left.
/// </summary>
public class AnimatorWaypointController : StateMachineBehaviour
{
    [SerializeField]
    private float _patrolInterval;

    [HideInInspector]
    public Enemy _localEnemyScriptReference;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        _localEnemyScriptReference.makeEnemyToPatrol(_patrolInterval);
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        _localEnemyScriptReference.cancelPatrolInvoke();
    }
}
