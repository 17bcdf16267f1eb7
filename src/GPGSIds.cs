/*
 * Holds compile-time string identifiers for one leaderboard and a set of achievements, so callers
 * name them through constants instead of repeating the literals.
 */
using UnityEngine;

public static class GPGSIds
{
	/// <summary>
	/// Const strings are copied into each caller at compile time, so a changed value only takes
	/// effect in code that is rebuilt.
	/// </summary>
	public const string leaderboard_highscores = "LEADERBOARD_HIGHSCORES_ID";
	/// <summary>
	/// Achievement identifiers follow; each constant has its own distinct string, so no two
	/// achievements share an identifier.
	/// </summary>
	public const string achievement_archer = "ACHIEVEMENT_ARCHER_ID";
	public const string achievement_sniper = "ACHIEVEMENT_SNIPER_ID";
	public const string achievement_explorer = "ACHIEVEMENT_EXPLORER_ID";
	public const string achievement_decuman = "ACHIEVEMENT_DECUMAN_ID";
	public const string achievement_unstoppable = "ACHIEVEMENT_UNSTOPPABLE_ID";
	public const string achievement_valiant = "ACHIEVEMENT_VALIANT_ID";
	public const string achievement_master_of_socks = "ACHIEVEMENT_MASTER_OF_SOCKS_ID";
	public const string achievement_time_killer = "ACHIEVEMENT_TIME_KILLER_ID";
	public const string achievement_stylish = "ACHIEVEMENT_STYLISH_ID";
	public const string achievement_strongman = "ACHIEVEMENT_STRONGMAN_ID";
	public const string achievement_juggernaut = "ACHIEVEMENT_JUGGERNAUT_ID";
	public const string achievement_exterminator = "ACHIEVEMENT_EXTERMINATOR_ID";
	public const string achievement_magnat = "ACHIEVEMENT_MAGNAT_ID";
	public const string achievement_gameboy = "ACHIEVEMENT_GAMEBOY_ID";
	public const string achievement_social = "ACHIEVEMENT_SOCIAL_ID";
	public const string achievement_confectioner = "ACHIEVEMENT_CONFECTIONER_ID";
	public const string achievement_shooter = "ACHIEVEMENT_SHOOTER_ID";
	public const string achievement_mechanic = "ACHIEVEMENT_MECHANIC_ID";
	public const string achievement_venturous = "ACHIEVEMENT_VENTUROUS_ID";
	public const string achievement_crusher = "ACHIEVEMENT_CRUSHER_ID";
}
