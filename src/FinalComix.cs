/*
 * Plays the closing comic in two stages. All graphics of both packs start transparent, and the
 * first pack's entries fade in one at a time. After a pause, the whole first pack fades out at
 * double speed, then the second pack fades in entry by entry, and finally the second button's
 * image and text fade in. The second button's click handler is attached at start; it hides both
 * blocks, drops its own listeners and loads the map scene. Escape triggers it once the second pack
 * has finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FinalComix : MonoBehaviour
{
    public GameObject firstBlock;
    public GameObject secondBlock;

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

    public Pack firstPack;
    public Pack secondPack;

    public Text firstButtonText;
    public Button firstButton;
    public Image firstButtonImage;

    public Text secondButtonText;
    public Button secondButton;
    public Image secondButtonImage;

    /// <summary>
    /// This is the alpha added per frame. For example, 0.02 gives about 50 frames per fade-in and
    /// 25 per fade-out.
    /// </summary>
    public float speed;

    bool _isFirstPart;
    private bool _animFinished;

    // Use this for initialization
    void Start()
    {
        Audio.PlayAction(Audio.Action.OnStartComixMusic);
        _isFirstPart = true;
        _animFinished = false;

        SetSecondButton();

        foreach (var item in firstPack.items)
        {
            foreach (var image in item.items)
            {
                image.color = new Color(image.color.r, image.color.g, image.color.b, 0.0f);
            }
        }

        foreach (var item in secondPack.items)
        {
            foreach (var image in item.items)
            {
                image.color = new Color(image.color.r, image.color.g, image.color.b, 0.0f);
            }
        }

       // Started only after every alpha is zeroed, so each fade begins from transparent.
       StartCoroutine(ComicsCycle());
    }

    IEnumerator ComicsCycle()
    {
        yield return new WaitForSeconds(0.5f);
        yield return StartCoroutine(StartImagesPack(firstPack));
        yield return new WaitForSeconds(0.5f);
        _isFirstPart = false;
        yield return StartCoroutine(HideFirstPack());
        yield return StartCoroutine(StartImagesPack(secondPack));
        // Set before the button fade, so Escape already works while the button is still fading in.
        _animFinished = true;
        yield return StartCoroutine(ShowButton(secondButtonImage, secondButtonText));
    }

    IEnumerator HideFirstPack()
    {
        // Only the first graphic of the first entry is checked. Every graphic in the pack started
        // at zero and rose by the same step for the same number of frames, so the rest fall to
        // zero alongside it.
        while (firstPack.items[0].items[0].color.a > 0)
        {
            foreach (var item in firstPack.items)
            {
                foreach (var image in item.items)
                {
                    image.color = new Color(image.color.r, image.color.g, image.color.b, image.color.a - speed*2);
                }
            }

            yield return null;
        }
    }

    IEnumerator ShowButton(Image image, Text text)
    {
        // The image's alpha alone ends the loop; the text just steps up with it each frame.
        while (image.color.a < 1)
        {
            image.color = new Color(image.color.r, image.color.g, image.color.b, image.color.a + speed);
            text.color = new Color(text.color.r, text.color.g, text.color.b, text.color.a + speed);

            yield return null;
        }
    }

    IEnumerator StartImagesPack(Pack imagesPack)
    {
        for (int i = 0; i < imagesPack.items.Length; ++i)
        {
            // Each entry waits for the previous entry's fade to finish, so entries appear in array
            // order.
            yield return StartCoroutine(ShowImage(imagesPack.items[i]));
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && _animFinished)         
			secondButton.onClick.Invoke();
    }

    IEnumerator ShowImage(PackItem item)
    {
        while (item.items[0].color.a < 1)
        {
            foreach (var image in item.items)
            {
                image.color = new Color(image.color.r, image.color.g, image.color.b, image.color.a + speed);
            }
            yield return null;
        }
    }

    void SetFirstButton()
    {
        firstButton.onClick.AddListener(
            () =>
            {
                Audio.PlayAction(Audio.Action.OnClick);
                _isFirstPart = false;
                firstBlock.SetActive(false);
                firstButton.onClick.RemoveAllListeners();
            });
    }

    void SetSecondButton()
    {
        secondButton.onClick.AddListener(
            () =>
            {
                Audio.PlayAction(Audio.Action.OnClick);
                firstBlock.SetActive(false);
                secondBlock.SetActive(false);

                // Once the listeners are removed, a repeated click or an Escape press before the
                // scene changes invokes nothing, so the map loads only once.
                secondButton.onClick.RemoveAllListeners();
                Game.LoadLevel(Game.Scene.Map);
            });
    }
}
