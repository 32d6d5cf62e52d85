// Stand-in for NGUI's UITexture (the NGUI UI library is absent).
using UnityEngine;

/// <summary>
/// A menu image drawn from a texture (profile pictures, target icons).
/// </summary>
public class UITexture : UIBasicSprite
{
	public Texture mainTexture;

	internal override string ShowText() { return alpha == 0f ? "(hidden)" : mainTexture == null ? null : mainTexture.name; }
}
