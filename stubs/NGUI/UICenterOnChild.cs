// Stand-in for NGUI's UICenterOnChild (the NGUI UI library is absent).
using UnityEngine;

/// <summary>
/// Keeps one child of a scrolled list centred and reports which one.
/// </summary>
public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);

	public float springStrength = 8f;
	public OnCenterCallback onCenter;

	public GameObject centeredObject { get; private set; }

	// A list shown again centres again on the child it had centred, and reports it.
	void OnEnable()
	{
		if (centeredObject != null && centeredObject.transform.parent == transform)
			CenterOn(centeredObject.transform);
	}

	internal override string ShowText() { return centeredObject == null ? null : "centred on " + centeredObject.name; }

	public void CenterOn(Transform target)
	{
		centeredObject = target.gameObject;
		if (onCenter != null)
			onCenter(centeredObject);
	}
}
