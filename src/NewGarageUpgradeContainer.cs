using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One upgrade slot of the garage: the upgrade's art, its bought level as stars, the price of the
/// next level, and the upgrade and info buttons. At the last level the slot shows the maximum
/// label and its upgrade button can no longer be pressed.
/// </summary>
public class NewGarageUpgradeContainer : MonoBehaviour
{
    [Serializable]
    public class ItemType
    {
        [SerializeField]
        public string name = string.Empty;
        [SerializeField]
        public GameObject[] items = new GameObject[0];
    }

    [SerializeField] public GameObject[] _goldStarsList;
    [SerializeField]
    public GameObject descriptionPanel;
    [SerializeField] public GameObject _coinGameObject;
    [SerializeField] public Button _buttonUpgrade;
    [SerializeField]
    public Button _buttonInfo;
    [SerializeField]
    public Text _textPrice;
    [SerializeField]
    public string _textMaximumPrice = "MAX";
    public ItemType[] types;

    [SerializeField] private Animation _upgradeAnimation;

    public NewGarageUpgradesModel.UpgradeType currentType;

    /// <summary>
    /// The type is an upgrade name from the shop list, spelled as in UpgradeType.
    /// </summary>
    public void SetItemType(string type)
    {
        currentType = (NewGarageUpgradesModel.UpgradeType)Enum.Parse(typeof(NewGarageUpgradesModel.UpgradeType), type);

        for (int i = 0; i < types.Length; i++)
        {
            var active = types[i].name == type;

            foreach (var item in types[i].items)
            {
                item.SetActive(active);
            }
        }
    }

    public void SetItemPrice(int price)
    {
        _textPrice.text = price.ToString();
        _coinGameObject.SetActive(true);
        _buttonUpgrade.interactable = true;
    }

    public void SetMaxPrice()
    {
        _textPrice.text = _textMaximumPrice;
        _coinGameObject.SetActive(false);
        _buttonUpgrade.interactable = false;
    }

    /// <summary>
    /// One gold star per bought level.
    /// </summary>
    public void SetProgress(int progress)
    {
        for (int i = 0; i < _goldStarsList.Length; i++)
        {
            _goldStarsList[i].SetActive(i < progress);
        }
    }

    public void ShowUpgradeAnim()
    {
        StartCoroutine(UpgradeAnimCoroutine());
    }

    /// <summary>
    /// Keeps the animation object active only while it plays, checking once per frame.
    /// </summary>
    IEnumerator UpgradeAnimCoroutine()
    {
        _upgradeAnimation.gameObject.SetActive(true);
        _upgradeAnimation.Play();

        while (_upgradeAnimation.isPlaying)
        {
            yield return 0;
        }

        _upgradeAnimation.gameObject.SetActive(false);
    }
}
