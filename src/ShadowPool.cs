/*
 * A static pool of shadow objects cloned from the "Shadow" prefab in Resources. Init must run
 * before Pop and Push do anything, and until then IsInited is false.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShadowPool : MonoBehaviour
{
    static ShadowPool instance = null;

    GameObject instanceObject;
    Stack<GameObject> stack;
    bool inited = false;

    void OnDestroy()
    {
        // Clearing the static reference makes IsInited false and turns Pop and Push into no-ops
        // once the pool object is gone.
        instance = null;
    }

    static public bool IsInited
    {
        get
        {
            if (instance == null)
                return false;
            return instance.inited;
        }
    }

    static public GameObject Pop()
    {
        if (instance == null)
            return null;

        // An empty pool grows by one fresh clone, so an initialised pool still hands out an object
        // when all are in use.
        if (instance.stack.Count == 0)
        {
            GameObject go = Instantiate<GameObject>(instance.instanceObject);
            go.transform.parent = instance.transform;
            instance.stack.Push(go);
        }

        return instance.stack.Pop();
    }

    static public void Push(GameObject go)
    {
        if (instance == null)
            return;

        // Deactivated before storing, so pooled shadows stay hidden until a caller shows them.
        go.SetActive(false);
        instance.stack.Push(go);
    }

    static public void Init(int count = 100)
    {
        GameObject go = new GameObject("_shadowPool");
        instance = go.AddComponent<ShadowPool>();
        instance.instanceObject = Resources.Load("Shadow") as GameObject;
        instance.stack = new Stack<GameObject>();
        // Prewarms count inactive clones, 100 by default, parented under the pool object.
        for (int i = 0; i < count; ++i)
        {
            GameObject g = Instantiate<GameObject>(instance.instanceObject);
            g.SetActive(false);
            g.transform.parent = instance.transform;
            instance.stack.Push(g);
        }
        instance.inited = true;
    }
}
