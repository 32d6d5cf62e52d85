// Stand-in for NGUI's UIBasicSprite (the NGUI UI library is absent).
using UnityEngine;

/// <summary>
/// Base of the sprite widgets: how much of the image is filled (the radial timers).
/// </summary>
public class UIBasicSprite : UIWidget
{
	public float fillAmount = 1f;
}
