using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The tests share the engine's static state, so they run one at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from a clean engine and a new game, and drives it as example/ does
public abstract class GameTest : IDisposable
{
	protected readonly StringWriter log = new StringWriter();
	readonly string portalFile = Path.GetTempFileName();

	protected GameTest()
	{
		GlobalVars.score = 0;
		Engine.Reset();
		Global.missionStatus = new int[13];
		Global.missionRecords = new float[13];
		Global.data = null;
		Global.user = new FOGUser();
		Global.userAvatar = null;
		Global.introPlayed = false;
		Global.gameCompleted = false;
		Global.gameCompletedScreenShown = false;
		Global.SetCurrentMission(1);
		Global.PauseGame(false);
		MainMenuController.oneTimeAPI = true;
		FOG.API.user = new FOGUser();
		Environment.SetEnvironmentVariable("FOG_LOCALHOST", null);
		Console.SetOut(log);
	}

	public void Dispose()
	{
		File.Delete(portalFile);
	}

	protected static List<string> Drawn
	{
		get { return Engine.drawn; }
	}

	// The menu from its start, the intro skipped
	protected static MainMenuController Menu()
	{
		Host.Load(0);
		Host.Frame();
		Host.Step("key Space");
		return (MainMenuController)GameObject.Find("Main Menu").GetComponent(typeof(MainMenuController));
	}

	// A mission's level from its start
	protected static InGameGUI Level(int mission = 1)
	{
		Global.SetCurrentMission(mission);
		Host.Load(Global.GetLevelIDForMission(mission));
		Host.Frame();
		return Global.GetInGameGUI();
	}

	// The portal's user 7, with its storage, signed in as the menu starts
	protected MainMenuController SignIn(int coins, string storage = "{}")
	{
		File.WriteAllText(portalFile, "{\"user\": {\"userId\": 7, \"userName\": \"Sam\", \"coins\": " + coins + "}, \"storage\": " + storage + "}");
		Environment.SetEnvironmentVariable("FOG_LOCALHOST", portalFile);
		MainMenuController menu = Menu();
		Host.Step("wait 0.1");
		return menu;
	}

	protected static T Field<T>(object o, string name)
	{
		return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
	}
}
