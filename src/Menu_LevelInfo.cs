/*
 * Drives the panel shown before a level starts. Start looks up the shared managers by tag, parks
 * the dropdown grid at its hidden height and loads the level prefab from Resources by level
 * number. It then fills either the challenge view, or the single-player highscore count-up and
 * star animation. TabClick switches between the Target and Boosts screens and refreshes each one
 * as it opens. While the panel is enabled, GameManager.OnActiveBoostsUpdated redraws the boost
 * counts and active slots. Play and the HideMenu variants pass the stored gears, dropdown and
 * close icon to MenuManager to animate out, and Update keeps the play button in step with lives
 * and challenge loading every frame.
 */
using UnityEngine;
using System.Collections;

public class Menu_LevelInfo : MonoBehaviour 
{
	public bool bShowClose;
	/// <summary>
	/// Local Y where the dropdown grid sits while hidden. Start puts it there, and every hide call
	/// animates back to it.
	/// </summary>
	public float dropdownHidePosY;
	
	public UILabel title;
	
	/// <summary>
	/// In multiplayer Start shows challenge and hides history. Single-player starts leave both as
	/// authored.
	/// </summary>
	public GameObject history, challenge;
	/// <summary>
	/// Each child of tabs needs a child named "Button". Start opens defaultTab through TabClick.
	/// </summary>
	public GameObject tabs, defaultTab;
	
	public GameObject screenBoosts, screenTarget;
	public GameObject targetTypeIcon;
	public UILabel limitLabel;
	
	public GameObject stars;

	/// <summary>
	/// Parent of children named "Slot 0", "Slot 1" and so on, each with a "Boost" sprite.
	/// SetActiveBoostSlots finds them by index into gameManager.activeBoosts.
	/// </summary>
	public GameObject activeBoosts;
	
	public UIButton playButton;
	public UILabel playButtonLabel;
	
	public UILabel highscoreLabel;
	
	private MenuManager menuManager;
	private AudioManager audioManager;
	private PlayerData playerData;
	private GameManager gameManager;
	private LifeSystem lifeSystem;
	
	private Transform gears;
	private Transform dropdown;
	/// <summary>
	/// World Y of the grid, captured in Start before the grid is moved. ShowMenu uses it as the
	/// shown position.
	/// </summary>
	private float dropdownPosY;
	private Transform closeIcon;
	
	private GameObject level;
	private LevelData levelData;

	void OnEnable()
	{
		// Paired with OnDisable so a disabled panel is not redrawn by boost changes.
		GameManager.OnActiveBoostsUpdated += ActiveBoostsUpdated;
	}
	
	void OnDisable()
	{
		GameManager.OnActiveBoostsUpdated -= ActiveBoostsUpdated;
	}

