// Stand-in for NGUI's UISprite (the NGUI UI library is absent).
using UnityEngine;

/// <summary>
/// An image of a menu, named from the atlas.
/// </summary>
public class UISprite : UIBasicSprite
{
	public string spriteName = "";

	internal override string ShowText() { return alpha == 0f ? "(hidden)" : spriteName; }
}
