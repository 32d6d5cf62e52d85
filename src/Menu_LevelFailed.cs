/*
 * Result screen after a lost level. Start restores normal time, titles the screen for a challenge
 * or a numbered level, and for single-player logs a GameAnalytics fail event with the level and
 * score. An iTween counts the score label up from zero. Update refreshes the life timer, the lives
 * label and the Retry button on every frame. ChallengeComplete settles a lost challenge through
 * MyParse and clears the multiplayer state.
 */
using UnityEngine;
using GameAnalyticsSDK;

public class Menu_LevelFailed : MonoBehaviour {
	
	public bool bShowClose;
	public float dropdownHidePosY;
	public UIButton retryButton;
	public UILabel retryButtonLabel;
	public UILabel title;
	public UILabel score;
	public UILabel lifeTimer;
	public UILabel lives;
	
	private MenuManager menuManager;
	private AudioManager audioManager;
	private PlayerData playerData;
	private GameManager gameManager;
	private LifeSystem lifeSystem;
	
	private Transform gears;
	private Transform dropdown;
	private float dropdownPosY;
	private Transform closeIcon;
	private GameObject level;
	
	void Awake () {
		lifeSystem = GameObject.FindGameObjectWithTag("GameManager").GetComponent<LifeSystem>();
	}

	void Start () {
		
		// Restores normal time so the score tween and menu animations, which run on scaled time,
		// can advance.
		Time.timeScale = 1;
		
		//Get references
		audioManager = GameObject.FindGameObjectWithTag("AudioManager").GetComponent<AudioManager>();
		menuManager = GameObject.FindGameObjectWithTag("MenuManager").GetComponent<MenuManager>();
		playerData = GameObject.FindGameObjectWithTag("GameManager").GetComponent<PlayerData>();
		gameManager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
		
		//Show Menu
		gears = transform.FindChild("Gears");
		closeIcon = transform.FindChild("Close");
		dropdown = transform.FindChild("Dropdown Selections").FindChild("Grid").transform;
		dropdownPosY = dropdown.position.y;
		dropdown.localPosition = new Vector3(0f, dropdownHidePosY, 0f);
		
		if(gameManager.isMultiplayer) {
			title.text = "CHALLENGE LOST";
			retryButton.isEnabled = false;
		}
		else {
			title.text = "LEVEL " + gameManager.levelNumber + " FAILED";
			GameAnalytics.NewProgressionEvent(GA_Progression.GAProgressionStatus.GAProgressionStatusFail, "Level " + gameManager.levelNumber, gameManager.currentScore);
		}
		// Retry starts disabled here; Update turns it on again once lives are above zero, outside a
		// challenge.
		retryButton.isEnabled = false;
		
		// iTween calls UpdateScore by name on each step, counting from 0 to the current score over
		// 3 seconds with an ease-out, so the method name string must match.
		iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", gameManager.currentScore,
        							"onupdate", "UpdateScore", "easetype", iTween.EaseType.easeOutExpo, "time", 3));
		
		ShowMenu();
	}
	
	void UpdateScore(int value) {
	  score.text = value.ToString();
	}
	
	/// <summary>
	/// Retry leads to level select with the main menu background shown, not straight back into the
	/// level.
	/// </summary>
	public void Retry() {
		menuManager.ShowMainMenuBackground(true);
		menuManager.HideMenuGotoLevelSelect(gears, dropdown, closeIcon, dropdownHidePosY, bShowClose, true);
	}

	void ShowMenu() {
		menuManager.ShowMenu(gears, dropdown, closeIcon,dropdownPosY, bShowClose); 
	}
	
	public void HideMenu(string menu) {
		StartCoroutine(menuManager.HideMenu(gears, dropdown, closeIcon, dropdownHidePosY, bShowClose, true, menu));
	}
	
	public void HideMenuNoSwap(string menu) {
		StartCoroutine(menuManager.HideMenu(gears, dropdown, closeIcon, dropdownHidePosY, bShowClose, true, menu));
	}		

	public void ButtonSound() {
		audioManager.PlaySFX(0);
	}
	public void CloseButtonSound() {
		audioManager.PlaySFX(2);
	}
	
	/// <summary>
	/// Only acts in multiplayer: declines the challenge's slot, parsed from the stored row name
	/// such as "Challenge_3", then destroys that row and clears the flag so later results are
	/// single-player.
	/// </summary>
	public void ChallengeComplete(){
		if(gameManager.isMultiplayer) {
			gameManager.gameObject.GetComponent<MyParse>().DeclineChallenge(int.Parse(GameManager.challengerInfo.name.Replace("Challenge_", string.Empty)));
			Destroy(GameManager.challengerInfo);
			gameManager.isMultiplayer = false;
		}
	}
	
	void Update() {
		lifeTimer.text = lifeSystem.lifeTimer;
		if(playerData != null && gameManager != null) {
			if(playerData.lives == 0) {
				// With no lives the Retry button shows the life timer text instead of "RETRY".
				retryButtonLabel.text = lifeSystem.lifeTimer;
				retryButton.isEnabled = false;
			}
			else {
				retryButton.isEnabled = !gameManager.isMultiplayer;
				retryButtonLabel.text = "RETRY";
			}
		}
		// Zero lives is tested before infinite lives, so a player with infinite lives and a count
		// of zero sees "NO LIVES LEFT".
		if(playerData.lives == 0) {
			lives.text = "NO LIVES LEFT";
		}
		else if(playerData.infiniteLives) {
			lives.text = "INFINITE LIVES";
		}
		else {
			lives.text = "X" + playerData.lives.ToString() + " LIVES";
		}
	}
}
