using UnityEngine;

// The player's control of the vehicle, and the damage it has taken
public class PlayerControls : MonoBehaviour
{
	public int damagePercentage = 0;

	public virtual void ResetDamage()
	{
		damagePercentage = 0;
	}
}
