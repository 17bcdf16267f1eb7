/*
 * Drives one slot on the level map. It shows only the objects listed under its current type, and
 * replaces "*" in four texts with the last digit of the type name. It also sets which buttons are
 * visible from the type's completion flag, then wires the choose and description buttons to a
 * MapModel. When the language changes, the placeholder replacement runs again for the stored type.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using SmartLocalization;

public class MapContainer : MonoBehaviour {
    [SerializeField]
    private Button _buttonChoose;
    [SerializeField]
    private GameObject _buttonComingSoon;
    [SerializeField]
    private GameObject _buttonLocked;
    [SerializeField]
    private Button _buttonDescription;
    [SerializeField]
    private GameObject _activeObject;

    [SerializeField]
    public GameObject description;

    public Text txtLe1;
    public Text txtLe2;
    public Text txtLe3;
    public Text txtLe4;
    private string value;
    private string txt;
    /// <summary>
    /// Set by SetItemType and read by CanRaceTheLevel, so SetupItem depends on SetItemType having
    /// run first.
    /// </summary>
    public string currentType = string.Empty;

    [System.Serializable]
    public class ItemType
    {
        [SerializeField]
        public string name = string.Empty;
        [SerializeField]
        public GameObject[] items = new GameObject[0];
        
    }

    public ItemType[] types;

    void OnEnable()
    {
        SettingsWindowModel.changeLanguage += UpdLangua;
    }

    void OnDisable()
    {
        SettingsWindowModel.changeLanguage -= UpdLangua;
    }

    void UpdLangua()
    {
        StartCoroutine(Loc(currentType));
    }

    public void SetItemType(string type)
    {
        currentType = type;
        for (int i = 0; i < types.Length; i++)
        {
            // Every ItemType whose name matches is shown and all others are hidden; if no name
            // matches, every item is hidden.
            var isActive = types[i].name == type;
            foreach (var item in types[i].items)
            {
                item.SetActive(isActive);
            }
        }
        StartCoroutine(Loc(type));
    }

    /// <summary>
    /// Waits five frames before reading the four texts, then fills their "*" placeholders.
    /// </summary>
    IEnumerator Loc(string type)
    {
        {
            yield return null;
        }
        {
            yield return null;
        }
        {
            yield return null;
        }

        {
            yield return null;
        }
        {
            yield return null;
        }

        var count = 0;
        // Only the final character is parsed: "Level3" gives 3, and "Level12" gives 2. A type that
        // is empty or ends in a non-digit throws here.
        count = int.Parse(type[type.Length-1].ToString());

        var my_text = txtLe1.text;
        // Replace has an effect only while the text still contains "*"; once filled, later runs
        // leave the text unchanged unless it is reset elsewhere.
        txtLe1.text = my_text.Replace("*", count.ToString());

        my_text = txtLe2.text;
        txtLe2.text = my_text.Replace("*", count.ToString());

        my_text = txtLe3.text;
        txtLe3.text = my_text.Replace("*", count.ToString());

        my_text = txtLe4.text;
        txtLe4.text = my_text.Replace("*", count.ToString());
    }

    public bool CanRaceTheLevel()
    {
        return Progress.game.gameLevels[currentType];
    }
   
    public void Update()
    {

    }
    /// <summary>
    /// Completion is read from currentType, not from the type argument. Not completed shows only
    /// the locked button; completed and not active shows the choose button; completed and active
    /// shows the active object. Coming-soon is always hidden.
    /// </summary>
    public void SetupItem(string type, bool isActive, MapModel model)
    {
        var isCompleted = CanRaceTheLevel();

        _buttonLocked.gameObject.SetActive(!isCompleted);
        _buttonChoose.gameObject.SetActive(isCompleted && !isActive);
        _activeObject.SetActive(!isCompleted ? false : isActive);
        _buttonComingSoon.gameObject.SetActive(false);

        if (isCompleted && !isActive)
        {
            // Clearing before adding stops repeated SetupItem calls from stacking handlers on the
            // same button.
            _buttonChoose.onClick.RemoveAllListeners();
            _buttonChoose.onClick.AddListener(() => { model.OnButtonChooseClick(this, type); });
        }

        _buttonDescription.onClick.RemoveAllListeners();
        _buttonDescription.onClick.AddListener(() => { model.OnButtonDescriptionClick(this, type); });
    }
}
