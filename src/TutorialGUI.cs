using UnityEngine;

/// <summary>
/// Hints over the race controls for the first-launch tutorial: a finger on the jump button and
/// one on the fire button. TutorialLogic switches them through the static calls.
/// </summary>
public class TutorialGUI : MonoBehaviour
{
    private static TutorialGUI _instance;

    [SerializeField]
    private GameObject _jumpHint;

    [SerializeField]
    private GameObject _shootHint;

    private void Awake()
    {
        _instance = this;
    }

    public static void TutorialJump(bool show)
    {
        _instance._jumpHint.SetActive(show);
    }

    public static void TutorialShoot(bool show)
    {
        _instance._shootHint.SetActive(show);
    }
}
