using UnityEngine;

/// <summary>
/// The player's settings. They are read from PlayerPrefs when Game is first used, so a choice
/// saved by SaveGame survives a restart. Before any choice: touch mode, sensitivity 5, sound on.
/// </summary>
public static class Game
{
	public static bool useTilt;
	/// <summary>
	/// A whole number from 1 to 10.
	/// </summary>
	public static int tiltSensitivity;
	private static bool sound;

	static Game()
	{
		useTilt = PlayerPrefs.GetInt("useTilt", 0) == 1;
		tiltSensitivity = PlayerPrefs.GetInt("tiltSensitivity", 5);
		soundEnabled = PlayerPrefs.GetInt("soundEnabled", 1) == 1;
	}

	/// <summary>
	/// The game's audio follows this setting.
	/// </summary>
	public static bool soundEnabled
	{
		get
		{
			return sound;
		}
		set
		{
			sound = value;
			AudioListener.volume = value ? 1f : 0f;
		}
	}

	public static void SaveGame()
	{
		PlayerPrefs.SetInt("useTilt", useTilt ? 1 : 0);
		PlayerPrefs.SetInt("tiltSensitivity", tiltSensitivity);
		PlayerPrefs.SetInt("soundEnabled", soundEnabled ? 1 : 0);
		PlayerPrefs.Save();
	}
}
