/*
 * Draws the whole in-game Unity IMGUI overlay for a driving level: HUD, pause menu, failure
 * screen, start briefing, and level- and game-completed screens. It also keeps the pause state in
 * step with Global. Gameplay code drives it through the public methods, which only set flags,
 * texts and expiry times. Update turns key presses and expired timers into flag changes and slide
 * positions, and mirrors pauseGame into Global every frame. OnGUI reads those flags each GUI pass
 * to pick one full-screen view or to layer the HUD and its overlays. Awake registers the component
 * with Global and mutes audio until the first unpaused GUI pass.
 */
using UnityEngine;
using System;

[Serializable]
public class InGameGUI : MonoBehaviour
{
	// Loading level
	private bool loadingLevel = false;

	// Current active objective
	private Objective activeObjective;
	
	// The player's vehicle
	public GameObject vehicle;
	
	// Vehicle speed
	private int currentSpeed;
	/// <summary>
	/// Text drawn beside the speedometer: "R" in reverse, "0" when nearly stopped, otherwise text
	/// built from the vehicle's currentGear.
	/// </summary>
	private string currentGear;

	// In-game GUI skin
	public GUISkin newSkin;

	// In-game logo
	public Texture2D logoTexture;

	// Loading texture
	public Texture2D loadingTexture;
	
	// Speedometer graphics
	public Texture2D speedometerTexture;
	public Texture2D needleTexture;
	
	// Objective box
	public Texture2D objDisplay;
	
	// Game menu background
	public Texture2D menuBackground128;
	public Texture2D menuBackground256;
	public Texture2D menuBackground384;
	
	// Game paused title
	public Texture2D gamePausedTexture;	
	
	// Textures for objective messages
	public Texture2D objCompleteTexture;
	public Texture2D missionCompleteTexture;
	public Texture2D objFailedTexture;
	public Texture2D newObjectiveTexture;
	public float objCompleteDuration = 4;
	/// <summary>
	/// Time.fixedTime at which the objective-complete banner expires. Update then moves
	/// nextObjectiveText into the objective panel and starts the next-objective slide.
	/// </summary>
	private float objCompleteTimer = 0.0f;
	public float nextObjDuration = 5;
	private string nextObjectiveText;
	private float nextObjTimer;

	// Objective
	private int objGUIStartPos = -512;
	private int objGUIEndPos = 0;
	private int objGUICurrentPos;
	private float objGUIPositionTimer = -1f;
	private float objGUIEaseTime = 0.25f;
	
	// Checkpoint reached graphics
	public Texture2D checkpointReachedTexture;
	public float checkpointReachedDuration = 4.0f;
	/// <summary>
	/// Expiry time of the checkpoint banner; CheckpointReached sets it to now plus
	/// checkpointReachedDuration.
	/// </summary>
	private float checkpointReachedTimer = 0.0f;

	// Progress bar
	public Texture2D progressBarFull;
	public Texture2D progressBarText;
	/// <summary>
	/// Fraction of the bar to fill, multiplied by the 512-pixel bar width. It is reset to 0
	/// whenever the bar is shown or hidden.
	/// </summary>
	private float progressBarValue = 0.0f;
	
	// Stop vehicle
	public Texture2D stopVehicleTexture;
	public Texture2D timeRemainingTexture;
	
	// Level completed gui elements
	private int levelCompletedStatus = 0; 	// What is the current level status (completed, stars)
	private float levelCompletedTime = 0.0f;// Current level time
	private float levelOldTime = 0.0f;		// Previous record time for the level
	public Texture2D gameCompletedTexture;	// Shown when the player has completed the game
	public Texture2D starTexture;
	public Texture2D starGrayTexture;
	
	// Damage application
	public Texture2D damageMeterTexture;
	
	// Policeman texture
	public Texture2D policemanTexture;
	
	// Control in-game elements visible or not
	private bool pauseGame = false;
	private bool showHUD = true;
	private bool showMenu = false;
	private bool showError = false;
	private bool showLevelCompleted = false;
	private bool showMessage = false;
	private bool showGPSLargeView = false;
	private bool showObjComplete = false;
	public bool showObjective = false;
	public bool showNextObjective = false;
	private bool showCheckpointReached = false;
	private bool showProgressBar = false;
	private bool showStopVehicle = false;
	private bool showGameCompleted = false;
	
	// Game message
	private string messageHeader = "";
	private string messageBody = "";

	// Error message
	private enumErrorMessageType errorType;
	private string errorMessage = "";
	
	// Objective
	private string objectiveText = "";
	/// <summary>
	/// Filled by ShowStartMessage for the records row of MessageGUI. The time strings keep "N-A"
	/// until a record or a target time is assigned.
	/// </summary>
	private int startMessageCurrentStatus = 0;
	private int startMessageNextStatus = 0;
	private string startMessageBestTimeString = "N-A";
	private string startMessageNextTimeString = "N-A";

	// Error messages
	public string errorMessageFail = "You've failed the objective!";
	public string errorMessageCrash = "You've caused an accident!";
	public string errorMessageOffRoad = "You drove off the road!";
	public string errorMessageTrailerLost = "You've lost your cargo!";
	public string errorMessageMotoringOffence = "You broke the driving regulations!";
	public string errorMessageBuoy = "You've hit a cone!";
	public string errorMessageTimeout = "You've ran out of time!";
	public string errorMessageAccident = "You've caused an accident!";
	
	// HUD audio clips
	public AudioClip clickSound;
	public AudioClip checkpointSound;
	public AudioClip objCompletedSound;
	public AudioClip objFailedSound;
	/// <summary>
	/// Each source stays null when its clip is unassigned, which is why every Play call checks the
	/// source first.
	/// </summary>
	private AudioSource clickAS;
	private AudioSource checkpointAS;
	private AudioSource objCompletedAS;
	private AudioSource objFailedAS;

	// Coin amount
	private int coinAmount = 20;

