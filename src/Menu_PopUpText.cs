using UnityEngine;

/// <summary>
/// A short message over the board ("LEVEL FAILED", "BOOST ACTIVE"...). It shows for showTime,
/// fades out over fadeTime and is removed.
/// </summary>
public class Menu_PopUpText : MonoBehaviour
{
	public float showTime = 1f;
	public float fadeTime = 0.5f;

	/// <summary>
	/// Adds a "Menus/PopUp Text" under the menus' centre anchor, which sits over the board.
	/// </summary>
	public static void CreateBonusText(string text)
	{
		GameObject anchor = GameObject.FindGameObjectWithTag("MenuManager").GetComponent<MenuManager>().anchorCenter;
		GameObject popUp = NGUITools.AddChild(anchor, Resources.Load("Menus/PopUp Text") as GameObject);
		popUp.GetComponent<UILabel>().text = text;
	}

	void Start()
	{
		Invoke("FadeOut", showTime);
		Destroy(gameObject, showTime + fadeTime);
	}

	void FadeOut()
	{
		TweenAlpha.Begin(gameObject, fadeTime, 0f);
	}
}
