/*
 * Builds the Preloader scene by hand and drives it with EngineLoop's simulated time, clicks and
 * key presses. It checks which level loads, the fuel count, and what Progress saves and restores.
 * BuildPreloader adds a Game component, found by name in Progress's assembly, and then a root that
 * stays inactive while PreloaderModelView's private fields are injected. The root is activated
 * last. Tests that replace the test account or GameEnergy.Now put them back in finally blocks.
 */
using System;
using Lorvizo.Social;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	// J1 start and J2 the preloader's gift box, through the Preloader scene's objects; J4 fuel; the save.
	public class StartTests : EngineFixture
	{
		/// <summary>
		/// These handles are replaced on every BuildPreloader call, so after a restart they point
		/// at the new scene.
		/// </summary>
		PreloaderModelView view;
		Text percent;
		Button leave, box;

		void BuildPreloader()
		{
			new GameObject("Game").AddComponent(typeof(Progress).Assembly.GetType("Game"));
			var root = new GameObject("Preloader");
			root.SetActive(false);
			view = root.AddComponent<PreloaderModelView>();
			percent = Child<Text>(root, "Text");
			leave = Child<Button>(root, "Leave");
			box = Child<Button>(root, "Box");
			EngineLoop.SetField(view, "_preloaderBar", Child<Image>(root, "Bar"));
			EngineLoop.SetField(view, "_preloaderText", percent);
			// The bar takes one second to fill, and five more seconds pass before the automatic
			// exit. The timed tests below count on these values.
			EngineLoop.SetField(view, "_timeToLoad", 1f);
			EngineLoop.SetField(view, "_delayAfterFullLoad", 5f);
			EngineLoop.SetField(view, "_buttonLeaveScene", leave);
			EngineLoop.SetField(view, "_buttonBox", box);
			EngineLoop.SetField(view, "_aliensBlock", new GameObject("Aliens"));
			EngineLoop.SetField(view, "_buttonFacebookConnect", Child<Button>(root, "Connect"));
			EngineLoop.SetField(view, "_boxAnimation", Child<Animation>(root, "BoxAnim"));
			EngineLoop.SetField(view, "_boxMovementAnimation", Child<Animation>(root, "BoxMove"));
			root.SetActive(true);
		}

		static T Child<T>(GameObject parent, string name) where T : Component
		{
			var go = new GameObject(name);
			go.transform.SetParent(parent.transform, false);
			return go.AddComponent<T>();
		}

		[Fact]
		public void J1_PreloaderFillsItsBar_ATapLeavesForComicsThenForTheMap()
		{
			BuildPreloader();
			EngineLoop.Run(0.5f);
			// At half a second no level has loaded yet, so an empty name counts as still being on
			// the preloader.
			Assert.Equal("Preloader", Application.loadedLevelName == "" ? "Preloader" : Application.loadedLevelName);
			EngineLoop.Run(0.6f);
			// 0.5 plus 0.6 seconds passes the one-second fill, so the text reads full.
			Assert.Equal("100%", percent.text);
			leave.onClick.Invoke();
			// Comics have not been shown yet, so the tap goes to Comics.
			Assert.Equal("Comics", Application.loadedLevelName);

			// Once comics are marked as shown and saved, a restarted preloader sends the same tap
			// to Map.
			Progress.game.isComicsShowed = true;
			Progress.Save();
			EngineLoop.Reset();
			Progress.Load();
			BuildPreloader();
			EngineLoop.Run(1.1f);
			leave.onClick.Invoke();
			Assert.Equal("Map", Application.loadedLevelName);
		}

		[Fact]
		public void J1_WithoutATapThePreloaderLeavesAfterItsDelay_EscapeQuitsAndSaves()
		{
			BuildPreloader();
			// Three seconds is past the fill but short of the 1 + 5 second exit.
			EngineLoop.Run(3f);
			Assert.NotEqual("Comics", Application.loadedLevelName);
			Progress.game.candy = 7;
			// Escape saves before it asks to quit. The candy is then zeroed in memory, and Load
			// brings the saved 7 back.
			EngineLoop.PressKey(KeyCode.Escape);
			EngineLoop.Run(0.1f);
			Assert.True(EngineLoop.QuitRequested);
			Progress.game.candy = 0;
			Progress.Load();
			Assert.Equal(7, Progress.game.candy);
			// After the 3.1 seconds already run, 3.5 more makes 6.6 seconds, which is past 1 + 5,
			// so the view leaves on its own.
			EngineLoop.Run(3.5f);
			Assert.Equal("Comics", Application.loadedLevelName);
		}

		[Fact]
		public void J2_SocialLoginOpensTheGiftBoxOnceForThreeFuel()
		{
			// With a test account set, the box click counts as a successful login.
			FBLeaderboard.TestAccount = new FBUser { userID = "me", username = "Me" };
			try
			{
				SettingsWindowView.flag = false;
				int fuel = GameEnergy.GetEnergy;
				BuildPreloader();
				box.onClick.Invoke();
				EngineLoop.Run(0.5f);
				Assert.Equal(fuel + 3, GameEnergy.GetEnergy);
				Assert.True(Progress.game.isOpenBox);
				Assert.Equal("Comics", Application.loadedLevelName);

				// After the restart, the saved opened-box flag stops a second click from granting
				// fuel again.
				EngineLoop.Reset();
				BuildPreloader();
				box.onClick.Invoke();
				EngineLoop.Run(0.5f);
				Assert.Equal(fuel + 3, GameEnergy.GetEnergy);
			}
			finally
			{
				FBLeaderboard.TestAccount = null;
				FBLeaderboard.LogOut();
				SettingsWindowView.flag = false;
			}
		}

		[Fact]
		public void J2_AFailedLoginKeepsTheBoxClosedAndLetsThePlayerTryAgain()
		{
			// With no test account the login fails, so fuel and the box flag stay unchanged and
			// leaving still works.
			BuildPreloader();
			int fuel = GameEnergy.GetEnergy;
			box.onClick.Invoke();
			EngineLoop.Run(0.5f);
			Assert.Equal(fuel, GameEnergy.GetEnergy);
			Assert.False(Progress.game.isOpenBox);
			leave.onClick.Invoke();
			Assert.Equal("Comics", Application.loadedLevelName);
		}

		[Fact]
		public void J4_FuelIsSpentOnARace_RestoresOverTime_AndIsRefusedWhenEmpty()
		{
			var now = new DateTime(2026, 1, 1, 12, 0, 0, DateTimeKind.Utc);
			// The clock reads a captured local, so moving now forward advances fuel restore
			// without waiting.
			GameEnergy.Now = () => now;
			try
			{
				int max = GameEnergy.GetMaximum;
				Assert.Equal(max, GameEnergy.GetEnergy);
				for (int i = 0; i < max; i++)
					Assert.True(GameEnergy.GetFuelForRace());
				Assert.Equal(0, GameEnergy.GetEnergy);
				Assert.False(GameEnergy.GetFuelForRace());

				int period = (int)GameEnergy.GetRestoreTime;
				// At 61 seconds short of one restore period no fuel has come back, and the timer
				// shows 01:01 left.
				now = now.AddSeconds(period - 61);
				Assert.Equal(0, GameEnergy.GetEnergy);
				Assert.Equal("01:01", GameEnergy.NextFuelTimer);
				// This moves past the first period plus two more, which restores three units.
				now = now.AddSeconds(61 + 2 * period);
				Assert.Equal(3, GameEnergy.GetEnergy);

				Progress.Save();
				// Time that passes after saving is counted by Load, which refills up to max and
				// not beyond it.
				now = now.AddSeconds(10 * period);
				Progress.Load();
				Assert.Equal(max, GameEnergy.GetEnergy);
			}
			finally
			{
				GameEnergy.Now = () => DateTime.UtcNow;
			}
		}

		[Fact]
		public void SavedProgressSurvivesARestart_AndANewPlayerStartsFromTheShopData()
		{
			int coins = Progress.game.currency;
			Progress.game.currency = coins + 250;
			Progress.game.isComicsShowed = true;
			Progress.Save();
			EngineLoop.Reset();
			Progress.Load();
			Assert.Equal(coins + 250, Progress.game.currency);
			Assert.True(Progress.game.isComicsShowed);

			// With all prefs deleted, Load starts a new player with the original currency and the
			// shop's starting car.
			PlayerPrefs.DeleteAll();
			Progress.Load();
			Assert.Equal(coins, Progress.game.currency);
			Assert.Equal(ShopManager.instance.startingCar, Progress.game.activeBobCar);
		}
	}
}
