/*
 * On entering its animator state, pauses the owning enemy's spline movement for 10000 seconds;
 * Enemy.Start sets the reference.
 */
using UnityEngine;

public class CharacterToRest : StateMachineBehaviour
{
    [HideInInspector]
    public Enemy _localEnemyScriptReference;
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        _localEnemyScriptReference._localSplineMove.Pause(10000f);
    }
}
