using UnityEngine;

/// <summary>
/// A gear of a menu's header. MenuManager turns it as the menu's dropdown slides in and out; the
/// close gear turns the other way to the header gear, as meshed gears do.
/// </summary>
public class Menu_GearRotation : MonoBehaviour
{
	public float rotateAngle = 180f;
	public float rotateTime = 1f;

	// Degrees still to turn; below zero is clockwise.
	float angleLeft;

	/// <summary>
	/// Each call adds one turn of rotateAngle. The gears keep turning while the game is paused, as
	/// the menus do.
	/// </summary>
	public void RotateGear(bool clockwise)
	{
		if(clockwise)
			angleLeft -= rotateAngle;
		else
			angleLeft += rotateAngle;
	}

	void Update()
	{
		if(angleLeft == 0)
			return;

		float step = Mathf.Min(rotateAngle / rotateTime * Time.unscaledDeltaTime, Mathf.Abs(angleLeft));
		if(angleLeft < 0)
			step = -step;
		angleLeft -= step;

		Vector3 angles = transform.localEulerAngles;
		angles.z += step;
		transform.localEulerAngles = angles;
	}
}