	void Start () 
	{	
		// LifeSystem, PlayerData and GameManager are all taken from the one object tagged
		// GameManager.
		lifeSystem = GameObject.FindGameObjectWithTag("GameManager").GetComponent<LifeSystem>();
		
		audioManager = GameObject.FindGameObjectWithTag("AudioManager").GetComponent<AudioManager>();
		menuManager = GameObject.FindGameObjectWithTag("MenuManager").GetComponent<MenuManager>();
		
		playerData = GameObject.FindGameObjectWithTag("GameManager").GetComponent<PlayerData>();
		gameManager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
		
		gears = transform.FindChild("Gears");
		
		closeIcon = transform.FindChild("Close");
		
		dropdown = transform.FindChild("Dropdown Selections").FindChild("Grid").transform;
		// The shown height must be read before the grid is snapped to the hidden height, so that
		// ShowMenu can animate it back in.
		dropdownPosY = dropdown.position.y;
		dropdown.localPosition = new Vector3(0f, dropdownHidePosY, 0f);
		
		if(gameManager.isMultiplayer)
		{
			// Keeps the play label on LOADING until MyParse reports challengeLoaded.
			StartCoroutine(SetStartLabel());

			title.text = "LEVEL " + gameManager.mpLevelNumber.ToString() + " CHALLENGE";
			
			// Prefabs are resolved by name, e.g. mpLevelNumber 12 loads "Levels/Level12". If the
			// prefab is absent, level is null and the GetComponent call after this branch throws.
			level = Resources.Load("Levels/Level" + gameManager.mpLevelNumber.ToString()) as GameObject;
			
			// NGUITools.AddChild instantiates a copy of the shared challengerInfo under challenge.
			// The copy is what gets activated here.
			NGUITools.AddChild(challenge, GameManager.challengerInfo).SetActive(true);
			

			challenge.SetActive(true);
			history.SetActive(false);
		}
		else
		{
			title.text = "LEVEL " + gameManager.levelNumber.ToString();
			
			level = Resources.Load("Levels/Level" + gameManager.levelNumber.ToString()) as GameObject;
			
			// iTween tweens a number from 0 to the saved highscore over 3 seconds and calls
			// UpdateHighscore by name with each interpolated value, so the label counts up.
			iTween.ValueTo(gameObject,iTween.Hash("from",0, "to",playerData.highscore[gameManager.levelNumber], "onupdate","UpdateHighscore", "easetype",iTween.EaseType.easeOutQuart,"time",3));
		
			StartCoroutine("SetStarRating");
		}
		
		// Must come after both branches, because SetTargetInfo, reached through TabClick, reads
		// the level's target and limit from levelData.
		levelData = level.GetComponent<LevelData>();
		
		// Opening the default tab through TabClick also fills its screen, which ShowScreen alone
		// would not do.
		TabClick(defaultTab);
		
		SetActiveBoostSlots();
		
		ShowMenu();
		
	}
	
	/// <summary>
	/// Polls challengeLoaded once per frame, keeping the button disabled under a typewriter LOADING
	/// label. Once the challenge has loaded it switches the label to START CHALLENGE.
	/// </summary>
	IEnumerator SetStartLabel()
	{
		if(gameManager.isMultiplayer)
		{
				while (!gameManager.gameObject.GetComponent<MyParse>().challengeLoaded)
				{
					
					playButtonLabel.text = "LOADING";
					playButtonLabel.parent.GetComponent<UIButton>().isEnabled = false;
					playButtonLabel.gameObject.GetComponent<TypewriterEffect>().enabled = true;
					yield return null;
				}
			
			playButtonLabel.gameObject.GetComponent<TypewriterEffect>().enabled = false;
			playButtonLabel.text = "START CHALLENGE";
			playButtonLabel.parent.GetComponent<UIButton>().isEnabled = true;
			
			
		}
	}

	/// <summary>
	/// Callback named in the iTween ValueTo started in Start. iTween passes in the current
	/// interpolated value.
	/// </summary>
	private void UpdateHighscore(int value)
	{
		highscoreLabel.text = value.ToString();
	}
	
	/// <summary>
	/// Score targets show only the "Score" child, with the limit in its text. Other targets hide
	/// "Score", write the limit into "Amount" and set the icon to blocking, drop or tile; the tile
	/// case also copies levelData.targetTile. Children hidden here are not reactivated anywhere in
	/// this class.
	/// </summary>
	private void SetTargetInfo()
	{
		GameObject targetInfo = screenTarget.transform.FindChild("Target Info").gameObject;
		UILabel targetInfoLabel = targetInfo.transform.FindChild("Amount").GetComponent<UILabel>();

		if(levelData.targetType == LevelData.TargetType.Score)
		{
			foreach(Transform child in targetInfo.transform)
			{
				if(child.name != "Score")
				{
					child.gameObject.SetActive(false);
				}
				else
				{
					child.GetComponent<UILabel>().text = "SCORE: " + levelData.targetLimit.ToString();
				}
				
			}
		}
		else if(levelData.targetType != LevelData.TargetType.Score)
		{
			foreach(Transform child in targetInfo.transform)
			{
				if(child.name == "Score")
				{
					child.gameObject.SetActive(false);
				}
				
				targetInfoLabel.text = levelData.targetLimit.ToString();
			}
			
			if(levelData.targetType == LevelData.TargetType.Blocking)
			{
				targetTypeIcon.GetComponent<TargetTypeIcon>().SetBlocking();
			}
			else if(levelData.targetType == LevelData.TargetType.Drop)
			{
				targetTypeIcon.GetComponent<TargetTypeIcon>().SetDrop();
			}
			else if(levelData.targetType == LevelData.TargetType.Tile)
			{
				targetTypeIcon.GetComponent<TargetTypeIcon>().targetTileType = levelData.targetTile;
				targetTypeIcon.GetComponent<TargetTypeIcon>().SetTile();
			}
			
		}
		
		// A moves limit reads as a count, e.g. 25 gives "25 MOVES". Any other limit type is
		// treated as seconds and formatted by CustomTime.
		if(levelData.limitType == LevelData.LimitType.Moves)
		{
			limitLabel.text = levelData.limit.ToString() + " MOVES";
		}
		else
		{
			limitLabel.text = CustomTime.ConvertSecondsToTime(levelData.limit);
		}
		
		
	}
	
