/*
 * Animator state behaviour that calls the assigned OnAniEnd delegate whenever its state exits.
 */
using UnityEngine;

public class Ani_End : StateMachineBehaviour
{
    public AniEndCallback OnAniEnd;

    public delegate void AniEndCallback();

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        OnAniEnd();
    }
}
