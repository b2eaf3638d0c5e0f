using UnityEngine;

// The game's state, shared by the menu and the levels
public class Global
{
	// Mission statuses, in rising order; a missing saved status loads as NOT_COMPLETED
	public const int LEVEL_STATUS_NOT_COMPLETED = 0;
	public const int LEVEL_STATUS_NO_STARS = 1;
	public const int LEVEL_STATUS_1_STAR = 2;
	public const int LEVEL_STATUS_2_STARS = 3;
	public const int LEVEL_STATUS_3_STARS = 4;

	// Index 0 is unused: missions run 1 to 12, as on the level grid
	public static int[] missionStatus = new int[13];
	public static float[] missionRecords = new float[13];
	public static int[] missionLevelID = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12 };

	// Portal data and user
	public static JSONObject data;
	public static FOGUser user = new FOGUser();
	public static Texture2D userAvatar;

	public static bool introPlayed = false;
	public static bool gameCompleted = false;
	public static bool gameCompletedScreenShown = false;

	private static int currentMission = 1;
	private static float carDamage = 0f;
	private static bool paused = false;
	private static InGameGUI inGameGUI;
	private static MissionController missionController;

	public static int GetMissionStatus(int id)
	{
		return missionStatus[id];
	}

	public static float GetMissionRecord(int id)
	{
		return missionRecords[id];
	}

	public static int GetLevelIDForMission(int id)
	{
		return missionLevelID[id];
	}

	// Stars earned by the mission's status, 0 to 3
	public static int GetMissionStarValue(int id)
	{
		return System.Math.Max(0, missionStatus[id] - LEVEL_STATUS_NO_STARS);
	}

	public static int GetCurrentMission()
	{
		return currentMission;
	}

	public static void SetCurrentMission(int id)
	{
		currentMission = id;
	}

	// Settings are applied, then saved in the player preferences
	public static float GetVolume()
	{
		return AudioListener.volume;
	}

	public static void SetVolume(float volume)
	{
		AudioListener.volume = volume;
		PlayerPrefs.SetFloat("volume", volume);
	}

	public static int GetQuality()
	{
		return QualitySettings.GetQualityLevel();
	}

	public static void SetQuality(int quality)
	{
		QualitySettings.SetQualityLevel(quality);
		PlayerPrefs.SetInt("quality", quality);
	}

	public static void SetCarDamage(float damage)
	{
		carDamage = damage;
		PlayerPrefs.SetFloat("carDamage", carDamage);
	}

	// Pausing stops game time
	public static void PauseGame(bool pause)
	{
		paused = pause;
		Time.timeScale = pause ? 0f : 1f;
	}

	public static bool IsPaused()
	{
		return paused;
	}

	public static void SetAudioEnabled(bool enabled)
	{
		AudioListener.pause = !enabled;
	}

	public static bool IsAudioEnabled()
	{
		return !AudioListener.pause;
	}

	public static void SetInGameGUI(InGameGUI gui)
	{
		inGameGUI = gui;
	}

	// The mission scripts reach the HUD here
	public static InGameGUI GetInGameGUI()
	{
		return inGameGUI;
	}

	public static void SetMissionController(MissionController controller)
	{
		missionController = controller;
	}

	public static MissionController GetMissionController()
	{
		return missionController;
	}

	// The level's minimap, null where the level has none
	public static GameObject GetMinimap()
	{
		return GameObject.Find("Minimap");
	}

	public static bool IsGameCompleted()
	{
		return gameCompleted;
	}

	public static bool IsEndScreenShown()
	{
		return gameCompletedScreenShown;
	}

	public static void SetEndScreenShown(bool shown)
	{
		gameCompletedScreenShown = shown;
	}
}
