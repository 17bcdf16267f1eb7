/*
 * Chooses a splash image when enabled. In the Trip and Map scenes it reuses the static index from
 * the last pick; in other scenes it draws a new random index, and Randomiser loads that texture
 * name from Resources. It also fills the loading label from the current localization database. In
 * the Trip scene it shows a top banner on enable and destroys it on disable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SplashRandomiserMV : MonoBehaviour {
    /// <summary>
    /// Static, so the pick survives scene loads; it is 0 if Trip or Map opens before any other
    /// pick.
    /// </summary>
    private static int index;
    public GameObject Images;    
    public Text loadingText;
    public string[] textureNames;
    public RawImage image;
    static bool first;

    private Dictionary<string, string> languageDatabase;

    IEnumerator show;

    public float time = 0.4f;

    void OnDisable()
    {       
        if (Application.loadedLevelName == "Trip")
        {
            IronSourceAdsWrapper.Instance.DestroyBaner();
        }
    }

    void OnEnable()
    {
        if (Application.loadedLevelName == "Trip")
        {
            IronSourceAdsWrapper.Instance.ShowBaner(IronSourceBannerPosition.TOP);
        }
        languageDatabase = SmartLocalization.LocalizationManagerSyveLix.instance.currentlyLanguageDatabase;
        {
                    if (Application.loadedLevelName == "Trip" || Application.loadedLevelName == "Map")
                    {
                            this.Randomiser(index);
                    }
            else
            {
                // The int overload of Random.Range excludes the max, giving 0 to Length - 1.
                index = Random.Range(0, textureNames.Length);
                this.Randomiser(index);
            }
        }
        string msg;
        languageDatabase.TryGetValue("LOADING *", out msg);
        // The asterisk in the "LOADING *" entry becomes an ellipsis.
        loadingText.text = msg.Replace("*", "...");
    }

    public void Shuffle(){
    }

    public void Randomiser(int inx)
    {
        // Loaded by name from a Resources folder on each enable.
        image.texture = Resources.Load<Texture>(textureNames[inx]);
        image.gameObject.SetActive(true);
    }
}
