/*
 * Runs the panel shown after a level is passed. Start resets the time scale, looks up the shared
 * managers and parks the dropdown at its hidden height. It then fills either the challenge-won
 * view, with a Facebook brag button, or the single-player view, with star animation and an
 * analytics completion event. Both modes count the score up and show lives and any new highscore.
 * The challenge button follows Facebook login through two events subscribed only while enabled,
 * and ChallengeComplete clears a finished challenge and returns the game to single-player mode.
 */
using UnityEngine;
using System.Collections;

public class Menu_LevelPassed : MonoBehaviour 
{
	public bool bShowClose;
	public float dropdownHidePosY;
	
	public UILabel title;
	public UILabel scoreHeading;
	public UILabel score;
	public UILabel mpScore;
	
	public GameObject stars;
	
	public UIButton challengeButton;
	
	public UILabel livesLabel;
	
	public GameObject SP, MP;
	
	private MenuManager menuManager;
	private AudioManager audioManager;
	private PlayerData playerData;
	private GameManager gameManager;
	
	private Transform gears;
	private Transform dropdown;
	private float dropdownPosY;
	private Transform closeIcon;
	
	private GameObject level;
	private LevelData levelData;
	
	void OnEnable()
	{
		MyFacebook.OnFacebookLogin += EnableChallenge;

		Menu_Options.OnFacebookDisabled += DisableChallenge;
	}
	
	void OnDisable()
	{
		MyFacebook.OnFacebookLogin -= EnableChallenge;

		Menu_Options.OnFacebookDisabled -= DisableChallenge;
	}

	void Start () 
	{
		// Resets Time.timeScale to 1 so the WaitForSeconds delays and tweens on this panel run at
		// normal speed.
		Time.timeScale = 1.0f;
		
		audioManager = GameObject.FindGameObjectWithTag("AudioManager").GetComponent<AudioManager>();
		menuManager = GameObject.FindGameObjectWithTag("MenuManager").GetComponent<MenuManager>();
		
		playerData = GameObject.FindGameObjectWithTag("GameManager").GetComponent<PlayerData>();
		gameManager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
		
		gears = transform.FindChild("Gears");
		
		closeIcon = transform.FindChild("Close");
		
		dropdown = transform.FindChild("Dropdown Selections").FindChild("Grid").transform;
		dropdownPosY = dropdown.position.y;
		dropdown.localPosition = new Vector3(0f, dropdownHidePosY, 0f);
		
		
		if(gameManager.isMultiplayer)
		{
			title.text = "CHALLENGE WON!";
			challengeButton.transform.GetChild(0).GetComponent<UILabel>().text = "BRAG";
			// EventDelegate.Set replaces the button's click handlers, so in multiplayer the button
			// posts to the wall instead of opening a challenge.
			EventDelegate.Set(challengeButton.onClick,UnityEngine.GameObject.FindWithTag("GameManager").GetComponent<MyFacebook>().PostToWall);
			
			SP.SetActive(false);
			MP.SetActive(true);
			
			NGUITools.AddChild(MP.transform.FindChild("Challenge").gameObject, GameManager.challengerInfo).SetActive(true);
		}
		else
		{
			title.text = "LEVEL " + gameManager.levelNumber.ToString() + " PASSED";
			StartCoroutine("SetStarRating");
			
			// Reports a completed progression named after the level, e.g. level 7 gives "Level 7",
			// along with this run's score.
			GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GA_Progression.GAProgressionStatus.GAProgressionStatusComplete, "Level " + gameManager.levelNumber.ToString() , gameManager.currentScore);
		}
		
		if(playerData.infiniteLives)
		{
			livesLabel.text = "INFINITE LIVES";
		}
		else
		{
			livesLabel.text = "X" + playerData.lives.ToString() + " LIVES";
		}
		
		if(gameManager.newHighscore)
		{
			scoreHeading.text = "NEW HIGHSCORE!";
			
			iTween.ScaleTo(scoreHeading.gameObject, iTween.Hash("scale", new Vector3(1.1f,1.1f,1.1f), "time", 1f, "looptype", "pingpong"));
		}
		
		// Counts from 0 to currentScore over 4 seconds. UpdateScore writes both the single-player
		// and multiplayer labels, since only one view is active.
		iTween.ValueTo(gameObject,iTween.Hash("from",0, "to",gameManager.currentScore, "onupdate","UpdateScore", "easetype",iTween.EaseType.easeOutQuart,"time",4));
		
