// Stand-in for NGUI's UIRect (the NGUI UI library is absent).
using UnityEngine;

/// <summary>
/// Base of the NGUI widgets.
/// </summary>
public class UIRect : MonoBehaviour
{
	/// <summary>
	/// The nearest UIRect on the objects above this one, or null.
	/// </summary>
	public UIRect parent
	{
		get
		{
			for (Transform t = transform.parent; t != null; t = t.parent)
			{
				UIRect rect = t.GetComponent<UIRect>();
				if (rect != null)
					return rect;
			}
			return null;
		}
	}
}
