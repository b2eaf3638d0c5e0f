/*
 * Runs a game's main menu through Unity's immediate-mode GUI, where each OnGUI call shows the
 * intro movie, a loading screen or the menu page picked by menuID, then draws a fade overlay on
 * top. Awake starts the online API once per process. Its callback, OnAPI, asks for online storage
 * only if LoadData, run from Start, has already set canLoad for a signed-in user. Saved settings
 * and mission progress come from that online JSON or from PlayerPrefs, and are copied into the
 * static Global and GlobalVars state read by the menu pages.
 */
using UnityEngine;

[System.Serializable]
public class MainMenuController : UnityEngine.MonoBehaviour {

	public UnityEngine.GUISkin newSkin;
	
	public int             menuID;
	public UnityEngine.MovieTexture       intro;
	public UnityEngine.Texture2D logoTexture;
	public UnityEngine.Texture2D loadingBackground;
	public UnityEngine.Texture2D loadingTexture;
	public UnityEngine.Texture2D buttonMainMenuBG;
	public UnityEngine.Texture2D subMenuBackground;
	public UnityEngine.AudioClip clickSound;
	/// <summary>
	/// Created in Start only when clickSound is assigned, so every use checks it first.
	/// </summary>
	UnityEngine.AudioSource clickAS;
	public int buttonWidth = 160;
	public int buttonHeight = 40;
	
	public UnityEngine.Texture2D fadeOutTexture;
	public float     fadeSpeed = 0.15f;
	
	int     drawDepth = -1000;
	/// <summary>
	/// Opacity of the full-screen fade texture. It starts at 1, which is fully covered.
	/// </summary>
	float	alpha = 1.0f;
	/// <summary>
	/// Sign of the alpha change per frame: -1 fades in (towards 0) and 1 fades out (towards 1).
	/// </summary>
	int		fadeDir = -1;
	
	bool	fading = false;
	bool	loadingLevel = false;

	public float masterVolumeSlider;
	public float qualitySlider = 3f;

	/// <summary>
	/// Set by LoadData when the user id is non-zero. LoadStorageData reads it to decide whether to
	/// request online storage.
	/// </summary>
	bool canLoad;

	[System.NonSerialized]
	public static bool oneTimeAPI = true;

	public virtual void Awake() {

		if( oneTimeAPI ) {
			FOG.API.SetMode( APIMode._LocalHost );
			
			string gameKey = "YOUR_GAME_KEY";
			string gamesVersion = "0000001";
			string digitHash = "YOUR_DIGIT_HASH";
			FOG.API.setGameName("LondonTaxiLicense");
			
			FOG.API.Initialise(gamesVersion, gameKey, digitHash, OnAPI);

			oneTimeAPI = false;

		}
	}

	/// <summary>
	/// Called by the API when initialisation finishes. On success, storage is loaded only if Start
	/// has already set canLoad.
	/// </summary>
	void OnAPI(bool success) {

		if(success==true) {

			Debug.Log("API Connected");

			LoadStorageData();

		} else {

			Debug.Log("FAIWULL");
		}

	}

	public virtual void Start() {

		///Initial Audio Setup
		AudioListener.volume = Global.GetVolume();

		if(clickSound) {
			clickAS = (UnityEngine.AudioSource)gameObject.AddComponent(typeof(UnityEngine.AudioSource));	
			clickAS.loop = false;
			clickAS.playOnAwake = false;
			clickAS.clip = clickSound;
			clickAS.dopplerLevel   = 0;
		}

		// Resets the time scale, which another scene may have left changed, so that Time.deltaTime
		// drives the fade.
		Time.timeScale = 1f;

		FadeIn();		
		
		///Load Data On-Start

		LoadData();
		
	}
	
	public virtual void Update() {
		
		// Lets the player skip the intro with Fire1 or Space while it plays.
		if(intro) {
			if(intro.isPlaying) {
				if(Input.GetButtonDown("Fire1") || Input.GetKeyDown(KeyCode.Space)) {
					intro.Stop();
				}
			}	
		}
		
	}

