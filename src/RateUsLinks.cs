using UnityEngine;

/// <summary>
/// Store pages the rate window opens, kept in the "RateUsLinks" asset of Resources.
/// </summary>
public class RateUsLinks : ScriptableObject
{
    const string SettingsAssetName = "RateUsLinks";

    static RateUsLinks _instance;

    public static RateUsLinks Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = Resources.Load(SettingsAssetName) as RateUsLinks;
                if (_instance == null)
                {
                    _instance = CreateInstance<RateUsLinks>();
                }
            }
            return _instance;
        }
    }

    public string url_android = string.Empty;
}
