/*
 * Plays an opening comic: every graphic in the pack is made transparent, music starts, and after a
 * half-second pause each pack entry fades in, each one waiting for the previous one to finish.
 * Only then is the play button wired and shown. Clicking it, or pressing Escape once it is
 * visible, marks the comic as seen and lets the tutorial take over if it claims the click;
 * otherwise it counts a new day and loads the trip scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Comics : MonoBehaviour
{
    [System.Serializable]
    public class PackItem
    {
        public MaskableGraphic[] items;
    }

    [System.Serializable]
    public class Pack
    {
        public PackItem[] items;
    }

    [SerializeField]
    private Button _playBtn;
    [SerializeField]
    private List<Image> _images = new List<Image>();
    [SerializeField]
    private float _speed = 0.02f;

    public Pack pack;

    // Use this for initialization
    IEnumerator Start()
    {
        foreach (var item in pack.items)
        {
            foreach(var image in item.items)
            {
                image.color = new Color(image.color.r, image.color.g, image.color.b, 0.0f);
            }
        }

        Audio.PlayAction(Audio.Action.OnStartComixMusic);
        yield return new WaitForSeconds(0.5f);

        foreach (var item in pack.items)
        {
            yield return StartCoroutine(ShowImage(item));
        }

        SetPlayBtn();
    }

    void Update()
    {
        // The active check keeps Escape from doing anything until SetPlayBtn has wired and shown
        // the button.
        if (Input.GetKeyDown(KeyCode.Escape) && _playBtn.gameObject.activeSelf)
        {
            Debug.Log("CLOSE Comix");
            _playBtn.onClick.Invoke();
        }
    }

    private IEnumerator ShowImage(PackItem item)
    {
        // Only the first graphic's alpha ends the loop, so each entry needs at least one graphic.
        // At the default 0.02 per frame, a fade from 0 takes about 50 frames.
        while (item.items[0].color.a < 1)
        {
            foreach (var image in item.items)
            {
                image.color = new Color(image.color.r, image.color.g, image.color.b, image.color.a + _speed);
            }

            yield return null;
        }
    }

    private void SetPlayBtn()
    {
        _playBtn.onClick.AddListener( ()=>
        {
            Audio.PlayAction(Audio.Action.OnClick);
            Progress.game.isComicsShowed = true;
            // When the tutorial handles the click, the day counter and the scene load are skipped.
            if (TutorialLogic.OnMenuPlayClick())
                return;

			Progress.statistics.days++;
            Game.LoadLevel(Game.Scene.Trip);
        });

        _playBtn.gameObject.SetActive(true);
    }
}
