using UnityEngine;

/// <summary>
/// Shakes the game camera around its resting position and puts it back there when the shake ends.
/// Nothing shakes while the camera shake option is off.
/// </summary>
public class CameraShake : MonoBehaviour
{
	public float smallAmount = 0.05f;
	public float smallTime = 0.2f;
	public float bigAmount = 0.15f;
	public float bigTime = 0.4f;
	public float megaAmount = 0.3f;
	public float megaTime = 0.8f;
	// Swings a second.
	public float frequency = 12f;

	PlayerData playerData;
	Vector3 restPosition;
	float shakeAmount;
	float shakeTime;
	float shakeTimeLeft;

	void Awake()
	{
		restPosition = transform.position;
		playerData = GameObject.FindGameObjectWithTag("GameManager").GetComponent<PlayerData>();
	}

	public void SmallShake()
	{
		Shake(smallAmount, smallTime);
	}

	public void BigShake()
	{
		Shake(bigAmount, bigTime);
	}

	public void MegaShake()
	{
		Shake(megaAmount, megaTime);
	}

	/// <summary>
	/// Called after the camera is moved, so shakes return to the new place.
	/// </summary>
	public void UpdatePosition()
	{
		restPosition = transform.position;
	}

	/// <summary>
	/// A weaker shake does not cut a stronger one short.
	/// </summary>
	void Shake(float amount, float time)
	{
		if(!playerData.cameraShakeEnabled)
			return;

		if(shakeTimeLeft > 0 && amount < shakeAmount)
			return;

		shakeAmount = amount;
		shakeTime = time;
		shakeTimeLeft = time;
	}

	/// <summary>
	/// The offset swings on x and y and dies away over the shake's time.
	/// </summary>
	void Update()
	{
		if(shakeTimeLeft <= 0)
			return;

		shakeTimeLeft -= Time.deltaTime;
		if(shakeTimeLeft <= 0)
		{
			shakeAmount = 0;
			transform.position = restPosition;
			return;
		}

		float strength = shakeAmount * shakeTimeLeft / shakeTime;
		float angle = (shakeTime - shakeTimeLeft) * frequency * 2f * Mathf.PI;
		transform.position = restPosition + new Vector3(Mathf.Sin(angle) * strength, Mathf.Cos(angle * 1.3f) * strength, 0f);
	}
}
