// Stand-in for NGUI's UIToggle (the NGUI UI library is absent).
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A checkbox of the options: a click flips it and runs its handlers; Set only moves it.
/// </summary>
public class UIToggle : MonoBehaviour
{
	public bool value;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	void OnClick()
	{
		value = !value;
		EventDelegate.Execute(onChange);
	}

	public void Set(bool state)
	{
		value = state;
	}

	internal override string ShowText() { return value ? "on" : "off"; }
}
