using UnityEngine;
using System.Collections;

/// <summary>
/// One icon of Level Select, named "Level N", with a "Level Number" label and a "Lock" child shown
/// while the level is locked. Clicking an unlocked icon opens Level Info for its level over Level
/// Select. Its BoxCollider takes the clicks: off while locked, and Level Select turns it off while
/// a menu is open over the icons.
/// </summary>
public class LevelIcon : MonoBehaviour
{
	public float highlightDelay = 1f;
	public Vector3 highlightPunch = new Vector3(0.3f, 0.3f, 0f);

	/// <summary>
	/// The icon of the furthest level reached: shown unlocked, then given a punch once the list has
	/// scrolled to it.
	/// </summary>
	public IEnumerator ShowLevelUnlocked()
	{
		LevelUnlocked();
		yield return new WaitForSeconds(highlightDelay);
		iTween.PunchScale(gameObject, iTween.Hash("amount", highlightPunch, "time", 1f));
	}

	public void LevelLocked()
	{
		transform.FindChild("Lock").gameObject.SetActive(true);
		GetComponent<BoxCollider>().enabled = false;
	}

	public void LevelUnlocked()
	{
		transform.FindChild("Lock").gameObject.SetActive(false);
		GetComponent<BoxCollider>().enabled = true;
	}

	/// <summary>
	/// Opens Level Info over Level Select (OpenSecondaryMenu hides the icons), and stops Level
	/// Select's automatic opening from opening it a second time. Only an enabled collider takes
	/// the click.
	/// </summary>
	void OnClick()
	{
		GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>().levelNumber = int.Parse(transform.FindChild("Level Number").GetComponent<UILabel>().text);
		Menu_LevelSelect.autoOpenInfo = false;

		MenuManager menuManager = GameObject.FindGameObjectWithTag("MenuManager").GetComponent<MenuManager>();
		menuManager.OpenSecondaryMenu("Level Info");
	}
}
