/*
 * Scene component holding references to the controls messenger and the booster panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class IGUIContainer : MonoBehaviour {
    public IGUIControllsMessenger interface_Controls;
    public IGUIBoosterPanel interface_Boosters;
}