	public virtual void OnGUI() {
		
		GUI.skin = newSkin;
		
		if(intro) {
			
			// Global.introPlayed makes the movie start only once per session, even when this scene
			// loads again.
			if(!Global.introPlayed) {
				Global.introPlayed = true;
				intro.Play();
			}

			// While the movie plays it covers the screen, and the early return skips the menu and
			// the fade.
			if(intro.isPlaying) {
				GUI.DrawTexture( new UnityEngine.Rect(0, 0, Screen.width, Screen.height), intro);
				return;
			}
		}

		// Set by LoadLevel. From then on only the loading textures are drawn until the new scene
		// replaces this one.
		if(loadingLevel) {
			GUI.BeginGroup(new UnityEngine.Rect(0, 0, Screen.width, Screen.height));
			GUI.Box( new UnityEngine.Rect(0, 0, Screen.width, Screen.height), string.Empty);
			
			///Loading Texture

			GUI.DrawTexture(new UnityEngine.Rect(0, (Screen.height/2 - loadingBackground.height/2), Screen.width, loadingBackground.height), loadingBackground);
			GUI.DrawTexture(new UnityEngine.Rect(Screen.width/2 - loadingTexture.width/2, Screen.height/2 - loadingTexture.height/2, loadingTexture.width, loadingTexture.height), loadingTexture);

			GUI.EndGroup();
		}
		
		else {

			GUI.DrawTexture(new UnityEngine.Rect(Screen.width/2 - logoTexture.width/2, 16, logoTexture.width, logoTexture.height), logoTexture, ScaleMode.ScaleToFit, true);

			switch(menuID) {
			
				case 0		:	MainMenu();
							break;
				
				case 1		:	LevelSelection();
							break;
				
				case 2		:	Settings();
							break;

				case 3		:	Credits();
							break;
				
				// Page 4 draws nothing but the logo and the fade overlay.
				case 4		:	break;
				default		:	MainMenu();
							break;
			}
			
			// Moves alpha by fadeDir * fadeSpeed per second and clamps it to 0..1. With fadeSpeed
			// 0.15, a fade-in from 1 to 0 takes about 6.7 seconds.
			if(fading) {
				alpha += fadeDir * fadeSpeed * Time.deltaTime;	
				alpha = Mathf.Clamp01(alpha);
							
				if(alpha == 1f || alpha == 0)
					fading = false;
			}
			
			else if(alpha == 1.0f)
				FadeIn();
			
			var fadeColor = GUI.color;
			
			fadeColor.a = alpha;
			
			GUI.color = fadeColor;
			GUI.depth = drawDepth;
			
			// Drawn last, with GUI.color alpha, so the fade texture lies over the whole menu.
			GUI.DrawTexture(new UnityEngine.Rect(0, 0, Screen.width, Screen.height), fadeOutTexture);	
		}
	}

	public virtual void MainMenu() {

		// The buttons are placed from the right screen edge and at 55% of the screen height. The
		// second one sits 1.5 button heights lower.
		if(GUI.Button(new UnityEngine.Rect(Screen.width - 256, Screen.height * .55f, buttonMainMenuBG.width, buttonMainMenuBG.height), new UnityEngine.GUIContent("Play Game"), GUI.skin.customStyles[8]))	{

			if(clickAS) clickAS.Play();	
			
			menuID = 1;
			
		}

		if(GUI.Button(new UnityEngine.Rect(Screen.width - 320, Screen.height * .55f + buttonMainMenuBG.height * 1.5f, buttonMainMenuBG.width, buttonMainMenuBG.height), new UnityEngine.GUIContent("Settings"), GUI.skin.customStyles[8]))	{

			if(clickAS) clickAS.Play();	
			
			menuID = 2;
			
			// Copies the current settings into the sliders, so that Cancel on the Settings page
			// leaves the stored values unchanged.
			masterVolumeSlider = Global.GetVolume();
			qualitySlider = Global.GetQuality();
		}
	
	}

