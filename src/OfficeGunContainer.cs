/*
 * Drives one shop slot for a gun: it shows the art for one gun type, toggles the price, buy, equip
 * and unequip controls from the gun's owned and equipped state, and wires those buttons back to
 * the OfficeGunsModel that set up the slot. The model calls SetupItem and later answers with
 * SetItemPrice; the buy path also plays the upgrade animation through ShowUpgradeAnim.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class OfficeGunContainer : MonoBehaviour {

	[System.Serializable]
	public class ItemType {
		[SerializeField]
		public string name = string.Empty;
		[SerializeField]
		public GameObject[] items = new GameObject[0];
	}

	[SerializeField]
	public GameObject[] _goldStarsList;

	[SerializeField]
	private Button _buttonBuy;

	[SerializeField]
	private Button _buttonEquip;

	[SerializeField]
	private Button _buttonUnequip;

	[SerializeField]
	private Button _buttonInfo;

	[SerializeField]
	private Text _textPrice;

	[SerializeField]
	private GameObject _coinGameObject;

	[SerializeField]
	private GameObject _coinBuyGameObject;

	[SerializeField]
	private GameObject _boughtGunPanel;

	[SerializeField]
	private GameObject _equipedGunPanel;

	[SerializeField]
	public GameObject descriptionPanel;

	public ItemType[] types;

	public void ShowUpgradeAnim() {
		StartCoroutine(UpgradeAnimCoroutine());
	}

	/// <summary>
	/// Shows the animation object only while its clip runs, checking once per frame and hiding it
	/// after playback ends.
	/// </summary>
	IEnumerator UpgradeAnimCoroutine() {
		_upgradeAnimation.gameObject.SetActive(true);
		_upgradeAnimation.Play();
		while (_upgradeAnimation.isPlaying) {
			yield return 0;
		}
		_upgradeAnimation.gameObject.SetActive(false);
	}

	[SerializeField]
	private Animation _upgradeAnimation;

	public void SetItemType(string type){
		// Only the group whose name equals type stays visible; if no name matches, every group is
		// hidden.
		for(int i=0; i<types.Length; i++){
			bool active = types[i].name == type;
			foreach(var item in types[i].items){
				item.SetActive(active);
			}
		}
	}

	public void SetupItem( string type, bool isGunAvailable, bool isGunActive, OfficeGunsModel model ){
		ShopManager.Item item = ShopManager.instance.guns.Find( delegate(ShopManager.Item gun){return gun.name == type;} );
		bool isItemPremium = item != null && item.isPremium;

		// Listeners are cleared before adding, so calling SetupItem again for a new type does not
		// stack old handlers on the same button.
		_buttonInfo.onClick.RemoveAllListeners();
		_buttonInfo.onClick.AddListener( 
			() => { 
				model.OnButtonDescriptionClick(this, type); 
			});

		// Unowned guns show price and buy; owned but not equipped show equip; equipped guns show
		// unequip and the equipped panel. Premium items hide the coin icon.
		_textPrice.gameObject.SetActive(!isGunAvailable);
		_coinGameObject.gameObject.SetActive(!isItemPremium);

		if (_boughtGunPanel)
			_boughtGunPanel.gameObject.SetActive(isGunAvailable);
		if (_equipedGunPanel)
			_equipedGunPanel.gameObject.SetActive(isGunActive);
		_buttonUnequip.gameObject.SetActive(isGunActive);

		_buttonBuy.gameObject.SetActive(!isGunAvailable);
		_buttonEquip.gameObject.SetActive(isGunAvailable && !isGunActive);

		if( !isGunAvailable ){
			_coinBuyGameObject.SetActive(true);
			// if silver or golden keys unlocked
			if ((item.silverKeysToOpen!=0 && Progress.game.silverKeys>=item.silverKeysToOpen) ||
			    (item.goldenKeysToOpen!=0 && Progress.game.goldenKeys>=item.goldenKeysToOpen)) {
				_textPrice.text = "UNLOCK";
				_coinBuyGameObject.SetActive(false);
			} else {
				model.SetGunPrice(this, type);
			}
			_buttonBuy.onClick.RemoveAllListeners();
			_buttonBuy.onClick.AddListener( 
				() => { 
					model.OnButtonBuyClick(this, type); 
				});
		}
		else{
			_buttonEquip.onClick.RemoveAllListeners();
			_buttonEquip.onClick.AddListener( 
				() => { 
					model.OnButtonEquipClick(type); 
				});
		}

		if( isGunActive ){
			_buttonUnequip.onClick.RemoveAllListeners();
			_buttonUnequip.onClick.AddListener( 
				() => { 
					model.OnButtonUnequipClick(type); 
				});
		}
	}

	public void SetItemPrice(int price) {
		_textPrice.text = price.ToString();
	}




}
