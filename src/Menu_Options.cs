/*
 * Runs the options panel, a grid of toggles and icons that slides between a hidden height read in
 * Start and a shown height that depends on whether the no-ads button is present. Its toggles
 * forward to AudioManager and PlayerData. The Facebook toggle either starts a login, or clears the
 * friends list and raises the static OnFacebookDisabled event. Each enabled instance listens to
 * that event and to MyFacebook.OnFacebookLogin, and both handlers set the Challenges button and
 * save the Facebook choice. The icon and navigation methods switch between the home icon set and
 * the challenges/marketplace set, and ask the current menu to hide toward another menu.
 */
using UnityEngine;

public class Menu_Options : MonoBehaviour {

    public delegate void FacebookDisabled();
    /// <summary>
    /// Static, so raising it reaches the FacebookLoggedOut handler of every enabled Menu_Options.
    /// </summary>
    public static event FacebookDisabled OnFacebookDisabled;

    public float showPosY;
    public GameObject tutorialIcon;
    public GameObject homeIcon;
    public GameObject marketplaceIcon;
    public GameObject challengesIcon;
    public GameObject closeButton;
    public Transform options;
    public GameObject hideAdsButton;

    MenuManager menuManager;
    AudioManager audioManager;
    PlayerData playerData;
    float hidePosY;
    /// <summary>
    /// Starts true, so the first ToggleOptions call shows the panel.
    /// </summary>
    bool bHidden = true;
    MyIAP myIap;

	void OnEnable()
    {
        // Subscribed in OnEnable and removed in OnDisable, so a disabled or destroyed panel
        // receives no login or logout events.
        MyFacebook.OnFacebookLogin += FacebookLoggedIn;

        OnFacebookDisabled += FacebookLoggedOut;
    }

    void OnDisable()
    {
        MyFacebook.OnFacebookLogin -= FacebookLoggedIn;

        OnFacebookDisabled -= FacebookLoggedOut;
    }

	// Use this for initialization
	void Start ()
    {
        playerData = GameObject.FindGameObjectWithTag("GameManager").GetComponent<PlayerData>();
        audioManager = GameObject.FindGameObjectWithTag("AudioManager").GetComponent<AudioManager>();
        menuManager = GameObject.FindGameObjectWithTag("MenuManager").GetComponent<MenuManager>();
        // Wherever the panel sits in the scene at start is taken as its hidden position.
        hidePosY = options.localPosition.y;

        foreach (Transform child in options)
        {
            if (child.name == "SFX")
            {
                // Each toggle is set to the inverse of its flag, so a checked toggle means that
                // feature is off.
                child.GetComponent<UIToggle>().Set(!audioManager.bSFX);
            }

            if (child.name == "Music")
            {
                child.GetComponent<UIToggle>().Set(!audioManager.bMusic);
            }

            if (child.name == "Facebook")
            {
                child.GetComponent<UIToggle>().Set(!playerData.bUseFacebook);
            }
        }

        closeButton.SetActive(false);


        myIap = GameObject.FindGameObjectWithTag("GameManager").GetComponent<MyIAP>();

        // Needs playerData, so it runs after that lookup. It also overwrites any showPosY set in
        // the inspector.
        ToggleShowAdsOption();
	}

    public void ToggleShowAdsOption()
    {
        if (playerData.showAds)
        {
            // The shown height is 659 while ads are on and the no-ads button is visible, and 560
            // otherwise.
            showPosY = 659;

            hideAdsButton.SetActive(true);
        }
        else
        {
            showPosY = 560;

            hideAdsButton.SetActive(false);
        }

        // Re-lays out the grid so a hidden no-ads button leaves no gap.
        gameObject.transform.FindChild("Grid").GetComponent<UIGrid>().Reposition();
    }

    public void BuyNoAds()
    {
        myIap.Purchase("com.miner.miner.noads");
    }

    void ShowOptions()
    {
        // ignoretimescale keeps the slide moving while Time.timeScale is 0, as it is while the
        // tutorial is open.
        iTween.MoveTo(options.gameObject, iTween.Hash("y", showPosY, "time", 1f, "islocal", true, "easetype", iTween.EaseType.easeOutElastic, "onupdatetarget", options.gameObject, "ignoretimescale", true));
        closeButton.SetActive(true);
    }

    public void HideOptions()
    {
        iTween.MoveTo(options.gameObject, iTween.Hash("y", hidePosY, "time", 1f, "islocal", true, "easetype", iTween.EaseType.easeOutElastic, "onupdatetarget", options.gameObject, "ignoretimescale", true));
        closeButton.SetActive(false);
    }

    /// <summary>
    /// bHidden flips after each call, so successive calls alternate between show and hide.
    /// </summary>
    public void ToggleOptions()
    {
        if(bHidden)
        {
            ShowOptions();
        }
        else
        {
            HideOptions();
        }

        bHidden = !bHidden;
    }

