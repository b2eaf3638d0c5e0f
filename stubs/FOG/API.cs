// Stands in for the game portal's client API (sign-in, coins, saved storage); no portal server is rebuilt.
// In mode _LocalHost the portal's side is a JSON file on this machine, named by the environment variable
// FOG_LOCALHOST: {"user": {FOGUser's fields}, "storage": {the user's saved keys}}.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

public enum APIMode
{
	_LocalHost
}

public delegate void BoolCallback(bool success);

namespace FOG
{
	public static class API
	{
		// The signed-in user; user id 0 while nobody is signed in
		public static FOGUser user = new FOGUser();

		private static APIMode mode;
		private static string gameName;
		private static JsonElement portal;

		public static void SetMode(APIMode apiMode)
		{
			mode = apiMode;
		}

		public static void setGameName(string name)
		{
			gameName = name;
		}

		// Signs the file's user in at once; the answer comes on a later frame
		public static void Initialise(string version, string key, string hash, BoolCallback callback)
		{
			string path = Environment.GetEnvironmentVariable("FOG_LOCALHOST");
			bool found = mode == APIMode._LocalHost && File.Exists(path);
			if(found)
			{
				portal = JsonDocument.Parse(File.ReadAllText(path)).RootElement;
				user = JsonSerializer.Deserialize<FOGUser>(portal.GetProperty("user").GetRawText(), new JsonSerializerOptions { IncludeFields = true });
			}
			Answer(() => callback(found));
		}

		public static void GetUser(double userId, Action<FOGUser> callback)
		{
			Answer(() => callback(userId == user.userId ? user : null));
		}

		// The portal's avatar, a blank placeholder
		public static void GetAvatar(double userId, Action<Texture2D> callback)
		{
			Answer(() => callback(new Texture2D(135, 135) { name = "avatar" }));
		}

		public static void LoadStorage(Action<JSONObject> callback)
		{
			JsonElement storage;
			Answer(() => callback(new JSONObject(portal.TryGetProperty("storage", out storage) ? storage.GetRawText() : "{}")));
		}

		// Unpaid: this stand-in spends no coins
		public static void UseCoins(int amount, BoolCallback callback)
		{
			Answer(() => callback(false));
		}

		// The portal answers on a later frame, as its web requests do
		private static void Answer(Action answer)
		{
			GameObject requests = GameObject.Find("FOG.API requests");
			if(!requests)
			{
				requests = new GameObject("FOG.API requests");
				UnityEngine.Object.DontDestroyOnLoad(requests);
				requests.AddComponent(typeof(Requests));
			}
			((Requests)requests.GetComponent(typeof(Requests))).pending.Add(answer);
		}

		private class Requests : MonoBehaviour
		{
			public readonly List<Action> pending = new List<Action>();

			public virtual void Update()
			{
				List<Action> answers = new List<Action>(pending);
				pending.Clear();
				answers.ForEach(a => a());
			}
		}
	}
}