		// The challenge button needs both a Facebook login and the player's bUseFacebook setting.
		// EnableChallenge applies the same rule when a login arrives later.
		if(FB.IsLoggedIn && playerData.bUseFacebook)
		{
			challengeButton.isEnabled = true;
		}
		else
		{
			challengeButton.isEnabled = false;
		}
		
		ShowMenu();
    }
	
	/// <summary>
	/// Same reveal sequence as the info panel, but driven by gameManager.tempStarRating rather than
	/// playerData.starRating.
	/// </summary>
	IEnumerator SetStarRating()
	{
		foreach(Transform child in stars.transform)
		{
			if(child.name == "Star 1" || child.name == "Star 2" || child.name == "Star 3")
			{
				child.GetComponent<UISprite>().alpha = 0f;
			}
		}
		
		yield return new WaitForSeconds(1f);
		
		foreach(Transform child in stars.transform)
		{
			yield return new WaitForSeconds(0.2f);
			
			if(child.name == "Star 1" && gameManager.tempStarRating >= 1 || child.name == "Star 2" && gameManager.tempStarRating >= 2 || child.name == "Star 3" && gameManager.tempStarRating >= 3)
			{
				Vector3 initialScale = child.transform.localScale;
				
				TweenAlpha.Begin(child.gameObject, 0.15f, 1f);
				
				child.localScale = new Vector3(5f,5f,5f);
				
				iTween.ScaleTo(child.gameObject, iTween.Hash( "scale", initialScale, "easetype", iTween.EaseType.punch, "time", 0.2f, "onupdatetarget", child.gameObject));
			
				SpawnSpark(child);
			
				switch (child.name) 
				{
					case "Star 1":
						audioManager.PlaySfxDelay(0.15f, 72, false);
					break;
						
					case "Star 2":
						audioManager.PlaySfxDelay(0.15f, 73, false);
					break;
						
					case "Star 3":
						audioManager.PlaySfxDelay(0.15f, 74, false);
					break;
				}
				
			}
		}
	}
	
	private void SpawnSpark(Transform star)
	{
		Instantiate(Resources.Load("Menus/Star Spark"), star.position, star.rotation);
	}
	
	private void UpdateScore(int value)
	{
		score.text = value.ToString();
		mpScore.text = value.ToString();
		
	}

	private void ShowMenu()
	{
		menuManager.ShowMenu(gears, dropdown, closeIcon, dropdownPosY, bShowClose);
	}
	
	/// <summary>
	/// Only "Challenge Friend" goes through the named-menu hide. Every other name returns to level
	/// select, and the string is not used.
	/// </summary>
	public void HideMenu(string menu)
	{
		if(menu == "Challenge Friend")
		{
			StartCoroutine(menuManager.HideMenu(gears, dropdown, closeIcon, dropdownHidePosY, bShowClose, true, menu));
		}
		else
		{
			menuManager.HideMenuGotoLevelSelect(gears, dropdown, closeIcon, dropdownHidePosY, bShowClose, false);
		}
	}
	
	public void HideMenuNoSwap(string menu)
	{
		StartCoroutine(menuManager.HideMenu(gears, dropdown, closeIcon, dropdownHidePosY, bShowClose, true, menu));
	}
	
	public void ButtonSound()
	{
		audioManager.PlaySFX(0, false);
	}
	
	public void CloseButtonSound()
	{
		audioManager.PlaySFX(2, false);
	}
	
	/// <summary>
	/// Parses the challenge id from the challenger object's name, e.g. "Challenge_42" gives 42, and
	/// declines it through MyParse. It then destroys the shared object and restores levelNumber
	/// from mpLevelNumber before clearing multiplayer. Does nothing in single player.
	/// </summary>
	public void ChallengeComplete()
	{
		if(gameManager.isMultiplayer)
		{
			gameManager.gameObject.GetComponent<MyParse>().DeclineChallenge(int.Parse(GameManager.challengerInfo.name.Replace("Challenge_", string.Empty)));
			Destroy(GameManager.challengerInfo);
			gameManager.levelNumber = gameManager.mpLevelNumber;
			gameManager.isMultiplayer = false;
		}
	}
	
	/// <summary>
	/// A login alone does not enable the button; the player's bUseFacebook setting must also be on.
	/// </summary>
	private void EnableChallenge()
	{
		if(playerData.bUseFacebook)
		{
			challengeButton.isEnabled = true;
		}
	}
	
	private void DisableChallenge()
	{
		challengeButton.isEnabled = false;
	}

}
