/*
 * Lets the player pick a Facebook friend and send them a challenge. Start finds the shared
 * managers, records the dropdown's shown world y, parks it at dropdownHidePosY, has MenuManager
 * tween it in, and builds the friend list. The list is rebuilt whenever the Facebook login or
 * logout events fire while enabled: a loading panel shows, then one row per friend is added
 * between the Header and Footer children of a centering grid. The centered row becomes
 * friendSelected, and ChallengeFriend sends that row's Facebook ID and counts the challenge.
 * Closing goes through MenuManager.HideMenu, with or without a menu swap.
 */
using UnityEngine;
using System.Collections;
using GameAnalyticsSDK;

public class Menu_ChallengeFriend : MonoBehaviour {

	//Variables
	//editor
	public bool bShowClose;
	public float dropdownHidePosY;

	//prefabs
	public GameObject loadingScreen;
	public GameObject noFriendsScreen;
	public GameObject friendsScreen;
	/// <summary>
	/// Kept disabled from Start and during each rebuild until UpdateFriendsScreen has built and
	/// centered the list.
	/// </summary>
	public UIButton sendChallengeButton;
	public GameObject centerSelectIn, centerSelectOut;

	//others
	public GameObject friendSelected;

	//components
	private MenuManager menuManager;
	private PlayerData playerData;
	private AudioManager audioManager;
	private MyParse myParse;
	private MyFacebook myFacebook;
	private UICenterOnChild centerOnChild;
	private Transform gears; //gears
	private Transform dropdown;
	private float dropdownPosY;
	private Transform closeIcon;

	//awake
	void OnEnable()
	{
		Menu_Options.OnFacebookDisabled += FacebookLoggedOut;
		MyFacebook.OnFacebookLogin += FacebookLoggedIn;
	}
	void OnDisable()
	{
		Menu_Options.OnFacebookDisabled -= FacebookLoggedOut;
		MyFacebook.OnFacebookLogin -= FacebookLoggedIn;
	}
	void Start()
	{
		audioManager =  GameObject.FindGameObjectWithTag("AudioManager").GetComponent<AudioManager>();
		menuManager = GameObject.FindGameObjectWithTag("MenuManager").GetComponent<MenuManager>();
		playerData = GameObject.FindGameObjectWithTag("GameManager").GetComponent<PlayerData>(); 
		myParse = GameObject.FindGameObjectWithTag("GameManager").GetComponent<MyParse>();
		myFacebook = GameObject.FindGameObjectWithTag("GameManager").GetComponent<MyFacebook>();

		centerOnChild = friendsScreen.GetComponent<UICenterOnChild>();
		centerOnChild.onCenter = ChildCentered;

		gears = transform.FindChild("Gears");
		closeIcon = transform.FindChild("Close");
		dropdown = transform.FindChild("Dropdown Selections").FindChild("Container").transform;
		// ShowMenu tweens back to this world y, so it must be read before the dropdown is moved to
		// its hidden local position.
		dropdownPosY = dropdown.position.y;
		dropdown.localPosition = new Vector3(0, dropdownHidePosY, 0);

		sendChallengeButton.isEnabled = false;

		GameObject.FindGameObjectWithTag("GameCamera").GetComponent<ActionController>().SaveGame();

		ShowMenu();
		SetFriendsList();
	}

	private void SetFriendsList()
	{
		//destroy any previous
		foreach(Transform child in friendsScreen.transform)
		{
			// Header and Footer stay as grid padding; Destroy is deferred, but UpdateFriendsScreen
			// waits three seconds before adding rows, by then the old rows are gone.
			if(child.name != "Header" && child.name != "Footer")
			{
				Destroy(child.gameObject);
			}
		}

		loadingScreen.SetActive(true);
		noFriendsScreen.SetActive(false);
		friendsScreen.SetActive(false);

		sendChallengeButton.isEnabled = false;

		//determine if player has any friends
		if(myFacebook.facebookFriends.Count > 0)
		{
			StartCoroutine(UpdateFriendsScreen());
		}
		else
		{
			loadingScreen.SetActive(false);
			noFriendsScreen.SetActive(true);	
			sendChallengeButton.isEnabled = false;
		}
	}

