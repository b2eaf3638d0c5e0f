using UnityEngine;

// The state of the player's vehicle that the HUD shows
public class Vehicle : MonoBehaviour
{
	public float currentSpeedMPH = 0.0f;
	public float currentSpeed = 0.0f;
	public bool reverse = false;
	// Gear index from 0
	public int currentGear = 0;
}
