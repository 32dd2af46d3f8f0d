using UnityEngine;
using System;

public class ChangeMap : StateMachineBehaviour {
    public int direction = 1;
    /// <summary>
    /// Static, so every instance shares one subscriber list.
    /// </summary>
    public static event Action<GameObject, int> ChangeMapEvent;
    // OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        // With no subscribers the event is null, and invoking it would throw.
        if (ChangeMapEvent != null) {
            ChangeMapEvent(animator.gameObject, direction);
        }
    }
}
