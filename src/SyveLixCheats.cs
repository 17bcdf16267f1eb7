/*
 * Builds an in-game developer menu out of modal dialogs whose buttons change race state, progress
 * data, energy, levels and notifications, and call Game Center and in-app purchase helpers.
 * CreateCheats makes one hidden host object and then calls Show, which either reopens the stored
 * main dialog or builds it and keeps its ID. The "InApp" button waits one frame in a coroutine and
 * then reopens or builds a second dialog the same way. The Energy, GameCenter and Levels submenus
 * are built fresh on every press and are never cached.
 */
using UnityEngine;
using System.Collections;
using Lorvizo.DebugModule;
using Lorvizo.InAppPurchases;
using Lorvizo.Social;
using UnityEngine.SceneManagement;

public class SyveLixCheats : MonoBehaviour {
		
	/// <summary>
	/// Single host instance; OnDestroy clears it so the next CreateCheats call builds a fresh
	/// object.
	/// </summary>
	private static SyveLixCheats pInstance;

	/// <summary>
	/// Holds -1 until the main dialog is first created; Show passes the stored ID to HasWindow to
	/// decide whether to reopen or rebuild.
	/// </summary>
	public int cheatsWindowID = -1;
	public int cheatsInApWindowID = -1;
	
	private ModalWindow _modal;
	
	/// <summary>
	/// The EventSystem and input modules on the new object let the dialog buttons receive mouse and
	/// touch input. Show runs on every call, so calling this again just reopens the menu.
	/// </summary>
	public static void CreateCheats(){	
		if (pInstance == null){
			pInstance = new GameObject("_cheats").AddComponent<SyveLixCheats>();
			pInstance.gameObject.AddComponent<UnityEngine.EventSystems.EventSystem>();
			pInstance.gameObject.AddComponent<UnityEngine.EventSystems.StandaloneInputModule>();
			pInstance.gameObject.AddComponent<UnityEngine.EventSystems.TouchInputModule>();
		}
		
		pInstance.Show();
	}
	
	void OnDestroy(){
		pInstance = null;
	}
	
	/// <summary>
	/// Fetches ModalWindow.instance lazily and keeps it once it is non-null; while it is null, each
	/// access asks again.
	/// </summary>
	public ModalWindow modal { get{if (_modal == null) _modal = ModalWindow.instance; return _modal;} }

	public void Show(){
		if (modal.HasWindow(cheatsWindowID))
		{
			modal.Show(cheatsWindowID);
		} else 
			//create dialog
		{
			cheatsWindowID = modal.Show("Some game cheats", new ButtonInfo[]{
					new ButtonInfo( "Test levels", () => {Application.LoadLevel("SelectTestLevelScene");}, -1),
					new ButtonInfo( "Die Car", () => {
							// These race cheats look up RaceLogic each time and do nothing outside
							// a scene that has one.
							RaceLogic logic = GameObject.FindObjectOfType<RaceLogic>();
							if (!logic) return;
							logic.car.IncreaseHealth(-100);
						}, -1),
					new ButtonInfo( "Die Bob", () => 
						{
							RaceLogic logic = GameObject.FindObjectOfType<RaceLogic>();
							if (!logic) return;
							// Writes the stored value directly and then calls HealthChanged so the
							// player reacts to the new value.
							logic.player.HealthModule._barrel.Value = -1;
							logic.player.HealthChanged();
						}, -1),
					new ButtonInfo( "enable Bob", () => 
						{
							RaceLogic logic = GameObject.FindObjectOfType<RaceLogic>();
							if (!logic) return;
							// Toggles the flag rather than only enabling it, so a second press
							// switches it back.
							logic.player.Enabled = !logic.player.Enabled;
						}, -1),
					new ButtonInfo( "Share", () => {FBLeaderboard.PostToFacebook("SSS");}, -1),
					new ButtonInfo( "InApp", () =>{ShowInApps();}, -1),
					new ButtonInfo( "Add 1 Candy", () =>
						{
							// The candy count changes even with no FortuneView present; the view
							// is only refreshed when one exists in the scene.
							Progress.game.candy++;
							FortuneView view = GameObject.FindObjectOfType<FortuneView>();
							if (view != null)
							{
								view.UpdateValues();
							}
						}, -1),
					new ButtonInfo( "Energy", () => {
							// Submenus are created anew on each press and their IDs are not
							// stored, unlike the main and in-app dialogs.
							modal.Show("Energy", new ButtonInfo("Show/Hide", () => {GameEnergy.showEnergy = !GameEnergy.showEnergy;}, -1),
								new ButtonInfo("Add 10 Fuel", () => {GameEnergy.AddFuel(10);}, -1),
								new ButtonInfo("Del 10 Fuel", () => {GameEnergy.AddFuel(-10);}, -1)
							);
						}, -1),
					new ButtonInfo( "Reset Achievements", () => {GameCenterWrapper.AchievementsReset();}, -1),
					new ButtonInfo( "ShowRateUsWindow", () => {RateUsManager.TryToRate(true);}, -1),
					new ButtonInfo( "Reset GameMan", () => {Progress.tutorial.isGameMan = false;}, -1),
					new ButtonInfo( "GameCenter", () => {
							modal.Show("GameCenter", new ButtonInfo("ShowLB", () => {GameCenterWrapper.LeaderboardHighscoresShow();}, -1),
								new ButtonInfo("ShowAchievements", () => {GameCenterWrapper.AchievementsShow();}, -1),
								new ButtonInfo("Init", () => {GameCenterWrapper.Init();}, -1),
								new ButtonInfo("SavesShow", () => {GameCenterWrapper.ShowCloudProgress();}, -1),
								new ButtonInfo("Save game", () => {GameCenterWrapper.SaveGameSave();}, -1),
								new ButtonInfo("Load game", () => {GameCenterWrapper.LoadGameSaves();}, -1)
							);
						}, -1),
					new ButtonInfo( "Levels", () => {
							modal.Show("Levels", new ButtonInfo("2", () => {
								// Each level button sets that level's flag and then notifies
								// MapModel so the map can pick up the change; "ALL" sets all three
								// flags before one notification.
								Progress.game.gameLevels["Level2"] = true;
								MapModel.OnCheatLevelsOpened();
							}, -1),
								new ButtonInfo("3", () => {
								Progress.game.gameLevels["Level3"] = true;
								MapModel.OnCheatLevelsOpened();
							}, -1),
								new ButtonInfo("4", () => {
								Progress.game.gameLevels["Level4"] = true;
								MapModel.OnCheatLevelsOpened();
							}, -1),
								new ButtonInfo("ALL", () => {
								Progress.game.gameLevels["Level2"] = true;
								Progress.game.gameLevels["Level3"] = true;
								Progress.game.gameLevels["Level4"] = true;
								MapModel.OnCheatLevelsOpened();
							}, -1)
							);
						}, -1),
					new ButtonInfo( "Local Notification in 5sec", () => {
							// Uses a delay of 5, matching the button label; the other arguments
							// are passed as they stand.
							LocalNotifications.ScheduleLocalNotification(3, "Test Local", "Test local notification", 5, true);
						}, -1)
				});
				modal.SetDialogLinesCount(cheatsWindowID, 4);
		}
	}