	private IEnumerator UpdateFriendsScreen()
	{
		sendChallengeButton.isEnabled = false;

		// The wait counts scaled game time, unlike the MenuManager tweens.
		yield return new WaitForSeconds(3);
		
		int count = 0;
		while(count < myFacebook.facebookFriends.Count)
		{
			Transform tempFriend = NGUITools.AddChild(friendsScreen, Resources.Load("Menus/Friend Template") as GameObject).transform;
			tempFriend.name = "Friend_" + count;
			// The ID is stored as an object name so ChallengeFriend can read it back from the
			// selected row.
			tempFriend.FindChild("FacebookID").GetChild(0).name = myFacebook.facebookFriends[count].facebookID;
			tempFriend.FindChild("Name").GetComponent<UILabel>().text = myFacebook.facebookFriends[count].name;
			// A level of zero or less hides the label rather than showing "LVL 0".
			if(myFacebook.facebookFriends[count].level <= 0)
			{
				tempFriend.FindChild("Level").gameObject.SetActive(false);
			}
			else
			{
				tempFriend.FindChild("Level").GetComponent<UILabel>().text = "LVL " + myFacebook.facebookFriends[count].level;
			}
			tempFriend.FindChild("Picture").GetComponent<UITexture>().mainTexture = myFacebook.facebookFriends[count].profilePicture;

			count++;
		}
		// Moving Header first and Footer last keeps the new rows between them before the grid
		// repositions.
		friendsScreen.transform.FindChild("Header").SetAsFirstSibling();
		friendsScreen.transform.FindChild("Footer").SetAsLastSibling();
		friendsScreen.GetComponent<UIGrid>().repositionNow = true;

		// One frame lets the grid reposition before centering on child 1, the first friend row.
		yield return null;
		centerOnChild.CenterOn(friendsScreen.transform.GetChild(1));
		yield return new WaitForSeconds(1.5f);

		loadingScreen.SetActive(false);
		centerSelectIn.SetActive(false);
		centerSelectOut.SetActive(true);
		friendsScreen.SetActive(true);
		sendChallengeButton.isEnabled = true;
	}

	private void ChildCentered(GameObject centeredObject)
	{
		// Header and Footer are padding, so centering one of them moves on to the nearest friend
		// row; with three friends the children are Header, three rows and Footer, so Footer moves
		// on to index 3, the last friend.
		if(centeredObject.name == "Header" || centeredObject.name == "Footer")
		{
			if(centeredObject.name == "Header")
			{
				centerOnChild.CenterOn(friendsScreen.transform.GetChild(1));
			}
			else
			{
				centerOnChild.CenterOn(friendsScreen.transform.GetChild(friendsScreen.transform.childCount - 2));
			}
		}
		else
		{
			// Any other centered row becomes the selection.
			if(friendSelected != null)
			{
				if(centeredObject != friendSelected)
				{
					friendSelected = centeredObject;
				}
			}
			else
			{
				friendSelected = centeredObject;
			}
		}
	}

	public void ChallengeFriend()
	{
		// friendSelected is set only through ChildCentered, so this relies on a row having been
		// centered first.
		myFacebook.challengeFriendsID = friendSelected.transform.FindChild("FacebookID").GetChild(0).name;
		myFacebook.ChallengeFriend();
		myFacebook.GetComponent<StatController>().challengesSent++;
		myFacebook.GetComponent<StatController>().SaveStats();

		// The event name carries the level number, for example level 12 gives
		// "ChallengesSent:Level12".
		GameAnalytics.NewDesignEvent("ChallengesSent:Level" + GameObject.FindWithTag("GameManager").GetComponent<GameManager>().levelNumber, 1f); 
	}
	//functions
	void ShowMenu()
	{
		menuManager.ShowMenu(gears, dropdown, closeIcon, dropdownPosY, bShowClose);
	}
	public void HideMenu(string menu)
	{
		// Restores the centerSelect objects to the state they had before UpdateFriendsScreen
		// finished, then hides and swaps to the requested menu.
		centerSelectIn.SetActive(true);
		centerSelectOut.SetActive(false);
		StartCoroutine(menuManager.HideMenu(gears, dropdown, closeIcon, dropdownHidePosY, bShowClose, true, menu));
	}
	public void HideMenuNoSwap(string menu)
	{
		// With no swap, MenuManager only destroys its secondary menu after the hide tween.
		StartCoroutine(menuManager.HideMenu(gears, dropdown, closeIcon, dropdownHidePosY, bShowClose, false, menu));
	}
	public void ButtonSound()
	{
		audioManager.PlaySFX(0, false, 0);
	}
	
	//event functions
	private void FacebookLoggedOut()
	{
		// Logging out and logging in both rebuild the list, showing either the friends or the
		// no-friends panel.
		SetFriendsList();
	}
	private void FacebookLoggedIn()
	{
		SetFriendsList();
	}
	public void CloseButtonSound()
	{
		audioManager.PlaySFX(2,false,0);
	}
}
