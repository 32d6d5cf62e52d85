// Stand-in for NGUI's UICenterOnClick (the NGUI UI library is absent).
using UnityEngine;

/// <summary>
/// A child of a centred list: clicking it centres the list on it.
/// </summary>
public class UICenterOnClick : MonoBehaviour
{
	void OnClick()
	{
		for (Transform t = transform.parent; t != null; t = t.parent)
		{
			UICenterOnChild center = t.GetComponent<UICenterOnChild>();
			if (center != null)
			{
				center.CenterOn(transform);
				return;
			}
		}
	}
}
