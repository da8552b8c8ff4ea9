/*
 * Six event names, each paired by suffix with one static data dictionary shared by all callers.
 * Reset empties all six in place, so every reference to a dictionary stays valid and only the
 * entries are dropped.
 */
using System.Collections.Generic;

// The analytics events' names and the data GameManager fills before each one is sent.
public static class CustomEventManager
{
	public const string EVENT_NAME_GAME_START = "gameStart";
	public const string EVENT_NAME_GAME_SETTING = "gameSetting";
	public const string EVENT_NAME_MATCH_START = "matchStart";
	public const string EVENT_NAME_MATCH_SUMMARY = "matchSummary";
	public const string EVENT_NAME_KING_DEATH = "kingDeath";
	public const string EVENT_NAME_GAME_SESSION = "gameSession";

	public static Dictionary<string, object> EVENT_GAME_START = new Dictionary<string, object>();
	public static Dictionary<string, object> EVENT_GAME_SETTING = new Dictionary<string, object>();
	public static Dictionary<string, object> EVENT_MATCH_START = new Dictionary<string, object>();
	public static Dictionary<string, object> EVENT_MATCH_SUMMARY = new Dictionary<string, object>();
	public static Dictionary<string, object> EVENT_KING_DEATH = new Dictionary<string, object>();
	public static Dictionary<string, object> EVENT_GAME_SESSION = new Dictionary<string, object>();

	/// <summary>
	/// Clears only the entries; the six dictionary objects are kept.
	/// </summary>
	public static void Reset()
	{
		EVENT_GAME_START.Clear();
		EVENT_GAME_SETTING.Clear();
		EVENT_MATCH_START.Clear();
		EVENT_MATCH_SUMMARY.Clear();
		EVENT_KING_DEATH.Clear();
		EVENT_GAME_SESSION.Clear();
	}
}