	/// <summary>
	/// Opens the in-app dialog through a coroutine rather than directly from the button callback.
	/// </summary>
	void ShowInApps()
	{
		StartCoroutine(WaitAndShowInApps());
	}

	IEnumerator WaitAndShowInApps()
	{
		// Waits one frame, so the in-app dialog is opened after the current button callback has
		// returned.
		yield return null;
		if (modal.HasWindow(cheatsInApWindowID))
			{
				modal.Show(cheatsInApWindowID);
			} else 
				//create dialog
				{
					// Each purchase passes an empty completion callback, so nothing in this menu
					// reacts when a purchase finishes.
					cheatsInApWindowID = modal.Show("In-app purchases", new ButtonInfo("CoinsPack1", () => { InAppManager.instance.Purchase (Purchase.CoinsPack1, () => {});  }, -1),
			                                           new ButtonInfo("CoinsPack2", () => { InAppManager.instance.Purchase (Purchase.CoinsPack2, () => {});  }, -1),
			                                           new ButtonInfo("CoinsPack3", () => { InAppManager.instance.Purchase (Purchase.CoinsPack3, () => {});  }, -1),
			                                           new ButtonInfo("CoinsPack4", () => { InAppManager.instance.Purchase (Purchase.CoinsPack4, () => {});  }, -1),
			                                           new ButtonInfo("SuperCar", () => { InAppManager.instance.Purchase (Purchase.SuperCar, () => {});  }, -1),
			                                           new ButtonInfo("UnlimitedFuel", () => { InAppManager.instance.Purchase (Purchase.UnlimitedFuel, () => {});  }, -1),
			                                           new ButtonInfo("Bike", () => { InAppManager.instance.Purchase (Purchase.Bike, () => {});  }, -1),
			                                           new ButtonInfo("Buggy", () => { InAppManager.instance.Purchase (Purchase.Buggy, () => {});  }, -1),
			                                           new ButtonInfo("Jetpack", () => { InAppManager.instance.Purchase (Purchase.Jetpack, () => {});  }, -1),
			                                           new ButtonInfo("SuperGun", () => { InAppManager.instance.Purchase (Purchase.SuperGun, () => {});  }, -1),
			                                           new ButtonInfo("Restore", () => { InAppManager.instance.RestorePurchases(l => {
																	// Restore shows one popup for each string in the
																	// returned list, each created with a 3f duration
																	// value; an empty list shows nothing.
																	foreach (string item in l)
																	{
																		PopUpWindow.instance.CreateDialogBox (item, 3f);
																	}
			              									}
			                                           ); }, -1)
			                                           );
				modal.SetDialogLinesCount(cheatsInApWindowID, 4);
			}
	}
}
