/*
 * Animator state behaviour that makes its Enemy schedule playFX with this state's clip, delay and
 * interval, and cancels playFX on exit. Repeated shots therefore last only while the state is
 * active.
 */
using UnityEngine;

public class ShootingFX_Control : StateMachineBehaviour
{
    [SerializeField]
    private AudioClip _localAudioClip;
    [SerializeField]
    private float _awakeningTime;
    [SerializeField]
    private float _repetitionInterval;
    [SerializeField]
    private bool _repetitionStatus;


    /// <summary>
    /// Assigned by Enemy.assignLocalReference in Start.
    /// </summary>
    [HideInInspector]
    public Enemy _localEnemyReference;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        _localEnemyReference.fxRepetitionProperties(_awakeningTime, _repetitionInterval, _localAudioClip, _repetitionStatus);
    }

   

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        _localEnemyReference.killInvoke("playFX");

        
    }
}
