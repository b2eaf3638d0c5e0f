using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

// Plays the engine's part: builds each level's scene, runs its frames and passes on typed input
public static class Host
{
	// The menu skin's styles for the level buttons, by the index the menu uses
	static readonly string[] levelStyles = { "not completed", "no stars", "1 star", "2 stars", "3 stars", "locked" };

	// Level 0 is the main menu; any other level is a mission level with its HUD
	public static void Load(int level)
	{
		Engine.UnloadLevel();
		Application.loadedLevel = level;
		Application.levelRequested = -1;
		if(level == 0)
		{
			new GameObject("Main Menu").AddComponent(typeof(MainMenuController), Inspect);
			return;
		}
		GameObject player = new GameObject("Player");
		player.tag = "Player";
		player.AddComponent(typeof(Vehicle));
		player.AddComponent(typeof(PlayerControls));
		new GameObject("Minimap").AddComponent(typeof(Camera));
		new GameObject("Mission").AddComponent(typeof(MissionController), c =>
		{
			MissionController mission = (MissionController)c;
			mission.levelTime1Star = 240;
			mission.levelTime2Stars = 180;
			mission.levelTime3Stars = 120;
		});
		new GameObject("HUD").AddComponent(typeof(InGameGUI), Inspect);
	}

	// Blank art for each field, as the scene's inspector assigns it
	static void Inspect(Component c)
	{
		foreach(FieldInfo f in c.GetType().GetFields())
		{
			if(f.FieldType == typeof(Texture2D))
			{
				f.SetValue(c, new Texture2D(128, 128) { name = f.Name });
			}
			else if(f.FieldType == typeof(MovieTexture))
			{
				f.SetValue(c, new MovieTexture { name = f.Name });
			}
			else if(f.FieldType == typeof(AudioClip))
			{
				f.SetValue(c, new AudioClip { name = f.Name });
			}
			else if(f.FieldType == typeof(GUISkin))
			{
				GUIStyle[] styles = Enumerable.Range(0, 11).Select(i => new GUIStyle { name = c is MainMenuController && i < levelStyles.Length ? levelStyles[i] : "" }).ToArray();
				f.SetValue(c, new GUISkin { name = f.Name, customStyles = styles });
			}
		}
	}

	// A frame, then the level it asked for
	public static void Frame()
	{
		Engine.RunFrame();
		if(Application.levelRequested >= 0)
		{
			Load(Application.levelRequested);
		}
	}

	// A typed step: its input for a frame, then a frame that shows what came of it
	public static void Step(string line)
	{
		string[] words = line.Split(' ', 2);
		string arg = words.Length > 1 ? words[1] : "";
		int frames = 2;
		switch(words[0])
		{
			case "click":
				Input.clicked = arg;
				break;
			case "hover":
				Input.hovered = arg;
				break;
			case "key":
				Input.pressed.Add(arg);
				break;
			case "hold":
				Input.held.Add(arg);
				break;
			case "release":
				Input.held.Remove(arg);
				break;
			case "slide":
				string[] slider = arg.Split(' ');
				Input.slid[int.Parse(slider[0])] = float.Parse(slider[1], CultureInfo.InvariantCulture);
				break;
			case "focus":
				Engine.Focus(arg != "off");
				break;
			case "wait":
				frames = (int)Math.Round(float.Parse(arg, CultureInfo.InvariantCulture) / Engine.step);
				break;
			default:
				Console.WriteLine("unknown step: " + line);
				return;
		}
		for(int i = 0; i < frames; i++)
		{
			Frame();
		}
	}
}