    /// <summary>
    /// Swaps the challenges and marketplace icons for home and tutorial, then repositions the grid
    /// so the visible icons pack together. The tutorial icon stays visible but is clickable only
    /// when enableTutorial is true.
    /// </summary>
    public void ShowHomeIcon(bool enableTutorial)
    {
        challengesIcon.SetActive(false);
        marketplaceIcon.SetActive(false);
        
        homeIcon.SetActive(true);
        tutorialIcon.SetActive(true);

        if (enableTutorial)
            tutorialIcon.GetComponent<UIButton>().isEnabled = true;
        else
            tutorialIcon.GetComponent<UIButton>().isEnabled = false;

        options.GetComponent<UIGrid>().Reposition();
    }

    public void HideHomeIcon()
    {
        challengesIcon.SetActive(true);
        marketplaceIcon.SetActive(true);
        
        homeIcon.SetActive(false);
        tutorialIcon.SetActive(false);

        options.GetComponent<UIGrid>().Reposition();
    }

    public void ToggleSFX()
    {
        audioManager.ToggleSFX(!audioManager.bSFX);
    }

    public void ToggleMusic()
    {
		audioManager.ToggleMusic(!audioManager.bMusic);
    }

    public void ToggleCameraShake()
    {
        playerData.cameraShakeEnabled = !playerData.cameraShakeEnabled;
    }

    /// <summary>
    /// Flips the flag without touching the toggle's look. Turning Facebook on starts a login, and
    /// the Challenges button is enabled later by FacebookLoggedIn. Turning it off disables
    /// Challenges and raises OnFacebookDisabled, whose handlers save the choice.
    /// </summary>
    public void ToggleFacebook()
    {
        playerData.bUseFacebook = !playerData.bUseFacebook;

        MyFacebook mFacebook = GameObject.FindGameObjectWithTag("GameManager").GetComponent<MyFacebook>();

        if(playerData.bUseFacebook)
        {
            mFacebook.FacebookLogin();
        }
        else
        {
            mFacebook.ClearFriendsList();
            options.FindChild("Challenges").GetComponent<UIButton>().isEnabled = false;

            // The event is null when no panel is enabled to listen.
            if (OnFacebookDisabled != null)
                OnFacebookDisabled();
        }
    }

    /// <summary>
    /// Works like ToggleFacebook but also sets the Facebook toggle to match the new flag, for calls
    /// that don't come from the toggle itself.
    /// </summary>
    public void ToggleFacebookAuto()
    {
        playerData.bUseFacebook = !playerData.bUseFacebook;

        MyFacebook mFacebook = GameObject.FindGameObjectWithTag("GameManager").GetComponent<MyFacebook>();

        if(playerData.bUseFacebook)
        {
            options.FindChild("Facebook").GetComponent<UIToggle>().Set(!playerData.bUseFacebook);
            mFacebook.FacebookLogin();
        }
        else
        {
            options.FindChild("Facebook").GetComponent<UIToggle>().Set(!playerData.bUseFacebook);
            options.FindChild("Challenges").GetComponent<UIButton>().isEnabled = false;

            mFacebook.ClearFriendsList();

            if (OnFacebookDisabled != null)
                OnFacebookDisabled();
        }
    }

    public void GoHome()
    {
        // Leaving a level costs a life. In multiplayer the open challenge is declined using the
        // number after "Challenge_" in the challenger object's name: "Challenge_42" sends 42, and
        // int.Parse throws if the rest is not a number.
        StartCoroutine(menuManager.SwapMenu("Main Menu"));
        GameObject.FindWithTag("GameManager").GetComponent<LifeSystem>().LoseLife();

        if(GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>().isMultiplayer)
            GameObject.FindWithTag("GameManager").GetComponent<MyParse>().DeclineChallenge(int.Parse(GameManager.challengerInfo.name.Replace("Challenge_", string.Empty)));

        // The challenger object is destroyed before GameManager quits to the menu.
        Destroy(GameManager.challengerInfo);

        GameObject.FindWithTag("GameManager").GetComponent<GameManager>().QuitToMenu();
    }

    public void ShowTutorial()
    {
        // A current menu whose name contains "UI" is swapped out directly. Any other menu is asked
        // to run its HideMenu with "Tutorial" as the target, and a menu without HideMenu ignores
        // the message.
        if (menuManager.currentMenu.name.Contains("UI"))
            StartCoroutine(menuManager.SwapMenu("Tutorial"));
        else
            menuManager.currentMenu.SendMessage("HideMenu", "Tutorial", SendMessageOptions.DontRequireReceiver);
    }

    public void ShowChallengeScreen()
    {
        menuManager.currentMenu.SendMessage("HideMenu", "Challenges", SendMessageOptions.DontRequireReceiver);
    }

    public void ShowMarketplaceScreen()
    {
        menuManager.currentMenu.SendMessage("HideMenu", "Marketplace", SendMessageOptions.DontRequireReceiver);
    }

    void FacebookLoggedIn()
    {
        // The Challenges button is enabled only if the player had already chosen Facebook before
        // this login; either way the flag is then set and saved.
        if(playerData.bUseFacebook)
            options.FindChild("Challenges").GetComponent<UIButton>().isEnabled = true;

        playerData.bUseFacebook = true;
        playerData.Save();
    }

    void FacebookLoggedOut()
    {
        options.FindChild("Challenges").GetComponent<UIButton>().isEnabled = false;
        playerData.bUseFacebook = false;

        playerData.Save();
    }

    public void ButtonSound()
    {
        audioManager.PlaySFX(0, false);
    }
}
