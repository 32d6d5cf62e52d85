// Stand-in for NGUI's SpringPosition (the NGUI UI library is absent).
using UnityEngine;

/// <summary>
/// Pulls the object's local position towards a target, faster the stronger the spring, then stops.
/// Runs on unscaled time, as menus move while the game is paused.
/// </summary>
public class SpringPosition : MonoBehaviour
{
	public delegate void OnFinished();

	public Vector3 target;
	public float strength = 10f;
	public OnFinished onFinished;

	public static SpringPosition Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPosition spring = go.GetComponent<SpringPosition>();
		if (spring == null)
			spring = go.AddComponent<SpringPosition>();
		spring.target = pos;
		spring.strength = strength;
		spring.onFinished = null;
		spring.enabled = true;
		return spring;
	}

	void Update()
	{
		// Each frame closes the same share of the distance for the same time step.
		float share = 1f - (float)System.Math.Exp(-strength * Time.unscaledDeltaTime);
		Vector3 pos = Vector3.Lerp(transform.localPosition, target, share);

		if (Vector3.Distance(pos, target) >= 1f)
		{
			transform.localPosition = pos;
			return;
		}

		transform.localPosition = target;
		enabled = false;
		if (onFinished != null)
			onFinished();
	}
}