	public virtual void LevelSelection() {

		float yLoc = 32f;

		///Background
		GUI.DrawTexture(new UnityEngine.Rect(0, Screen.height - (subMenuBackground.height + yLoc), Screen.width, subMenuBackground.height), subMenuBackground, ScaleMode.ScaleToFit, true);

		UnityEngine.GUILayout.BeginArea(new UnityEngine.Rect(0, Screen.height - (subMenuBackground.height + yLoc) + 16, Screen.width, subMenuBackground.height - 32));
		
		///First Line, Heading + Total Score
		UnityEngine.GUILayout.BeginHorizontal();
		UnityEngine.GUILayout.Label("Select Objective");
		UnityEngine.GUILayout.FlexibleSpace();
		UnityEngine.GUILayout.Label("Score: " + GlobalVars.score);
		UnityEngine.GUILayout.EndHorizontal();


		UnityEngine.GUILayout.BeginVertical();
		UnityEngine.GUILayout.FlexibleSpace();

		// Numbers the 4 x 3 grid row by row, so the buttons cover missions 1 to 12.
		int levelID = 1;

		for(int y = 0; y < 4; y++) {
			UnityEngine.GUILayout.BeginHorizontal();
			UnityEngine.GUILayout.FlexibleSpace();
			

			for(int x = 0; x < 3; x++) {

				UnityEngine.GUIContent btnContent = GetLevelButtonContent(levelID);
				UnityEngine.GUIStyle btnStyle = GetLevelButtonStyle(levelID);

				// A locked button still draws and reacts, but IsLevelEnabled ignores the click.
				// The mission is stored before its scene is loaded.
				if(GUILayout.Button(btnContent, btnStyle, GUILayout.Width(buttonWidth), GUILayout.Height(buttonHeight)) && IsLevelEnabled(levelID)) {

					if(clickAS) clickAS.Play();
					Global.SetCurrentMission(levelID);
					LoadLevel(Global.GetLevelIDForMission(levelID));
				}
				
				levelID += 1;
			}

			UnityEngine.GUILayout.FlexibleSpace();
			UnityEngine.GUILayout.EndHorizontal();
		}

		UnityEngine.GUILayout.FlexibleSpace();
		UnityEngine.GUILayout.EndVertical();
		
		UnityEngine.GUILayout.BeginVertical();
		UnityEngine.GUILayout.FlexibleSpace();

		UnityEngine.GUILayout.BeginHorizontal();
		UnityEngine.GUILayout.FlexibleSpace();

		if(UnityEngine.GUILayout.Button(new UnityEngine.GUIContent("Back"), UnityEngine.GUILayout.Width(buttonWidth), UnityEngine.GUILayout.Height(buttonHeight))) {
			if(clickAS) clickAS.Play();
			menuID = 0;
		}

		UnityEngine.GUILayout.FlexibleSpace();
		UnityEngine.GUILayout.EndHorizontal();

		UnityEngine.GUILayout.EndVertical();

		UnityEngine.GUILayout.EndArea();

		// A non-empty tooltip comes from an unlocked mission button that the mouse is over. The
		// screen mouse y counts from the bottom and GUI y from the top, so the popup box is drawn
		// 15 pixels below the cursor.
		if(!string.IsNullOrEmpty(GUI.tooltip)) {
			GUI.BeginGroup(new Rect(Input.mousePosition.x, (Screen.height + 15) - Input.mousePosition.y, 140, 45));
			GUI.Box(new Rect(0, 0, 140, 45), string.Empty, GUI.skin.customStyles[6]);
			GUI.Label(new Rect(60, 12, 80, 30), GUI.tooltip, GUI.skin.customStyles[7]);
			GUI.EndGroup();
		}
	}

