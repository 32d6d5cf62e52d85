// Stand-in for NGUI's NGUITools (the NGUI UI library is absent).
using UnityEngine;

/// <summary>
/// Helpers the menus use to add, remove and show objects.
/// </summary>
public static class NGUITools
{
	/// <summary>
	/// A copy of the prefab placed under the parent, at its origin and at scale one.
	/// </summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject child = Object.Instantiate(prefab) as GameObject;
		child.transform.parent = parent.transform;
		child.transform.localPosition = Vector3.zero;
		child.transform.localScale = Vector3.one;
		return child;
	}

	public static void Destroy(Object obj)
	{
		Object.Destroy(obj);
	}

	public static void SetActive(GameObject go, bool state)
	{
		go.SetActive(state);
	}
}
