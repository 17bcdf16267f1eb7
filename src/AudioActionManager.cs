/*
 * ScriptableObject holding one AudioAction per sound event, served as a lazily loaded singleton.
 * Audio.GetAction reads these fields by reflection and matches each field name against an
 * Audio.Action member name, so both lists must agree in spelling.
 */
using UnityEngine;

public class AudioActionManager : ScriptableObject
{
	/// <summary>
	/// Cache that is filled on the first Instance access and reused by every later call.
	/// </summary>
	private static AudioActionManager p_instance;
	public AudioAction OnMainMenuMusic,
	OnStartComixMusic,
	OnGarageMusic,
	OnPreloadMusic,
	OnGamePlayMusic,

	OnClick,
	OnClickExit,
	OnBuyItem,
	OnUpgradeCar,
	OnBuyClothing,
	OnStartGame,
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
	OnResetProgress,
	OnFlaffyClick,
	OnFlaffyResult,
	OnPopBalloon,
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
	OnShieldOpen;

	public static AudioActionManager Instance
	{
		get
		{
			if (p_instance == null)
			{
				// Loads the asset from a Resources folder at the path Audio/AudioActionManager;
				// the as cast yields null if the asset is missing or of another type.
				p_instance = Resources.Load ("Audio/AudioActionManager") as AudioActionManager;
				if (p_instance == null)
				{
					// Fallback so Instance never returns null. This fresh object is not the loaded
					// asset, so it carries none of the asset's configured actions.
					p_instance = CreateInstance<AudioActionManager> ();
				}
			}
			return p_instance;
		}
	}
}