	/// <summary>
	/// Walks the grid found at the first child of screenBoosts' first child and matches each entry
	/// by name. A count of 0 disables that boost's button and any other count enables it. Entries
	/// with other names are left untouched.
	/// </summary>
	private void SetBoostInfo()
	{
		
		Transform grid = screenBoosts.transform.GetChild(0).GetChild(0);
		
		var boostCount = grid.childCount;
		
		for (int i = 0; i < boostCount; i++)
		{
			if(grid.GetChild(i).name == "tnt")
			{
				grid.GetChild(i).FindChild("Amount").FindChild("Amount Label").GetComponent<UILabel>().text = playerData.boostTNT.ToString();
				
				if(playerData.boostTNT == 0)
				{
					grid.GetChild(i).GetComponent<UIButton>().isEnabled = false;
				}
				else
				{
					grid.GetChild(i).GetComponent<UIButton>().isEnabled = true;
				}
			}
			
			if(grid.GetChild(i).name == "pickaxe")
			{
				grid.GetChild(i).FindChild("Amount").FindChild("Amount Label").GetComponent<UILabel>().text = playerData.boostPickaxe.ToString();
				
				if(playerData.boostPickaxe == 0)
				{
					grid.GetChild(i).GetComponent<UIButton>().isEnabled = false;
				}
				else
				{
					grid.GetChild(i).GetComponent<UIButton>().isEnabled = true;
				}
			}
			
			if(grid.GetChild(i).name == "shovel")
			{
				grid.GetChild(i).FindChild("Amount").FindChild("Amount Label").GetComponent<UILabel>().text = playerData.boostShovel.ToString();
				
				if(playerData.boostShovel == 0)
				{
					grid.GetChild(i).GetComponent<UIButton>().isEnabled = false;
				}
				else
				{
					grid.GetChild(i).GetComponent<UIButton>().isEnabled = true;
				}
				
			}
			
			
			if(grid.GetChild(i).name == "hardhat")
			{
				grid.GetChild(i).FindChild("Amount").FindChild("Amount Label").GetComponent<UILabel>().text = playerData.boostHardHat.ToString();
				
				if(playerData.boostHardHat == 0)
				{
					grid.GetChild(i).GetComponent<UIButton>().isEnabled = false;
				}
				else
				{
					grid.GetChild(i).GetComponent<UIButton>().isEnabled = true;
				}
				
				
			}
			
			if(grid.GetChild(i).name == "jig")
			{
				grid.GetChild(i).FindChild("Amount").FindChild("Amount Label").GetComponent<UILabel>().text = playerData.boostJig.ToString();
				
				if(playerData.boostJig == 0)
				{
					grid.GetChild(i).GetComponent<UIButton>().isEnabled = false;
				}
				else
				{
					grid.GetChild(i).GetComponent<UIButton>().isEnabled = true;
				}
				
			}	
			
			if(grid.GetChild(i).name == "sluice")
			{
				grid.GetChild(i).FindChild("Amount").FindChild("Amount Label").GetComponent<UILabel>().text = playerData.boostMulti.ToString();
				
				if(playerData.boostMulti == 0)
				{
					grid.GetChild(i).GetComponent<UIButton>().isEnabled = false;
				}
				else
				{
					grid.GetChild(i).GetComponent<UIButton>().isEnabled = true;
				}
				
			}		

			if(grid.GetChild(i).name == "multi")
			{
				grid.GetChild(i).FindChild("Amount").FindChild("Amount Label").GetComponent<UILabel>().text = playerData.boostMulti.ToString();
				
				if(playerData.boostMulti == 0)
				{
					grid.GetChild(i).GetComponent<UIButton>().isEnabled = false;
				}
				else
				{
					grid.GetChild(i).GetComponent<UIButton>().isEnabled = true;
				}
				
			}	


		}
	}
	
	
	/// <summary>
	/// Hides the three star sprites, waits 1 second, then visits each child of stars 0.2 seconds
	/// apart. Star N is revealed when this level's saved rating is at least N, e.g. a rating of 2
	/// reveals Star 1 and Star 2 only. Children that are not stars still cost a 0.2 second wait.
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
			
