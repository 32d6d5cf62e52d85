/*
 * Runs the main menu: Start unpauses time, caches the gears, dropdown grid and close icon, and
 * parks the dropdown at its hidden height before ShowMenu animates it in through MenuManager.
 * HideMenu and HideMenuNoSwap pass the same parts to MenuManager.HideMenu and differ only in the
 * swap flag. The challenge button is enabled only while Facebook is logged in and bUseFacebook is
 * set, and follows the login and disable events.
 */
using UnityEngine;

public class Menu_MainMenu : MonoBehaviour {
	public bool bShowClose;
	public float dropdownHidePosY;
    public UIButton challengeButton;

	private MenuManager menuManager;
	private AudioManager audioManager;
	private Transform gears;
	private Transform dropdown;
	private float dropdownPosY;
	private Transform closeIcon;

    void OnEnable()
    {
        MyFacebook.OnFacebookLogin += FacebookLoggedIn;
        Menu_Options.OnFacebookDisabled += FacebookLoggedOut;
    }
    void OnDisable()
    {
        MyFacebook.OnFacebookLogin -= FacebookLoggedIn;
        Menu_Options.OnFacebookDisabled -= FacebookLoggedOut;
    }

    void Start () {
        audioManager = GameObject.FindGameObjectWithTag("AudioManager").GetComponent<AudioManager>();
		menuManager = GameObject.FindGameObjectWithTag("MenuManager").GetComponent<MenuManager>();
		menuManager.ShowMainMenuBackground(true);
		Time.timeScale = 1;
		gears = transform.FindChild("Gears");
		closeIcon = transform.FindChild("Close");

		dropdown = transform.FindChild("Dropdown Selections").FindChild("Grid").transform;
		// The shown height is read in world space before the grid is moved to its hidden local
		// height, so ShowMenu has both ends of the slide.
		dropdownPosY = dropdown.position.y;
		dropdown.localPosition = new Vector3(0f, dropdownHidePosY, 0f);
		
		// Level 0 tells the level-select screen nothing was just played, so it centers on the
		// highest unlocked level.
		GameObject.FindWithTag("GameManager").GetComponent<GameManager>().levelNumber = 0;

        if (FB.IsLoggedIn && GameObject.FindGameObjectWithTag("GameManager").GetComponent<PlayerData>().bUseFacebook)
        {
            challengeButton.isEnabled = true;
        }
		
		ShowMenu();
        GameObject.FindWithTag("Options").GetComponent<Menu_Options>().HideHomeIcon();
	}
	
	void ShowMenu() {
		menuManager.ShowMenu(gears, dropdown, closeIcon, dropdownPosY, bShowClose);
	}
	
	public void HideMenu(string menu) {
		StartCoroutine(menuManager.HideMenu(gears, dropdown, closeIcon, dropdownHidePosY, bShowClose, true, menu));
	}
	
	public void HideMenuNoSwap(string menu) {
		StartCoroutine(menuManager.HideMenu(gears, dropdown, closeIcon, dropdownHidePosY, bShowClose, false, menu));
	}
	
	public void ButtonSound() {
		audioManager.PlaySFX(0, false, 0);
	}

    #region facebook
    private void FacebookLoggedIn()
    {
        if (GameObject.FindWithTag("GameManager").GetComponent<PlayerData>().bUseFacebook)
        {
            challengeButton.isEnabled = true;
        }
    }
    /// <summary>
    /// Disabled whatever bUseFacebook holds.
    /// </summary>
    private void FacebookLoggedOut()
    {
        challengeButton.isEnabled = false;
    }
    #region Prefab_Buttons
    public void ShowAchievements()
    {
        GameObject.FindWithTag("GameManager").GetComponent<MyAchievementsLeaderboards>().ShowAchievements();
    }
    public void ShowLeaderboards()
    {
        GameObject.FindWithTag("GameManager").GetComponent<MyAchievementsLeaderboards>().ShowLeaderboards();
    }
    #endregion
    #endregion
}
