/*
 * Static front end for game audio. Named sound events from the Action enum are matched by
 * reflection to the same-named AudioAction field on the AudioActionManager asset, then cloned and
 * invoked. The remaining members forward clip playback, pause, stop and the enable flags to the
 * AudioManager singleton, aliased as Sound. The link to the asset is the enum member's name, not
 * its number, so a member and its field must be renamed together.
 */
using UnityEngine;
using Lorvizo.Audio;
using Sound = Lorvizo.Audio.AudioManager;
using System;
using System.Reflection;

public static class Audio
{
	/// <summary>
	/// Explicit values at 100, 108, 112, 163 and 167 leave gaps in the numbering. Lookup ignores
	/// the numbers and compares only names, so a member with no same-named field resolves to null.
	/// </summary>
	public enum Action
	{
		None = 0,
		OnMainMenuMusic = 100,
		OnStartComixMusic,
		OnGarageMusic,
		OnPreloadMusic,
		OnGamePlayMusic,

		OnClick,
		OnClickExit,
		OnBuyItem = 108,
		OnUpgradeCar,
		OnBuyClothing,
		OnStartGame = 112,
		OnStartRace,

		OnUseBerzerk,
		OnStartBerzerk,
		OnUseHealth,
		OnCollectCoin,
		OnLaunchRocket,
		OnShootGun1,
		OnShootGun2,
		OnShootGun3,
		OnShootGun4,
		OnShootGun5,
		OnShootGun0,
		OnShootEnemyGun1,
		OnShootEnemyGun2,
		OnShootEnemyGun3,
		OnShootEnemyGun4,
		OnBulletRicochet,
		OnRocketExplosion,
		OnBombExplosion,
		OnDestroyWood,
		OnDestroyWall,
		OnDestroySpaceship,
		OnDestroyEnemy,
		OnDestroyAlien,
		OnDestroyAlienRabbit,
		OnDestroyUFO,
		OnDestroyBoss,
		OnDestroyCar,
		OnFallBob,
		OnBobJump,
		OnCarJump,
		OnCarLanding,
		OnBobShout,
		OnBestResult,
		OnMissionFailed,
		OnScoreCount,
		OnTakeAchievement,
		OnUseRevive,
		OnStartRevive,
		OnReloadGun,
		OnReloadRocket,
		OnSpinFortuneWheel,
		OnFortuneWin,
		OnFortuneGame,
		OnFortuneScore,
		OnFlaffyEatCandy,
		OnCandy_Pickup,
		OnFuelPurchase,
		OnUpgradeGun,
		OnResetProgress = 163,
		OnFlaffyClick,
		OnFlaffyResult,
		OnPopBalloon = 167,
		OnPressSpin,
		OnBossGun1,
		OnDestroyGlass,
		OnDestroyMetal,
		OnDestroyGarbage,
		OnMailOpen,
		OnChooseLetter,
		OnMessageSent,
		OnFortuneCoins,
		OnBobKillBoss,
		OnBikeStart,
		OnJetStart,
		OnJetJump,
		OnGamePlayMusic2,
		OnGamePlayMusic3,
		OnGamePlayMusic4,
		OnBuyMagnet,
		OnBuyTurbo,
		OnBuyTripleRockets,
		OnGamePlayBoosters,

		PlayStorm,
		OnGamePlayBoostersBerserk,

		OnPlayGameMan,
		OnSlotClickGameMan,
		OnCollectionGameMan,
		OnCoinsGameMan,
		OnCloseGameMan,
		OnLoseGameMan,
		OnBlockGameMan,
		OnBuyGameMan,
		OnShopDeniedGameMan,
		OnMusicGameMan,

		OnAlarm,
		OnHiddenScore,
		OnShieldOpen
	}

	/// <summary>
	/// Returns null both for None and when no field matches. Otherwise it invokes the clone and
	/// returns it, so the caller can keep hold of that instance.
	/// </summary>
	public static AudioAction PlayAction (Action action)
	{
		if (action == Action.None)
		{
			return null;
		}

		AudioAction audioAc = GetAction (action);
		if (audioAc != null)
		{
			audioAc.InvokeAction ();
		}
		return audioAc;
	}

