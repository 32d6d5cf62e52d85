using UnityEngine;
using System.Collections;

public class GameManager : MonoBehaviour
{
	public bool debugMode;		// enable this when you run the level scene directly.
	public bool newHighscore;	// highscore check
	
	public int levelNumber;
	public bool bMoves;		// true = moves, false = time.
	public int limit;
	public int levelTarget;
	public int targetProgress;	// current number of target tiles that have been gone through
	public int starRating;		//	current level starts depending on the score achieved
	public int currentScore;	// updated from the score in GridController.


	public string[] activeBoosts = new string[3];

	public GameObject targetNameText;
	public GameObject targetNumberText;
	public GameObject limitText;
	public GameObject gameScene;
	public string targetName;

	public static GameObject challengerInfo;

	// Actions are controlled through their delegates
	public delegate void ActiveBoostsUpdated();
	public static event ActiveBoostsUpdated OnActiveBoostsUpdated;

	private bool haveStoppedTimers;

	public bool isMultiplayer;
	public int mpLevelNumber;
	
	public bool gameOver;		// game over also means that the level is complete
	public bool victory;		// victory occures when gameOver and targetProgress meets levelTarget
	private bool levelHasFinished; // flag to stop the timer from perisiting after all moves are consumed
	
	public int tempStarRating;	//	the rating the player earns
	private int starOne;	// Scores required to reach this star rating.
	private int starTwo;
	private int starThree;
	
	private int lastNumber;
	
	private GameObject level;
	private LevelData levelData;
	private ActionController actionController;
	private MenuManager menuManager;
	private PlayerData playerData;
	private AudioManager audioManager;
	private GridController gridController;
	
	private void Awake()
	{
		// awake because otherwise the Level prefab attempts to run this before it's assigned the audioManager
		audioManager = GameObject.FindGameObjectWithTag("AudioManager").GetComponent<AudioManager>();
		gridController = GameObject.FindGameObjectWithTag("GameCamera").GetComponent<GridController>();
		
		if(debugMode)
		{
			SetupGame();
			targetNameText.GetComponent<MeshRenderer>().enabled = true;
			targetNumberText.GetComponent<MeshRenderer>().enabled = true;
			limitText.GetComponent<MeshRenderer>().enabled = true;
		}
		
		// Prevents the phone from sleeping from inactivity
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	
	}
	
	// Use this for initialization
	private void Start () 
	{
		playerData = GameObject.FindWithTag("GameManager").GetComponent<PlayerData>();
		GetComponent<StatController>().LoadStats();

		for(int i = 0; i < activeBoosts.Length; i++)
			activeBoosts[i] = null;
	}
	
	// Delay for fading
	public void StartGameDelay()
	{
		Invoke("StartGame", 1.0f);
	}
	
	public void StartGame()
	{
		gameScene.SetActive(true);
			
		// In the "Level" scene the level already exists in the scene and is not loaded from
		// Resources.
		if(Application.loadedLevelName != "Level")
		{
			if(isMultiplayer == true)
			{
				level = Instantiate(Resources.Load("Levels/Level" + mpLevelNumber, typeof(GameObject))) as GameObject;				
			}
			else
			{
				level = Instantiate(Resources.Load("Levels/Level" + levelNumber, typeof(GameObject))) as GameObject;
			}
		}

		SetupGame();
	}	

	public void SetupGame()
	{		
		GridController gridController = GameObject.FindGameObjectWithTag("GameCamera").GetComponent<GridController>();

		// only check for menu manager if we are playing a level, not building a level.
		if(!debugMode)
			menuManager = GameObject.FindGameObjectWithTag("MenuManager").GetComponent<MenuManager>();

		if(isMultiplayer == true)
			gridController.isMultiplayer = true;
		else
			// Opens the tutorial screen if it hasn't been shown before
			StartCoroutine(OpenTute());

		gridController.PrepareLevel();
		
		levelData = GameObject.FindGameObjectWithTag("Level").GetComponent<LevelData>();
		actionController = GameObject.FindGameObjectWithTag("GameCamera").GetComponent<ActionController>();
		
		// Slots are copied once at setup, so boosts assigned later do not reach the
		// ActionController this round.
		actionController.boost1 = activeBoosts[0];
		actionController.boost2 = activeBoosts[1];
		actionController.boost3 = activeBoosts[2];

		GetLevelData();

		// Only timed levels start a countdown; moves levels wait for CheckMove.
		if(bMoves == false)
		{
			StartTimer();
		}
	}
	
