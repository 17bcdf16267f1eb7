/*
 * Holds shop catalogue data as a ScriptableObject singleton. The instance property loads the
 * ShopManagerSettings asset from Resources on first access and falls back to a new in-memory
 * instance if no asset is found. Each category is a list of Item entries with a price, a premium
 * flag and key requirements, alongside the names of the starting items. The sort helpers reorder a
 * given list in place.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;

public class ShopManager : ScriptableObject
{
    static ShopManager _instance;

    public static ShopManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = Resources.Load(ISNSettingsAssetName) as ShopManager;

                ////if it is still null, create a new instance
                if (_instance == null)
                {
                    // The created instance exists only in memory and starts with every list empty.
                    _instance = CreateInstance<ShopManager>();
                }
            }
            return _instance;
        }
    }

    public List<Item> upgrades = new List<Item>();
    public List<Item> cars = new List<Item>();
    public List<Item> suits = new List<Item>();
    public List<Item> guns = new List<Item>();
    public List<Item> minigames = new List<Item>();
    public List<Item> levels = new List<Item>();
   
    public string startingCar;
    public string startingGun;
    public string startingSuit;
    public string startingLevel;

    private const string ISNSettingsAssetName = "ShopManagerSettings";
    private const string ISNSettingsPath = "Resources";
    private const string ISNSettingsAssetExtension = ".asset";

    [Serializable]
    public class Item
    {
        public string name = string.Empty;
        public int price = 0;
        public bool isPremium = false;
        public int silverKeysToOpen = 0;
        public int goldenKeysToOpen = 0;
    }

    public void SortByName(List<Item> list)
    {
        list.Sort(delegate(Item a, Item b)
        {
            // Ordinal comparison goes by character code, so case matters and "Zed" sorts before
            // "apple".
            return System.String.Compare(a.name, b.name, System.StringComparison.Ordinal);
        });
    }

    public void SortByPrice(List<Item> list)
    {
        list.Sort(delegate(Item a, Item b)
        {
            // List.Sort is not stable, so items with equal prices may change their relative order.
            return a.price.CompareTo(b.price);
        });
    }
}
