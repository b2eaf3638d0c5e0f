using UnityEngine;

// An objective of a level
public class Objective : MonoBehaviour
{
	public bool hasTimeLimit = false;
	// The time at which the objective runs out
	public float timer = 0.0f;
}