	private IEnumerator OpenTute()
	{
		yield return new WaitForSeconds(1.0f);
		
		// Opens different tutorial children based on the current player progress

		if(playerData.levelProgress == 1 && levelNumber == 1)
		{
			Menu_Tutorial.centerChild = 0;
			StartCoroutine(menuManager.SwapMenu("Tutorial"));
		}
		
		if(playerData.levelProgress == 2 && levelNumber == 2)
		{
			Menu_Tutorial.centerChild = 1;
			StartCoroutine(menuManager.SwapMenu("Tutorial"));
		}
		
		if(playerData.levelProgress == 3 && levelNumber == 3)
		{
			Menu_Tutorial.centerChild = 2;
			StartCoroutine(menuManager.SwapMenu("Tutorial"));
		}
		
		if(playerData.levelProgress == 5 && levelNumber == 5)
		{
			Menu_Tutorial.centerChild = 4;
			StartCoroutine(menuManager.SwapMenu("Tutorial"));
		}
		
		if(playerData.levelProgress == 11 && levelNumber == 11)
		{
			Menu_Tutorial.centerChild = 8;
			StartCoroutine(menuManager.SwapMenu("Tutorial"));
		}
		
		if(playerData.levelProgress == 16 && levelNumber == 16)
		{
			Menu_Tutorial.centerChild = 10;
			StartCoroutine(menuManager.SwapMenu("Tutorial"));
		}
		
		if(playerData.levelProgress == 31 && levelNumber == 31)
		{
			Menu_Tutorial.centerChild = 12;
			StartCoroutine(menuManager.SwapMenu("Tutorial"));
		}
	}
	
	// Level timer, counts down from the level limit
	private void StartTimer()
	{
		levelHasFinished = false;
		// The tween runs for limit seconds from limit to 0, so one unit of limit equals one
		// second; a limit of 60 counts down over 60 seconds.
		iTween.ValueTo(gameObject, iTween.Hash("name", "TweenTimer", "from", limit, "to", 0, "time", limit, "onupdate", "UpdateTimer"));
	}
	
	// Power boost that increases the timer
	public void ResetTimer()
	{
		// The running tween is stopped before a new one starts, so two timers never write to limit
		// at once.
		iTween.StopByName(gameObject, "TweenTimer");
		StartTimer();
		
		// The boost raises limit before this check, so the pulse started at 10 seconds is stopped
		// once time is above 10 again.
		if(limit > 10)
		{
			iTween.StopByName(limitText, "TimerScale");
		}
	}
	
	private void UpdateTimer(int time)
	{
		limit = time;
		UpdateLimit();
		
		// plays tick sound when there are 10 seconds left in the timer
		if(limit <= 10)
		{
			// UpdateTimer runs every frame while the timer counts down, so lastNumber keeps the
			// tick to one per whole second.
			if(limit != lastNumber)
			{
				lastNumber = limit;
				audioManager.PlaySFX(31, true, 0);
			}
		}
		
		// Once under 10 seconds, the timer will scale to bring attention to it
		if(limit == 10)
		{
			iTween.ScaleTo(limitText, 
			iTween.Hash("name", "TimerScale", "scale", new Vector3(1.1f, 1.1f, 1.1f), "time", 0.4f, "looptype", "pingpong"));
		}
		
		// The tween keeps reporting 0, so levelHasFinished and canInput keep FailDelay from
		// starting more than once.
		if(levelHasFinished == false && limit == 0 && gridController.canInput == true)
		{
			StartCoroutine("FailDelay");
		}
	}
	