	// Awake
	public virtual void Awake () 
	{
		// Other objects reach this component through Global. Audio stays off until OnGUI sees the
		// game unpaused.
		Global.SetInGameGUI(this);
		Global.SetAudioEnabled(false);
		
		if(clickSound)
		{
			// One AudioSource per assigned clip, so different UI sounds can overlap. A doppler
			// level of 0 keeps their pitch from shifting with relative movement.
			clickAS = (AudioSource)gameObject.AddComponent (typeof (AudioSource));
			clickAS.loop = false;
			clickAS.playOnAwake = false;
			clickAS.clip = clickSound;
			clickAS.dopplerLevel = 0;
		}

		if(checkpointSound)
		{
			checkpointAS = (AudioSource)gameObject.AddComponent (typeof (AudioSource));
			checkpointAS.loop = false;
			checkpointAS.playOnAwake = false;
			checkpointAS.clip = checkpointSound;
			checkpointAS.dopplerLevel = 0;
		}
		
		if(objCompletedSound)
		{
			objCompletedAS = (AudioSource)gameObject.AddComponent (typeof (AudioSource));
			objCompletedAS.loop = false;
			objCompletedAS.playOnAwake = false;
			objCompletedAS.clip = objCompletedSound;
			objCompletedAS.dopplerLevel = 0;
		}

		if(objFailedSound)
		{
			objFailedAS = (AudioSource)gameObject.AddComponent (typeof (AudioSource));
			objFailedAS.loop = false;
			objFailedAS.playOnAwake = false;
			objFailedAS.clip = objFailedSound;
			objFailedAS.dopplerLevel = 0;
		}
	}

	// Start
	public virtual void Start () 
	{
		if (vehicle == null)
		{
			// Fallback when no vehicle was assigned in the Inspector. InGameHUD reads the
			// PlayerControls and Vehicle components from it on every GUI pass.
			vehicle = GameObject.FindGameObjectWithTag("Player");
		}
	}
	
