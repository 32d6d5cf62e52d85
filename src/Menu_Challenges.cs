/*
 * Shows the player's pending challenges and lets them accept or decline one. GetChallenges clears
 * MyParse's cached challenge data and asks it to refresh. When ChallengesRetrieved is called with
 * true, UpdateChallengeScreen rebuilds one row per "ChallengeData_N" entry from a template. The
 * grid's UICenterOnChild reports the centered row to ChildCentered, which records it in
 * challengeSelected and sets the buttons. AcceptChallenge and DeclineChallenge both read the slot
 * number back out of that row's name. A Facebook login or logout while the menu is enabled
 * triggers a fresh fetch.
 */
using UnityEngine;
using System.Collections;

public class Menu_Challenges : MonoBehaviour {
	
	public bool bShowClose;
	/// <summary>
	/// Local Y the dropdown is moved to while hidden; it is passed to MenuManager for every hide.
	/// </summary>
	public float dropdownHidePosY;
	
	private MenuManager menuManager;
	private PlayerData playerData;
	private AudioManager audioManager;
	private MyParse myParse;
	
	private Transform gears;
	private Transform dropdown;
	private float dropdownPosY;
	private Transform closeIcon;

	public GameObject loadingScreen;
	public GameObject errorScreen;
	public GameObject challengesScreen;
	public UIButton acceptButton;
	public UIButton declineButton;
	public GameObject centerSelectIn;
	public GameObject centerSelectOut;
	/// <summary>
	/// The row currently centered in the list, which Accept and Decline act on; a centered Header
	/// or Footer is never stored here.
	/// </summary>
	public GameObject challengeSelected;
	
	private UICenterOnChild centerOnChild;
	
	
	
	/// <summary>
	/// Subscribing here and unsubscribing in OnDisable means only an enabled menu refetches when
	/// the Facebook state changes.
	/// </summary>
	void OnEnable() {
		Menu_Options.OnFacebookDisabled += FacebookLoggedOut;
		MyFacebook.OnFacebookLogin += FacebookLoggedIn;
	}
	
	void OnDisable() {
		Menu_Options.OnFacebookDisabled -= FacebookLoggedOut;
		MyFacebook.OnFacebookLogin -= FacebookLoggedIn;
	}
	
	void Start() {
		audioManager = GameObject.FindGameObjectWithTag("AudioManager").GetComponent<AudioManager>();
		menuManager = GameObject.FindGameObjectWithTag("MenuManager").GetComponent<MenuManager>();
		playerData = GameObject.FindGameObjectWithTag("GameManager").GetComponent<PlayerData>();
		myParse = GameObject.FindGameObjectWithTag("GameManager").GetComponent<MyParse>();
		centerOnChild = challengesScreen.GetComponent<UICenterOnChild>();
		centerOnChild.onCenter = ChildCentered;
		gears = transform.FindChild("Gears");
		closeIcon = transform.FindChild("Close");
		dropdown = transform.FindChild("Dropdown Selections").FindChild("Container").transform;
		// The shown position must be read before the next line parks the dropdown at the hidden Y,
		// or ShowMenu would animate to the hidden spot.
		dropdownPosY = dropdown.position.y;
		dropdown.localPosition = new Vector3(0f, dropdownHidePosY, 0f);
		
		acceptButton.isEnabled = false;
		declineButton.isEnabled = false;
		
		ShowMenu();
		GetChallenges();
	}

	void GetChallenges() {
		loadingScreen.SetActive(true);
		errorScreen.SetActive(false);
		challengesScreen.SetActive(false);
		declineButton.isEnabled = false;
		acceptButton.isEnabled = false;
		
		// Clearing first keeps entries from an earlier fetch out of the rebuilt list if the
		// refresh returns fewer challenges.
		myParse.challengeData.Clear();
		myParse.RefreshChallenges();
	}
	
	public void ChallengesRetrieved(bool outcome) {
		if(outcome) {
			StartCoroutine(UpdateChallengeScreen());
		}
		else if (!outcome) {
			loadingScreen.SetActive(false);
			errorScreen.SetActive(true);
			challengesScreen.SetActive(false);
			declineButton.isEnabled = false;
			acceptButton.isEnabled = false;
		}
	}

