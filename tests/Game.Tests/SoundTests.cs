/*
 * Drives the Audio calls and the settings language window on the shared engine fixture, and judges
 * what is audible by the AudioSource components on AudioManager.instance that are playing. The
 * sound tests flip soundEnabled and musicEnabled, and use EngineLoop.Reset to show that the music
 * switch is kept across a restart. The language test builds the window by hand and fills its
 * private fields through EngineLoop.SetField. It then clicks the Russian choice and checks the
 * word lookup, the changeLanguage count and the button's visibility. Afterwards it restores
 * English.
 */
using System.Linq;
using Lorvizo.Audio;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	// J5: named sound events and music through Audio, with the switches the settings use; J6: texts in the chosen language.
	public class SoundTests : EngineFixture
	{
		/// <summary>
		/// Filters out idle sources, so an empty result means nothing can be heard.
		/// </summary>
		static AudioSource[] Playing()
		{
			return AudioManager.instance.GetComponents<AudioSource>().Where(s => s.isPlaying).ToArray();
		}

		[Fact]
		public void J5_ANamedSoundPlaysItsClip_UnlessSoundIsOff()
		{
			Assert.NotNull(Audio.PlayAction(Audio.Action.OnShieldOpen));
			Assert.Contains(Playing(), s => s.clip.name == "OnShieldOpen");
			// Action.None yields null instead of a source.
			Assert.Null(Audio.PlayAction(Audio.Action.None));

			// Turning sound off must also stop what is already playing, which here is the shield
			// clip from the line above.
			Audio.soundEnabled = false;
			Assert.Empty(Playing());
			Audio.PlayAction(Audio.Action.OnAlarm);
			Assert.Empty(Playing());
		}

		[Fact]
		public void J5_MusicSwitchesOffAndOn_AndTheSwitchSurvivesARestart()
		{
			Audio.PlayAction(Audio.Action.OnMainMenuMusic);
			Assert.True(Audio.isBackgroundMusicPlaying);
			Audio.musicEnabled = false;
			Assert.False(Audio.isBackgroundMusicPlaying);
			Audio.musicEnabled = true;
			Assert.True(Audio.isBackgroundMusicPlaying);

			Audio.musicEnabled = false;
			// The switch is set off before the reset, so the read after it shows that the value
			// was kept. Sound is not touched in this test and still reads as on.
			EngineLoop.Reset();
			Assert.False(Audio.musicEnabled);
			Audio.PlayAction(Audio.Action.OnMainMenuMusic);
			Assert.False(Audio.isBackgroundMusicPlaying);
			Assert.True(Audio.soundEnabled);
		}

		/// <summary>
		/// Gives each entry a choose button, a chosen marker and on and off texts, so the container
		/// has every reference it toggles.
		/// </summary>
		static SettingsLanguageContainer Language(Transform parent, string code)
		{
			var go = new GameObject(code);
			go.transform.SetParent(parent, false);
			var language = go.AddComponent<SettingsLanguageContainer>();
			language.currentLanguage = code;
			EngineLoop.SetField(language, "_buttonChooseLanguage", new GameObject("Choose").AddComponent<Button>());
			EngineLoop.SetField(language, "_objectLanguage", new GameObject("Chosen"));
			EngineLoop.SetField(language, "_textLanguageEnabled", new GameObject("On").AddComponent<Text>());
			EngineLoop.SetField(language, "_textLanguageDisabled", new GameObject("Off").AddComponent<Text>());
			return language;
		}

		[Fact]
		public void J6_ChoosingALanguageInTheSettingsChangesTheWords()
		{
			var root = new GameObject("settings");
			// The root stays inactive until all fields are injected, so the view's activation code
			// runs with its references in place.
			root.SetActive(false);
			var window = root.AddComponent<SettingsWindowView>();
			var en = Language(root.transform, "en");
			var ru = Language(root.transform, "ru");
			EngineLoop.SetField(window, "_root", root);
			EngineLoop.SetField(window, "_buttonClose", new GameObject("Close").AddComponent<Button>());
			EngineLoop.SetField(window, "_languages", new[] { en, ru });
			int changes = 0;
			SettingsWindowModel.changeLanguage += () => changes++;
			try
			{
				root.SetActive(true);
				Assert.Equal("FREE", LocalizationManagerSyveLix.instance.GetWord("FREE"));
				// The field is private, so the button is read back by reflection. It is active for
				// a language that is not current and inactive once chosen.
				var chooseRu = (Button)typeof(SettingsLanguageContainer).GetField("_buttonChooseLanguage", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(ru);
				Assert.True(chooseRu.gameObject.activeSelf);

				chooseRu.onClick.Invoke();
				Assert.Equal("ru", LanguageManager.Instance.CurrentLanguage);
				Assert.Equal("БЕСПЛАТНО", LocalizationManagerSyveLix.instance.GetWord("FREE"));
				Assert.Equal(1, changes);
				Assert.False(chooseRu.gameObject.activeSelf);
			}
			finally
			{
				// Clearing the static event keeps this test's handler from counting changes made
				// in later tests.
				SettingsWindowModel.changeLanguage = null;
				LanguageManager.Instance.ChangeLanguage("en");
			}
		}
	}
}
