/*
 * Each time the object is enabled, this turns its animator off in the Map state and on in every
 * other state.
 */
using UnityEngine;

public class LoopAnim : MonoBehaviour {

    public Animator animator;

	void OnEnable () {

        if (Game.currentState == Game.gameState.Map)
        {
            animator.enabled = false;
        }
        else
        {
            animator.enabled = true;
        }
	
	}
}