	// Delay to allow an accurate check of the game state
	private IEnumerator FailDelay()
	{
		// Input is blocked and the flags set before the two-second wait, so no move during the
		// wait can change the result.
		gridController.canInput = false;
		gridController.gameOver = true;
		levelHasFinished = true;
		StartCoroutine(StopTimers());
		haveStoppedTimers = true;
		print("Checking game from timer");
		audioManager.PlayMusic(11);
		Menu_PopUpText.CreateBonusText("LEVEL FAILED");
		GetComponent<StatController>().winStreak = 0;
		yield return  new WaitForSeconds(2.0f);
		
		CheckGame();
	}

	private void GetLevelData()
	{
		//Sets the level limit (time or moves)
		if(levelData.limitType == LevelData.LimitType.Moves)
		{
			bMoves = true;
			limit = levelData.limit;
			UpdateLimit();
			
		}
		else
		{
			bMoves = false;
			limit = levelData.limit;
		}
		
		// The scores required to achieve each star rating
		starOne = levelData.starOne;
		starTwo = levelData.starTwo;
		starThree = levelData.starThree;
		
		// The target limit is the amount required of each gem/special tile/blocking tiles etc
		levelTarget = levelData.targetLimit;
		
		// Gets the level target type
		if(levelData.targetType == LevelData.TargetType.Score)
			targetName = "score";
		else if (levelData.targetType == LevelData.TargetType.Blocking)
			targetName = "blocking";
		else if (levelData.targetType == LevelData.TargetType.Drop)
			targetName = "drop";
		else if (levelData.targetType == LevelData.TargetType.Miner)
			targetName = "miner";
		else if (levelData.targetType == LevelData.TargetType.Tile)
		{
			switch ( levelData.targetTile )
			{
			    case LevelData.TargetTile.Advanced:
			        targetName = "advanced";
			        break;
			    case LevelData.TargetTile.Copper:
			        targetName = "copper";
			        break;
			    case LevelData.TargetTile.Diamond:
			        targetName = "diamond";
			        break;
			    case LevelData.TargetTile.Gem:
			        targetName = "gem";
			        break;
			    case LevelData.TargetTile.Gold:
			        targetName = "gold";
			        break;
			    case LevelData.TargetTile.Ore:
			        targetName = "ore";
			        break;
			    case LevelData.TargetTile.Sapphire:
			        targetName = "sapphire";
			        break;
			    case LevelData.TargetTile.Silver:
			        targetName = "silver";
			        break;
			    case LevelData.TargetTile.Survey:
			        targetName = "survey";
			        break;
			    case LevelData.TargetTile.TNT:
			        targetName = "tnt";
			        break;
			    case LevelData.TargetTile.Topaz:
			        targetName = "topaz";
			        break;
				case LevelData.TargetTile.Plutonium:
					targetName = "plutonium";
					break;
			}
		}
		
		// Sets the progress for the target, as if it's a score level, there is no progress
		if(targetName == "score")
			targetProgress = 0;
		else
			targetProgress = levelTarget;

		targetNameText.GetComponent<TextMesh>().text = "Target: " + targetName;
		
		UpdateTarget();
	}
	
	// Updates the target progress
	private void UpdateTarget()
	{
		// Extra target tiles cleared after reaching zero would push the count negative; it is held
		// at 0 for display and for the win check.
		if(targetName != "score" && targetProgress < 0)
			targetProgress = 0;
		
		targetNumberText.GetComponent<TextMesh>().text = targetProgress.ToString() + " / " + levelTarget.ToString();
	}
	
	public void CheckTargetTile(string type)
	{
		if(type == targetName)
		{
			// Only tiles whose type string matches targetName exactly lower the progress.
			targetProgress--;
			UpdateTarget();
		}
	}
	
	public void CheckTargetScore()
	{
		if(targetName == "score")
		{
			UpdateTarget();
		}
	}
	
