/*
 * Shows one row of a language picker. Setup stores the language and the click callback, activates
 * the objects of the matching Language entry, deactivates those of the others, and copies the
 * match's text to both labels. Enable shows the selected state and hides the button. Disable does
 * the reverse and rewires the button to report currentLanguage.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SettingsLanguageContainer : MonoBehaviour {
    [SerializeField]
    private Button _buttonChooseLanguage;    

    [SerializeField]
    private GameObject _objectLanguage;

    [SerializeField]
    private Text _textLanguageEnabled;

    [SerializeField]
    private Text _textLanguageDisabled;

    public string currentLanguage;

    private Action<string> OnLanguageClickAct;

    public void Setup(string language, Action<string> OnLanguageClick)
    {
        OnLanguageClickAct = OnLanguageClick;
        currentLanguage = language;
        foreach (var l in languages)
        {
            // Entries without objects are skipped entirely, so their text is never copied even
            // when the name matches.
            if (l.objects.Length == 0) { continue; }
            bool state = l.name == currentLanguage;
            foreach (var o in l.objects) { o.SetActive(state); }

            if (state)
            {
                _textLanguageDisabled.text = l.text;
                _textLanguageEnabled.text = l.text;
            }
        }
    }

    public void Enable()
    {
        _objectLanguage.SetActive(true);
        _buttonChooseLanguage.gameObject.SetActive(false);
    }
    
    public void Disable()
    {
        _objectLanguage.SetActive(false);
        _buttonChooseLanguage.gameObject.SetActive( true );
        // Clearing the listeners first keeps repeated Disable calls from stacking handlers.
        _buttonChooseLanguage.onClick.RemoveAllListeners();
        _buttonChooseLanguage.onClick.AddListener(() => {
            // currentLanguage is read at click time, so a later Setup changes what is reported.
            OnLanguageClickAct(currentLanguage);
        });
    }

    [Serializable]
    public class Language
    {
        public string name;
        public string text;
        public GameObject[] objects;
    }
    /// <summary>
    /// Filled in the Inspector; name is matched against the language by exact string equality.
    /// </summary>
    public List<Language> languages = new List<Language>();
}