	/// <summary>
	/// Runs as a coroutine because the grid needs a frame to reposition before a row can be
	/// centered.
	/// </summary>
	IEnumerator UpdateChallengeScreen() {
		declineButton.isEnabled = false;
		acceptButton.isEnabled = false;
		// Old rows are found by name for every slot below maxSaveSlots, so rows from any earlier
		// build are removed.
		for(int count = 0; count < myParse.maxSaveSlots; count++) {
			if(challengesScreen.transform.FindChild("Challenge_" + count)) {
				// The row's picture was made for it, so it goes with the row.
				Destroy(challengesScreen.transform.FindChild("Challenge_" + count).FindChild("Picture").GetComponent<UITexture>().mainTexture);
				Destroy(challengesScreen.transform.FindChild("Challenge_" + count).gameObject);
			}
		}
		
		if(myParse.challengeData.Count != 0) {
			for(int count = 0; count < myParse.maxSaveSlots; count++) {
				GameData challengeData;
				// Missing slots are skipped, so rows can have gaps, for example slots 0 and 2 give
				// Challenge_0 and Challenge_2; the slot number in the name is what Accept and
				// Decline later parse.
				if(myParse.challengeData.TryGetValue("ChallengeData_" + count, out challengeData)) {
					
					//Add UI element for save
					Transform tempChallenge = NGUITools.AddChild(challengesScreen, Resources.Load("Menus/Challenge Template") as GameObject).transform;
					tempChallenge.name = "Challenge_" + count;
					tempChallenge.FindChild("Name").GetComponent<UILabel>().text = challengeData.playerName;
					// The Facebook ID is stored as the name of the FacebookID node's first child,
					// not as label text.
					tempChallenge.FindChild("FacebookID").GetChild(0).name = challengeData.facebookID;
					// The "LVL " prefix is stripped again by ChildCentered and AcceptChallenge
					// before int.Parse, so the format must stay in step with them.
					tempChallenge.FindChild("Level").GetComponent<UILabel>().text = "LVL " + challengeData.level.ToString();
					tempChallenge.FindChild("Score").GetComponent<UILabel>().text = challengeData.score.ToString();

					// LoadImage replaces the 50x50 placeholder with the decoded image at its own
					// size.
					Texture2D temp = new Texture2D(50, 50);
					temp.LoadImage(challengeData.playerProfilePicture);
					tempChallenge.transform.FindChild("Picture").GetComponent<UITexture>().mainTexture = temp;

					tempChallenge.FindChild("Boosts").FindChild("1").FindChild("Image").GetComponent<UISprite>().spriteName = SetBoostImage(challengeData.boostOne);
					tempChallenge.FindChild("Boosts").FindChild("2").FindChild("Image").GetComponent<UISprite>().spriteName = SetBoostImage(challengeData.boostTwo);
					tempChallenge.FindChild("Boosts").FindChild("3").FindChild("Image").GetComponent<UISprite>().spriteName = SetBoostImage(challengeData.boostThree);
				}
			}
			// Header first and Footer last puts the challenge rows between them, which the child
			// indexes 1 and childCount - 2 used for centering rely on.
			challengesScreen.transform.FindChild("Header").SetAsFirstSibling();
			challengesScreen.transform.FindChild("Footer").SetAsLastSibling();
			challengesScreen.GetComponent<UIGrid>().repositionNow = true;
			// Waiting one frame also lets the rows destroyed above leave the hierarchy, since
			// Unity defers Destroy, before child 1 is centered.
			yield return null;
			centerOnChild.CenterOn(challengesScreen.transform.GetChild(1));
			
			loadingScreen.SetActive(false);
			centerSelectIn.SetActive(false);
			centerSelectOut.SetActive(true);
			challengesScreen.SetActive(true);
		}
		else {
			loadingScreen.SetActive(false);
			errorScreen.SetActive(true);
			challengesScreen.SetActive(false);
		}
	}
	
	/// <summary>
	/// Maps a boost id to its sprite name by exact, case-sensitive match, so "jig" differs from
	/// "Jig"; any unmatched id yields null.
	/// </summary>
	string SetBoostImage(string boostName) {
		string image;
		if(boostName == "tnt") {
			image = "t_Boost_Dymanite";
		}
		else if (boostName == "pickaxe") {
			image = "t_Boost_Pick";
		}
		else if (boostName == "shovel") {
			image = "t_Boost_Shovel";
		}
		else if (boostName == "hardhat") {
			image = "t_Boost_Hardhat";
		}
		else if (boostName == "Jig") {
			image = "t_Boost_Jig";
		}
		else if (boostName == "Sluice") {
			image = "t_Boost_Sluice";
		}
		else if (boostName == "multi") {
			image = "t_Boost_Sluice";
		}
		else {
			image = null;
		}
		return image;
	}

