using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Copies of Resources prefabs kept inactive under one root, by resource name. Spawning takes an
/// inactive copy, places it and switches it on. The serialized list lets a pool saved in a scene
/// keep its copies.
/// </summary>
public class PoolBase : MonoBehaviour
{
    [System.Serializable]
    public class PoolItem
    {
        public string name;
        public List<GameObject> objects = new List<GameObject>();
    }

    public List<PoolItem> serializedPool = new List<PoolItem>();

    private Dictionary<string, List<GameObject>> _pool = new Dictionary<string, List<GameObject>>();
    private Transform _root;

    public void CreatePool(GameObject root)
    {
        _root = root.transform;
    }

    public void Add(string name, int count)
    {
        if (!_pool.ContainsKey(name))
            _pool[name] = new List<GameObject>();

        var prefab = Resources.Load(name);
        for (int i = 0; i < count; i++)
        {
            var copy = Instantiate(prefab) as GameObject;
            copy.name = name;
            copy.SetActive(false);
            copy.transform.parent = _root;
            _pool[name].Add(copy);
        }
    }

    /// <summary>Null when the name is unknown or every copy is in use.</summary>
    public GameObject spawnAtPoint(string name, Vector3 position)
    {
        List<GameObject> copies;
        if (name == null || !_pool.TryGetValue(name, out copies))
            return null;

        var copy = copies.FirstOrDefault(c => c != null && !c.activeSelf);
        if (copy == null)
            return null;

        copy.transform.position = position;
        copy.SetActive(true);
        return copy;
    }

    public GameObject spawnAtPoint(string name, Transform point)
    {
        var copy = spawnAtPoint(name, point.position);
        if (copy != null)
            copy.transform.rotation = point.rotation;
        return copy;
    }

    public void CopyToSerializedList()
    {
        serializedPool = _pool.Select(p => new PoolItem { name = p.Key, objects = p.Value }).ToList();
    }

    public void ReadFromSerializedList()
    {
        _pool = serializedPool.ToDictionary(p => p.name, p => p.objects);
    }
}
