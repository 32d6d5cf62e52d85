// Stand-in for NGUI's UILabel (the NGUI UI library is absent).
using UnityEngine;

/// <summary>
/// A text of a menu.
/// </summary>
public class UILabel : UIWidget
{
	public string text = "";

	internal override string ShowText() { return alpha == 0f ? "(hidden)" : "\"" + text + "\""; }
}
