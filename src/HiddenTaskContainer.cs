/*
 * Drives one hidden-object task slot. SetType shows only the object groups whose name matches the
 * type and resets the slot to the not-found state. SetCompleted switches the slot to the found
 * state. While the slot is enabled, the description button toggles the description panel after the
 * view hides every description except the current item's.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HiddenTaskContainer : MonoBehaviour
{
	public HiddenView view;
    public GameObject foundObject;
    public GameObject notFoundObject;
    public GameObject descriptionPanel;
    public GameObject iconsPanel;
    public GameObject glowPanel;
    public Button buttonDescription;
    public TaskItem[] items;
    public TaskItem currentItem;

    [Header("Description")]
    public Text txt_find;
    public Text txt_sock;
    public Text txt_magnet;
    public Text txt_turbo;
    public Text txt_rockets;
    public Text txt_rewive;

    public Text txt_keySilver;
    public Text txt_keyGold;

    public Text txt_hat1;

    public Text txt_fuel;
    public Text txt_walet;
    public Text txt_pig;
    public Text txt_jar;

    [System.Serializable]
    public class TaskItem
    {
        public string name;
        public GameObject[] items;
    }

	private string value;

	private Dictionary<string,string> languageDatabase;
	
	private void Localization()
	{
		// Caches the localization manager's current language dictionary, and re-reads it on every
		// enable.
		languageDatabase = SmartLocalization.LocalizationManagerSyveLix.instance.currentlyLanguageDatabase;
	}

    public void OnEnable()
    {
        iconsPanel.SetActive(true);
        glowPanel.SetActive(true);
        buttonDescription.onClick.AddListener(OnDescriptionClick);
		Localization();
    }

    void OnDescriptionClick()
    {
        // Relies on currentItem, which SetType only sets when some group name matches the type.
        view.HideAllDescriptionsExcept(currentItem.name);
        descriptionPanel.SetActive(!descriptionPanel.activeSelf);
    }

    public void OnDisable()
    {
        // Removes the listener added in OnEnable, so re-enabling does not register the handler
        // twice.
        buttonDescription.onClick.RemoveAllListeners();
    }

    public void SetType(string type)
    { 
        // Deactivates every non-null object in all groups first, so afterwards only the matching
        // groups stay visible.
        foreach(var item in items)
        {
            foreach(var innerItem in item.items.Where(innerItem => innerItem != null))
            {
                innerItem.SetActive(false);
            }
        }

        foreach (var item in items)
        {
            // If several groups share the name, all of them show and the last one becomes
            // currentItem. If no group matches, nothing shows and currentItem keeps its old value.
            if (item.name != type)
                continue;
            currentItem = item;
            foreach (var innerItem in item.items.Where(innerItem => innerItem != null))
            {
                innerItem.SetActive(true);
            }
        }

        foundObject.SetActive(false);
        notFoundObject.SetActive(true);
        descriptionPanel.SetActive(false);
    }

    public void SetCompleted()
    {
        foundObject.SetActive(true);
        notFoundObject.SetActive(false);
        descriptionPanel.SetActive(false);
    }
}
