// Stand-in for NGUI's UIWidget (the NGUI UI library is absent).
using UnityEngine;

/// <summary>
/// A drawn element of a menu: its transparency and size. Nothing is drawn here.
/// </summary>
public class UIWidget : UIRect
{
	public float alpha = 1f;
	public int width = 100;
	public int height = 100;

	public void SetDimensions(int w, int h)
	{
		width = w;
		height = h;
	}

	// Anchoring only affects the layout on screen, which is not drawn here.
	public void SetAnchor(GameObject target)
	{
	}
}
