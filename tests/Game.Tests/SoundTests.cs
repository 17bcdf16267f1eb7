using System.Linq;
using Lorvizo.Audio;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// J5: named sound events and music through Audio, with the switches the settings use.
	public class SoundTests : EngineFixture
	{
		static AudioSource[] Playing()
		{
			return AudioManager.instance.GetComponents<AudioSource>().Where(s => s.isPlaying).ToArray();
		}

		[Fact]
		public void J5_ANamedSoundPlaysItsClip_UnlessSoundIsOff()
		{
			Assert.NotNull(Audio.PlayAction(Audio.Action.OnShieldOpen));
			Assert.Contains(Playing(), s => s.clip.name == "OnShieldOpen");
			Assert.Null(Audio.PlayAction(Audio.Action.None));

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
			EngineLoop.Reset();
			Assert.False(Audio.musicEnabled);
			Audio.PlayAction(Audio.Action.OnMainMenuMusic);
			Assert.False(Audio.isBackgroundMusicPlaying);
			Assert.True(Audio.soundEnabled);
		}
	}
}
