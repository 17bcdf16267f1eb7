using System;
using UnityEngine;

/// <summary>
/// Hint over the pre-race booster panel; it goes away as soon as a booster is bought.
/// </summary>
public class TutorialBoosters : MonoBehaviour
{
    /// <summary>Called by the booster panel on a purchase; set only while the hint is shown.</summary>
    public static Action boostersBought;

    void OnEnable()
    {
        boostersBought = () => gameObject.SetActive(false);
    }

    void OnDisable()
    {
        boostersBought = null;
    }
}