	// Update
	public virtual void Update ()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			// Escape toggles the pause menu only when no failure, results or briefing screen is
			// up, since those screens hold the pause themselves.
			if(!showError && !showLevelCompleted  && !showMessage)
			{
				showMenu = !showMenu;
				pauseGame = showMenu;
			}
		}

		// Holding Tab slides the current objective in. The showNextObjective check keeps it from
		// interrupting the automatic next-objective slide.
		if(Input.GetKey(KeyCode.Tab) && !showError  && !showLevelCompleted  && !showMessage  && !showMenu  && !showObjective  && !showNextObjective)
		{
			showObjective = true;
			// If no slide is running, a full 0.25 s slide starts from the off-screen position.
			// Otherwise the running slide is reversed so it resumes from its current point.
			// Example: with 0.1 s of a slide-out left, the new end is now + 0.15 s, so the lerp
			// fraction starts at 0.4 and x stays at about -307 instead of jumping.
			if(objGUIPositionTimer < Time.fixedTime)
			{
				objGUIPositionTimer = Time.fixedTime + objGUIEaseTime;
				objGUICurrentPos = objGUIStartPos;
			}
			else
			{
				objGUIPositionTimer = Time.fixedTime + (objGUIEaseTime - (objGUIPositionTimer - Time.fixedTime));			
			}
		}
		else if(!Input.GetKey(KeyCode.Tab) && showObjective)
		{
			showObjective = false;
			if(objGUIPositionTimer < Time.fixedTime)
			{
				objGUIPositionTimer = Time.fixedTime + objGUIEaseTime;
				objGUICurrentPos = objGUIEndPos;
			}
			else
			{
				objGUIPositionTimer = Time.fixedTime + (objGUIEaseTime - (objGUIPositionTimer - Time.fixedTime));			
			}
		}
		
		// Applied every frame rather than on change, so whatever sets pauseGame (menu, briefing,
		// failure or results) takes effect on the next Update. The minimap camera is switched off
		// while paused.
		if(pauseGame)
		{
 			showHUD = false;
			Global.PauseGame(true);
			
			if(Global.GetMinimap())
			{
				((Camera)Global.GetMinimap().gameObject.GetComponent(typeof(Camera))).enabled = false;
			}
		}
		else
		{
			showHUD = true;
 			Global.PauseGame(false);
			
			if(Global.GetMinimap())
			{
				((Camera)Global.GetMinimap().gameObject.GetComponent(typeof(Camera))).enabled = true;
			}
		}
		
		// When the objective-complete banner expires, the stored next objective text takes over
		// and slides in for nextObjDuration seconds.
		if(showObjComplete && objCompleteTimer < Time.fixedTime)
		{
			showObjComplete = false;
			showObjective = false;
			showNextObjective = true;
			objectiveText = nextObjectiveText;
			objGUIPositionTimer = Time.fixedTime + objGUIEaseTime;
			nextObjTimer = Time.fixedTime + nextObjDuration;
		}
		
		if(showCheckpointReached && checkpointReachedTimer < Time.fixedTime)
		{
			showCheckpointReached = false;
		}
	
		// The fraction is the elapsed part of the 0.25 s slide. Mathf.Lerp clamps it to 0..1, so
		// once the timer passes the panel rests at x = 0. Example: 0.1 s into a slide-in gives 0.4
		// and x = -512 + 0.4 * 512 ≈ -307.
		if(showObjective || showNextObjective)
		{
			objGUICurrentPos = (int)Mathf.Lerp(objGUIStartPos, objGUIEndPos, (objGUIEaseTime - (objGUIPositionTimer - Time.fixedTime)) / (objGUIEaseTime));
		}
		else if(objGUIPositionTimer > Time.fixedTime)
		{
			objGUICurrentPos = (int)Mathf.Lerp(objGUIEndPos, objGUIStartPos, (objGUIEaseTime - (objGUIPositionTimer - Time.fixedTime)) / (objGUIEaseTime));
		}

		// Once the next-objective display time runs out, the slide-out starts. The lerp above
		// holds the panel at x = 0 until then.
		if(showNextObjective && nextObjTimer < Time.fixedTime)
		{
			showNextObjective = false;
			objGUIPositionTimer = Time.fixedTime + objGUIEaseTime;
		}
	}

	/// <summary>
	/// Losing focus opens the pause menu. Global.PauseGame(false) is called here, and Update
	/// applies the pause from pauseGame on its next run.
	/// </summary>
	public virtual void OnApplicationFocus(bool focus)
	{
 		if(!focus)
		{
			showMenu = true;
			pauseGame = true;
 			Global.PauseGame(false);
		}
	}
	
	// On GUI
	public virtual void OnGUI () 
	{
		// Audio is switched back on by the first GUI pass after Awake muted it, but only while the
		// game is not paused.
		if(!Global.IsAudioEnabled() && !Global.IsPaused())
		{
			Global.SetAudioEnabled(true);
		}

		GUI.skin = newSkin;

		// Full-screen views are exclusive and checked in priority order: loading, failure, level
		// results, game completed. Only when none is up are the HUD and its overlays layered.
		if(loadingLevel)
		{
			GUI.BeginGroup(new Rect(0, 0, Screen.width, Screen.height));
			GUI.Box(new Rect(0, 0, Screen.width, Screen.height), string.Empty);
			// The dark strip behind the loading image takes its height from loadingTexture, not
			// from menuBackground128.
			GUI.DrawTexture(new Rect(0, Screen.height / 2 - loadingTexture.height / 2, Screen.width, loadingTexture.height), menuBackground128);
			GUI.DrawTexture(new Rect(Screen.width / 2 - loadingTexture.width / 2, Screen.height / 2 - loadingTexture.height / 2, loadingTexture.width, loadingTexture.height), loadingTexture);
			GUI.EndGroup();
		}
		else if(showError)
		{
			ErrorGUI();
		}
		else if(showLevelCompleted)
		{
			LevelCompletedGUI();
		}
		else if(showGameCompleted)
		{
			GameCompletedGUI();
		}
		else
		{
			if(showHUD)
			{
				InGameHUD();
			}
			
			if(showMenu && !showError && !showLevelCompleted && !showMessage)
			{
				MenuGUI();
			}
			
			// The panel is also drawn while a slide-out is still running. With both flags false,
			// that case falls to NextObjectiveGUI, so a Tab panel slides out using
			// newObjectiveTexture.
			if(showObjective || showNextObjective || objGUIPositionTimer > Time.fixedTime)
			{
				if(!showMenu && !showError && !showLevelCompleted && !showMessage)
				{
					if(showObjective)
					{
						ObjectiveGUI();
					}
					else
					{
						NextObjectiveGUI();
					}
				}
			}

			if(showMessage)
			{
				MessageGUI();
			}
			
			// Banners, progress bar and stop prompt are hidden while the pause menu is open, but
			// their timers keep counting in Update.
			if(!showMenu && showCheckpointReached)
			{
				CheckpointReachedGUI();
			}
			
			if(!showMenu && showObjComplete)
			{
				ObjCompleteGUI();
			}
			
			if(!showMenu && showProgressBar)
			{
				ProgressBarGUI();
			}
			
			if(!showMenu && showStopVehicle)
			{
				StopVehicleGUI();
			}
		}
	}

	/// <summary>
	/// Draws the menu button, damage readout, speedometer with gear, and the countdown for timed
	/// objectives. It needs the vehicle to carry both PlayerControls and Vehicle components.
	/// </summary>
	private void InGameHUD()
	{		
		// Menu button
		GUILayout.BeginArea(new Rect(0, Screen.height - 40, Screen.width, 40));
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();

 		// The button only sets the flags. Update pauses the game and hides the HUD on its next
 		// run.
 		if(GUILayout.Button(new GUIContent("MENU"), GUI.skin.customStyles[9], GUILayout.Width(160), GUILayout.Height(40)))
		{
			if(clickAS) clickAS.Play();
			showMenu = true;
			pauseGame = true;
		}
 
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.EndArea();
		
		// Visual damage meter
		GUI.DrawTexture(new Rect(Screen.width - 200, 0, 200, 40), damageMeterTexture);
		GUILayout.BeginArea(new Rect(Screen.width - 200, 8, 200, 40));
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.Label(new GUIContent(((PlayerControls)vehicle.GetComponent(typeof(PlayerControls))).damagePercentage.ToString() ), GUI.skin.customStyles[10]);
		GUILayout.Space(40);
		GUILayout.EndHorizontal();
		GUILayout.EndArea();
		
		// Speedometer
		float minMPHAngle = -228.0f;
		float maxMPHAngle = 51.0f;

		// 35 px of the dial extend past the right and bottom screen edges.
		int speedometerPosX = Screen.width - (speedometerTexture.width - 35);
		int speedometerPosY = Screen.height - (speedometerTexture.height - 35);

		// Draw speedometer
		GUI.BeginGroup(new Rect(speedometerPosX, speedometerPosY, speedometerTexture.width, speedometerTexture.height));
		GUI.DrawTexture(new Rect(0, 0, speedometerTexture.width, speedometerTexture.height), speedometerTexture);
 
		Vector2 pivotPoint = new Vector2(speedometerTexture.width / 2, speedometerTexture.height / 2);
		Matrix4x4 matrixBackup = GUI.matrix;
		float rotation;

		// The needle angle grows by 3.12 degrees per mph from -228 and is clamped to [-228, 51],
		// so it stops at about 89.4 mph (279 / 3.12). Example: 50 mph gives -228 + 156 = -72
		// degrees.
		rotation = minMPHAngle + (((Vehicle)vehicle.GetComponent(typeof(Vehicle))).currentSpeedMPH * 3.12f);

		if(rotation < minMPHAngle)
		{
			rotation = minMPHAngle;
		}
		else if(rotation > maxMPHAngle)
		{
			rotation = maxMPHAngle;
		}
 
		// RotateAroundPivot changes GUI.matrix, so the saved matrix is restored after the needle;
		// otherwise every later control would be drawn rotated.
		GUIUtility.RotateAroundPivot(rotation, pivotPoint);
		GUI.DrawTexture(new Rect(pivotPoint.x, pivotPoint.y - needleTexture.height / 2, needleTexture.width, needleTexture.height), needleTexture);
		GUI.matrix = matrixBackup;
 
		// When the speed is between -1 and 1, the gear shows 0 whatever gear is selected.
		if(((Vehicle)vehicle.GetComponent(typeof(Vehicle))).currentSpeed >= 1 || ((Vehicle)vehicle.GetComponent(typeof(Vehicle))).currentSpeed <= -1)
		{
			if(((Vehicle)vehicle.GetComponent(typeof(Vehicle))).reverse)
			{
				currentGear = "R";
			}
			else
			{
				currentGear =  ((Vehicle)vehicle.GetComponent(typeof(Vehicle))).currentGear + 1 + "";
			}
		}
		else
		{
			currentGear = "0";
		}

		// Current gear
		GUI.Label(new Rect(speedometerTexture.width / 2 + 40, speedometerTexture.height / 2 + 54, 50, 60), currentGear, GUI.skin.customStyles[1]);
		GUI.EndGroup();	
		
		// Objective remaining time
		if(activeObjective && activeObjective.hasTimeLimit)
		{
			// Seconds left until the objective's deadline, shown as mm:ss by ConvertToTimeString.
			float displayTime = activeObjective.timer - Time.fixedTime;
			
			GUI.BeginGroup(new Rect(Screen.width - timeRemainingTexture.width, Screen.height / 2, timeRemainingTexture.width, timeRemainingTexture.height));
			GUI.DrawTexture(new Rect(0, 0, timeRemainingTexture.width, timeRemainingTexture.height), timeRemainingTexture);
			GUI.Label(new Rect(0, timeRemainingTexture.height / 4, timeRemainingTexture.width, timeRemainingTexture.height / 2 + 16), new GUIContent( ConvertToTimeString(displayTime) ), GUI.skin.customStyles[7]);
			GUI.EndGroup();
		}
	}

	private void TakeCoins(int amount)
	{
		// Sends the spend request to FOG.API. The result only reaches OnCoinsUsed, which logs it;
		// the calling button has already closed the failure screen.
		FOG.API.UseCoins(amount, new BoolCallback(OnCoinsUsed));
	}

	private void OnCoinsUsed(bool success)
	{
		if(success)
		{
			Debug.Log("Coins spend.");
		}
		else
		{
			Debug.Log("Coins not spend");
		}
	}

	private void ErrorGUI()
	{
		int menuHeight = 128;

		if(errorType == enumErrorMessageType.Offence)
		{
			// The policeman is drawn with half its height below the bottom edge of the screen.
			GUI.DrawTexture(new Rect(Screen.width - policemanTexture.width, Screen.height - policemanTexture.height * 0.5f, policemanTexture.width, policemanTexture.height), policemanTexture, ScaleMode.StretchToFill, true);
		}

		GUI.DrawTexture(new Rect(Screen.width / 2 - objFailedTexture.width / 2, 96, objFailedTexture.width, objFailedTexture.height), objFailedTexture, ScaleMode.StretchToFill, true);
		GUI.DrawTexture(new Rect(0, Screen.height / 2 - menuBackground128.height / 2 - 16, Screen.width, menuBackground128.height), menuBackground128, ScaleMode.StretchToFill, true);
		
		GUILayout.BeginArea(new Rect(0, Screen.height / 2 - menuHeight / 2, Screen.width, menuHeight - 32));
		GUILayout.Label(errorMessage, GUI.skin.customStyles[0]);
		GUILayout.BeginVertical();
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
 		
		// Offence and Crash offer a paid way to continue when the user id is not 0 and the balance
		// covers coinAmount. Space triggers that paid option, so when it is not offered Space does
		// nothing on these two screens.
		if(errorType == enumErrorMessageType.Offence)
		{
			if(FOG.API.user.userId != 0)
			{
				if(Global.user.coins >= coinAmount)
				{
		 			if(GUILayout.Button(new GUIContent("Pay " + coinAmount + " Coins"), GUILayout.Width(180), GUILayout.Height(45)) || (showError && Input.GetKeyDown(KeyCode.Space)))
					{
						if(clickAS) clickAS.Play();
						showError = false;
						pauseGame = false;
						TakeCoins(coinAmount);
					}
				}
			}

			if(GUILayout.Button(new GUIContent("Restart Level"), GUILayout.Width(180), GUILayout.Height(45)))
			{
				if(clickAS) clickAS.Play();
				LoadLevel(Application.loadedLevel);
			}
		}
		else if(errorType == enumErrorMessageType.Crash)
		{
			if(FOG.API.user.userId != 0)
			{
				if(Global.user.coins >= coinAmount)
				{
		 			// Repair charges the coins, closes the failure screen and resets the vehicle's
		 			// damage, so play resumes where it stopped.
		 			if(GUILayout.Button(new GUIContent("Repair " + coinAmount + " Coins"), GUILayout.Width(180), GUILayout.Height(45)) || (showError && Input.GetKeyDown(KeyCode.Space)))
					{
						TakeCoins(coinAmount);
						if(clickAS) clickAS.Play();
						showError = false;
						pauseGame = false;
						((PlayerControls)vehicle.GetComponent(typeof(PlayerControls))).ResetDamage();
					}
				}
			}

			if(GUILayout.Button(new GUIContent("Restart Level"), GUILayout.Width(180), GUILayout.Height(45)))
			{
				if(clickAS) clickAS.Play();
				LoadLevel(Application.loadedLevel);
			}
		}
		else
		{
			// Other failure types can only restart or return to the menu, and here Space restarts
			// the level.
			if(GUILayout.Button(new GUIContent("Restart Level"), GUILayout.Width(180), GUILayout.Height(45)) || (showError && Input.GetKeyDown(KeyCode.Space)))
			{
				if(clickAS) clickAS.Play();
				LoadLevel(Application.loadedLevel);
			}

		}
		
		if(GUILayout.Button(new GUIContent("Main Menu"), GUILayout.Width(180), GUILayout.Height(45)))
		{
			if(clickAS) clickAS.Play();
			// Scene index 0 is loaded for every main-menu button in this class.
			LoadLevel(0);
		}
		
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.EndVertical();		
		GUILayout.EndArea();
	}
	
	private void LevelCompletedGUI()
	{		
		// Convert time numbers to mm:ss format
		string oldTimeString = ConvertToTimeString(levelOldTime);
		string newTimeString = ConvertToTimeString(levelCompletedTime);
				
		GUI.DrawTexture(new Rect(Screen.width / 2 - missionCompleteTexture.width / 2, 64, missionCompleteTexture.width, missionCompleteTexture.height), missionCompleteTexture, ScaleMode.StretchToFill, true);
		GUI.DrawTexture(new Rect(0, Screen.height / 2 - menuBackground256.height / 2, Screen.width, menuBackground256.height), menuBackground256, ScaleMode.StretchToFill, true);
		
		// A previous time of 0 counts as no record yet, so a first completion always shows the
		// record panel, as does any faster time. Example: old 95 s and new 80 s shows the record
		// panel; old 70 s and new 80 s shows the Sorry panel, and equal times also do.
		if(levelOldTime > levelCompletedTime || levelOldTime == 0.0f)
		{
			GUILayout.BeginArea(new Rect(0, Screen.height / 2 - menuBackground256.height / 2, Screen.width, menuBackground256.height));
			GUILayout.BeginVertical();
			GUILayout.Space(20);
			GUILayout.Label(new GUIContent("Congratulations, a new record!"), GUI.skin.customStyles[3]);
			
			// Display stars
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			// Each star is filled when the status reaches that star's constant, otherwise it is
			// drawn gray.
			if(levelCompletedStatus >= Global.LEVEL_STATUS_1_STAR)
			{
				GUILayout.Label(starTexture);
			}
			else
			{
				GUILayout.Label(starGrayTexture);
			}

			if(levelCompletedStatus >= Global.LEVEL_STATUS_2_STARS)
			{
				GUILayout.Label(starTexture);
			}
			else
			{
				GUILayout.Label(starGrayTexture);
			}
			
			if(levelCompletedStatus >= Global.LEVEL_STATUS_3_STARS)
			{
				GUILayout.Label(starTexture);
			}
			else
			{
				GUILayout.Label(starGrayTexture);
			}
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
						
			GUILayout.Label(new GUIContent("Your new best time is:"), GUI.skin.customStyles[5]);
			GUILayout.Label(new GUIContent(newTimeString), GUI.skin.customStyles[6]);
			GUILayout.FlexibleSpace();
			GUILayout.EndVertical();
			GUILayout.EndArea();
		}
		else // Level time is worse than the record time
		{
			GUILayout.BeginArea(new Rect(0, Screen.height / 2 - menuBackground256.height / 2, Screen.width, menuBackground256.height));
			GUILayout.BeginVertical();
			GUILayout.Space(20);
			GUILayout.Label(new GUIContent("Sorry!"), GUI.skin.customStyles[3]);
			GUILayout.Label(new GUIContent("You didn't break your record this time. Try again for a better result!"), GUI.skin.customStyles[5]);
			GUILayout.Space(20);
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.Label(new GUIContent("Current time:"), GUI.skin.customStyles[5]);
			GUILayout.FlexibleSpace();
			GUILayout.Label(new GUIContent("Personal best:"), GUI.skin.customStyles[5]);
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.Label(new GUIContent(newTimeString), GUI.skin.customStyles[6]);
			GUILayout.FlexibleSpace();
			GUILayout.Label(new GUIContent(oldTimeString), GUI.skin.customStyles[6]);
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			GUILayout.EndVertical();
			GUILayout.EndArea();
		}

			
		// The buttons use a second area over the same rectangle. Its leading FlexibleSpace pushes
		// them to the bottom, below the text of the first area.
		GUILayout.BeginArea(new Rect(0, Screen.height / 2 - menuBackground256.height / 2, Screen.width, menuBackground256.height));
		GUILayout.BeginVertical();
		GUILayout.FlexibleSpace();
		
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		// The first time the game is finished, Continue replaces the next-objective button and
		// switches to the game-completed view. SetEndScreenShown keeps that view from appearing
		// again.
		if(Global.IsGameCompleted() && !Global.IsEndScreenShown())
		{
			if(GUILayout.Button(new GUIContent("Continue"), GUILayout.Width(180), GUILayout.Height(45)) || (showLevelCompleted && Input.GetKeyDown(KeyCode.Space)))
			{
				Global.SetEndScreenShown(true);
				showGameCompleted = true;
				showLevelCompleted = false;
			}
		}
		else
		{
			// Next objective is offered only when a later entry exists in Global.missionStatus.
			// The mission index is advanced first, then that mission's scene is loaded from
			// missionLevelID.
			if(Global.GetCurrentMission() < Global.missionStatus.Length - 1)
			{
				if(GUILayout.Button(new GUIContent("Next objective"), GUILayout.Width(180), GUILayout.Height(45)) || (showLevelCompleted && Input.GetKeyDown(KeyCode.Space)))
				{
					if(clickAS) clickAS.Play();
					showLevelCompleted = false;
					Global.SetCurrentMission(Global.GetCurrentMission() + 1);
					LoadLevel(Global.missionLevelID[Global.GetCurrentMission()]);
				}
			}
		}

		// Replay mission
		if(GUILayout.Button(new GUIContent("Replay"), GUILayout.Width(180), GUILayout.Height(45)))
		{
			if(clickAS) clickAS.Play();
			LoadLevel(Global.missionLevelID[Global.GetCurrentMission()]);
		}
		
		if(GUILayout.Button(new GUIContent("Main menu"), GUILayout.Width(180), GUILayout.Height(45)))
		{
			if(clickAS) clickAS.Play();
			LoadLevel(0);
		}
				
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.Space(16);
		GUILayout.EndVertical();		
		GUILayout.EndArea();
	}
	
	private void MenuGUI()
	{
		int menuHeight = 192;
		
		GUI.DrawTexture(new Rect(Screen.width / 2 - gamePausedTexture.width / 2, 64, gamePausedTexture.width, gamePausedTexture.height), gamePausedTexture, ScaleMode.StretchToFill, true);
		GUI.DrawTexture(new Rect(0, Screen.height / 2 - menuHeight / 2, Screen.width, menuHeight), menuBackground256, ScaleMode.StretchToFill, true);

		GUILayout.BeginArea(new Rect(0, Screen.height / 2 - menuHeight / 2, Screen.width, menuHeight));
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		
		GUILayout.BeginVertical();
		GUILayout.FlexibleSpace();
		
		// Back to game only clears the flags. Update unpauses the game and restores the HUD and
		// minimap on its next run.
		if(GUILayout.Button(new GUIContent("Back to game"), GUILayout.Width(180), GUILayout.Height(45)) || (showMenu && Input.GetKeyDown(KeyCode.Space)))
		{
			showMenu = false;
			pauseGame = false;
			if(clickAS) clickAS.Play();
		}
		
		if(GUILayout.Button(new GUIContent("Restart level"), GUILayout.Width(180), GUILayout.Height(45)))
		{
			if(clickAS) clickAS.Play();
			LoadLevel(Application.loadedLevel);
		}

		if(GUILayout.Button(new GUIContent("Main menu"), GUILayout.Width(180), GUILayout.Height(45)))
		{
			if(clickAS) clickAS.Play();
			LoadLevel(0);
		}
		GUILayout.FlexibleSpace();
 		GUILayout.EndVertical();
		
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.EndArea();
	}
	
	private void MessageGUI()
	{
		// The briefing uses three GUILayout areas over the same 384-px band: header and body at
		// the top, the records row above a 48-px gap, and the Continue button at the bottom. The
		// body is fixed at 384 + 236 = 620 px wide.
		int menuHeight = 384;
		int messageWidth = menuHeight + 236;
		
		GUI.DrawTexture(new Rect(0, Screen.height / 2 - menuHeight / 2, Screen.width, menuHeight), menuBackground384, ScaleMode.StretchToFill, true);
		GUILayout.BeginArea(new Rect(0, Screen.height / 2 - menuHeight / 2, Screen.width, menuHeight));
		GUILayout.BeginVertical();
		GUILayout.Space(24);
		GUILayout.Label(new GUIContent(messageHeader), GUI.skin.customStyles[3]);
		
		GUILayout.Space(8);

		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.Label(new GUIContent(messageBody), GUI.skin.customStyles[4], GUILayout.Width(messageWidth));
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();	
		
	
		GUILayout.FlexibleSpace();
		
		GUILayout.EndVertical();
		GUILayout.EndArea();
		
		GUILayout.BeginArea(new Rect(0, Screen.height / 2 - menuHeight / 2, Screen.width, menuHeight));
		GUILayout.BeginVertical();
		GUILayout.FlexibleSpace();
		
		// Display objective record information
		GUILayout.Label(new GUIContent("Objective records:"), GUI.skin.customStyles[8]);	

		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();

		GUILayout.BeginVertical();
		GUILayout.Label(new GUIContent("Personal best:"), GUI.skin.customStyles[5]);

		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		if(startMessageCurrentStatus >= Global.LEVEL_STATUS_1_STAR)
		{
			GUILayout.Label(starTexture, GUILayout.Width(32), GUILayout.Height(32));
		}
		else
		{
			GUILayout.Label(starGrayTexture, GUILayout.Width(32), GUILayout.Height(32));
		}
		
		if(startMessageCurrentStatus >= Global.LEVEL_STATUS_2_STARS)
		{
			GUILayout.Label(starTexture, GUILayout.Width(32), GUILayout.Height(32));
		}
		else
		{
			GUILayout.Label(starGrayTexture, GUILayout.Width(32), GUILayout.Height(32));
		}
		
		if(startMessageCurrentStatus >= Global.LEVEL_STATUS_3_STARS)
		{
			GUILayout.Label(starTexture, GUILayout.Width(32), GUILayout.Height(32));
		}
		else
		{
			GUILayout.Label(starGrayTexture, GUILayout.Width(32), GUILayout.Height(32));
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		
		GUILayout.Label(new GUIContent(startMessageBestTimeString), GUI.skin.customStyles[7]);
		GUILayout.EndVertical();

		GUILayout.FlexibleSpace();

		GUILayout.BeginVertical();
		GUILayout.Label(new GUIContent("Record to beat:"), GUI.skin.customStyles[5]);
		
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		if(startMessageNextStatus >= Global.LEVEL_STATUS_1_STAR)
		{
			GUILayout.Label(starTexture, GUILayout.Width(32), GUILayout.Height(32));
		}
		else
		{
			GUILayout.Label(starGrayTexture, GUILayout.Width(32), GUILayout.Height(32));
		}
		
		if(startMessageNextStatus >= Global.LEVEL_STATUS_2_STARS)
		{
			GUILayout.Label(starTexture, GUILayout.Width(32), GUILayout.Height(32));
		}
		else
		{
			GUILayout.Label(starGrayTexture, GUILayout.Width(32), GUILayout.Height(32));
		}
		
		if(startMessageNextStatus >= Global.LEVEL_STATUS_3_STARS)
		{
			GUILayout.Label(starTexture, GUILayout.Width(32), GUILayout.Height(32));
		}
		else
		{
			GUILayout.Label(starGrayTexture, GUILayout.Width(32), GUILayout.Height(32));
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		
		GUILayout.Label(new GUIContent(startMessageNextTimeString), GUI.skin.customStyles[7]);
		GUILayout.EndVertical();

		GUILayout.FlexibleSpace();

		GUILayout.EndHorizontal();

				
		GUILayout.Space(48);
		
		GUILayout.EndVertical();
		GUILayout.EndArea();
		
		GUILayout.BeginArea(new Rect(0, Screen.height / 2 - menuHeight / 2, Screen.width, menuHeight));
		GUILayout.BeginVertical();
		GUILayout.FlexibleSpace();
		
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		// Continue closes the briefing and starts the mission controller's level timer when one is
		// registered. It then slides in the objective text for nextObjDuration seconds.
		if(GUILayout.Button(new GUIContent("Continue"), GUILayout.Width(180), GUILayout.Height(45)) || (showMessage && Input.GetKeyDown(KeyCode.Space)))
		{
			messageBody = string.Empty;
			showMessage = false;
			pauseGame = false;
			showMenu = false;
			if(Global.GetMissionController())
			{
				Global.GetMissionController().StartLevelTimer();
			}

			if(clickAS) clickAS.Play();
			
			showNextObjective = true;
			objGUIPositionTimer = Time.fixedTime + objGUIEaseTime;
			nextObjTimer = Time.fixedTime + nextObjDuration;
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.Space(16);
		
		GUILayout.EndVertical();
		GUILayout.EndArea();
	}

	private void ObjCompleteGUI()
	{
		GUI.BeginGroup(new Rect(Screen.width / 2 - objCompleteTexture.width / 2, 100, objCompleteTexture.width, objCompleteTexture.height));
		// The alpha is the seconds left before expiry, so with the default 4 s it starts at 4 and
		// drops below 1 only in the final second. Example: 0.5 s left gives alpha 0.5.
		if(objCompleteTimer > Time.fixedTime - 1)
		{
			Color temp = GUI.color;
			temp.a = objCompleteTimer - Time.fixedTime;
			GUI.color = temp;
		}
		
		GUI.DrawTexture(new Rect(0, 0, objCompleteTexture.width, objCompleteTexture.height), objCompleteTexture, ScaleMode.StretchToFill, true);
		GUI.EndGroup();
	}

	private void NextObjectiveGUI()
	{
		// objGUICurrentPos is the slide offset computed in Update. The text starts 76 px into the
		// panel and wraps at two thirds of the texture width.
		GUI.DrawTexture(new Rect(objGUICurrentPos, 16, newObjectiveTexture.width, newObjectiveTexture.height), newObjectiveTexture, ScaleMode.StretchToFill, true);
		
		GUILayout.BeginArea(new Rect(objGUICurrentPos + 76, 54, newObjectiveTexture.width, newObjectiveTexture.width));
		GUILayout.Label(new GUIContent(objectiveText), GUI.skin.customStyles[2], GUILayout.Width(newObjectiveTexture.width * 0.66f));
		GUILayout.EndArea();
	}

	private void ObjectiveGUI()
	{
		GUI.DrawTexture(new Rect(objGUICurrentPos, 16, objDisplay.width, objDisplay.height), objDisplay, ScaleMode.StretchToFill, true);
		
		GUILayout.BeginArea(new Rect(objGUICurrentPos + 76, 54, objDisplay.width, objDisplay.width));
		GUILayout.Label(new GUIContent(objectiveText), GUI.skin.customStyles[2], GUILayout.Width(objDisplay.width * 0.66f));
		GUILayout.EndArea();
	}
	
	private void CheckpointReachedGUI()
	{
		GUI.BeginGroup(new Rect(Screen.width / 2 - checkpointReachedTexture.width / 2, 100, checkpointReachedTexture.width, checkpointReachedTexture.height));
		// Same fade as the objective banner: the alpha equals the seconds left on
		// checkpointReachedTimer.
		if(checkpointReachedTimer > Time.fixedTime - 1)
		{
			Color temp = GUI.color;
			temp.a = checkpointReachedTimer - Time.fixedTime;
			GUI.color = temp;
		}

		GUI.DrawTexture(new Rect(0, 0, checkpointReachedTexture.width, checkpointReachedTexture.height), checkpointReachedTexture, ScaleMode.StretchToFill, true);
		GUI.EndGroup();
	}

	private void ProgressBarGUI()
	{
		int progressBarWidth = 512;
		int progressBarHeight = 64;

		// The 512 × 64 group sits 100 px above screen center. The label texture fills its top half
		// and the bar its bottom half.
		GUI.BeginGroup(new Rect(Screen.width / 2 - progressBarWidth / 2, Screen.height / 2 - progressBarHeight / 2 - 100, progressBarWidth, progressBarHeight));
		GUI.DrawTexture(new Rect(progressBarWidth / 2 - progressBarText.width / 2, 0, progressBarText.width, progressBarText.height), progressBarText);
		GUI.Box(new Rect(0, progressBarHeight / 2, progressBarWidth, progressBarHeight / 2), string.Empty);
		// The fill is 512 * progressBarValue - 2 wide, starting at x = 2, so UpdateProgressBar
		// expects a 0..1 fraction. Example: 0.5 gives 254 px.
		GUI.DrawTexture(new Rect(2, progressBarHeight / 2, progressBarWidth * progressBarValue - 2, progressBarFull.height), progressBarFull);
		GUI.EndGroup();
	}
	
	private void StopVehicleGUI()
	{
		GUI.DrawTexture(new Rect(Screen.width / 2 - stopVehicleTexture.width / 2, Screen.height / 2 - stopVehicleTexture.height / 2 - 100, stopVehicleTexture.width, stopVehicleTexture.height), stopVehicleTexture);
	}
	
	private void GameCompletedGUI()
	{		
		// Game completed texture
		GUI.DrawTexture(new Rect(Screen.width / 2 - gameCompletedTexture.width / 2, 0, gameCompletedTexture.width, gameCompletedTexture.height), gameCompletedTexture);
		
		// User avatar
		if(FOG.API.user.userId != 0)
		{
			GUI.DrawTexture(new Rect(Screen.width / 2 - 218, 265, 135, 135), Global.userAvatar);
		}
		
		// Back to main menu
		int centerWidth = 256;
		int centerHeight = 48;
		
		GUI.BeginGroup(new Rect(Screen.width / 2 - centerWidth / 2, Screen.height - centerHeight - 56, centerWidth, centerHeight));
		if(GUI.Button(new Rect(centerWidth / 2 - 90, 0, 180, 45), "Main Menu"))
		{
			if(clickAS) clickAS.Play();
			LoadLevel(0);
		}
		GUI.EndGroup();
	}
	
	public virtual void ShowStartMessage(string header, string message)
	{
		// Pauses the game behind the briefing. When the mission's status is at least
		// LEVEL_STATUS_NO_STARS, the personal best is taken from Global's record.
		pauseGame = true;
		showMessage = true;
		messageHeader = header;
		messageBody = message;
		
		startMessageCurrentStatus = Global.GetMissionStatus(Global.GetCurrentMission());
		
		if(startMessageCurrentStatus >= Global.LEVEL_STATUS_NO_STARS)
		{
			startMessageBestTimeString = ConvertToTimeString(Global.GetMissionRecord(Global.GetCurrentMission()));
		}
		
		// Each status aims at the next star level and takes that level's target time from the
		// mission controller. At three stars the target stays at three and the earlier time string
		// is kept. Any other status falls back to the one-star target.
		if(startMessageCurrentStatus == Global.LEVEL_STATUS_NOT_COMPLETED)
		{
			startMessageNextStatus = Global.LEVEL_STATUS_1_STAR;
			startMessageNextTimeString = ConvertToTimeString(Global.GetMissionController().levelTime1Star);
		}
		else if(startMessageCurrentStatus == Global.LEVEL_STATUS_NO_STARS)
		{
			startMessageNextStatus = Global.LEVEL_STATUS_1_STAR;
			startMessageNextTimeString = ConvertToTimeString(Global.GetMissionController().levelTime1Star);
		}
		else if(startMessageCurrentStatus == Global.LEVEL_STATUS_1_STAR)
		{
			startMessageNextStatus = Global.LEVEL_STATUS_2_STARS;
			startMessageNextTimeString = ConvertToTimeString(Global.GetMissionController().levelTime2Stars);
		}
		else if(startMessageCurrentStatus == Global.LEVEL_STATUS_2_STARS)
		{
			startMessageNextStatus = Global.LEVEL_STATUS_3_STARS;
			startMessageNextTimeString = ConvertToTimeString(Global.GetMissionController().levelTime3Stars);
		}
		else if(startMessageCurrentStatus == Global.LEVEL_STATUS_3_STARS)
		{
			startMessageNextStatus = Global.LEVEL_STATUS_3_STARS;
		}
		else
		{
			startMessageNextStatus = Global.LEVEL_STATUS_1_STAR;
			startMessageNextTimeString = ConvertToTimeString(Global.GetMissionController().levelTime1Star);
		}
	}
	
	public virtual void ErrorMessage(enumErrorMessageType type)
	{
		// Only the first failure is shown. Later calls while the screen is up are ignored, so the
		// reason cannot change under the player.
		if(showError)
		{
			return;
		}
		
		errorType = type;
		
		// Any type without its own case shows errorMessageFail.
		switch(errorType)
		{
			case enumErrorMessageType.Crash:
				errorMessage = errorMessageCrash;
				break;
			case enumErrorMessageType.OffRoad:
				errorMessage = errorMessageOffRoad;
				break;
			case enumErrorMessageType.Offence:
				errorMessage = errorMessageMotoringOffence;
				break;
			case enumErrorMessageType.Buoy:
				errorMessage = errorMessageBuoy;
				break;
			case enumErrorMessageType.TimeOut:
				errorMessage = errorMessageTimeout;
				break;
			case enumErrorMessageType.Accident:
				errorMessage = errorMessageAccident;
				break;
			default:
				errorMessage = errorMessageFail;
				break;
		}
		
		// Setting pauseGame and showError here lets Update pause the game and OnGUI switch to
		// ErrorGUI.
		if(objFailedAS) objFailedAS.Play();
		pauseGame = true;
		showError = true;
	}
	
	public virtual void SetObjectiveText(string text)
	{
		objectiveText = text;
	}
	
	public virtual void CheckpointReached()
	{
		showCheckpointReached = true;
		// Calling again while the banner is up restarts its display time.
		checkpointReachedTimer = Time.fixedTime + checkpointReachedDuration;
		if(checkpointAS) checkpointAS.Play();
	}
	
	public virtual void ObjectiveCompleted(string nextObjText)
	{
		if(objCompletedAS) objCompletedAS.Play();
		// The text is held until the banner expires, when Update copies it into objectiveText.
		nextObjectiveText = nextObjText;
		showObjComplete = true;
		objCompleteTimer = Time.fixedTime + objCompleteDuration;
	}
	
	public virtual void LevelCompleted(int s, float oldTime, float t)
	{
		if(objCompletedAS) objCompletedAS.Play();
		// The results screen pauses play. t and oldTime are in seconds, as ConvertToTimeString
		// formats them, and s is compared against Global's star-status constants.
		pauseGame = true;
		levelCompletedStatus = s;
		levelCompletedTime = t;
		levelOldTime = oldTime;
		showLevelCompleted = true;
	}
	
	public virtual void LoadLevel(int levelID)
	{
		// Set before loading so OnGUI draws only the loading overlay from here on.
		loadingLevel = true;
		Application.LoadLevel(levelID);
	}
	
	public virtual void ShowProgressBar(bool show)
	{
		showProgressBar = show;
		// Showing or hiding the bar both restart it from empty.
		progressBarValue = 0;
	}
	
	public virtual void UpdateProgressBar(float val)
	{
		progressBarValue = val;
	}
	
	public virtual void ShowStopVehicle(bool show)
	{
		// While set and the menu is closed, OnGUI draws the stop prompt 100 px above screen
		// center.
		showStopVehicle = show;
	}
	
	public virtual void SetActiveObjective(Objective o)
	{
		activeObjective = o;
	}
	
	public virtual string ConvertToTimeString(float t)
	{
		// Gives whole minutes and leftover whole seconds, each padded to at least two digits, with
		// fractions truncated. Example: 125.7 s gives 2 and 5, so "02:05". Minutes of 100 or more
		// print in full, so 6000 s gives "100:00".
		int minutes = (int)(t / 60);
		int seconds = (int)(t % 60);

		string minutesString = null;
		string secondsString = null;

		if(minutes < 10)
		{
			minutesString = "0" + minutes;
		}
		else
		{
			minutesString = minutes.ToString();
		}
		
		if(seconds < 10)
		{
			secondsString = "0" + seconds;
		}
		else
		{
			secondsString = seconds.ToString();
		}

		return minutesString + ":" + secondsString;
	}
}
