using System;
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

    private Action _onClose;

    private void OnEnable()
    {
        _buttonClose.onClick.AddListener(Close);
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
