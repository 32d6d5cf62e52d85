/*
 * Result screen for a lost challenge. Start restores normal time, sets the lives label and runs
 * two iTween counters. One counts up the player's score, the other the challenger's score read
 * from the Score label of the row stored in GameManager.challengerInfo. Update keeps the life
 * timer and lives labels current. ChallengeComplete declines the challenge through MyParse,
 * destroys the stored row and clears the multiplayer flag.
 */
using UnityEngine;
using GameAnalyticsSDK;

public class Menu_LevelFailedMP : MonoBehaviour {
	
	public bool bShowClose;
	public float dropdownHidePosY;
	public UILabel title;
	public UILabel score;
	public UILabel scoreMP;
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
		
		// Restores normal time so both score tweens and the menu animations advance.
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
		
		title.text = "CHALLENGE LOST";
		
		if(playerData.lives == 0) {
			lives.text = "NO LIVES LEFT";
		}
		else if(playerData.infiniteLives) {
			lives.text = "INFINITE LIVES";
		}
		else {
			lives.text = "X" + playerData.lives.ToString() + " LIVES";
		}
		
		iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", gameManager.currentScore,
        							"onupdate", "UpdateScore", "easetype", iTween.EaseType.easeOutExpo, "time", 3));
		// The challenger's score is parsed from the label text set when the row was built, so
		// challengerInfo must still exist here and the label must hold a plain integer, or
		// int.Parse throws.
		iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", int.Parse(GameManager.challengerInfo.transform.FindChild("Score").GetComponent<UILabel>().text),
        							"onupdate", "UpdateScoreMP", "easetype", iTween.EaseType.easeOutExpo, "time", 3));	
		ShowMenu();
	}
	
	void UpdateScore(int value) {
	  score.text = value.ToString();
	}
	void UpdateScoreMP(int value) {
	  scoreMP.text = value.ToString();
	}
	
	/// <summary>
	/// Unlike the single-player screen, Retry hides this menu toward the "UI SP Portrait" menu
	/// instead of going to level select.
	/// </summary>
	public void Retry() {
		menuManager.ShowMainMenuBackground(true);
		StartCoroutine(menuManager.HideMenu(gears, dropdown, closeIcon, dropdownHidePosY, bShowClose, true, "UI SP Portrait"));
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
	/// Declines the slot parsed from the stored row's name, then destroys the row and clears the
	/// flag so the next run is single-player.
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
		
		// Zero lives is checked before infinite lives, matching the order used in Start.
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
