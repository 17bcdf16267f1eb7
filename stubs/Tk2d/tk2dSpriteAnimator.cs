// Stand-in for 2D Toolkit's tk2dSpriteAnimator and tk2dSpriteAnimationClip: keeps the default clip and records the clip played; nothing is animated.
using UnityEngine;

public class tk2dSpriteAnimationClip
{
    public string name;
}

public class tk2dSpriteAnimator : MonoBehaviour
{
    public tk2dSpriteAnimationClip DefaultClip;
    public tk2dSpriteAnimationClip CurrentClip;

    public void Play(string name) { CurrentClip = new tk2dSpriteAnimationClip { name = name }; }
}
