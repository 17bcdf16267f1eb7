using UnityEngine;

/// <summary>
/// One saved object of type T, kept as XML in PlayerPrefs under the type's name. The first read
/// loads it; with nothing saved yet it starts from Reset.
/// </summary>
public class ProgressBase<T> where T : ProgressBase<T>, new()
{
    private static T _instance;

    private static string Key
    {
        get { return typeof(T).Name; }
    }

    public static T GetInstance()
    {
        if (_instance == null)
        {
            Load();
        }
        return _instance;
    }

    /// <summary>
    /// Reads the saved copy again, dropping what is in memory.
    /// </summary>
    public static void Load()
    {
        var text = PlayerPrefs.GetString(Key, string.Empty);
        _instance = string.IsNullOrEmpty(text) ? null : XML.Deserialize<T>(text);
        if (_instance == null)
        {
            _instance = new T();
            _instance.Reset();
        }
    }

    public static void Save()
    {
        PlayerPrefs.SetString(Key, XML.Serialize<T>(GetInstance()));
        PlayerPrefs.Save();
    }

    public virtual void Reset()
    {
    }
}
