// Stand-in for Smart Localization's LanguageManager: texts of the chosen language, read from Resources/Localization/<code>.json
// (one flat JSON object, {"KEY": "text", ...}) through Resources.Load; English ("en") is loaded first.
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace SmartLocalization
{
    public class LanguageManager
    {
        public delegate void ChangeLanguageEventHandler(LanguageManager thisLanguageManager);

        static LanguageManager instance;

        public static LanguageManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new LanguageManager();
                    instance.ChangeLanguage("en");
                }
                return instance;
            }
        }

        public event ChangeLanguageEventHandler OnChangeLanguage;

        // The code of the loaded language (e.g. "en"), and its texts by key.
        public string CurrentLanguage { get; private set; }
        public Dictionary<string, string> RawTextDatabase { get; private set; } = new Dictionary<string, string>();

        // A language without a file is reported and the current one is kept.
        public void ChangeLanguage(string languageCode)
        {
            var file = Resources.Load<TextAsset>("Localization/" + languageCode);
            if (file == null)
            {
                Debug.LogError("LanguageManager: no language file Localization/" + languageCode);
                return;
            }
            RawTextDatabase = JsonSerializer.Deserialize<Dictionary<string, string>>(file.text);
            CurrentLanguage = languageCode;
            if (OnChangeLanguage != null) OnChangeLanguage(this);
        }

        // A missing key is reported and gives null, as in Smart Localization.
        public string GetTextValue(string key)
        {
            if (RawTextDatabase.TryGetValue(key, out string text)) return text;
            Debug.LogError("LanguageManager: invalid key " + key + " for language " + CurrentLanguage);
            return null;
        }
    }
}
