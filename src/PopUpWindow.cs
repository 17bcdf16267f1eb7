using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Short messages over the game (unlocked achievements, cheat results). Show queues its messages,
/// so several sent at once appear one after another, each for its own time; CreateDialogBox puts
/// up a box of its own at once. Times are real seconds, so a paused game still clears them.
/// </summary>
public class PopUpWindow : MonoBehaviour
{
    private static PopUpWindow _instance;

    public static PopUpWindow instance
    {
        get
        {
            if (_instance == null)
            {
                var go = new GameObject("_popup", typeof(RectTransform));
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<PopUpWindow>();
            }
            return _instance;
        }
    }

    private readonly Queue<KeyValuePair<string, float>> _messages = new Queue<KeyValuePair<string, float>>();
    private bool _isShowing;

    public void Show(string text, float time)
    {
        _messages.Enqueue(new KeyValuePair<string, float>(text, time));
        if (!_isShowing)
            StartCoroutine(ShowMessages());
    }

    public void CreateDialogBox(string text, float time)
    {
        StartCoroutine(ShowBox(text, time));
    }

    private IEnumerator ShowMessages()
    {
        _isShowing = true;
        while (_messages.Count > 0)
        {
            var message = _messages.Dequeue();
            yield return StartCoroutine(ShowBox(message.Key, message.Value));
        }
        _isShowing = false;
    }

    private IEnumerator ShowBox(string text, float time)
    {
        var box = new GameObject("Box", typeof(RectTransform));
        box.transform.SetParent(transform, false);
        box.AddComponent<Image>();
        var label = new GameObject("Text", typeof(RectTransform));
        label.transform.SetParent(box.transform, false);
        label.AddComponent<Text>().text = text;

        yield return Utilities.WaitForRealSeconds(time);
        Destroy(box);
    }
}
