using UnityEngine;

/// <summary>
/// The look of one suit on the shop Bob: the objects that draw it.
/// </summary>
public class PlayerSuitSkin : MonoBehaviour
{
    public GameObject[] skins = new GameObject[0];

    public void DisableAllSkins()
    {
        foreach (var skin in skins)
        {
            skin.SetActive(false);
        }
    }
}