	// decrements number of moves depending on the tile selected
	public void CheckMove()
	{
		if(bMoves == true)
		{
			limit--;
			
			// Holds the move count at zero so a move made after the limit cannot show a negative
			// number.
			if(limit < 0)
			{
				limit = 0;
			}
			UpdateLimit();
			
		}

	}
	
	public void UpdateLimit()
	{
		if(bMoves == true)
			limitText.GetComponent<TextMesh>().text = "Moves: " + limit;
		else
			limitText.GetComponent<TextMesh>().text = "Time: " + limit + "s";
	}
	
	// Check to see if the game has finished depending on the limit (moves or time)
	public bool CheckGame()
	{
		// Recomputed from scratch on every call; gameOver stays false while the goal is unmet and
		// moves or time remain.
		gameOver = false;
		
		// updates the target progress if it's freeing the blocking tiles.
		if(targetName == "blocking")
		{
			// Blocking progress is not counted down tile by tile but read back from the grid on
			// each check.
			targetProgress = GameObject.FindGameObjectWithTag("GameCamera").GetComponent<GridController>().GetClear();
		}
		
		// game is over is the limit has been reached
		
		if(targetName == "score" && targetProgress >= levelTarget)
		{
			gameOver = true;
			victory = true;
			
		}
		else if(targetName != "score" && targetProgress == 0)
		{
			gameOver = true;
			victory = true;
			
		}
		else if(limit <= 0)
		{
			gameOver = true;
			victory = false;
		}
		
		// haveStoppedTimers keeps a second check from starting another StopTimers; FailDelay sets
		// it too, and EndDelay clears it for the next round.
		if(gameOver && !bMoves && !haveStoppedTimers)
		{
			print("Stopping Timer");
			haveStoppedTimers = true;
			StartCoroutine("StopTimers");			
		}
		
		// The game ended by the loss of time
		if(gameOver == true && victory == false && gridController.inGame == true)
		{
			print ("lost the game");
			gridController.inGame = false;
			EndGame();
		}
		
		return gameOver;
	
	}
	
	// Stops the timer, and if at 10 seconds then stop the pulse
	private IEnumerator StopTimers()
	{
		yield return new WaitForEndOfFrame();
		
		print ("Stopping timer");
		iTween.StopByName(gameObject, "TweenTimer");
		
		// Stops the pulse if it's running
		if(limit <= 10)
		{
			print("Stopping pulse");
			iTween.StopByName(limitText, "TimerScale");
		}
		
	}
	
	// Ends the game, saves the data and changes the level and star rating if applicable
	public void EndGame()
	{
		StartCoroutine("EndDelay");
	}
	
