/*
 * On entering its state, sets one trigger chosen at random from _shootingOptions, which must not
 * be empty.
 */
using UnityEngine;

public class ShootingDecision : StateMachineBehaviour
{
    
    [SerializeField]
    private string[] _shootingOptions;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetTrigger(_shootingOptions[Random.Range(0, _shootingOptions.Length)]);
    }

   
}
