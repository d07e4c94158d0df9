/*
 * Holds PlayerPrefs key names and thin typed helpers over PlayerPrefs.
 */
using UnityEngine;

public static class EnvConfig
{
	public const string ENABLE_ANALYTICS_PP = "CALLENEX_ANALYTICS_ENABLE";
    public const string CURRENT_SAVE_SLOT = "CALLENEX_CURRENT_SAVE_SLOT";
    public const string ACHIEVEMENTS_UNLOCKED_CACHE = "CALLENEX_ACHIEVEMENTS_UNLOCKED_CACHE";
    public const string QUEST_PANEL_VIEW_IS_SHORT_PREFIX = "CALLENEX_QUEST_PANEL_VIEW_MODE_PREFIX_";
	
    public static bool HasPP(string key) => 
		PlayerPrefs.HasKey(key);

	public static void SetPPBool(string key, bool value) =>
		PlayerPrefs.SetInt(key, value ? 1 : 0);

	/// <summary>
	/// Bools are stored as the int 1 or 0. A missing key reads as 0, so it returns false, and any
	/// stored value other than 1 also reads as false.
	/// </summary>
	public static bool GetPPBool(string key) => PlayerPrefs.GetInt(key) == 1;
	/// <summary>
	/// A missing key returns an empty string.
	/// </summary>
	public static string GetPPString(string key) => PlayerPrefs.GetString(key);
	public static void SetPPString(string key, string value) => PlayerPrefs.SetString(key, value);

    /// <summary>
    /// A missing key returns 0.
    /// </summary>
    public static int GetPPInt(string key) => PlayerPrefs.GetInt(key);
    public static void SetPPInt(string key, int value) => PlayerPrefs.SetInt(key, value);
}
