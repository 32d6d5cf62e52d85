/*
 * Credits menu: Start reads the dropdown's shown position before parking it at dropdownHidePosY,
 * then MenuManager animates it in, and HideMenu animates it out toward the named menu.
 */
using UnityEngine;

public class Menu_Credits : MonoBehaviour {
	
	public bool bShowClose;
	public float dropdownHidePosY;

	private MenuManager menuManager;
	private Transform gears;
	private Transform dropdown;
	private float dropdownPosY;
	private Transform closeIcon;
	private AudioManager audioManager;

	void Start() {
		audioManager = GameObject.FindGameObjectWithTag("AudioManager").GetComponent<AudioManager>();
		menuManager = GameObject.FindGameObjectWithTag("MenuManager").GetComponent<MenuManager>();
		gears = transform.FindChild("Gears");
		closeIcon = transform.FindChild("Close");
		dropdown = transform.FindChild("Dropdown Selections").FindChild("Grid").transform;
		// Read before the next line moves the dropdown, so ShowMenu has the shown position to
		// return to.
		dropdownPosY = dropdown.position.y;
		dropdown.localPosition = new Vector3(0f, dropdownHidePosY, 0f);
		ShowMenu();
	}

	void ShowMenu() {
		menuManager.ShowMenu(gears, dropdown, closeIcon,dropdownPosY, bShowClose); 
	}
	
	public void HideMenu(string menu) {
		StartCoroutine(menuManager.HideMenu(gears, dropdown, closeIcon, dropdownHidePosY, bShowClose, true, menu));
	}	

	public void ButtonSound() {
		audioManager.PlaySFX(0);
	}
	public void CloseButtonSound() {
		audioManager.PlaySFX(2);
	}
}
