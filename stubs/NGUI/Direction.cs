// Stand-in for NGUI's AnimationOrTween.Direction: the way an animation is played.
namespace AnimationOrTween
{
    public enum Direction { Forward = 1 }
}
