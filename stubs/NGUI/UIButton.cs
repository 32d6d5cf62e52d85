// Stand-in for NGUI's UIButton (the NGUI UI library is absent).
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A clickable menu button: a click runs its handlers while the button and the component are enabled.
/// </summary>
public class UIButton : MonoBehaviour
{
	public List<EventDelegate> onClick = new List<EventDelegate>();
	public bool isEnabled = true;

	void OnClick()
	{
		if (enabled && isEnabled)
			EventDelegate.Execute(onClick);
	}

	internal override string ShowText() { return isEnabled ? null : "disabled"; }
}
