/*
 * Keeps pooled projectile instances grouped by projectile name, each group with its flight and
 * damage settings, under one scene object that is found or created on demand. Init() builds groups
 * from existing child objects named "Storage_<name>". The parameterised Init instead builds a
 * group from the Resources prefab of that name, instantiating 35 copies under a new storage child.
 * Callers take one inactive instance with GetRocket or all inactive ones with GetRockets. An
 * instance counts as free exactly while its GameObject is inactive.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class RocketsPool : MonoBehaviour
{
    [System.Serializable]
    public class Item
    {
        /// <summary>
        /// These defaults stay in effect for groups made by Init() from scene children, which set
        /// only the name and the storage.
        /// </summary>
        public float FlyTime = 10, Speed = 100;
        public string ItemName = "game_rocket1";
        public float Damage = 50;
        public float AngularSpeed, Impuls, Radius; 
        public List<IItemBase> Storage = new List<IItemBase>();
    }

    private static RocketsPool _instance;
    public List<Item> Items = new List<Item>();
    public static RocketsPool instance
    {
        get
        {
            // Prefers a RocketsPool already in the scene; only when none exists does it create an
            // empty one with no groups.
            if (_instance == null)
            {
                _instance = GameObject.FindObjectOfType<RocketsPool>();
                if (_instance == null)
                {
                    var go = new GameObject("RocketPool");
                    _instance = go.AddComponent<RocketsPool>();
                }
            }
            return _instance;
        }
    }

    public void Init()
    {
            FindItems();
    }

    public void Init(float _flyTime, float _angulerSpeed, float _speed, float dmg, float imp, float rad, GameObject obj, GameObject main)
    {
        Init(_flyTime, _angulerSpeed, _speed, dmg, imp, rad, obj.name);
    }

    public void Init(float _flyTime, float _angulerSpeed, float _speed,float dmg, float imp, float rad, string projectileName)
    {
        // This flag becomes true when a group named projectileName already exists, and then the
        // call changes nothing, even if the given stats differ.
        var unique = false;

        for (int i = 0; i < Items.Count; i++)
        {
            if (Items[i].ItemName == projectileName)
                unique = true;
        }

        if (!unique)
        {
            Debug.Log("PROJECTILE '" + projectileName+"' not found in Rockets pool");
            var last_indx = Items.Count;

            Items.Add(new Item());
            Items[last_indx].ItemName = projectileName;
            Items[last_indx].FlyTime = _flyTime;
            Items[last_indx].AngularSpeed = _angulerSpeed;
            Items[last_indx].Speed = _speed;
            Items[last_indx].Damage = dmg;
            Items[last_indx].Impuls = imp;
            Items[last_indx].Radius = rad;
            Items[last_indx].Storage = AddItemToStorage(projectileName, Items[last_indx], 35);
            //Create New Item
        }
    }

    /// <summary>
    /// Reads the children in order and stops at the first one whose name lacks "Storage_", so
    /// storage children after it are not picked up. Components on inactive objects are included,
    /// matching the rule that inactive means free.
    /// </summary>
    private void FindItems()
    {
        for (int i = 0; i < instance.transform.childCount; i++)
        {
            if (!instance.transform.GetChild(i).name.Contains("Storage_"))
                return;


            var last_indx = Items.Count;

            Items.Add(new Item());
            Items[last_indx].ItemName = instance.transform.GetChild(i).name.Replace("Storage_",string.Empty);
            List<IItemBase> spItems = instance.transform.GetChild(i).GetComponentsInChildren<IItemBase>(true).ToList();
            
            Items[last_indx].Storage = spItems;

        }
    }

    /// <summary>
    /// The prefab is loaded by name, while the storage child is named from item.ItemName; Init
    /// passes the same string for both. Each copy gets the group's stats, with Impuls copied into
    /// Force.
    /// </summary>
    private List<IItemBase> AddItemToStorage(string name, Item item, int _count = 35)
    {
        var parentStorage = new GameObject("Storage_"+ item.ItemName).transform;
        parentStorage.parent = transform;
        var list = new List<IItemBase>();
        for (int i = 0; i < _count; i++)
        {
            list.Add(((GameObject)Instantiate(Resources.Load(name))).GetComponent(typeof(IItemBase)) as IItemBase);
            list[i].transform.parent = parentStorage;
            list[i].AngularSpeed = item.AngularSpeed;
            list[i].Speed = item.Speed;
            list[i].FlyTime = item.FlyTime;
            list[i].Damage = item.Damage;
            list[i].Radius = item.Radius;
            list[i].Force = item.Impuls;
        }
        return list;
    }

    /// <summary>
    /// Only the pooled instances change; Item.Damage keeps its old value.
    /// </summary>
    public void UpdateModuleValues(float dmg, string name)
    {
        for (int k = 0; k < Items.Count; k++)
        {
            if (Items[k].ItemName == name)
            {
                for (int i = 0; i < Items[k].Storage.Count; i++)
                {
                    Items[k].Storage[i].Damage = dmg;
                }
            }
        }
    }

    public IItemBase GetRocket(GameObject obj)
    {
        return GetRocket(obj.name);
    }

    /// <summary>
    /// If several groups share the name, the last one wins. With no match the fallback is an empty
    /// Item, so the result is null, as it also is when every instance is active.
    /// </summary>
    public IItemBase GetRocket(string name)
    {
        var item = new Item();
        for (int i = 0; i < Items.Count; i++)
        {
            if (Items[i].ItemName == name)
                item = Items[i];
        }

        for (int i = 0; i < item.Storage.Count; i++)
        {
            if (!item.Storage[i].transform.gameObject.activeSelf)
            {
                return item.Storage[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Collects every inactive instance of the last group with this name, returning an empty array
    /// when no group matches or none is free.
    /// </summary>
    public IItemBase[] GetRockets(string name)
    {
        Item item = null;
        int j;
        for (j = 0; j < Items.Count; j++)
        {
            if (Items[j].ItemName == name)
               item = Items[j];
        }

        var list = new List<IItemBase>();
        if (item == null)
            return list.ToArray();
        for (int i = 0; i < item.Storage.Count; i++)
        {
            if (!item.Storage[i].transform.gameObject.activeSelf)
            {
                list.Add(item.Storage[i]);
            }
        }
        return list.ToArray();
    }
}