	public static AudioAction GetAction (Action action)
	{
		AudioAction audioAc = null;
		// Instance fields of any visibility are searched; the static singleton field is left out
		// because Static is not in the flags.
		BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
		FieldInfo[] dynFields = AudioActionManager.Instance.GetType ().GetFields (flags);

		// The field list is fetched by reflection on every call and scanned in order with an
		// exact, case-sensitive match, e.g. Action.OnClick matches only a field named OnClick.
		foreach (FieldInfo fi in dynFields)
		{
			if (fi.Name.Equals (action.ToString ()))
			{
				// The stored field is not handed out directly; the result of calling Clone on it
				// is returned.
				audioAc = (fi.GetValue (AudioActionManager.Instance) as AudioAction).Clone ();
				break;
			}
		}
		return audioAc;
	}



	public static float soundVolume
	{
		get { return Sound.instance.soundVolume; }
	}

	public static bool pausedBackground
	{
		get { return Sound.instance.pausedBackground; }
	}

	public static bool paused
	{
		get { return Sound.instance.paused; }
	}

	public static bool soundEnabled
	{
		get { return Sound.instance.soundEnabled; }
		set { Sound.instance.soundEnabled = value; }
	}

	public static bool musicEnabled
	{
		get { return Sound.instance.musicEnabled; }
		set { Sound.instance.musicEnabled = value; }
	}

	public static bool isBackgroundMusicPlaying
	{
		get { return Sound.instance.isBackgroundMusicPlaying; }
	}


	/// <summary>
	/// Uses the manager's current sound volume, while the background-music overloads below use
	/// musicVolume.
	/// </summary>
	public static AudioSource PlayClip (AudioClip clip)
	{
		return Sound.instance.Play (clip, Sound.instance.soundVolume);
	}

	public static AudioSource PlayClip (AudioClip clip, float volume)
	{
		return Sound.instance.Play (clip, volume);
	}

	public static AudioSource PlayClip (AudioClip clip, float volume, bool loop, bool async = false)
	{
		return Sound.instance.Play (clip, volume, loop);
	}

	/// <summary>
	/// Random.Range with int arguments excludes the upper bound, so three clips give an index of 0,
	/// 1 or 2; at least one clip must be passed.
	/// </summary>
	public static AudioSource PlayRandom (params AudioClip[] clips)
	{
		return PlayClip (clips [UnityEngine.Random.Range (0, clips.Length)]);
	}

	public static AudioSource PlayBackgroundMusic (AudioClip clip)
	{
		return Sound.instance.PlayBackgroundMusic (clip, Sound.instance.musicVolume);
	}

	public static AudioSource PlayBackgroundMusic (AudioClip clip, float volume, bool loop = true)
	{
		return Sound.instance.PlayBackgroundMusic (clip, volume, loop);
	}

	public static AudioSource PlayBackgroundMusicRandom (params AudioClip[] clips)
	{
		return PlayBackgroundMusic (clips [UnityEngine.Random.Range (0, clips.Length)]);
	}

	/// <summary>
	/// Pause, Resume and Stop act on the manager as a whole, while the BackgroundMusic variants
	/// target only the music.
	/// </summary>
	public static void Pause ()
	{
		Sound.instance.Pause ();
	}

	public static void Resume ()
	{
		Sound.instance.Resume ();
	}

	public static void Stop ()
	{
		Sound.instance.Stop ();
	}

	public static void PauseBackgroundMusic ()
	{
		Sound.instance.PauseBackgroundMusic ();
	}

	public static void ResumeBackgroundMusic ()
	{
		Sound.instance.ResumeBackgroundMusic ();
	}

	public static void StopBackgroundMusic ()
	{
		Sound.instance.StopBackgroundMusic ();
	}
}
