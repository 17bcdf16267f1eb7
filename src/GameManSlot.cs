/*
 * Models one clickable cell of the mini-game board. Each cell holds a hidden Item; a click reveals
 * the child object named after that item and reports the opening to the owning pattern and to
 * GameManLogic. Refresh returns the cell to its covered state between rounds, stopping any running
 * fade coroutine and restoring child visibility and full image alpha. StartCollectedAnim and
 * StartSolutionAnim fade item children in over about 60 frames. The static countOfAnimations,
 * shared by all slots, rises when each fade coroutine is started and falls when it ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameManSlot : MonoBehaviour
{
    public Button  _slotButton;
    [SerializeField] private Image _slotImage;
    [SerializeField] private GameManLogic _gameManLogic;

    /// <summary>
    /// Pattern this slot belongs to, if any. Refresh clears it, and OnSlotClick notifies it only
    /// when it is set.
    /// </summary>
    public GameManPattern owner;

    /// <summary>
    /// Static, so one value covers every slot: it counts fade coroutines that have been started and
    /// not yet finished.
    /// </summary>
    public   static          int             countOfAnimations;
    [SerializeField] private RectTransform   _coinsBankTransform;
     public RectTransform   CoinsBank;
    public Transform       CoinsBankTra;
    public GameObject      sha;
    /// <summary>
    /// Kept so Refresh can stop a running fade. The collected fade is stored as an IEnumerator, the
    /// solution fade as a Coroutine handle.
    /// </summary>
    private IEnumerator    _currentCollectedCoroutine;
    private Coroutine      _currentSolutionCoroutine;
    
    /// <summary>
    /// Children are matched to these values by exact name through ToString, so renaming a member or
    /// a child object breaks the lookup.
    /// </summary>
    public enum Item
    {
        Undefined,
        Empty,
        Magnet,
        Turbo,
        TripleRockets,
        Revive,
        Coin50,
        Coin150,
        Coin250,
        Coin350,
        SilverKey,
        GoldenKey
    }
    
    [SerializeField]private Item _currentItem;
    public Item currentItem
    {
        get => _currentItem;
        set => _currentItem = value;
    }

    private bool _isOpened;
    public bool isOpened
    {
        get => _isOpened; 
        set => _isOpened = value;
    }

    private Transform _myTransform;

    /// <summary>
    /// Listeners are added on each enable and removed in OnDisable, so they do not pile up. The
    /// transform is cached here and the slot is marked covered again.
    /// </summary>
    void OnEnable()
    {
        GameManLogic.coins += Hide;
        _slotButton.onClick.AddListener(OnSlotClick);
        _myTransform = transform;
        _isOpened = false;
    }

    void OnDisable()
    {
        GameManLogic.coins -= Hide;
        _slotButton.onClick.RemoveListener(OnSlotClick);
    }

    void Hide()
    {
    }

    public void OnSlotClick()
    {
        // Ignores repeat clicks on an opened slot and clicks that the logic currently refuses.
        if ( _isOpened || !_gameManLogic.CanOpenSlot()) return;
        Audio.PlayAction(Audio.Action.OnSlotClickGameMan);
        sha.SetActive(false);
        _slotImage.enabled = false;
        _isOpened = true;

        // A slot that was never given an item reveals the child named Empty.
        if (_currentItem == Item.Undefined) 
          _currentItem = Item.Empty;

        // Only the first child whose name equals the item's name is shown. The owner and the logic
        // hear of the opening only if such a child exists, and the owner is told first.
        for (int i = 0; i < _myTransform.childCount; i++)
        {
            Transform child = _myTransform.GetChild(i);
            if (child.name == _currentItem.ToString())
            {
                child.gameObject.SetActive(true);
                if(owner != null)
                    owner.OnSlotOpened();
                _gameManLogic.OnSlotOpened(_currentItem);
                break;
            }
        }
    }

    /// <summary>
    /// Resets ownership, item and open state so the next round can assign the slot again.
    /// </summary>
    public void Refresh()
    {
        owner = null;
        currentItem       = Item.Undefined;
        _isOpened         = false;
        _slotButton.enabled    = true;
        _slotImage.enabled     = true;

        if (_currentCollectedCoroutine != null)
        {
            StopCoroutine(_currentCollectedCoroutine);
            _currentCollectedCoroutine = null;
        }

        if (_currentSolutionCoroutine != null)
        {
            StopCoroutine(_currentSolutionCoroutine);
            _currentSolutionCoroutine = null;
        }
        
        // Refresh can run before OnEnable has cached the transform, so it is fetched here.
        if(_myTransform == null)
            _myTransform = transform;
        
        // Hides every child except Text, then turns shadow back on. This undoes whatever
        // OnSlotClick and the fades revealed.
        for (int i = 0; i < _myTransform.childCount; i++)
        {
            Transform child = _myTransform.GetChild(i);
            if(child.name != "Text")
                child.gameObject.SetActive(false);
            if (child.name == "shadow")
            {
                child.gameObject.SetActive(true);
            }
        }

        // Fades leave alpha at the value they reached, so each child image is set back to fully
        // opaque.
        for (int i = 0; i < _myTransform.childCount; i++)
        {
            Transform child = _myTransform.GetChild(i);
            Image image = child.GetComponent<Image>();
            if(image)
                image.color = new Color(image.color.r, image.color.g, image.color.b, 1);
        }
    }

    public void OnGameEnded()
    {
    }

    /// <summary>
    /// With collected true, it reveals the first child whose name contains the item's name without
    /// being equal to it. With collected false, it reveals the child named exactly after the item.
    /// That child fades from alpha 0 to 1 in 60 steps of 1/60, one step per frame.
    /// </summary>
    private IEnumerator ActivateCollectedAnim(float delay, bool toHalf = false, bool collected = true)
    {
        yield return new WaitForSeconds((delay));

        // Needed when the coroutine runs before OnEnable has filled the cache.
        if (_myTransform == null)
            _myTransform = transform;
        
        for (int i = 0; i < _myTransform.childCount; i++)
        {
            Transform child = _myTransform.GetChild(i);
            if (collected)
            {
                // For Magnet, a child named exactly Magnet is skipped, while one whose name
                // contains Magnet plus more text is chosen.
                if (child.name.IndexOf(currentItem.ToString()) == -1 ||
                    child.name == currentItem.ToString())
                    continue;
            }
            else
            {
                if (child.name != currentItem.ToString())
                    continue;
            }
            
            child.gameObject.SetActive(true);
            Image image = child.GetComponent<Image>();
            image.color = new Color(image.color.r, image.color.g, 
                image.color.b, 0);

            float a = 0;
            int count = 60;
            float step = 1f / count * 1f;
            for (int j = 0; j < count; j++)
            {
                a += step;
                image.color = new Color(image.color.r, image.color.g, 
                    image.color.b, a);
                // A zero-second wait resumes on a later frame, so the fade spans at least 60
                // frames.
                yield return new WaitForSeconds(0);
            }

            // Lowered once the fade finishes; if no child matches, the count taken when the
            // animation started is released after the loop instead.
            countOfAnimations--;
            yield break;
        }

        countOfAnimations--;
    }

    public void StartCollectedAnim(float delay, bool toHalf = false)
    {
        // The shared counter is raised before the coroutine starts, so it is already nonzero
        // during the delay.
        countOfAnimations++;
        _currentCollectedCoroutine = ActivateCollectedAnim(delay, toHalf);
        StartCoroutine(_currentCollectedCoroutine);
    }
    
     /// <summary>
     /// Starts two fades with the same delay: one reveals the exact item child, the other the
     /// collected variant. Each adds one to countOfAnimations.
     /// </summary>
     public  void StartSolutionAnim(float delay)
        {
            try
            {
              
            countOfAnimations++;
            _currentSolutionCoroutine = StartCoroutine(ActivateCollectedAnim(delay, true, false));
            StartCollectedAnim(delay, true);    
        }
        catch (Exception)
        {
            
        }
         }
}
