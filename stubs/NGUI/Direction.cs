// Stand-in for NGUI's AnimationOrTween.Direction: the way an animation is played.
namespace AnimationOrTween
{
    public enum Direction { Reverse = -1, Toggle = 0, Forward = 1 }
}
