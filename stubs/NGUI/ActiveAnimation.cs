// Stand-in for NGUI's ActiveAnimation: plays a clip on a legacy Animation; clips have no length here, so the animation
// ends on the next frame (while its object is active), then runs and clears its onFinished delegates.
using System.Collections.Generic;
using UnityEngine;

public class ActiveAnimation : MonoBehaviour
{
    public List<EventDelegate> onFinished = new List<EventDelegate>();
    public string clipName;
    public AnimationOrTween.Direction direction;

    public bool isPlaying { get; private set; }

    public static ActiveAnimation Play(Animation anim, string clipName, AnimationOrTween.Direction playDirection)
    {
        var aa = anim.GetComponent<ActiveAnimation>();
        if (aa == null) aa = anim.gameObject.AddComponent<ActiveAnimation>();
        aa.onFinished.Clear();
        aa.clipName = clipName;
        aa.direction = playDirection;
        aa.isPlaying = true;
        aa.enabled = true;
        anim.Play(clipName);
        return aa;
    }

    void Update()
    {
        if (!isPlaying) return;
        isPlaying = false;
        enabled = false;
        var finished = new List<EventDelegate>(onFinished);
        onFinished.Clear();
        foreach (var d in finished) d.Execute();
    }
}
