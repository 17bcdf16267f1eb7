using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Window of dialogs built in code: a text over a list of buttons. A dialog made by
/// Show(text, buttons) keeps its id, so it can be shown again with Show(id). One dialog is shown at
/// a time. A click hides its dialog before the button's action runs, so the action may open
/// another dialog.
/// </summary>
public class ModalWindow : MonoBehaviour
{
    private static ModalWindow _instance;

    public static ModalWindow instance
    {
        get
        {
            if (_instance == null)
            {
                var go = new GameObject("_modal", typeof(RectTransform));
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<ModalWindow>();
            }
            return _instance;
        }
    }

    private class Dialog
    {
        public GameObject root;
        public List<Button> buttons = new List<Button>();
        public List<GameObject> lines = new List<GameObject>();
    }

    private readonly List<Dialog> _dialogs = new List<Dialog>();

    public int Show(string text, params ButtonInfo[] buttons)
    {
        var dialog = new Dialog();
        dialog.root = CreateItem("Dialog" + _dialogs.Count, transform);
        dialog.root.AddComponent<VerticalLayoutGroup>();
        CreateItem("Text", dialog.root.transform).AddComponent<Text>().text = text;

        foreach (var info in buttons)
        {
            var item = CreateItem(info.text, dialog.root.transform);
            item.AddComponent<Image>();
            var button = item.AddComponent<Button>();
            CreateItem("Text", item.transform).AddComponent<Text>().text = info.text;
            if (info.width > 0)
            {
                var rect = item.GetComponent<RectTransform>();
                rect.sizeDelta = new Vector2(info.width, rect.sizeDelta.y);
            }

            var action = info.action;
            button.onClick.AddListener(() =>
            {
                dialog.root.SetActive(false);
                if (action != null)
                    action();
            });
            dialog.buttons.Add(button);
        }

        _dialogs.Add(dialog);
        // One button a line until SetDialogLinesCount says otherwise.
        SetDialogLinesCount(_dialogs.Count - 1, dialog.buttons.Count);

        int id = _dialogs.Count - 1;
        Show(id);
        return id;
    }

    public void Show(int id)
    {
        foreach (var dialog in _dialogs)
        {
            dialog.root.SetActive(false);
        }
        _dialogs[id].root.SetActive(true);
    }

    public bool HasWindow(int id)
    {
        return id >= 0 && id < _dialogs.Count;
    }

    /// <summary>
    /// Spreads the dialog's buttons over that many lines, in order: 16 buttons on 4 lines gives 4 a
    /// line.
    /// </summary>
    public void SetDialogLinesCount(int id, int count)
    {
        var dialog = _dialogs[id];
        var oldLines = dialog.lines;
        dialog.lines = new List<GameObject>();

        int perLine = Mathf.Max(1, Mathf.CeilToInt(dialog.buttons.Count / (float)Mathf.Max(1, count)));
        for (int i = 0; i < dialog.buttons.Count; i++)
        {
            if (i % perLine == 0)
            {
                var line = CreateItem("Line" + dialog.lines.Count, dialog.root.transform);
                line.AddComponent<HorizontalLayoutGroup>();
                dialog.lines.Add(line);
            }
            dialog.buttons[i].transform.SetParent(dialog.lines[dialog.lines.Count - 1].transform);
        }
        // The old lines go only once their buttons have moved out.
        foreach (var line in oldLines)
        {
            Destroy(line);
        }
    }

    private static GameObject CreateItem(string name, Transform parent)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        return go;
    }
}
