/*
 * Runs the gun shop screen: it pages a window of five slots over seven gun types, sends each
 * slot's type to OfficeGunsView, and handles the buy, equip, unequip and description clicks that
 * the slot containers forward. Purchases spend keys or currency and write owned and equipped guns
 * into Progress. Init must run before the paging and description methods, because they use the
 * view it stores and the slot indexes it fills.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

public class OfficeGunsModel : MonoBehaviour{

	private OfficeGunsView _view;
	
	public class ShopData{
		/// <summary>
		/// Filled from the shopData XML resource by GetShopData.
		/// </summary>
		public int[] guns = new int[7];
	}

	ShopData _shopData;

	int _countOfItems = 5;
	int _countOfTypes = 7;

	/// <summary>
	/// Holds the gun list index shown in each of the five slots; Init fills it with 0 to 4.
	/// </summary>
	List<int> _indexes = new List<int>();

	public static System.Action OnSomethingClick = delegate{};

	public static ShopData GetShopData(){
		var asset = Resources.Load("shopData") as TextAsset;
		var data = XML.Deserialize<ShopData>(asset.text);  
		return data;
	}


	/// <summary>
	/// Subscriptions are paired with OnDisable so a disabled shop stops receiving resets and
	/// clicks.
	/// </summary>
	void OnEnable(){
		InterfaceControllersView.OnReset += OnReset;
		OnSomethingClick += ClearDescriptionsAndPreviews;
	}

	void OnReset(){
		ChangeIndexes(0);
	}

	void OnDisable(){
		InterfaceControllersView.OnReset -= OnReset;
		OnSomethingClick -= ClearDescriptionsAndPreviews;
	}

	public void Init(OfficeGunsView view){
		_view = view;

		// _indexes must be filled before ChangeIndexes, which reads every slot entry.
		for(int i=0; i<_countOfItems; i++){
			_indexes.Add(i);
		}

		_shopData = GetShopData();
		ChangeIndexes(0);


		ChangeGun( Progress.Player.activeBobGun );

		CheckForScroll();
	}

	public void OnButtonNextClick(){
		if(InterfacesScroller.ButtonClickIsBlocked())
			return;
		Audio.PlayAction(Audio.Action.OnClick);
		ChangeIndexes(1);
	}

	public void OnButtonPreviousClick(){
		if(InterfacesScroller.ButtonClickIsBlocked())
			return;
		Audio.PlayAction(Audio.Action.OnClick);
		ChangeIndexes(-1);
	}

	/// <summary>
	/// Shifts every slot by difference and wraps over the seven types, then redraws. For example,
	/// slots 2,3,4,5,6 moved by +1 become 3,4,5,6,0. The wrap checks only -1 and 7, so steps of -1,
	/// 0 or +1 stay in range.
	/// </summary>
	public void ChangeIndexes(int difference){
		for(int i=0; i<_countOfItems; i++){
			_indexes[i] += difference;
			if(_indexes[i] == -1){
				_indexes[i] = _countOfTypes-1;
			}
			if(_indexes[i] == _countOfTypes){
				_indexes[i] = 0;
			}
		}
		for(int i=0; i<_countOfItems; i++){
			var type = ShopManager.instance.guns[_indexes[i]].name;
			_view.SetItem(i, type);
		}
		CheckForScroll();
	}

	/// <summary>
	/// Tells the view whether the first type (index 0) or the last type (index 6) is among the
	/// visible slots.
	/// </summary>
	public void CheckForScroll(){
		bool zero = false;
		bool end = false;
		for(int i=0; i<_countOfItems; i++){
			if(_indexes[i] == 0){
				zero = true;
			}
			if(_indexes[i] == _countOfTypes-1){
				end = true;
			}
		}
		_view.SetScrollButtons(zero, end);
	}

	void ChangeGun(string type = ""){
		// An empty type falls back to the shop's starting gun. ChangeIndexes(0) redraws the slots
		// without moving them, so their equip state is refreshed.
		Progress.Player.activeBobGun = type == string.Empty ? ShopManager.instance.startingGun : type;
		ChangeIndexes(0);
		_view.SetBobGun(Progress.Player.activeBobGun, false);
	}

	public void OnButtonUnequipClick(string type){
		if(InterfacesScroller.ButtonClickIsBlocked())
			return;
		Audio.PlayAction(Audio.Action.OnClick);

		Progress.Player.activeGun = -1;
		ChangeGun();
	}

	public void OnButtonEquipClick(string type){
		if(InterfacesScroller.ButtonClickIsBlocked())
			return;
		Audio.PlayAction(Audio.Action.OnClick);

		Progress.Player.activeBobGun = type;
		// activeGun becomes the type's position in this fixed list, or -1 if the name is not in
		// it.
		string[] list = new string[]{ "Rambow", "Blaster", "Shotgun", "Scuzi", "MP3", "Oneshot", "Peacesmacker" };
		int index = Array.IndexOf(list, type);
		Progress.Player.activeGun = index;
		ChangeGun(type);
	}

	void OnSomethingBought(){
	}

	public void OnButtonBuyClick(OfficeGunContainer container, string type){
		if(InterfacesScroller.ButtonClickIsBlocked())
			return;
		var gunPrice = ShopManager.instance.guns.Find( delegate(ShopManager.Item item){return item.name == type;} ).price;
		bool canBuyWithKeys=false;
		ShopManager.Item gun=  ShopManager.instance.guns.Find( delegate(ShopManager.Item item){return item.name == type;} );
		// Each key kind is checked and spent separately, so a gun meeting both requirements costs
		// both silver and golden keys. Keys are spent before the currency check, but any key
		// payment skips that check.
		if(gun.silverKeysToOpen!=0 && Progress.game.silverKeys>=gun.silverKeysToOpen)
		{
			Progress.game.silverKeys-=gun.silverKeysToOpen;
			canBuyWithKeys=true;
		}
		if(gun.goldenKeysToOpen!=0 && Progress.game.goldenKeys>=gun.goldenKeysToOpen)
		{
			Progress.game.goldenKeys-=gun.goldenKeysToOpen;
			canBuyWithKeys=true;
		}
		
		if(!canBuyWithKeys && Progress.game.currency < gunPrice){
			Audio.PlayAction(Audio.Action.OnClick);
			InterfaceControllersView.OnNotEnoughtCurrencyAct();
			return;
		}
		if (type=="Rambow")
			Progress.achievements.Archer.IncreaseCounter(1);

		// Currency is charged only when no keys paid for the gun.
		if(!canBuyWithKeys)
		Progress.game.currency -= gunPrice;
		Progress.Player.boughtGuns[type] = true;
		Audio.PlayAction(Audio.Action.OnUpgradeGun);
		Progress.Player.activeBobGun = type;
	    
		Lorvizo.Analytics.AnalyticsManager.Log_Event("guns", "bought", type, -1);

		if(InterfaceControllersView.OnCurrencyChangedAct != null)
			InterfaceControllersView.OnCurrencyChangedAct();

		OnSomethingBought();

		ChangeGun( type );
		container.ShowUpgradeAnim();
		
		// Only the first of the three achievement slots that holds this achievement gets its
		// counter raised.
		if(Progress.achievements.CurrentAchName1==AchievementsNew_Config.instance.Achievs[(int)AchievementsNew_Config.AchievType._15coinshom].Name)
		{
			Progress.achievements.CounterAch1++;
		}
		else if(Progress.achievements.CurrentAchName2==AchievementsNew_Config.instance.Achievs[(int)AchievementsNew_Config.AchievType._15coinshom].Name)
		{
			Progress.achievements.CounterAch2++;
		}
		else if(Progress.achievements.CurrentAchName3==AchievementsNew_Config.instance.Achievs[(int)AchievementsNew_Config.AchievType._15coinshom].Name)
		{
			Progress.achievements.CounterAch3++;
		}
	}

	public void SetGunPrice(OfficeGunContainer container, string type){
		var gunPrice = ShopManager.instance.guns.Find( delegate(ShopManager.Item item){return item.name == type;} ).price;
		container.SetItemPrice(gunPrice);
	}
	
	public void ResetGunPreview() {
		_view.SetBobGun( Progress.Player.activeBobGun, false );
	}
	
	public void ClearDescriptionsAndPreviews() {
		ResetGunPreview();
		HideAllDescriptions();
	}

	/// <summary>
	/// With the default exclude of -1 no slot matches, so every description is hidden.
	/// </summary>
	public void HideAllDescriptions(int exclude = -1){
		for(int i=0; i<_countOfItems; i++){
			_view.GetContainers()[i].descriptionPanel.SetActive(i == exclude);
		}
	}
	
	public void OnButtonDescriptionClick(OfficeGunContainer container, string type) {
		Audio.PlayAction(Audio.Action.OnClick);
		// Maps the type to its gun list index, then to the slot showing it.
		int indexInList = ShopManager.instance.guns.IndexOf( ShopManager.instance.guns.Find( delegate(ShopManager.Item gun){return gun.name == type;} ) );
		int indexInContainer = _indexes.IndexOf(indexInList);

		_view.ChangeDescription(container, type);

		ResetGunPreview();
		// The preview is shown only when this container's panel is active after ChangeDescription;
		// otherwise the method stops with the equipped gun restored.
		if( container.descriptionPanel.activeSelf ){
			HideAllDescriptions(indexInContainer);
		} else
			return;
		_view.SetBobGun( ShopManager.instance.guns[_indexes[indexInContainer]].name, true );
	}
}
