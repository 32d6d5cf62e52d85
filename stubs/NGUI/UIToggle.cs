// Stand-in for NGUI's UIToggle (the NGUI UI library is absent).
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A checkbox of the options: a click flips it and runs its handlers; Set only moves it. A disabled
/// button on the same object takes no clicks, so the toggle does not take them either.
/// </summary>
public class UIToggle : MonoBehaviour
{
	public bool value;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	void OnClick()
	{
		UIButton button = GetComponent<UIButton>();
		if (button != null && !button.isEnabled)
			return;
		value = !value;
		EventDelegate.Execute(onChange);
	}

	public void Set(bool state)
	{
		value = state;
	}

	internal override string ShowText() { return value ? "checked" : "unchecked"; }
}