	public virtual void Settings() {
		
		float yLoc = 16f;
		
		///Background
		GUI.DrawTexture(new UnityEngine.Rect(0, Screen.height - (subMenuBackground.height + yLoc), Screen.width, subMenuBackground.height), subMenuBackground, ScaleMode.ScaleToFit, true);
		
		UnityEngine.GUILayout.BeginArea(new UnityEngine.Rect(0, Screen.height - (subMenuBackground.height + yLoc) + 16, Screen.width, subMenuBackground.height - 32));
		
		UnityEngine.GUILayout.BeginHorizontal();
		UnityEngine.GUILayout.Label("Settings", GUI.skin.customStyles[9]);
		UnityEngine.GUILayout.EndHorizontal();

		UnityEngine.GUILayout.Space(32f);

		UnityEngine.GUILayout.BeginHorizontal();
		UnityEngine.GUILayout.Label("Volume: ");

		UnityEngine.GUILayout.FlexibleSpace();

		masterVolumeSlider = UnityEngine.GUILayout.HorizontalSlider(masterVolumeSlider, 0f, 1f, UnityEngine.GUILayout.Width(Screen.width * 0.6f));
		UnityEngine.GUILayout.Space(Screen.width * 0.1f);

		UnityEngine.GUILayout.EndHorizontal();

		UnityEngine.GUILayout.Space(16f);
		
		UnityEngine.GUILayout.BeginHorizontal();
		UnityEngine.GUILayout.Label("Visual Quality: ");
		
		UnityEngine.GUILayout.FlexibleSpace();
		
		// The range follows the number of quality levels. With 6 levels the slider runs from 0 to
		// 5, and rounding snaps it to whole steps.
		qualitySlider = UnityEngine.GUILayout.HorizontalSlider(qualitySlider, 0f, UnityEngine.QualitySettings.names.Length -1, UnityEngine.GUILayout.Width(Screen.width * 0.6f));
		qualitySlider = UnityEngine.Mathf.Round(qualitySlider);
		UnityEngine.GUILayout.Space(Screen.width * 0.1f);
		
		UnityEngine.GUILayout.EndHorizontal();
		

		UnityEngine.GUILayout.BeginVertical();
		UnityEngine.GUILayout.FlexibleSpace();
		
		UnityEngine.GUILayout.BeginHorizontal();
		UnityEngine.GUILayout.FlexibleSpace();

		// Apply writes both slider values to Global and goes back to the main page. Cancel only
		// goes back.
		if(UnityEngine.GUILayout.Button(new UnityEngine.GUIContent("Apply"), UnityEngine.GUILayout.Width(180), UnityEngine.GUILayout.Height(45))) {
			if(clickAS) clickAS.Play();
			menuID = 0;

			Global.SetVolume(masterVolumeSlider);
			Global.SetQuality((int)qualitySlider);

		}

		if(UnityEngine.GUILayout.Button(new UnityEngine.GUIContent("Cancel"), UnityEngine.GUILayout.Width(180), UnityEngine.GUILayout.Height(45))) {
			if(clickAS) clickAS.Play();
			menuID = 0;
		}
		

		UnityEngine.GUILayout.FlexibleSpace();
		UnityEngine.GUILayout.EndHorizontal();

		UnityEngine.GUILayout.EndVertical();
		
		UnityEngine.GUILayout.EndArea();

	}

	public virtual void Credits() {

		float yLoc = 16f;
		
		///Background
		GUI.DrawTexture(new UnityEngine.Rect(0, Screen.height - (subMenuBackground.height + yLoc), Screen.width, subMenuBackground.height), subMenuBackground, ScaleMode.ScaleToFit, true);
		
		UnityEngine.GUILayout.BeginArea(new UnityEngine.Rect(0, Screen.height - (subMenuBackground.height + yLoc) + 16, Screen.width, subMenuBackground.height - 32));
		
		UnityEngine.GUILayout.BeginHorizontal();
		UnityEngine.GUILayout.Label("Credits");
		UnityEngine.GUILayout.EndHorizontal();
		
		UnityEngine.GUILayout.BeginVertical();
		UnityEngine.GUILayout.FlexibleSpace();
		
		UnityEngine.GUILayout.BeginHorizontal();
		UnityEngine.GUILayout.FlexibleSpace();
		
		if(UnityEngine.GUILayout.Button(new UnityEngine.GUIContent("Back"), UnityEngine.GUILayout.Width(180), UnityEngine.GUILayout.Height(45))) {
			if(clickAS) clickAS.Play();
			menuID = 0;
		}
		
		UnityEngine.GUILayout.FlexibleSpace();
		UnityEngine.GUILayout.EndHorizontal();
		
		UnityEngine.GUILayout.EndVertical();
		
		UnityEngine.GUILayout.EndArea();
	}

