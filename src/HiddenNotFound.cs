/*
 * Shows one collectible type's artwork and plays its appear, hide or collect animation clip.
 */
using System;
using UnityEngine;

public class HiddenNotFound : MonoBehaviour
{
    public Animation _animationController;
    public HiddenView _hiddenView;
    public HiddenItemType[] items;
    public static int objectsAreComing = 0;
    [Serializable]
    public class HiddenItemType
    {
        public string name;
        public GameObject[] items;
    }
    private string currentType;
    private float timeCounter;
    public float totalTime;
    private bool isInited = false;
    /// <summary>
    /// Activates only the objects listed under the entry whose name equals type and hides every
    /// other entry's objects; an unknown type hides them all.
    /// </summary>
    public void SetType(string type)
    {
        currentType = type;
        foreach (HiddenItemType hiddenItemType in items)
        {
            bool itemTypeActive = hiddenItemType.name == type;
            foreach (GameObject item in hiddenItemType.items)
            {
                item.SetActive(itemTypeActive);
            }
        }
    }

    private void OnDisable()
    {
        isInited = false;
    }

    public void Init(Vector3 startPosition, Vector3 endPosition, string type)
    {
    }

    private void Update()
    {
        if (!isInited)
            return;
    }

    private float _realTotalTime;

    /// <summary>
    /// Lowers the static objectsAreComing count by one, hides this object and tells the view that
    /// currentType's flight has ended.
    /// </summary>
    private void Destroy()
    {
        objectsAreComing--;
        gameObject.SetActive(false);
        _hiddenView.OnItemFlyCompleted(currentType);
    }

    /// <summary>
    /// reward selects the collect clips instead of the show/hide pair, and show chooses the in or
    /// out clip.
    /// </summary>
    public void StartAnimation(bool show = true, bool reward = false)
    {
        if(!reward)
        {
            _animationController.Play(show ? "show_item" : "hide_item");
        } else
        {
            _animationController.Play(show ? "itm_collectIn" : "itm_collectOut");
        }
    }
}
