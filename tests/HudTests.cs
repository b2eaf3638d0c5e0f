/*
 * Tests the in-game HUD by loading a mission level through Host. Host builds a Player object with
 * Vehicle and PlayerControls, a Minimap camera, a MissionController with star times of 240, 180
 * and 120 seconds, and an InGameGUI whose art and clips are blank objects named after their
 * fields. Each test sets state on those objects or calls the HUD's public methods, runs frames,
 * and compares Engine.drawn, the lines the last frame's OnGUI calls drew. An input step in
 * Host.Step runs two frames, so a click is read in the first and its result shows in the second,
 * while "wait" runs the seconds divided by the 0.02 s frame. Private HUD state is read by
 * reflection through GameTest.Field.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The in-game HUD of a level scene, called as the mission scripts call it
public class HudTests : GameTest
{
	/// <summary>
	/// Finds the Player object that Host.Load creates; outside a mission level
	/// FindGameObjectWithTag returns null and the GetComponent call throws.
	/// </summary>
	static T Player<T>() where T : Component
	{
		return (T)GameObject.FindGameObjectWithTag("Player").GetComponent(typeof(T));
	}

	/// <summary>
	/// Matches by prefix because a texture drawn below full alpha carries an " alpha 0.50"-style
	/// suffix after its name.
	/// </summary>
	static bool Shows(string prefix)
	{
		return Drawn.Exists(line => line.StartsWith(prefix));
	}

	[Fact]
	public void SetUpRegistersTheHudWithSoundsOffUntilTheFirstUnpausedFrame()
	{
		// Load runs no frame, only the Awake that AddComponent sends, so these checks see the HUD
		// before any Start or OnGUI; its clips are named after its fields by Host.Inspect.
		Host.Load(1);
		InGameGUI hud = Global.GetInGameGUI();
		Assert.True(hud);
		Assert.True(AudioListener.pause);
		Assert.Equal("clickSound", Field<AudioSource>(hud, "clickAS").clip.name);
		Assert.Equal("objFailedSound", Field<AudioSource>(hud, "objFailedAS").clip.name);

		hud.ShowStartMessage("Mission 1", "Drive to the station");
		// The vehicle link is checked only after a frame has run Start; audio stays paused while
		// the start message shows.
		Host.Frame();
		Assert.True(AudioListener.pause);
		Assert.Same(GameObject.FindGameObjectWithTag("Player"), hud.vehicle);

		Host.Step("click Continue");
		Assert.False(AudioListener.pause);

		// A HUD with no clips assigned has no sources, and its notices and screens still work
		InGameGUI silent = (InGameGUI)new GameObject("Silent HUD").AddComponent(typeof(InGameGUI), c => typeof(InGameGUI).GetFields().Where(f => f.FieldType != typeof(AudioClip)).ToList().ForEach(f => f.SetValue(c, f.GetValue(hud))));
		// The silent HUD's fields are copied in the inspector callback, before its Awake, so its
		// clip fields stay null and its AudioSource fields test false.
		Assert.False(Field<AudioSource>(silent, "clickAS"));
		silent.CheckpointReached();
		silent.ObjectiveCompleted("Drop the passenger off");
		silent.ErrorMessage(enumErrorMessageType.Crash);
		// Captions compare exactly, so this reaches the failure screen's "Main Menu" and not a
		// lowercase "Main menu".
		Host.Step("click Main Menu");
		Assert.Equal(0, Application.loadedLevel);
	}

	[Fact]
	public void HudShowsMenuDamageSpeedGearAndTimeLeft()
	{
		InGameGUI hud = Level();
		Player<Vehicle>().currentSpeedMPH = 50;
		Player<Vehicle>().currentSpeed = 50;
		Player<Vehicle>().currentGear = 2;
		Player<PlayerControls>().damagePercentage = 35;
		Objective objective = (Objective)new GameObject("Objective").AddComponent(typeof(Objective));
		objective.hasTimeLimit = true;
		objective.timer = Time.fixedTime + 125.5f;
		hud.SetActiveObjective(objective);
		Host.Frame();
		// Gear index 2 shows as "3", damage 35 as "35", 50 mph turns the needle to -72, and a
		// limit 125.5 s ahead shows as 02:05 with the half second dropped.
		Assert.Equal(new[] { "[MENU]", "<damageMeterTexture>", "35", "<speedometerTexture>", "rotate -72", "<needleTexture>", "3", "<timeRemainingTexture>", "02:05" }, Drawn);

		Host.Step("click MENU");
		Assert.Contains("[Back to game]", Drawn);
	}

	/// <summary>
	/// The cases fit an angle of -228 + 3.12 per mph held between -228 and 51: 0.5 mph gives
	/// -226.44, 1 mph gives -224.88, 50 gives -72, and 100 would give 84 but is held at 51.
	/// </summary>
	[Theory]
	[InlineData(-10f, -10f, true, 0, "rotate -228", "R")]
	[InlineData(100f, 100f, false, 4, "rotate 51", "5")]
	[InlineData(0.5f, 0.5f, false, 2, "rotate -226.44", "0")]
	[InlineData(1f, -1f, false, 0, "rotate -224.88", "1")]
	public void NeedleIsHeldAtItsEndsAndTheGearIsLabelled(float mph, float speed, bool reverse, int gear, string needle, string label)
	{
		Level();
		Player<Vehicle>().currentSpeedMPH = mph;
		Player<Vehicle>().currentSpeed = speed;
		Player<Vehicle>().reverse = reverse;
		Player<Vehicle>().currentGear = gear;
		Host.Frame();
		// Indexes 4 and 6 are the rotate line and the gear label, in the order checked in
		// HudShowsMenuDamageSpeedGearAndTimeLeft.
		Assert.Equal(needle, Drawn[4]);
		Assert.Equal(label, Drawn[6]);
	}

	[Fact]
	public void PauseMenuStopsTheGameAndLeadsBackRestartOrToTheMenu()
	{
		InGameGUI hud = Level();
		// RunFrame clears Input.pressed, so Escape counts only in the first of the step's two
		// frames.
		Host.Step("key Escape");
		Assert.Equal(new[] { "<gamePausedTexture>", "<menuBackground256>", "[Back to game]", "[Restart level]", "[Main menu]" }, Drawn);
		Assert.Equal(0f, Time.timeScale);
		// While paused the minimap camera is off and game time is stopped.
		Assert.False(((Camera)Global.GetMinimap().GetComponent(typeof(Camera))).enabled);

		Host.Step("key Space");
		Assert.Contains("[MENU]", Drawn);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(((Camera)Global.GetMinimap().GetComponent(typeof(Camera))).enabled);

		// Engine.Focus sends OnApplicationFocus(false) to every behaviour, and losing focus opens
		// the pause menu.
		Host.Step("focus off");
		Assert.Contains("[Back to game]", Drawn);
		Host.Step("click Back to game");
		Assert.Contains("[MENU]", Drawn);

		Host.Step("key Escape");
		// Restart goes through Application.LoadLevel, which Host.Frame acts on after the frame, so
		// a new HUD replaces the old one.
		Host.Step("click Restart level");
		Assert.NotSame(hud, Global.GetInGameGUI());
		Assert.Equal(1, Application.loadedLevel);

		Host.Step("key Escape");
		Host.Step("click Main menu");
		Assert.Equal(0, Application.loadedLevel);
	}

	[Fact]
	public void EscapeIsIgnoredWhileAFailureResultOrStartMessageShows()
	{
		InGameGUI hud = Level();
		hud.ErrorMessage(enumErrorMessageType.Crash);
		Host.Step("key Escape");
		Assert.False(Field<bool>(hud, "showMenu"));

		// Each Level() call reloads the scene, so each case starts from a fresh HUD.
		hud = Level();
		hud.LevelCompleted(Global.LEVEL_STATUS_1_STAR, 0f, 100f);
		Host.Step("key Escape");
		Assert.False(Field<bool>(hud, "showMenu"));

		hud = Level();
		hud.ShowStartMessage("Mission 1", "Drive to the station");
		Host.Step("key Escape");
		Assert.False(Field<bool>(hud, "showMenu"));
	}

	[Fact]
	public void HeldTabSlidesTheObjectiveInAndReleaseSlidesItOut()
	{
		InGameGUI hud = Level();
		hud.SetObjectiveText("Pick up the passenger");
		// A held key stays in Input.held across frames, unlike "key"; "wait 0.3" runs round(0.3 /
		// 0.02) = 15 frames, enough for the panel to reach 0.
		Host.Step("hold Tab");
		Host.Step("wait 0.3");
		Assert.Equal(0, Field<int>(hud, "objGUICurrentPos"));
		Assert.Contains("<objDisplay>", Drawn);
		Assert.Contains("Pick up the passenger", Drawn);

		Host.Step("release Tab");
		Assert.Contains("<newObjectiveTexture>", Drawn);
		Host.Step("wait 0.3");
		Assert.DoesNotContain("<objDisplay>", Drawn);
		Assert.DoesNotContain("<newObjectiveTexture>", Drawn);
	}

	[Fact]
	public void ObjectivePanelEasesAndTurnsRoundFromWhereItIs()
	{
		InGameGUI hud = Level();
		Input.held.Add("Tab");
		// RunFrame is called directly to count single frames: -512 after the first and -307 after
		// six.
		Engine.RunFrame();
		Assert.Equal(-512, Field<int>(hud, "objGUICurrentPos"));
		for(int i = 0; i < 5; i++)
		{
			Engine.RunFrame();
		}
		Assert.Equal(-307, Field<int>(hud, "objGUICurrentPos"));

		Input.held.Clear();
		// After release the panel still moves in one frame, to -266, then back out to -307,
		// turning round from where it is.
		Engine.RunFrame();
		Assert.Equal(-266, Field<int>(hud, "objGUICurrentPos"));
		Engine.RunFrame();
		Assert.Equal(-307, Field<int>(hud, "objGUICurrentPos"));
	}

	[Fact]
	public void StartMessageShowsBestAndRecordToBeatAndContinueStartsTheLevel()
	{
		Global.missionStatus[1] = Global.LEVEL_STATUS_1_STAR;
		Global.missionRecords[1] = 95f;
		InGameGUI hud = Level();
		hud.ShowStartMessage("Mission 1", "Drive to the station");
		Host.Frame();
		// The first drawn line is left out; the best is 1 lit star of 3 at 95 s, and the record to
		// beat is the next status, 2 stars at levelTime2Stars 180 s, shown as 03:00.
		Assert.Equal(new[] { "Mission 1", "Drive to the station", "Objective records:", "Personal best:", "<starTexture>", "<starGrayTexture>", "<starGrayTexture>", "01:35", "Record to beat:", "<starTexture>", "<starTexture>", "<starGrayTexture>", "03:00", "[Continue]" }, Drawn.Skip(1));
		Assert.Equal(0f, Time.timeScale);

		Host.Step("click Continue");
		// Continue starts the mission timer, moving levelStartTime off -1.
		Assert.True(Global.GetMissionController().levelStartTime >= 0f);
		Assert.Contains("[MENU]", Drawn);
		Assert.Contains("<newObjectiveTexture>", Drawn);
	}

	/// <summary>
	/// The next status is one above the current one, from 1 star up and held at 3 stars; with no
	/// record yet the best reads N-A, and once 3 stars are held the time to beat reads N-A.
	/// </summary>
	[Theory]
	[InlineData(Global.LEVEL_STATUS_NOT_COMPLETED, Global.LEVEL_STATUS_1_STAR, "N-A", "04:00")]
	[InlineData(Global.LEVEL_STATUS_NO_STARS, Global.LEVEL_STATUS_1_STAR, "01:35", "04:00")]
	[InlineData(Global.LEVEL_STATUS_2_STARS, Global.LEVEL_STATUS_3_STARS, "01:35", "02:00")]
	[InlineData(Global.LEVEL_STATUS_3_STARS, Global.LEVEL_STATUS_3_STARS, "01:35", "N-A")]
	public void RecordToBeatFollowsTheMissionStatus(int status, int next, string best, string toBeat)
	{
		Global.missionStatus[1] = status;
		Global.missionRecords[1] = 95f;
		InGameGUI hud = Level();
		hud.ShowStartMessage("Mission 1", "Drive to the station");
		Assert.Equal(next, Field<int>(hud, "startMessageNextStatus"));
		Assert.Equal(best, Field<string>(hud, "startMessageBestTimeString"));
		Assert.Equal(toBeat, Field<string>(hud, "startMessageNextTimeString"));
	}

	[Fact]
	public void FailureOffersPayOrRepairToASignedInUserAndRestartOrMenu()
	{
		// Signs in user 7 with 50 coins; SignIn's closing wait of 5 frames lets the portal's
		// deferred answers arrive.
		SignIn(50);
		InGameGUI hud = Level();
		hud.ErrorMessage(enumErrorMessageType.Offence);
		Host.Frame();
		Assert.Equal(new[] { "<policemanTexture>", "<objFailedTexture>", "<menuBackground128>", "You broke the driving regulations!", "[Pay 20 Coins]", "[Restart Level]", "[Main Menu]" }, Drawn);
		Assert.Contains("objFailedSound", AudioSource.played);
		Host.Step("click Pay 20 Coins");
		Assert.Contains("[MENU]", Drawn);
		Assert.Contains("Coins not spend", log.ToString());

		Player<PlayerControls>().damagePercentage = 40;
		hud.ErrorMessage(enumErrorMessageType.Crash);
		// The Repair button clears the vehicle's damage from 40 to 0.
		Host.Step("click Repair 20 Coins");
		Assert.Contains("[MENU]", Drawn);
		Assert.Equal(0, Player<PlayerControls>().damagePercentage);

		hud.ErrorMessage(enumErrorMessageType.OffRoad);
		// Space on a failure screen restarts the level with a new HUD.
		Host.Step("key Space");
		Assert.NotSame(hud, Global.GetInGameGUI());

		Global.GetInGameGUI().ErrorMessage(enumErrorMessageType.Buoy);
		Host.Step("click Main Menu");
		Assert.Equal(0, Application.loadedLevel);
	}

	[Theory]
	[InlineData(enumErrorMessageType.Fail, "You've failed the objective!")]
	[InlineData(enumErrorMessageType.Crash, "You've caused an accident!")]
	[InlineData(enumErrorMessageType.OffRoad, "You drove off the road!")]
	[InlineData(enumErrorMessageType.Offence, "You broke the driving regulations!")]
	[InlineData(enumErrorMessageType.Buoy, "You've hit a cone!")]
	[InlineData(enumErrorMessageType.TimeOut, "You've ran out of time!")]
	[InlineData(enumErrorMessageType.Accident, "You've caused an accident!")]
	public void FailureShowsTheMessageOfTheFirstKind(enumErrorMessageType type, string message)
	{
		InGameGUI hud = Level();
		hud.ErrorMessage(type);
		// A second failure of another kind leaves the first message in place; Buoy pairs with
		// OffRoad so the two kinds always differ, and Crash and Accident share one text.
		hud.ErrorMessage(type == enumErrorMessageType.Buoy ? enumErrorMessageType.OffRoad : enumErrorMessageType.Buoy);
		Host.Frame();
		Assert.Contains(message, Drawn);
	}

	[Theory]
	[InlineData(0, 50, enumErrorMessageType.Offence, false)]
	[InlineData(7, 19, enumErrorMessageType.Offence, false)]
	[InlineData(7, 20, enumErrorMessageType.Offence, true)]
	[InlineData(0, 50, enumErrorMessageType.Crash, false)]
	[InlineData(7, 19, enumErrorMessageType.Crash, false)]
	[InlineData(7, 20, enumErrorMessageType.Crash, true)]
	[InlineData(7, 50, enumErrorMessageType.TimeOut, false)]
	public void PayOrRepairIsOfferedOnlyToASignedInUserWithEnoughCoins(int userId, int coins, enumErrorMessageType type, bool offered)
	{
		// User id 0 counts as nobody signed in; 20 coins is enough and 19 is not, and a TimeOut
		// offers neither button.
		FOG.API.user = new FOGUser { userId = userId, coins = coins };
		Global.user = FOG.API.user;
		Level().ErrorMessage(type);
		Host.Frame();
		Assert.Equal(offered, Shows("[Pay 20 Coins]") || Shows("[Repair 20 Coins]"));
	}

	[Fact]
	public void NoticesShowForTheirDurationsWithASoundAndFadeInTheLastSecond()
	{
		InGameGUI hud = Level();
		hud.CheckpointReached();
		Host.Frame();
		Assert.Contains("checkpointSound", AudioSource.played);
		Assert.Contains("<checkpointReachedTexture>", Drawn);
		Host.Step("wait 3.5");
		Assert.True(Shows("<checkpointReachedTexture> alpha 0.5"));
		Host.Step("wait 0.6");
		Assert.False(Shows("<checkpointReachedTexture>"));

		hud.ObjectiveCompleted("Drop the passenger off");
		Host.Frame();
		Assert.Contains("objCompletedSound", AudioSource.played);
		Assert.Contains("<objCompleteTexture>", Drawn);
		Host.Step("wait 4.1");
		Assert.False(Shows("<objCompleteTexture>"));
		Assert.Contains("<newObjectiveTexture>", Drawn);
		Assert.Contains("Drop the passenger off", Drawn);
		Host.Step("wait 5.5");
		Assert.DoesNotContain("<newObjectiveTexture>", Drawn);
	}

	[Fact]
	public void LevelResultShowsANewRecordOrBothTimesAndLeadsOn()
	{
		InGameGUI hud = Level();
		// The arguments are status, previous best and time: with a previous best of 0, 95 s is a
		// new record, shown with 2 lit stars of 3.
		hud.LevelCompleted(Global.LEVEL_STATUS_2_STARS, 0f, 95f);
		Host.Frame();
		Assert.Equal(new[] { "Congratulations, a new record!", "<starTexture>", "<starTexture>", "<starGrayTexture>", "Your new best time is:", "01:35", "[Next objective]", "[Replay]", "[Main menu]" }, Drawn.Skip(2));

		hud = Level();
		// A previous best of 90 s beats 95 s, so the result shows 01:35 as current and 01:30 as
		// best.
		hud.LevelCompleted(Global.LEVEL_STATUS_2_STARS, 90f, 95f);
		Host.Frame();
		Assert.Equal(new[] { "Sorry!", "You didn't break your record this time. Try again for a better result!", "Current time:", "Personal best:", "01:35", "01:30" }, Drawn.Skip(2).Take(6));

		// Next objective moves to mission 2, whose level id is 2.
		Host.Step("click Next objective");
		Assert.Equal(2, Global.GetCurrentMission());
		Assert.Equal(2, Application.loadedLevel);

		Global.GetInGameGUI().LevelCompleted(Global.LEVEL_STATUS_1_STAR, 0f, 95f);
		Host.Step("click Replay");
		Assert.Equal(2, Application.loadedLevel);
		Global.GetInGameGUI().LevelCompleted(Global.LEVEL_STATUS_1_STAR, 0f, 95f);
		Host.Step("click Main menu");
		Assert.Equal(0, Application.loadedLevel);
	}

	[Fact]
	public void ResultLeadsToTheGameCompletedScreenOnceAndNextOnlyBelowTheLastMission()
	{
		// gameCompleted is static, so it survives the level loads below.
		Global.gameCompleted = true;
		InGameGUI hud = Level(12);
		hud.LevelCompleted(Global.LEVEL_STATUS_3_STARS, 0f, 95f);
		// Continue leads to the end screen once and marks it shown; later completions of mission
		// 12, the last, show neither Continue nor Next objective, while mission 11 still has Next
		// objective.
		Host.Step("click Continue");
		Assert.Contains("<gameCompletedTexture>", Drawn);
		Assert.True(Global.IsEndScreenShown());

		hud = Level(12);
		hud.LevelCompleted(Global.LEVEL_STATUS_3_STARS, 0f, 95f);
		Host.Frame();
		Assert.DoesNotContain("[Continue]", Drawn);
		Assert.DoesNotContain("[Next objective]", Drawn);

		hud = Level(11);
		hud.LevelCompleted(Global.LEVEL_STATUS_3_STARS, 0f, 95f);
		Host.Frame();
		Assert.Contains("[Next objective]", Drawn);
	}

	[Fact]
	public void GameCompletedShowsThePictureTheAvatarAndMainMenu()
	{
		SignIn(50);
		Global.gameCompleted = true;
		InGameGUI hud = Level(12);
		hud.LevelCompleted(Global.LEVEL_STATUS_3_STARS, 0f, 95f);
		Host.Step("key Space");
		Assert.Equal(new[] { "<gameCompletedTexture>", "<avatar>", "[Main Menu]" }, Drawn);
		Host.Step("click Main Menu");
		Assert.Equal(0, Application.loadedLevel);
	}

	[Fact]
	public void ProgressBarAndStopSignShowOutsideThePauseMenu()
	{
		InGameGUI hud = Level();
		hud.ShowProgressBar(true);
		hud.UpdateProgressBar(0.5f);
		hud.ShowStopVehicle(true);
		Host.Frame();
		Assert.Equal(0.5f, Field<float>(hud, "progressBarValue"));
		// The first seven lines are the HUD's menu button, damage meter, damage, speedometer,
		// rotation, needle and gear.
		Assert.Equal(new[] { "<progressBarText>", "<progressBarFull>", "<stopVehicleTexture>" }, Drawn.Skip(7));

		Host.Step("key Escape");
		Assert.False(Shows("<progressBarFull>") || Shows("<stopVehicleTexture>"));

		hud.ShowProgressBar(false);
		// Hiding the progress bar resets its value to 0.
		Assert.Equal(0f, Field<float>(hud, "progressBarValue"));
	}

	[Fact]
	public void TimesConvertToMinutesAndSeconds()
	{
		InGameGUI hud = Level();
		// Seconds are truncated (125.7 gives 02:05, 9.99 gives 00:09), and minutes are not held to
		// two digits (6000 s gives 100:00).
		Assert.Equal("02:05", hud.ConvertToTimeString(125.7f));
		Assert.Equal("00:09", hud.ConvertToTimeString(9.99f));
		Assert.Equal("10:00", hud.ConvertToTimeString(600f));
		Assert.Equal("100:00", hud.ConvertToTimeString(6000f));
	}
}
