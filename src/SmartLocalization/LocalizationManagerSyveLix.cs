using System.Collections.Generic;

namespace SmartLocalization
{
    /// <summary>
    /// The game's access to the texts of the current language, read from LanguageManager. The
    /// database is looked up on each read, so after a language change callers get the new texts.
    /// </summary>
    public class LocalizationManagerSyveLix
    {
        private static LocalizationManagerSyveLix p_instance;

        public static LocalizationManagerSyveLix instance
        {
            get
            {
                if (p_instance == null)
                    p_instance = new LocalizationManagerSyveLix();
                return p_instance;
            }
        }

        public Dictionary<string, string> currentlyLanguageDatabase
        {
            get { return LanguageManager.Instance.RawTextDatabase; }
        }

        public string GetWord(string key)
        {
            return LanguageManager.Instance.GetTextValue(key);
        }
    }
}
