/*
 * Tests for the main menu scene that seed saved progress, portal data or global mission state.
 * They then load scene 0 through the GameTest helpers and drive it with frames, clicks, hovers,
 * slider moves and waits. Each test checks the recorded Drawn entries, the log text and the
 * resulting global settings and progress. The intro, fade, level selection, settings and credits
 * screens are covered in turn.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

// The main menu, scene 0
public class MenuTests : GameTest
{
	[Fact]
	public void PortalInitialisesOnceAndLogsAFailure()
	{
		Menu();
		Assert.Contains("FAIWULL", log.ToString());
		Assert.False(MainMenuController.oneTimeAPI);

		Host.Load(0);
		Host.Step("wait 0.1");
		// Splitting on the marker gives two parts only when it occurs exactly once, so reloading
		// scene 0 must not log the failure again.
		Assert.Equal(2, log.ToString().Split("FAIWULL").Length);
	}

	[Fact]
	public void OfflineProgressLoadsFromPlayerPrefsKeepingMissionsWithoutAKey()
	{
		PlayerPrefs.SetFloat("volume", 0.5f);
		PlayerPrefs.SetInt("quality", 2);
		PlayerPrefs.SetInt("levelStatus_3", Global.LEVEL_STATUS_3_STARS);
		PlayerPrefs.SetFloat("levelTime_3", 95.5f);
		PlayerPrefs.SetInt("totalScore", 300);
		PlayerPrefs.SetInt("gameCompleted", 1);
		// Mission 5 gets a status in memory but no PlayerPrefs key, so the check on mission 5
		// below shows that loading leaves missions without a key untouched.
		Global.missionStatus[5] = Global.LEVEL_STATUS_1_STAR;

		Menu();

		Assert.Equal(0.5f, AudioListener.volume);
		Assert.Equal(2, QualitySettings.GetQualityLevel());
		Assert.Equal(Global.LEVEL_STATUS_3_STARS, Global.GetMissionStatus(3));
		Assert.Equal(95.5f, Global.GetMissionRecord(3));
		Assert.Equal(Global.LEVEL_STATUS_1_STAR, Global.GetMissionStatus(5));
		Assert.Equal(300, GlobalVars.score);
		Assert.True(Global.IsGameCompleted());
		Assert.True(Global.IsEndScreenShown());
	}

	[Fact]
	public void OnlineProgressLoadsFromThePortalWithDefaultsForAbsentKeys()
	{
		// A different local total score shows that the portal value of 120 wins over PlayerPrefs
		// once signed in.
		PlayerPrefs.SetInt("totalScore", 999);
		SignIn(50, "{\"volume\": 0.4, \"levelStatus_1\": 3, \"totalScore\": 120}");

		Assert.Contains("API Connected", log.ToString());
		Assert.Equal(0.4f, AudioListener.volume);
		// The portal data has no quality key, so the default is the highest level, the last index
		// of QualitySettings.names.
		Assert.Equal(QualitySettings.names.Length - 1, QualitySettings.GetQualityLevel());
		Assert.Equal(3, Global.GetMissionStatus(1));
		Assert.Equal(0, Global.GetMissionStatus(2));
		Assert.Equal(120, GlobalVars.score);
		Assert.False(Global.IsGameCompleted());
		Assert.Equal(7, Global.user.userId);
		Assert.Equal(50, Global.user.coins);
		Assert.True(Global.userAvatar);
	}

	[Fact]
	public void CheckForNullGivesTheDefaultForAbsentKeysAndReadsFlagsAsBools()
	{
		MainMenuController menu = Menu();
		// CheckForNull is a private instance method, so it is reached through reflection.
		MethodInfo check = typeof(MainMenuController).GetMethod("CheckForNull", BindingFlags.Instance | BindingFlags.NonPublic);
		JSONObject data = new JSONObject("{\"quality\": 2, \"gameCompleted\": true, \"flag\": 1}");

		Assert.Equal(4, check.Invoke(menu, new object[] { data, "absent", 4 }));
		Assert.Equal(false, check.Invoke(menu, new object[] { data, "absent", false }));
		// A present number comes back as a float, 2f, even when the default passed is the int 0.
		Assert.Equal(2f, check.Invoke(menu, new object[] { data, "quality", 0 }));
		Assert.Equal(true, check.Invoke(menu, new object[] { data, "gameCompleted", false }));
		// A numeric 1 read with a bool default gives false, so only a JSON true counts as true.
		Assert.Equal(false, check.Invoke(menu, new object[] { data, "flag", false }));
	}

	[Fact]
	public void IntroPlaysAloneOnTheFirstVisitAndFire1SkipsIt()
	{
		Host.Load(0);
		Host.Frame();
		Assert.Equal(new[] { "<intro>" }, Drawn);

		Host.Step("key Fire1");
		Assert.Contains("[Play Game]", Drawn);

		// A second load in the same test skips the intro and shows the menu at once.
		Host.Load(0);
		Host.Frame();
		Assert.DoesNotContain("<intro>", Drawn);
		Assert.Contains("[Play Game]", Drawn);
	}

	[Fact]
	public void MainMenuFadesInAndOpensLevelSelectionAndSettings()
	{
		Menu();
		// The fade texture starts almost opaque and is fully transparent after seven seconds.
		Assert.Contains("<fadeOutTexture> alpha 0.99", Drawn);
		Host.Step("wait 7");
		Assert.Contains("<fadeOutTexture> alpha 0.00", Drawn);

		Host.Step("click Play Game");
		Assert.Contains("Select Objective", Drawn);

		Global.SetVolume(0.3f);
		Global.SetQuality(4);
		Host.Step("click Back");
		Host.Step("click Settings");
		Assert.Contains("Settings", Drawn);
		Assert.Contains("slider 0.3", Drawn);
		// The settings sliders show the values already set through Global, not fixed defaults.
		Assert.Contains("slider 4", Drawn);

		// A scene with no click sound assigned still carries out the click
		Host.Load(0);
		((MainMenuController)GameObject.Find("Main Menu").GetComponent(typeof(MainMenuController))).clickSound = null;
		// Even with clickSound set to null, the click still opens level selection.
		Host.Step("click Play Game");
		Assert.Contains("Select Objective", Drawn);
	}

	[Fact]
	public void LevelSelectionLoadsAnOpenMissionBehindTheLoadingScreen()
	{
		GlobalVars.score = 250;
		Menu();
		Host.Step("click Play Game");
		Assert.Contains("Score: 250", Drawn);
		Assert.Contains("[12.] locked", Drawn);

		// Mission 1 has no status yet, so level 02 stays locked and the scene does not change.
		Host.Step("click 02.");
		Assert.Contains("Select Objective", Drawn);
		Assert.Equal(0, Application.loadedLevel);

		Host.Step("click Back");
		Assert.Contains("[Play Game]", Drawn);
		Host.Step("click Play Game");

		Global.missionStatus[1] = Global.LEVEL_STATUS_NO_STARS;
		Input.clicked = "02.";
		// Two frames run so the click is handled and the loading texture is drawn before the host
		// loads the requested level.
		Engine.RunFrame();
		Engine.RunFrame();
		Assert.Contains("<loadingTexture>", Drawn);
		Host.Load(Application.levelRequested);
		Assert.Equal(2, Global.GetCurrentMission());
		Assert.Equal(2, Application.loadedLevel);
	}

	[Fact]
	public void LevelButtonsAreStyledAndOpenedByStatus()
	{
		int[] statuses = { Global.LEVEL_STATUS_3_STARS, Global.LEVEL_STATUS_2_STARS, Global.LEVEL_STATUS_1_STAR, Global.LEVEL_STATUS_NO_STARS, Global.LEVEL_STATUS_NOT_COMPLETED };
		// Copying from index 1 gives missions 1 to 5 a status and leaves mission 6 locked.
		statuses.CopyTo(Global.missionStatus, 1);
		Menu();
		Host.Step("click Play Game");
		Assert.Equal(new[] { "[01.] 3 stars", "[02.] 2 stars", "[03.] 1 star", "[04.] no stars", "[05.] not completed", "[06.] locked" }, Drawn.GetRange(4, 6));

		Host.Step("hover 03.");
		Assert.Equal("1", Drawn[Drawn.IndexOf("[Back]") + 1]);
		Host.Step("hover 06.");
		// Hovering locked level 06 adds nothing after Back, while hovering 03 adds its star count.
		Assert.Equal("[Back]", Drawn[Drawn.Count - 2]);

		Host.Step("click 06.");
		Assert.Equal(0, Application.loadedLevel);
		Host.Step("click 05.");
		// A mission with the not-completed status still opens its level.
		Assert.Equal(5, Application.loadedLevel);
	}

	[Fact]
	public void SettingsApplyStoresBothAndCancelDiscards()
	{
		Menu();
		Host.Step("click Settings");
		Host.Step("slide 1 0.4");
		// A quality slider value of 2.6 is rounded to 3.
		Host.Step("slide 2 2.6");
		Assert.Contains("slider 3", Drawn);
		Host.Step("click Apply");
		Assert.Contains("[Play Game]", Drawn);
		Assert.Equal(0.4f, AudioListener.volume);
		Assert.Equal(3, QualitySettings.GetQualityLevel());
		Assert.Equal(0.4f, PlayerPrefs.GetFloat("volume"));
		Assert.Equal(3, PlayerPrefs.GetInt("quality"));

		Host.Step("click Settings");
		Host.Step("slide 1 0.9");
		Host.Step("click Cancel");
		Assert.Equal(0.4f, AudioListener.volume);
		Host.Step("click Settings");
		Assert.Contains("slider 0.4", Drawn);
	}

	[Fact]
	public void CreditsBackReturnsToTheMainMenu()
	{
		// Setting menuID to 3 switches the menu to the credits screen on the next frame.
		Menu().menuID = 3;
		Host.Frame();
		Assert.Contains("Credits", Drawn);
		Host.Step("click Back");
		Assert.Contains("[Play Game]", Drawn);
	}
}
