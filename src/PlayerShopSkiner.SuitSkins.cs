/*
 * Switches the player's suit. disabledSkin first turns off all its skins, then each entry in
 * _playerSkins is activated only if its name equals type.
 */
using UnityEngine;

public partial class PlayerShopSkiner : MonoBehaviour {
    [SerializeField]
    public PlayerSuitSkin disabledSkin;

    [SerializeField]
    public PlayerSkinsContainer _playerSkins;

    public void ChangeSkin(string type) {
        disabledSkin.DisableAllSkins();
        foreach (PlayerSkinsContainer.PlayerSkin playerSkin in _playerSkins.playerSkins) {
            playerSkin.skin.gameObject.SetActive(playerSkin.name == type);
        }
    }
}