	// Delay so that animations have time to play
	private IEnumerator EndDelay()
	{
		print("The game is ending");
		yield return new WaitForSeconds(2.0f);
		
		StatController sc = GetComponent<StatController>();
		
		if(debugMode == false)
		{
			newHighscore = false;
			
			PlayerData playerData = GameObject.FindGameObjectWithTag("GameManager").GetComponent<PlayerData>();
			
			// Calculates the new star rating depending on the currentScore achieved
			tempStarRating = 0;
			if(currentScore >= levelData.starOne)
				tempStarRating += 1;
			
			if(currentScore >= levelData.starTwo)
				tempStarRating += 1;
			
			if(currentScore >= levelData.starThree)
				tempStarRating += 1;
			
			if(victory == true)
			{
				bool mpFailed = false;
				// Updates multiplayer high score and star rating
				if(isMultiplayer == true)
				{
					// Saved stats change only when the score beats the stored high score; a stored
					// high score of 0 marks a level never won.
					if(currentScore > playerData.highscore[mpLevelNumber]) // level only won once in MP
					{
						if(playerData.highscore[mpLevelNumber] > 0)
							sc.beatHighScore = 1;
						
						// Gives a coin if a new star is earned. basically checks that either the player hasnt won the level in MP before, or is reaching a new star rating and hasn't done that before.
						if(playerData.highscore[mpLevelNumber] == 0 || ((currentScore > starThree ) && (playerData.highscore[mpLevelNumber] < starThree)) ) 
							playerData.coins += 1;
						
						if(currentScore > sc.bestScore)
							sc.bestScore = currentScore; // creates best score tracking of level type ((e.g. best moves level)) 
						
						playerData.highscore[mpLevelNumber] = currentScore;
						sc.totalStars += tempStarRating - playerData.starRating[mpLevelNumber];
						playerData.starRating[mpLevelNumber] = tempStarRating;
						
						newHighscore = true;
					}
					
					// Progress moves ahead only when the level just won is the furthest unlocked
					// one, and never past numberOfLevels.
					if(playerData.levelProgress == mpLevelNumber && playerData.levelProgress < playerData.numberOfLevels)
					{
						playerData.levelProgress += 1;
						gameObject.GetComponent<MyFacebook>().UpdateFacebookScore();
					}

					// score of 0 in a moves based level means player doesn't beat that high on score. -1 for time based.
					if(currentScore <= int.Parse(challengerInfo.transform.FindChild("Score").GetComponent<UILabel>().text) )
					{
						mpFailed = true;

					}
				}
				else // not multiplayer
				{
					// checks the current level's previous stats, if not beaten then stores the star rating and level progress.
					if(currentScore > playerData.highscore[levelNumber]) 
					{
						if(playerData.highscore[levelNumber] > 0)
							sc.beatHighScore = 1;
						
						// Gives a coin if a new star is earned.
						if(playerData.highscore[levelNumber] == 0 || ((currentScore > starThree ) && (playerData.highscore[levelNumber] < starThree))) 
							playerData.coins += 1;
						
						if(currentScore > sc.bestScore)
							sc.bestScore = currentScore; // creates best score tracking of level type ((e.g. best moves level)) 

						playerData.highscore[levelNumber] = currentScore;
						sc.totalStars += tempStarRating - playerData.starRating[levelNumber];
						playerData.starRating[levelNumber] = tempStarRating;
						
						newHighscore = true;
					}
					
					if(playerData.levelProgress == levelNumber && playerData.levelProgress < playerData.numberOfLevels)
					{
						playerData.levelProgress += 1;
						gameObject.GetComponent<MyFacebook>().UpdateFacebookScore();
					}
				}

				// replaced with a score check
				if(mpFailed == true)
				{			
					GameObject.FindGameObjectWithTag("GameManager").GetComponent<LifeSystem>().LoseLife();
					sc.challengesFailed += 1;
					StartCoroutine(menuManager.SwapMenu("Level Failed MP"));
				}
				else
				{
					if(isMultiplayer == true)
					{
						sc.challengesPassed++;
						
						// record state of challenging player with time/move, so that can later compare if this player passes theirs.
						if(bMoves == true)
						{
							sc.movesLeftMP = sc.movesLeft;
						}
						else
						{
							sc.timeLeftMP = sc.timeLeft;
						}
					}

					StartCoroutine(menuManager.SwapMenu("Level Passed"));
				}
			}
			else	// if was not victory
			{
				if(isMultiplayer == true)
				{
					sc.challengesFailed += 1;
					StartCoroutine(menuManager.SwapMenu("Level Failed MP"));
				}
				else
				{
					StartCoroutine(menuManager.SwapMenu("Level Failed"));
				}

				
				// Every loss, in normal or challenge play, costs one life.
				GameObject.FindGameObjectWithTag("GameManager").GetComponent<LifeSystem>().LoseLife();
			}
				
			GameObject.FindWithTag("Options").GetComponent<Menu_Options>().HideHomeIcon();
			
			playerData.Save();
			sc.SaveStats();
			
			// Destroys the level once the game is over
			Destroy(level);
			gridController.scoreDisplay.GetComponent<TextMesh>().text = "0";
			haveStoppedTimers = false;
			// garbage collection to make sure texture assets from the previous level are cleared from memory before the next level load.
            System.GC.Collect();

			// Submits achievements and updated leaderboards
			GameObject.FindWithTag("GameManager").GetComponent<MyAchievementsLeaderboards>().SubmitAchievements();
			GameObject.FindWithTag("GameManager").GetComponent<MyAchievementsLeaderboards>().UpdateLeaderboards();
			
			GetComponent<MyAds>().ShowAd();

		}
	}
	
