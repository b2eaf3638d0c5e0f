using UnityEngine;

// A level's mission: its star times and its timer
public class MissionController : MonoBehaviour
{
	// Times to beat for each star, in seconds
	public float levelTime1Star;
	public float levelTime2Stars;
	public float levelTime3Stars;

	// When the level timer started; -1 until it starts
	public float levelStartTime = -1.0f;

	public virtual void Awake()
	{
		Global.SetMissionController(this);
	}

	public virtual void StartLevelTimer()
	{
		levelStartTime = Time.fixedTime;
	}
}
