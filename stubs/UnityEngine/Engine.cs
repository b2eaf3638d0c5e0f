// Stands in for the engine (UnityEngine): the frame that the host runs, time, input, levels and settings.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	// The player loop, run by the host (example/ and the tests) a frame at a time
	public static class Engine
	{
		// The length of a frame in unscaled seconds
		public static float step = 0.02f;

		// What the last frame drew, a line an element
		public static readonly List<string> drawn = new List<string>();

		public static void RunFrame()
		{
			Time.deltaTime = step * Time.timeScale;
			drawn.Clear();
			GUI.sliderCount = 0;
			List<MonoBehaviour> behaviours = Behaviours();
			foreach(MonoBehaviour b in behaviours)
			{
				if(!b.started && b)
				{
					b.started = true;
					Send(b, "Start");
				}
			}
			foreach(MonoBehaviour b in behaviours)
			{
				Send(b, "Update");
			}
			foreach(MonoBehaviour b in behaviours)
			{
				GUI.Begin();
				Send(b, "OnGUI");
			}
			Time.fixedTime += Time.deltaTime;
			Input.pressed.Clear();
			Input.clicked = null;
			Input.slid.Clear();
		}

		// The window gains or loses focus
		public static void Focus(bool focus)
		{
			foreach(MonoBehaviour b in Behaviours())
			{
				Send(b, "OnApplicationFocus", focus);
			}
		}

		// Destroys the objects of the level that is left
		public static void UnloadLevel()
		{
			GameObject.live.FindAll(o => !o.keptOnLoad).ForEach(o => o.Destroy());
		}

		// A clean engine: no objects, no saved preferences, no input, time at 0
		public static void Reset()
		{
			new List<GameObject>(GameObject.live).ForEach(o => o.Destroy());
			PlayerPrefs.values.Clear();
			Input.pressed.Clear();
			Input.held.Clear();
			Input.slid.Clear();
			Input.clicked = null;
			Input.hovered = null;
			AudioSource.played.Clear();
			AudioListener.volume = 1f;
			AudioListener.pause = false;
			QualitySettings.level = 0;
			Time.fixedTime = 0;
			Time.deltaTime = 0;
			Time.timeScale = 1f;
			Application.loadedLevel = 0;
			Application.levelRequested = -1;
			drawn.Clear();
		}

		// Messages are found by name, as the engine finds them
		internal static void Send(Component c, string message, params object[] args)
		{
			if(!c)
			{
				return;
			}
			MethodInfo m = c.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Array.ConvertAll(args, a => a.GetType()), null);
			m?.Invoke(c, args);
		}

		static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
			foreach(GameObject o in GameObject.live)
			{
				foreach(Component c in o.components)
				{
					if(c is MonoBehaviour b)
					{
						behaviours.Add(b);
					}
				}
			}
			return behaviours;
		}
	}

	public static class Time
	{
		public static float fixedTime;
		public static float deltaTime;
		public static float timeScale = 1f;
	}

	public enum KeyCode
	{
		Space,
		Escape,
		Tab
	}

	// Input for a frame, set by the host
	public static class Input
	{
		// Keys and buttons pressed this frame, by name (KeyCode names, "Fire1")
		public static readonly HashSet<string> pressed = new HashSet<string>();
		// Keys held down
		public static readonly HashSet<string> held = new HashSet<string>();
		// The caption of the button clicked this frame
		public static string clicked;
		// The caption under the mouse
		public static string hovered;
		// A value dragged to, by the number of the slider drawn (from 1)
		public static readonly Dictionary<int, float> slid = new Dictionary<int, float>();
		public static Vector3 mousePosition;

		public static bool GetKeyDown(KeyCode key)
		{
			return pressed.Contains(key.ToString());
		}

		public static bool GetKey(KeyCode key)
		{
			return held.Contains(key.ToString()) || pressed.Contains(key.ToString());
		}

		public static bool GetButtonDown(string buttonName)
		{
			return pressed.Contains(buttonName);
		}
	}

	public static class Application
	{
		// The level asked for by LoadLevel, which the host loads after the frame; -1 for none
		public static int levelRequested = -1;
		public static int loadedLevel;

		public static void LoadLevel(int index)
		{
			levelRequested = index;
		}
	}

	public static class Screen
	{
		public static int width = 1280;
		public static int height = 720;
	}

	// A store in memory
	public static class PlayerPrefs
	{
		internal static readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public static void SetInt(string key, int value)
		{
			values[key] = value;
		}

		public static void SetFloat(string key, float value)
		{
			values[key] = value;
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			return values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
		}

		public static bool HasKey(string key)
		{
			return values.ContainsKey(key);
		}
	}

	public static class QualitySettings
	{
		internal static int level;
		public static readonly string[] names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };

		public static void SetQualityLevel(int index)
		{
			level = index;
		}

		public static int GetQualityLevel()
		{
			return level;
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}
	}

	public static class Mathf
	{
		public static float Clamp01(float value)
		{
			return Math.Clamp(value, 0f, 1f);
		}

		public static float Round(float f)
		{
			return MathF.Round(f);
		}

		public static float Lerp(float a, float b, float t)
		{
			return a + (b - a) * Clamp01(t);
		}
	}

	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;
	}

	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}
	}

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;
	}

	public struct Matrix4x4
	{
	}
}
