using UnityEngine;

/// <summary>
/// Value tables kept as XML text assets in Resources.
/// </summary>
public static class Config
{
    public static T Load<T>(string path)
    {
        var asset = Resources.Load(path) as TextAsset;
        return XML.Deserialize<T>(asset.text);
    }
}
