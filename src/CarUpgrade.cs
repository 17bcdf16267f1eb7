using UnityEngine;

/// <summary>
/// The upgrade parts shown on a car. Each CarArmorUpgrade below the car names the upgrade it shows.
/// </summary>
public class CarUpgrade : MonoBehaviour
{
    public CarArmorUpgrade armorUpgrade;
    public CarArmorUpgrade ramUpgrade;

    /// <summary>Shows the given level on every part named upgradeName ("Armor", "Ram", "Wheels"...).</summary>
    public void SetUpgrade(string upgradeName, int level)
    {
        foreach (var part in GetComponentsInChildren<CarArmorUpgrade>(true))
        {
            if (part.upgradeName == upgradeName)
            {
                part.SetUpgrade(upgradeName, level);
            }
        }
    }
}