	/// <summary>
	/// Header and Footer are not selectable: centering one bounces to the nearest row, the first
	/// row for Header and the last row for Footer, and returns before any selection or button
	/// change.
	/// </summary>
	void ChildCentered(GameObject centeredObject) {
		if(centeredObject != null) {
			if(centeredObject.name == "Header" || centeredObject.name == "Footer") {
				if(centeredObject.name == "Header") {
					centerOnChild.CenterOn(challengesScreen.transform.GetChild(1));
				}
				else {
					centerOnChild.CenterOn(challengesScreen.transform.GetChild(challengesScreen.transform.childCount - 2));
				}
				return;
			}
		}
		
		if(centeredObject != null) {
			// Every path through this block ends with challengeSelected equal to centeredObject.
			if(challengeSelected != null) {
				if(centeredObject != challengeSelected) {
					challengeSelected = centeredObject;
				}
			}
			else {
				challengeSelected = centeredObject;
			}
			
			// Accept is allowed only up to the player's progress, for example "LVL 12" parses to
			// 12 and with levelProgress 10 the button stays disabled; Decline is enabled for any
			// row.
			if(int.Parse(challengeSelected.transform.FindChild("Level").GetComponent<UILabel>().text.Replace("LVL ", string.Empty)) 
															<= playerData.levelProgress) {
				acceptButton.isEnabled = true;
			}
			else {
				acceptButton.isEnabled = false;
			}
			declineButton.isEnabled = true;
		}
	}	
	
	/// <summary>
	/// Sets up a multiplayer run at the challenge's level, keeps the row as the challenger record,
	/// asks MyParse for that slot's game and hides the menu toward level select.
	/// </summary>
	public void AcceptChallenge() {
		GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>().isMultiplayer = true;
		GameObject.FindWithTag("GameManager").GetComponent<GameManager>().mpLevelNumber = 
									int.Parse(challengeSelected.transform.FindChild("Level").GetComponent<UILabel>().text.Replace("LVL ", string.Empty));
		
		GameManager.challengerInfo = challengeSelected;
		// Detached from challengesScreen, the row is no longer found by the cleanup in
		// UpdateChallengeScreen, and the failure screens can still read its name and Score label.
		GameManager.challengerInfo.transform.parent = null;
		GameManager.challengerInfo.SetActive(false);
		
		// The slot comes from the row name, for example "Challenge_3" gives 3.
		myParse.RetrieveGame(int.Parse(challengeSelected.name.Replace("Challenge_", string.Empty)));
		centerSelectIn.SetActive(true);
		centerSelectOut.SetActive(false);
		menuManager.HideMenuGotoLevelSelect(gears, dropdown, closeIcon, dropdownHidePosY, bShowClose, false);
	}
	
	public void DeclineChallenge() {
		myParse.DeclineChallenge(int.Parse(challengeSelected.name.Replace("Challenge_", string.Empty)));
		// Removing the entry locally with the same key lets the rebuild below drop the row without
		// fetching again.
		myParse.challengeData.Remove("ChallengeData_" + int.Parse(challengeSelected.name.Replace("Challenge_", string.Empty)));
		
		StartCoroutine(UpdateChallengeScreen());
	}

	void ShowMenu() {
		menuManager.ShowMenu(gears, dropdown, closeIcon, dropdownPosY, bShowClose); 
	}
	
	/// <summary>
	/// Differs from HideMenuNoSwap in passing true to MenuManager.HideMenu and in resetting the
	/// center-select objects first.
	/// </summary>
	public void HideMenu(string menu) {
		centerSelectIn.SetActive(true);
		centerSelectOut.SetActive(false);
		StartCoroutine(menuManager.HideMenu(gears, dropdown, closeIcon, dropdownHidePosY, bShowClose, true, menu));
	}
	
	public void HideMenuNoSwap(string menu) {
		StartCoroutine(menuManager.HideMenu(gears, dropdown, closeIcon, dropdownHidePosY, bShowClose, false, menu));
	}	

	public void ButtonSound() {
		audioManager.PlaySFX(0);
	}
	public void CloseButtonSound() {
		audioManager.PlaySFX(2);
	}

	void FacebookLoggedOut() {
		GetChallenges();
	}
	
	void FacebookLoggedIn() {
		GetChallenges();
	}
}
