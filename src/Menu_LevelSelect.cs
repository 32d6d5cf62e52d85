/*
 * Builds the level-select screen: Start caches the managers, may advance the last-played level,
 * then SetupIcons marks each level icon locked, unlocked or newly unlocked and picks one icon to
 * center on. The chosen icon is kept in centeredIcon and reused by the orientation handlers, which
 * rescale the grid and spring the scroll view back to it. Two static flags carry the request to
 * auto-open the "Level Info" window; a drag, a menu swap or the delayed open itself clears them.
 * ShowIcons and HideIcons toggle icon colliders and the shadow panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Menu_LevelSelect : MonoBehaviour {
	/// <summary>
	/// Static, so it outlives this screen; when true, Start schedules the info window, and a drag
	/// or menu swap before the delay ends cancels it.
	/// </summary>
	public static bool autoOpenInfo;
	public static bool autoOpenInfoLevelReset;
    public UIGrid uiGrid_backgroundImages;
	public GameObject grid;
	public GameObject closeIcon;
	public Transform levelIcons;
	public GameObject path;
    public GameObject facebookFriendIcon;
	
	private PlayerData playerData;
	private MenuManager menuManager;
	private GameManager gameManager;
	
	private UIScrollView scrollView;
	private GameObject shadowBackground;
	private GameObject centeredIcon;
	private Vector3 scrollPosition;
	
	/// <summary>
	/// Set when the last-played icon is centered, so the portrait path of ManualOrientationChanged
	/// chains the auto-open onto the end of the spring; cleared after that use.
	/// </summary>
	private bool continued;
	
	void OnEnable() {
        PlayerData.OnOrientationChange += OrientationChanged;
    }
    void OnDisable() {
        PlayerData.OnOrientationChange -= OrientationChanged;
    }

	void Start () {
		playerData = GameObject.FindGameObjectWithTag("GameManager").GetComponent<PlayerData>();
		menuManager = GameObject.FindGameObjectWithTag("MenuManager").GetComponent<MenuManager>();
		gameManager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
		
		menuManager.ShowMainMenuBackground(false);
		
		//Set anchors
		GetComponent<UIWidget>().SetAnchor(GameObject.FindGameObjectWithTag("MenuManager"));
		
		scrollView = gameObject.transform.FindChild("Scroll View").GetComponent<UIScrollView>();
		// A drag stops the automatic centering and the pending info-window open.
		scrollView.onDragStarted = CancelAutoCenter;
		
		shadowBackground = transform.FindChild("Shadow Panel").gameObject;
		
		//Auto open info window?
		if (autoOpenInfo) {
			StartCoroutine(AutoOpenInfo());	
		}

		// Moves on to the next level if it exists: levelNumber 5 of 50 becomes 6, 50 of 50 stays
		// 50, and 0 is left alone.
		if (!autoOpenInfoLevelReset && gameManager.levelNumber != 0 && gameManager.levelNumber+1 <= playerData.numberOfLevels) {
			gameManager.levelNumber +=1;
		}
		
		SetupIcons();
        SetFacebookFriendIcons();
	}
	
	void SetupIcons() {
		// Level i uses child i-1, so levelIcons children must be ordered by level and number at
		// least numberOfLevels.
		for (int i=1; i<=playerData.numberOfLevels; i++) {
			GameObject iconGO = levelIcons.GetChild(i-1).gameObject;
			LevelIcon iconScript = iconGO.GetComponent<LevelIcon>();
			
			//Highilght the last unlocked icon
			if (playerData.levelProgress == i) {
				if (!gameManager.isMultiplayer && gameManager.levelNumber == 0) {
					centeredIcon = iconGO;
					// In the grid parent's space; springing the scroll view to the negative of
					// this puts the icon at the view's origin.
					Vector3 newPos = grid.transform.parent.worldToLocalMatrix.MultiplyPoint3x4(iconGO.transform.position);
					SpringPosition.Begin(gameObject.transform.FindChild("Scroll View").gameObject, -newPos, 2f);
				}
				StartCoroutine(iconScript.ShowLevelUnlocked());
			} 
			
			//Highlight the last played icon
			if (!gameManager.isMultiplayer && gameManager.levelNumber == i) {
				continued = true;
				centeredIcon = iconGO;
			}
			if (i == gameManager.mpLevelNumber && gameManager.isMultiplayer) {
				centeredIcon = iconGO;
			}
			
			// Levels above progress are locked and those below plainly unlocked; the level equal
			// to progress only gets the unlock animation started above.
			if (playerData.levelProgress < i) {
				iconScript.LevelLocked();
			} 			
			if (playerData.levelProgress > i) {
				iconScript.LevelUnlocked();
			}
			
			closeIcon.transform.localScale = new Vector3(0f, 0f, 0f);
			iTween.ScaleTo(closeIcon, iTween.Hash("scale", new Vector3(1f, 1f, 1f), "time", 1f, "onupdatetarget", closeIcon, "easetype", iTween.EaseType.easeOutElastic));
		}
		
		// Runs after the loop so centeredIcon is known before the grid is scaled and recentered.
		ManualOrientationChanged();
	}
	
	//Show the icons - animate them in
	public void ShowIcons() {
		closeIcon.GetComponent<BoxCollider>().enabled = true;
		iTween.ScaleTo(closeIcon, iTween.Hash("scale", new Vector3(1f, 1f, 1f), "time", 1f, "onupdatetarget", closeIcon, "easetype", iTween.EaseType.easeOutElastic));
		
		foreach (Transform child in levelIcons.transform) {
			if (child.name.Contains("Level")) {
				// The label text must parse as an integer; only levels up to levelProgress get
				// their collider back, so locked levels stay unclickable.
				if (int.Parse(child.FindChild("Level Number").GetComponent<UILabel>().text) <= playerData.levelProgress) {
					child.gameObject.GetComponent<BoxCollider>().enabled = true;
				}
			}
		}
		
		foreach (Transform child in grid.transform) {
			child.GetComponent<BoxCollider>().enabled = true;
		}
		TweenAlpha.Begin(shadowBackground, 1f, 0f);
	}
    /// <summary>
    /// Hooked to the end of the centering spring, so the three-second wait starts once the view has
    /// settled.
    /// </summary>
    private void AutoOpenInfoOnFinished()
    {
        StartCoroutine(AutoOpenInfo());
    }
    IEnumerator AutoOpenInfo()
    {
        yield return new WaitForSeconds(3f);
        // Re-checked after the wait because a drag or menu swap may have cleared the flag; both
        // flags are then cleared so a later run does nothing until they are set again.
        if (autoOpenInfo)
        {
            menuManager.OpenSecondaryMenu("Level Info");
            HideIcons();
        }
        autoOpenInfo = false;
        autoOpenInfoLevelReset = false;
    }

    //Hide the icons - animate them out
	public void HideIcons() {
		closeIcon.GetComponent<BoxCollider>().enabled = false;
		iTween.ScaleTo(closeIcon, iTween.Hash("scale", new Vector3(0f, 0f, 0f), "time", 0.5f, "onupdatetarget", closeIcon, "easetype", iTween.EaseType.easeOutExpo));
		
		// Unlike ShowIcons, this disables every level icon, locked or not.
		foreach (Transform child in levelIcons.transform) {
			if (child.name.Contains("Level")) {
				child.gameObject.GetComponent<BoxCollider>().enabled = false;
			}
		}
		
		foreach (Transform child in grid.transform) {
			child.GetComponent<BoxCollider>().enabled = false;
		}
		
		TweenAlpha.Begin(shadowBackground, 1f, 1f);
	}
	
	//Cancel the auto center on the current level icon
	//Called when the player starts to drag the list
	void CancelAutoCenter() {
		// The spring only exists once SpringPosition.Begin has run on the scroll view.
		if (scrollView.GetComponent<SpringPosition>() != null) {
            Debug.Log("1");
			scrollView.GetComponent<SpringPosition>().enabled = false;
		}
		autoOpenInfo = false;
	}
	
	public void SwapMenu(string menu) {
		StartCoroutine(menuManager.SwapMenu(menu));
		// Leaving through a menu swap must not auto-open the info window later.
		autoOpenInfo = false;
		autoOpenInfoLevelReset = false;
	}
	
	//For some reason in this case SwapMenu doesn't open the secondary menu
	//Need to manually open the secondary menu and then close it
	public void HideMenu(string menu) {
		if (menuManager.secondaryMenu == null) {
			menuManager.OpenSecondaryMenu(menu);
		}
		
		if (menuManager.secondaryMenu != null) {
			menuManager.secondaryMenu.SendMessage("HideMenu", menu, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	/// <summary>
	/// Handles PlayerData.OnOrientationChange using playerData and centeredIcon from Start:
	/// portrait scales the grid to 0.65, landscape to 0.9, and the huge spring strength makes the
	/// view jump almost at once to the icon.
	/// </summary>
	void OrientationChanged() {
        Debug.Log("////Level select screen orientation change has been triggered!////");
		if (playerData.isPortrait) {
			grid.transform.localScale = new Vector3(0.65f, 0.65f, 0.65f);
			Vector3 newPos = grid.transform.parent.worldToLocalMatrix.MultiplyPoint3x4(centeredIcon.transform.position);
			SpringPosition.Begin(gameObject.transform.FindChild("Scroll View").gameObject, -newPos, 999999f);
		}
		if (!playerData.isPortrait) {
			grid.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
			Vector3 newPos = grid.transform.parent.worldToLocalMatrix.MultiplyPoint3x4(centeredIcon.transform.position);
			SpringPosition.Begin(gameObject.transform.FindChild("Scroll View").gameObject, -newPos, 999999f);
		}
	}
	/// <summary>
	/// Same rescale and recentering as OrientationChanged, but with a slow spring strength of 2;
	/// called once at the end of SetupIcons.
	/// </summary>
	void ManualOrientationChanged() {
        Debug.Log("////Level select screen orientation change has been triggered!////");
		if (playerData.isPortrait) {
			grid.transform.localScale = new Vector3(0.65f, 0.65f, 0.65f);
			Vector3 newPos = grid.transform.parent.worldToLocalMatrix.MultiplyPoint3x4(centeredIcon.transform.position);
			// Only in portrait does the spring's end start AutoOpenInfo; clearing continued keeps
			// it to one chain.
			if (continued) {
				SpringPosition.Begin(gameObject.transform.FindChild("Scroll View").gameObject, -newPos, 2f).onFinished = AutoOpenInfoOnFinished;
				continued = false;
			} else {
				SpringPosition.Begin(gameObject.transform.FindChild("Scroll View").gameObject, -newPos, 2f);
			}
		}
		if (!playerData.isPortrait) {
			grid.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
			Vector3 newPos = grid.transform.parent.worldToLocalMatrix.MultiplyPoint3x4(centeredIcon.transform.position);
			SpringPosition.Begin(gameObject.transform.FindChild("Scroll View").gameObject, -newPos, 2f);
		}
	}

	public void ButtonSound() {
		GameObject.FindGameObjectWithTag("AudioManager").GetComponent<AudioManager>().PlaySFX(0, false, 0);
	}
	public void CloseButtonSound() {
		GameObject.FindGameObjectWithTag("AudioManager").GetComponent<AudioManager>().PlaySFX(2, false, 0);
	}

    //Add facebook friend icons
    private void SetFacebookFriendIcons()
    {
        MyFacebook fbScript = GameObject.FindWithTag("GameManager").GetComponent<MyFacebook>();
        // Friends are placed only when Facebook use is on; a friend at level 0 gets no icon.
        if (playerData.bUseFacebook && fbScript.facebookFriends.Count != 0)
        {
            foreach (FacebookFriend friend in fbScript.facebookFriends)
            {
                if (friend.level != 0)
                {
                    //Get this friends level icon
                    Transform levelIcon = levelIcons.FindChild("Level " + friend.level.ToString());

                    //Add friend icon underneath level icon
                    GameObject tempObj = NGUITools.AddChild(levelIcon.gameObject, facebookFriendIcon);

                    //Give the icon a texture
                    tempObj.transform.FindChild("Texture").GetComponent<UITexture>().mainTexture = friend.profilePicture;

                    //Move the down a little
                    tempObj.transform.localPosition = new Vector3(tempObj.transform.localPosition.x, -75f, tempObj.transform.localPosition.z);
                }
            }
        }

        //Give a random chance to add a fake friend icon
        if (Random.Range(0, 101) == 50)
        {
            //Get a random friends level icon
            Transform levelIcon = levelIcons.FindChild("Level " + Random.Range(1, 201).ToString());

            //Add friend icon underneath level icon
            GameObject tempObj = NGUITools.AddChild(levelIcon.gameObject, facebookFriendIcon);

            //Move the down a little
            tempObj.transform.localPosition = new Vector3(tempObj.transform.localPosition.x, -75f, tempObj.transform.localPosition.z);
        }
    }
}
