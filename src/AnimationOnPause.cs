using UnityEngine;
using System.Collections;

/// <summary>
/// This is used for animation effect for buttons that are supposed to work while the game is in pause.
/// (UnityEngine.Animator does not work that way)
/// </summary>

public class AnimationOnPause : MonoBehaviour
{
	public Animation animation;
	public string clipName;
	private void Awake()
	{
		StartCoroutine(LifeCycle());
	}
	
	AnimationOrTween.Direction dir;
	IEnumerator LifeCycle()
	{
		// Waits two frames before checking the object. If it is inactive then, the loop never
		// starts.
		yield return 0;
		yield return 0;
		dir = AnimationOrTween.Direction.Forward;
		ActiveAnimation anim;
		if ((animation.gameObject.activeSelf) == false)
			yield break;
		while (true)
		{
			// Replays the clip through NGUI's ActiveAnimation, which still runs while the game is
			// paused. It stops once the object is deactivated.
			anim = ActiveAnimation.Play(animation, clipName, dir);						
			while(anim.isPlaying)
			{
				if ((animation.gameObject.activeSelf) == false)
					yield break; 
				yield return 0;
			}
		}
	}
}