			if(child.name == "Star 1" && playerData.starRating[gameManager.levelNumber] >= 1 || child.name == "Star 2" && playerData.starRating[gameManager.levelNumber] >= 2 || child.name == "Star 3" && playerData.starRating[gameManager.levelNumber] >= 3)
			{
				// The scale is captured before the jump to 5 so that the punch tween returns the
				// star to its authored size.
				Vector3 initialScale = child.transform.localScale;
				
				TweenAlpha.Begin(child.gameObject, 0.15f, 1f);
				
				child.localScale = new Vector3(5f,5f,5f);
				
				iTween.ScaleTo(child.gameObject, iTween.Hash( "scale", initialScale, "easetype", iTween.EaseType.punch, "time", 0.2f, "onupdatetarget", child.gameObject));
			
				SpawnSpark(child);
			
				// Each star plays its own sound effect, delayed 0.15 seconds to match the alpha
				// fade.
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
	
	/// <summary>
	/// Loads the spark prefab from Resources on every call and spawns it at the star's position and
	/// rotation.
	/// </summary>
	private void SpawnSpark(Transform star)
	{
		Instantiate(Resources.Load("Menus/Star Spark"), star.position, star.rotation);
	}

	
	/// <summary>
	/// Lowers the other tabs to local y 5 and raises the chosen one to y 20, disabling its button
	/// so the open tab cannot be clicked again. The tab's name then selects the refresh: "Target"
	/// fills the target info, and "Boosts" fills the counts and slots.
	/// </summary>
	public void TabClick(GameObject tab)
	{
		
		//Loop through the children and enable the buttons
		foreach(Transform tb in tabs.transform)
		{
			tb.FindChild("Button").GetComponent<UIButton>().enabled = true;
		}
		
		//Move all tabs down by 5pixels
		
		foreach(Transform child in tabs.transform)
		{
			// Tabs are matched by name, so the tab passed in must share its name with one child of
			// tabs.
			if(child.name != tab.name)
			{
				iTween.MoveTo(child.gameObject, iTween.Hash("y", 5, "time", 0.5f, "easetype", iTween.EaseType.easeInOutQuad, "onupdatetarget", child.gameObject, "islocal", true));
			}
		}
		
		tab.transform.FindChild("Button").GetComponent<UIButton>().enabled = false;
		
		iTween.MoveTo(tab, iTween.Hash( "y", 20, "time", 0.5f, "easetype", iTween.EaseType.easeInOutQuad, "onupdatetarget", tab, "islocal", true));
		
		ShowScreen(tab);
		
		if(tab.name == "Target")
		{
			SetTargetInfo();
		}
		
		if(tab.name == "Boosts")
		{
			SetBoostInfo();
			ActiveBoostsUpdated();
		}
	}
	
	/// <summary>
	/// Both screens are hidden first so that at most one is active. A tab named neither Boosts nor
	/// Target leaves both hidden. The Boosts screen also recentres its scroll grid on the first
	/// entry.
	/// </summary>
	private void ShowScreen(GameObject tab)
	{
		screenBoosts.SetActive(false);
		screenTarget.SetActive(false);
		
		
		if(tab.transform.name == "Boosts")
		{
			screenBoosts.SetActive(true);
			
			UICenterOnChild center = screenBoosts.transform.FindChild("Scroll View").FindChild("Grid").GetComponent<UICenterOnChild>();
			
			center.CenterOn(screenBoosts.transform.FindChild("Scroll View").FindChild("Grid").transform.GetChild(0));
		}
		else if(tab.transform.name == "Target")
		{
			screenTarget.SetActive(true);
		}
	}
	
	/// <summary>
	/// Starts the game through GameManager, then hides this panel toward the in-game UI named by
	/// mode and orientation, e.g. multiplayer in landscape gives "UI MP Landscape".
	/// </summary>
	public void Play()
	{
		audioManager.PlaySFX(1, true);
		
		gameManager.StartGameDelay();
		menuManager.ShowMainMenuBackground(true);
		
		Transform gameCamera = GameObject.FindWithTag("GameCamera").transform;
		
		if(gameManager.isMultiplayer)
		{
			if(playerData.isPortrait == true)
			{
				StartCoroutine(menuManager.HideMenu(gears, dropdown, closeIcon, dropdownHidePosY, bShowClose, true, "UI MP Portrait"));
			}
			else
			{
				StartCoroutine(menuManager.HideMenu(gears, dropdown, closeIcon, dropdownHidePosY, bShowClose, true, "UI MP Landscape"));
			}		
		
		}
		else
		{
			if(playerData.isPortrait == true)
			{
				StartCoroutine(menuManager.HideMenu(gears, dropdown, closeIcon, dropdownHidePosY, bShowClose, true, "UI SP Portrait"));
			}
			else
			{
				StartCoroutine(menuManager.HideMenu(gears, dropdown, closeIcon, dropdownHidePosY, bShowClose, true, "UI SP Landscape"));
			}		
		
		}
		
		GameObject.FindWithTag("Options").GetComponent<Menu_Options>().ShowHomeIcon(true);
	}
	
	/// <summary>
	/// Shows the dropdown at the world Y saved in Start.
	/// </summary>
	private void ShowMenu()
	{
		menuManager.ShowMenu(gears, dropdown, closeIcon, dropdownPosY, bShowClose);
	}
	
	/// <summary>
	/// Leaving through here also clears multiplayer mode, so whatever opens next runs as single
	/// player.
	/// </summary>
	public void HideMenu(string menu)
	{
		StartCoroutine(menuManager.HideMenu(gears, dropdown, closeIcon, dropdownHidePosY, bShowClose, true, menu));
		
		if(gameManager.isMultiplayer)
		{
			gameManager.isMultiplayer = false;
		}
	}
	
	/// <summary>
	/// Passes false where HideMenu passes true, and after 1.1 seconds asks the object named "Level
	/// Select" to show its icons.
	/// </summary>
	public void HideMenuNoSwap(string menu)
	{
		gameManager.isMultiplayer = false;
		StartCoroutine(menuManager.HideMenu(gears, dropdown, closeIcon, dropdownHidePosY, bShowClose, false, menu));
		
		StartCoroutine("ShowIcons");
	}
	
	IEnumerator ShowIcons()
	{
		yield return new WaitForSeconds(1.1f);
		
		GameObject.Find("Level Select").GetComponent<Menu_LevelSelect>().ShowIcons();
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
	/// Handler for GameManager.OnActiveBoostsUpdated. It redraws the counts and the slots together
	/// so they stay in step.
	/// </summary>
	private void ActiveBoostsUpdated()
	{
		SetBoostInfo();
		SetActiveBoostSlots();
	}
	
	/// <summary>
	/// Slot "Slot i" is looked up for each index i, so activeBoosts needs a slot child for every
	/// array entry. Null entries show the t_pixel sprite. A name not listed leaves that slot's
	/// sprite as it was.
	/// </summary>
	private void SetActiveBoostSlots()
	{
		for(int i = 0; i < gameManager.activeBoosts.Length; i++)
		{

			
			if(gameManager.activeBoosts[i] == "tnt")
			{
				activeBoosts.transform.FindChild("Slot " + i.ToString()).FindChild("Boost").GetComponent<UISprite>().spriteName = "t_Boost_Dymanite";
			}
			
			if(gameManager.activeBoosts[i] == "pickaxe")
			{
				activeBoosts.transform.FindChild("Slot " + i.ToString()).FindChild("Boost").GetComponent<UISprite>().spriteName = "t_Boost_Pick";
			}
			
			if(gameManager.activeBoosts[i] == "shovel")
			{
				activeBoosts.transform.FindChild("Slot " + i.ToString()).FindChild("Boost").GetComponent<UISprite>().spriteName = "t_Boost_Shovel";
			}
			
			if(gameManager.activeBoosts[i] == "hardhat")
			{
				activeBoosts.transform.FindChild("Slot " + i.ToString()).FindChild("Boost").GetComponent<UISprite>().spriteName = "t_Boost_Hardhat";
			}
			
			if(gameManager.activeBoosts[i] == "jig")
			{
				activeBoosts.transform.FindChild("Slot " + i.ToString()).FindChild("Boost").GetComponent<UISprite>().spriteName = "t_Boost_Jig";
			}
			
			if(gameManager.activeBoosts[i] == "sluice")
			{
				activeBoosts.transform.FindChild("Slot " + i.ToString()).FindChild("Boost").GetComponent<UISprite>().spriteName = "t_Boost_Sluice";
			}
			
			if(gameManager.activeBoosts[i] == "multi")
			{
				// The multi boost uses the same sprite as sluice.
				activeBoosts.transform.FindChild("Slot " + i.ToString()).FindChild("Boost").GetComponent<UISprite>().spriteName = "t_Boost_Sluice";
			}


			
			if(gameManager.activeBoosts[i] == null)
			{
				activeBoosts.transform.FindChild("Slot " + i.ToString()).FindChild("Boost").GetComponent<UISprite>().spriteName = "t_pixel";
			}

			
			
		}
	}
	
	public void AssignBoost(string boostName)
	{
		gameManager.AssignBoost(boostName);
	}
	
	/// <summary>
	/// Slot buttons pass their own name, e.g. "Slot 2" becomes index 2. Any other format makes
	/// int.Parse throw a FormatException.
	/// </summary>
	public void RemoveActiveBoost(string slotName)
	{
		gameManager.RemoveActiveBoost(int.Parse(slotName.Replace("Slot ", string.Empty)));
	}
		
	/// <summary>
	/// Runs every frame and rewrites the play label and enabled state. It therefore overrides what
	/// SetStartLabel sets whenever lives are zero, and leaves a loading challenge to SetStartLabel
	/// once lives are above zero.
	/// </summary>
	void Update()
	{
		// Skips frames in which the Start lookups found no PlayerData or GameManager.
		if(playerData != null && gameManager != null)
		{
			if(playerData.lives == 0)
			{
				// While no lives remain, the button shows the life system's timer text in place of
				// a start label.
				playButtonLabel.text = lifeSystem.lifeTimer;
				playButton.isEnabled = false;
			}
			else if(!gameManager.isMultiplayer || gameManager.gameObject.GetComponent<MyParse>().challengeLoaded)
			{
				playButton.isEnabled = true;
				
				if(gameManager.isMultiplayer)
				{
					playButtonLabel.text = "START CHALLENGE";
				}
				else
				{
					playButtonLabel.text = "START";
				}
			}
		}
	}

}
