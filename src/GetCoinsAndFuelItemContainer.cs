/*
 * Holds an editor-filled list of named groups of scene objects; its Setup method does nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GetCoinsAndFuelItemContainer : MonoBehaviour
{
    public List<ItemType> items = new List<ItemType>();

    public void Setup()
    {

    }

    [Serializable]
    public class ItemType
    {
        [SerializeField]
        public string name = string.Empty;

        [SerializeField]
        public GameObject[] items = new GameObject[0];
    }
}
