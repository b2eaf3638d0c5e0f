// Stands in for the engine (UnityEngine): objects, components and assets, only what the scripts call.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		public string name = "";
		internal bool destroyed;

		// As in the engine, a null or destroyed object tests as false
		public static implicit operator bool(Object o)
		{
			return o != null && !o.destroyed;
		}

		// The object outlives the loading of the next level
		public static void DontDestroyOnLoad(Object target)
		{
			((GameObject)target).keptOnLoad = true;
		}
	}

	public class GameObject : Object
	{
		// Every live object, oldest first
		internal static readonly List<GameObject> live = new List<GameObject>();
		internal readonly List<Component> components = new List<Component>();
		internal bool keptOnLoad;
		public string tag = "Untagged";

		public GameObject(string name)
		{
			this.name = name;
			live.Add(this);
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public Component AddComponent(Type type)
		{
			return AddComponent(type, null);
		}

		// The host's form: inspector fills the serialized fields before Awake, as a scene load does
		public Component AddComponent(Type type, Action<Component> inspector)
		{
			Component c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			components.Add(c);
			if(inspector != null)
			{
				inspector(c);
			}
			Engine.Send(c, "Awake");
			return c;
		}

		public Component GetComponent(Type type)
		{
			return components.Find(c => type.IsInstanceOfType(c));
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			return live.Find(o => o.tag == tag);
		}

		public static GameObject Find(string name)
		{
			return live.Find(o => o.name == name);
		}

		internal void Destroy()
		{
			destroyed = true;
			components.ForEach(c => c.destroyed = true);
			live.Remove(this);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;
	}

	public class Camera : Behaviour
	{
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		// The names of the clips played, in order, for the host to read
		public static readonly List<string> played = new List<string>();
		public bool loop;
		public bool playOnAwake;
		public AudioClip clip;
		public float dopplerLevel;

		public void Play()
		{
			played.Add(clip.name);
		}
	}

	public static class AudioListener
	{
		public static float volume = 1f;
		public static bool pause;
	}

	public class Texture : Object
	{
		public int width;
		public int height;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}

	// A movie plays until it is stopped
	public class MovieTexture : Texture
	{
		public bool isPlaying { get; private set; }

		public void Play()
		{
			isPlaying = true;
		}

		public void Stop()
		{
			isPlaying = false;
		}
	}
}
