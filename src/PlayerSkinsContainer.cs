using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The suit skins of the shop Bob, each under its suit's shop name.
/// </summary>
public class PlayerSkinsContainer : MonoBehaviour
{
    [Serializable]
    public class PlayerSkin
    {
        public string name = string.Empty;
        public PlayerSuitSkin skin;
    }

    public List<PlayerSkin> playerSkins = new List<PlayerSkin>();
}