	public virtual void LoadLevel(int levelID) {
	
		// Makes the next OnGUI calls draw the loading screen instead of the menu while the scene
		// loads.
		loadingLevel = true;
		Application.LoadLevel(levelID);
	}
	
	public virtual void FadeIn() {
		alpha = 1f;
		fadeDir = -1;
		fading = true;
	}
	
	public virtual void FadeOut() {
		alpha = 0;
		fadeDir = 1;
		fading = true;
	}
	
	/// <summary>
	/// The label is zero-padded to two digits: 7 gives "07." and 12 gives "12.". The tooltip holds
	/// the mission's star value only when the mission is unlocked, and otherwise stays empty, so no
	/// popup appears.
	/// </summary>
	public virtual UnityEngine.GUIContent GetLevelButtonContent(int id) {

		string labelText = string.Empty;
		string tooltip = string.Empty;

		if(id < 10) {
			labelText = "0" + id + ".";
		} else {
			labelText = id + ".";
		}

		if(id > 1) {

			int statusBefore = Global.GetMissionStatus(id -1);

			if(statusBefore != Global.LEVEL_STATUS_NOT_COMPLETED) {
				tooltip = (Global.GetMissionStarValue(id)).ToString();
			}

		} else {
			tooltip = (Global.GetMissionStarValue(id)).ToString();
		}

		return new UnityEngine.GUIContent(labelText, tooltip);
	}
	
	/// <summary>
	/// Mission 1 is always playable. Any later mission is playable unless the previous mission's
	/// status is LEVEL_STATUS_NOT_COMPLETED.
	/// </summary>
	public virtual bool IsLevelEnabled(int id) {
		
		bool canPlay = false;

		if(id > 1) {
			int statusBefore = Global.GetMissionStatus(id -1);

			if(statusBefore == Global.LEVEL_STATUS_NOT_COMPLETED)
				canPlay = false;
			else
				canPlay = true;

		} else {

			canPlay = true;
		}

		return canPlay;
	}
	
	/// <summary>
	/// Uses the same unlock rule as IsLevelEnabled. Locked missions get custom style 5. Unlocked
	/// ones get styles 0 to 4 by their own status, and the default button style for any other
	/// status.
	/// </summary>
	public virtual GUIStyle GetLevelButtonStyle(int id) {
		
		GUIStyle style = null;

		int status = Global.GetMissionStatus(id);

		if(id > 1) {

			int statusBefore = Global.GetMissionStatus(id -1);

			if(statusBefore == Global.LEVEL_STATUS_NOT_COMPLETED) {
				style = GUI.skin.customStyles[5];
				return style;
			}	
		}

		if(status == Global.LEVEL_STATUS_NOT_COMPLETED)
			style = GUI.skin.customStyles[0];
		else if(status == Global.LEVEL_STATUS_NO_STARS)
			style = GUI.skin.customStyles[1];
		else if(status == Global.LEVEL_STATUS_1_STAR)
			style = GUI.skin.customStyles[2];
		else if(status == Global.LEVEL_STATUS_2_STARS)
			style = GUI.skin.customStyles[3];
		else if(status == Global.LEVEL_STATUS_3_STARS)
			style = GUI.skin.customStyles[4];
		else
			style = GUI.skin.button;
		
		return style;
	}
	
	/// <summary>
	/// A user id of 0 loads from PlayerPrefs at once. Any other id defers loading to the API
	/// callback through canLoad.
	/// </summary>
	public virtual void LoadData() {

		Debug.Log("Loading Data");
		Debug.Log("FOG.API.user.userId" + FOG.API.user.userId);

		if(FOG.API.user.userId == 0) 
			OfflineLoad();
		else {
			canLoad = true;
		}
	}

