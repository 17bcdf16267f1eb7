using System;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The settings window of the "settings" scene.
/// </summary>
public class SettingsWindowView : MonoBehaviour
{
    /// <summary>
    /// Set once the social-login gift has been given.
    /// </summary>
    public static bool flag;

    [SerializeField]
    private GameObject _root;

    [SerializeField]
    private Button _buttonClose;

    /// <summary>
    /// One entry per language the player can pick; each holds its language code.
    /// </summary>
    [SerializeField]
    private SettingsLanguageContainer[] _languages;

    private Action _onClose;

    private void OnEnable()
    {
        _buttonClose.onClick.AddListener(Close);
        ShowLanguages();
    }

    /// <summary>
    /// The current language is shown as chosen; the others offer their choose button.
    /// </summary>
    private void ShowLanguages()
    {
        foreach (var language in _languages)
        {
            language.Setup(language.currentLanguage, OnLanguageClick);
            if (language.currentLanguage == LanguageManager.Instance.CurrentLanguage)
                language.Enable();
            else
                language.Disable();
        }
    }

    private void OnLanguageClick(string language)
    {
        LanguageManager.Instance.ChangeLanguage(language);
        ShowLanguages();
        if (SettingsWindowModel.changeLanguage != null)
            SettingsWindowModel.changeLanguage();
    }

    private void OnDisable()
    {
        _buttonClose.onClick.RemoveListener(Close);
    }

    /// <summary>
    /// Shows the window; onClose runs when it is closed.
    /// </summary>
    public void OpenRoot(Action onClose)
    {
        _onClose = onClose;
        _root.SetActive(true);
    }

    private void Close()
    {
        _root.SetActive(false);
        if (_onClose != null)
            _onClose();
    }
}