	// Assigns a boost to the slots on the board
	public void AssignBoost(string boostName)
	{
		// Checks that a boost slot is empty
		bool hasFreeSlot = false;
		
		// The first loop only checks for a free slot; when all three are full the call does
		// nothing and no boost is taken from the player.
		for(int i = 0; i < activeBoosts.Length; i++)
		{
			if(activeBoosts[i] == null)
			{
				hasFreeSlot = true;
				break;
			}
		}
		
		if(hasFreeSlot == true)
		{
			for(int i = 0; i < activeBoosts.Length; i++)
			{
				if(activeBoosts[i] == null)
				{
					// The boost leaves the player's stock when it is put in a slot, and
					// RemoveActiveBoost gives it back.
					if(boostName == "tnt")
					{
						playerData.boostTNT--;
						activeBoosts[i] = "tnt";
					}
					
					if(boostName == "pickaxe")
					{
						playerData.boostPickaxe--;
						activeBoosts[i] = "pickaxe";
					}
					
					if(boostName == "shovel")
					{
						playerData.boostShovel--;
						activeBoosts[i] = "shovel";
					}
					
					if(boostName == "hardhat")
					{
						playerData.boostHardHat--;
						activeBoosts[i] = "hardhat";
					}
					
					if(boostName == "jig")
					{
						playerData.boostJig--;
						activeBoosts[i] = "jig";
					}
					
					if(boostName == "sluice")
					{
						playerData.boostSluice--;
						activeBoosts[i] = "sluice";
					}
					
					if(boostName == "multi")
					{
						playerData.boostMulti--;
						activeBoosts[i] = "multi";
					}
					
					if(OnActiveBoostsUpdated != null)
						OnActiveBoostsUpdated.Invoke();
					
					// End the foor loop once the boost is assigned
					break;
				}
			}
		}
	}
	
	// If a boost is used, it's removed from the array and returns back to the palyer data
	public void RemoveActiveBoost(int slotNumber)
	{
		// slotNumber must be 0 to 2; an empty slot refunds nothing and still raises the event.
		string item = activeBoosts[slotNumber];
		
		if(item == "tnt")
			playerData.boostTNT++;
		
		if(item == "pickaxe")
			playerData.boostPickaxe++;
		
		if(item == "shovel")
			playerData.boostShovel++;
		
		if(item == "hardhat")
			playerData.boostHardHat++;
		
		if(item == "jig")
			playerData.boostJig++;
		
		if(item == "sluice")
			playerData.boostSluice++;
		
		if(item == "multi")
			playerData.boostMulti++;
		
		activeBoosts[slotNumber] = null;
		
		// perform the delegate action
		if(OnActiveBoostsUpdated != null)
			OnActiveBoostsUpdated.Invoke();
	}
	
	// Quits to the main menu from a level down a different path to end game
	public void QuitToMenu()
	{
		GameObject scorePopUp = GameObject.FindWithTag("ScorePopUp");
		
		//Destroys the score that is currently playing otherwise it will play over the main menu
		if(scorePopUp != null)
			Destroy(scorePopUp);
		
		//Disable controls on the background camera
		actionController.DisableCamera();
		
		// Timers and the pulse are stopped here because this exit skips CheckGame and EndGame.
		StartCoroutine(StopTimers());
		if(isMultiplayer == true)
		{
			isMultiplayer = false;
			gridController.isMultiplayer = false;
		}
		gridController.inGame = false;
		
		// Destroys the level
		Destroy(level);
		
		// Removes any shovels that could have been placed
		GameObject[] shovels = GameObject.FindGameObjectsWithTag ("Shovel");
		foreach( GameObject shovel in shovels )
			Destroy(shovel);
		
		gridController.scoreDisplay.GetComponent<TextMesh>().text = "0";
	
		// Clears the memory and removes any cached images
        System.GC.Collect();

	}
}