	/// <summary>
	/// Missing keys fall back to defaults through CheckForNull, so a key absent from storage resets
	/// its value. Afterwards the user and then the avatar are requested in a chain of callbacks.
	/// </summary>
	void OnlineLoad(JSONObject data) {

		Global.data = data;

		Global.SetCarDamage(System.Convert.ToSingle(CheckForNull(data, "carDamage", 0f)));

		Global.SetVolume(System.Convert.ToSingle(CheckForNull(data, "volume", 1f)));
		Global.SetQuality(System.Convert.ToInt32(CheckForNull(data, "quality", UnityEngine.QualitySettings.names.Length -1)));

		// Index 0 is skipped. Missions are numbered from 1 up to Length - 1.
		for(int i = 1; i <= Global.missionStatus.Length - 1; i++) {

			Global.missionStatus[i] = System.Convert.ToInt32(CheckForNull(data, "levelStatus_" + i.ToString(),	0));
			Global.missionRecords[i] = System.Convert.ToSingle(CheckForNull(data, "levelTime_" + i.ToString(), 0));	
		}

		GlobalVars.score = System.Convert.ToInt32(CheckForNull(data, "totalScore", 0));
		Global.gameCompleted = System.Convert.ToBoolean(CheckForNull(data, "gameCompleted", false));
		Global.gameCompletedScreenShown = System.Convert.ToBoolean(CheckForNull(data, "gameCompleted", false));

		Debug.Log("Online storage loaded");

		//- Get Username

		FOG.API.GetUser( FOG.API.user.userId, LoadUser );

	}

	void LoadUser( FOGUser user ) {
		Global.user = user;

		FOG.API.GetAvatar( FOG.API.user.userId, OnRecievedAvatar );

	}

	void OnRecievedAvatar( UnityEngine.Texture2D avatar ) {
		Global.userAvatar = avatar;
	}

	void LoadStorageData() {
		
		Debug.Log("LoadStorageData =" + canLoad );

		if(canLoad) FOG.API.LoadStorage(OnlineLoad); 
	}
	
	/// <summary>
	/// Returns defaultValue when the key is missing. Otherwise the default's type picks the field:
	/// a bool default reads b, and any other default reads the number n. For example, a default of
	/// 0 reads n as a float, which Convert.ToInt32 then rounds.
	/// </summary>
	object CheckForNull(JSONObject data, string key, object defaultValue) {
		if(data.GetField(key) == null) {
			return defaultValue;
		} 
				
		return defaultValue.GetType() != typeof(bool) ? (object)data[key].n : (object)data[key].b;
	}
	
	/// <summary>
	/// Unlike OnlineLoad, missions whose keys are missing keep their current Global values, and
	/// PlayerPrefs supplies defaults for the other keys.
	/// </summary>
	void OfflineLoad() {
		
		Global.SetCarDamage(UnityEngine.PlayerPrefs.GetFloat("carDamage", 0f));
		
		Global.SetVolume(UnityEngine.PlayerPrefs.GetFloat("volume", 1f));
		Global.SetQuality(UnityEngine.PlayerPrefs.GetInt("quality", QualitySettings.names.Length -1));
		
		for(int i = 1; i <= Global.missionStatus.Length - 1; i++) {
			
			if(PlayerPrefs.HasKey("levelStatus_" + i))
				Global.missionStatus[i] = PlayerPrefs.GetInt("levelStatus_" + i);
			
			if(PlayerPrefs.HasKey("levelTime_" + i))
				Global.missionRecords[i] = PlayerPrefs.GetFloat("levelTime_" + i);
		}
		
		GlobalVars.score = UnityEngine.PlayerPrefs.GetInt("totalScore");
		Global.gameCompleted = UnityEngine.PlayerPrefs.GetInt("gameCompleted") == 1;
		Global.gameCompletedScreenShown = UnityEngine.PlayerPrefs.GetInt("gameCompleted") == 1;
	}


}
