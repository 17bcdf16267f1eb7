// Stand-in for 2D Toolkit's tk2dSystem: loads a sprite collection by name from Resources.
using UnityEngine;

public static class tk2dSystem
{
    public static T LoadResourceByName<T>(string name) where T : Object
    {
        return Resources.Load<T>(name);
    }
}
