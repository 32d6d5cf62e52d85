/*
 * Records a player's moves as a flat list of ints and replays such a list on a second 9x9 board
 * placed 1000 units to the right of the main board. Each recorder method appends an opcode from
 * 101 to 115, followed by its operands, to myActions, and most of them do so only while the game
 * is not over. A replay starts at UpdateGrid, which copies the background, void and clear overlays
 * from the main board. RunNextMove then walks actions with the shared cursor currentAction, and
 * timed steps hand off to coroutines that call RunNextMove again when they finish. Recordings can
 * be saved locally through SaveFile or uploaded with player details through MyParse.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ActionController : MonoBehaviour 
{
	/// <summary>
	/// Cursor into actions during replay; each handler leaves it on the next opcode, or a coroutine
	/// moves it there before calling RunNextMove.
	/// </summary>
	private int currentAction;
	/// <summary>
	/// Last score shown by a 110 action.
	/// </summary>
	public int actionScore;

	public List<int> actions = new List<int>();
	/// <summary>
	/// Actions recorded from this player's own game, in the same encoding that replay reads.
	/// </summary>
	public List<int> myActions = new List<int>();
	/// <summary>
	/// Flash overlays queued by 112 actions and shown together by DestroyTiles when the next 102
	/// action arrives.
	/// </summary>
	private List<GameObject> tilesToDestroy = new List<GameObject>();

	private GameObject mpController;
	private GameObject mpFade;
	public GameObject mpScore;
	private Camera mpCamera;

	public Sprite clearDirt;
	public Sprite clearCoal;
	public Sprite[] minerCase;
	public Sprite[] minerLetter;
	public GameObject boostSprite;
	public Sprite[] boosts;

	/// <summary>
	/// Board caches are indexed [column, row], where column is the object's x position minus 1000
	/// and row is its y position; an object outside 0 to 8 would throw when indexed.
	/// </summary>
	private GameObject[,] mpTiles = new GameObject[9, 9];
	private SpriteRenderer[,] mpSprite = new SpriteRenderer[9, 9];
	private GameObject[,] mpClear = new GameObject[9, 9];
	private GameObject[,] mpFlash = new GameObject[9, 9];
	private GameObject[,] mpSwap = new GameObject[9, 9];

	public Transform multiplayerTile;

	public GameManager gameManager;
	
	public string boost1;
	public string boost2;
	public string boost3;
	
	void Awake()
	{
		gameManager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
		mpController = GameObject.FindGameObjectWithTag("MPController");
		mpCamera = GameObject.FindGameObjectWithTag("mpCamera").GetComponent<Camera>();
		mpFade = GameObject.FindGameObjectWithTag("mpFade");
		
		// GetFlash and GetSwap must run while these overlays are still active, because
		// FindGameObjectsWithTag returns only active objects and both methods deactivate what they
		// find.
		GetFlash();
		GetSwap();
		RefreshList();
	}

	public void EnableCamera()
	{
		if(mpCamera != null)
		{
			mpCamera.enabled = true;
		}
	}

	public void DisableCamera()
	{
		mpCamera.enabled = false;
	}

	/// <summary>
	/// Uploads the recorded actions with score, level, boosts and player identity; game.actions
	/// refers to the same list object as myActions, so any later recording also changes it.
	/// </summary>
	public void SaveGame()
	{
		Game game = new Game();
		game.actions = myActions;
		MyFacebook myFacebook = gameManager.GetComponent<MyFacebook>();

		GameData gameData = new GameData();
		GameManager gm = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
		gameData.score = gm.currentScore;
		gameData.level = gm.levelNumber;
		gameData.boostOne = boost1;
		gameData.boostTwo = boost2;
		gameData.boostThree = boost3;
		gameData.playerName = myFacebook.playerName;
		gameData.facebookID = FB.UserId;
		gameData.playerProfilePicture = myFacebook.playerProfilePicture.EncodeToPNG();
		GameObject.FindGameObjectWithTag("GameManager").GetComponent<MyParse>().UpdateDataFiles(gameData, game);
	}

	public void LoadGame()
	{
		// Replay uses whatever SaveFile.savedGame holds.
		actions = SaveFile.savedGame.actions;
		UpdateGrid();
	}

	public void SaveLocal()
	{
		// Replaces the shared saved game with this player's recording and writes it to disk.
		SaveFile.savedGame = new Game() { actions = myActions };
		SaveFile.Save();
	}

	/// <summary>
	/// Only fills actions; playing them back still needs UpdateGrid or RunGame.
	/// </summary>
	public void LoadLocal()
	{
		SaveFile.Load();
		actions = SaveFile.savedGame.actions;
	}

	/// <summary>
	/// Mirrors the main board's background tiles and voids onto the multiplayer board by matching
	/// each mp object to the main-board object in the same row at x minus 1000.
	/// </summary>
	void SetBG()
	{
		GameObject[] mpBG = GameObject.FindGameObjectsWithTag("mpBG");
		GameObject[] bg = GameObject.FindGameObjectsWithTag("bgTile");
		for(int i = 0; i < mpBG.Length; i++)
		{
			int mpX = (int)mpBG[i].transform.position.x;
			int mpY = (int)mpBG[i].transform.position.y;
			foreach(GameObject b in bg)
			{
				int bgX = (int)b.transform.position.x;
				int bgY = (int)b.transform.position.y;
				if(mpY == bgY)
				{
					if(mpX-1000 == bgX)
					{
						SpriteRenderer mpSprite = mpBG[i].GetComponent<SpriteRenderer>();
						mpSprite.sprite = b.GetComponent<SpriteRenderer>().sprite;
						mpBG[i].transform.rotation = b.transform.rotation;
						// Background sprites whose name contains t_GameTileBG0 are hidden and all
						// others are shown, so each call fully resets visibility.
						if(mpSprite.sprite != null && mpSprite.sprite.name.Contains("t_GameTileBG0"))
						{
							mpSprite.enabled = false;
						}
						else
						{
							mpSprite.enabled = true;
						}
					}
				}
			}
		}
		GameObject[] voidList = GameObject.FindGameObjectsWithTag("Void");
		GameObject[] mpVoid = GameObject.FindGameObjectsWithTag("mpVoid");
		for(int i = 0; i < mpVoid.Length; i++)
		{
			int mpX = (int)mpVoid[i].transform.position.x;
			int mpY = (int)mpVoid[i].transform.position.y;
			// Every mp void starts hidden and is shown only if a main-board Void sits at the
			// matching cell.
			mpVoid[i].GetComponent<SpriteRenderer>().enabled = false;
			foreach(GameObject v in voidList)
			{
				int voidX = (int)v.transform.position.x;
				int voidY = (int)v.transform.position.y;
				if(mpY == voidY)
				{
					if(mpX-1000 == voidX)
					{
						mpVoid[i].GetComponent<SpriteRenderer>().enabled = true;
					}
				}
			}
		}
	}

	/// <summary>
	/// Sets each clear overlay from the main board's GridController: hidden when the cell has
	/// neither a clear tile nor a miner case, otherwise dirt or coal by tile name, with a miner
	/// case winning because it is assigned last.
	/// </summary>
	void SetClear()
	{
		GameObject[] mpClear = GameObject.FindGameObjectsWithTag("mpClear");
		GridController grid = GameObject.FindGameObjectWithTag("GameCamera").GetComponent<GridController>();

		foreach(GameObject c in mpClear)
		{
			int x = (int)c.transform.position.x - 1000;
			int y = (int)c.transform.position.y;
			// this.mpClear is the field cache used by replay; the local array with the same name
			// shadows it.
			this.mpClear[x, y] = c;
			if(grid._clearTiles[x, y] == null && grid._minerCases[x, y] == null)
			{
				c.GetComponent<SpriteRenderer>().enabled = false;
			}
			else
			{
				if(grid._clearTiles[x, y] != null)
				{
					if(grid._clearTiles[x, y].name.Contains("Dirt"))
					{
						c.GetComponent<SpriteRenderer>().sprite = clearDirt;
					}
					if(grid._clearTiles[x, y].name.Contains("Coal"))
					{
						c.GetComponent<SpriteRenderer>().sprite = clearCoal;
					}
				}
				if(grid._minerCases[x, y] != null)
				{
					c.GetComponent<SpriteRenderer>().sprite = minerCase[0];
				}
			}
		}
	}

	void GetFlash()
	{
		GameObject[] flashTiles = GameObject.FindGameObjectsWithTag("mpFlash");

		foreach(GameObject f in flashTiles)
		{
			int x = (int)f.transform.position.x - 1000;
			int y = (int)f.transform.position.y;
			mpFlash[x, y] = f;
			f.SetActive(false);
		}
	}

	void GetSwap()
	{
		GameObject[] swapTiles = GameObject.FindGameObjectsWithTag("mpSwap");
		
		foreach(GameObject f in swapTiles)
		{
			int x = (int)f.transform.position.x - 1000;
			int y = (int)f.transform.position.y;
			mpSwap[x, y] = f;
			f.SetActive(false);
		}
	}

	/// <summary>
	/// Empties both lists and rewinds the cursor; tilesToDestroy is left as it is.
	/// </summary>
	public void ResetMultiplayer()
	{
		actions = new List<int>();
		myActions = new List<int>();
		currentAction = 0;
	}

	/// <summary>
	/// Starts a replay: clears the fade, reindexes the tiles, copies the main board's background
	/// and clear state, then plays from the first action.
	/// </summary>
	public void UpdateGrid()
	{
		mpFade.GetComponent<GridFade>().Reset();
		currentAction = 0;
		GameObject[] mpTiles = GameObject.FindGameObjectsWithTag("MPTile");
		// Cells with no tile object stay null after this clear.
		for(int i = 0; i < 9; i++)
		{
			for(int j = 0; j < 9; j++)
			{
				this.mpTiles[i, j] = null;
			}
		}
		foreach(GameObject t in mpTiles)
		{
			int x = (int)t.transform.position.x - 1000;
			int y = (int)t.transform.position.y;
			this.mpTiles[x, y] = t;
		}
		
		SetBG();
		SetClear();
		RunGame();
	}

	/// <summary>
	/// Reindexes the tile objects by position and replays from the first action; mpSprite is not
	/// rebuilt here.
	/// </summary>
	public void RunGame()
	{
		currentAction = 0;
		GameObject[] mpTiles = GameObject.FindGameObjectsWithTag("MPTile");
		for(int i = 0; i < 9; i++)
		{
			for(int j = 0; j < 9; j++)
			{
				this.mpTiles[i, j] = null;
			}
		}
		foreach(GameObject t in mpTiles)
		{
			int x = (int)t.transform.position.x - 1000;
			int y = (int)t.transform.position.y;
			this.mpTiles[x, y] = t;
		}
		RunNextMove();
	}

	/// <summary>
	/// Rebuilds both the tile and sprite caches from current positions; SwapTiles calls it after
	/// moving two tiles so the indices follow the new positions.
	/// </summary>
	void RefreshList()
	{
		GameObject[] mpTiles = GameObject.FindGameObjectsWithTag("MPTile");
		for(int i = 0; i < 9; i++)
		{
			for(int j = 0; j < 9; j++)
			{
				this.mpTiles[i, j] = null;
				this.mpSprite[i, j] = null;
			}
		}
		foreach(GameObject t in mpTiles)
		{
			int x = (int)t.transform.position.x - 1000;
			int y = (int)t.transform.position.y;
			this.mpTiles[x, y] = t;
			this.mpSprite[x, y] = t.GetComponent<SpriteRenderer>();
		}
	}

	/// <summary>
	/// Shows every queued flash for half a second, hides them, empties the queue and resumes. The
	/// cursor still points at the 102 action, which RunNextMove now handles normally because the
	/// queue is empty.
	/// </summary>
	IEnumerator DestroyTiles()
	{
		foreach(GameObject t in tilesToDestroy)
		{
			t.SetActive(true);
		}
		yield return new WaitForSeconds(0.5f);
		foreach(GameObject t in tilesToDestroy)
		{
			t.SetActive(false);
		}
		tilesToDestroy.Clear();
		RunNextMove();
	}

	/// <summary>
	/// Entered with currentAction on the 101 opcode and reads four operands. For example,
	/// 101,2,3,2,4 shows swap markers at cells (2,3) and (2,4), exchanges the two tiles' positions
	/// after 0.2 s, and hides the markers 0.2 s later.
	/// </summary>
	IEnumerator SwapTiles()
	{
		currentAction++;
		int tileAx = actions[currentAction];
		currentAction++;
		int tileAy = actions[currentAction];
		currentAction++;
		int tileBx = actions[currentAction];
		currentAction++;
		int tileBy = actions[currentAction];
		mpSwap[tileAx, tileAy].SetActive(true);
		mpSwap[tileBx, tileBy].SetActive(true);
		yield return new WaitForSeconds(0.2f);
		// Moving only the transforms is enough, because RefreshList rebuilds the caches from
		// positions.
		mpTiles[tileAx, tileAy].transform.position = new Vector3(tileBx + 1000, tileBy, 0);
		mpTiles[tileBx, tileBy].transform.position = new Vector3(tileAx + 1000, tileAy, 0);
		RefreshList();
		yield return new WaitForSeconds(0.2f);
		mpSwap[tileAx, tileAy].SetActive(false);
		mpSwap[tileBx, tileBy].SetActive(false);
		// Steps past the last operand onto the next opcode.
		currentAction++;
		RunNextMove();
	}

	/// <summary>
	/// The cursor still sits on 104 and is advanced only after the delay.
	/// </summary>
	IEnumerator Pause()
	{
		yield return new WaitForSeconds(0.2f);
		currentAction++;
		RunNextMove();
	}

	/// <summary>
	/// The cursor was moved past the boost operand before this started, so it resumes without
	/// advancing; the total delay is two seconds.
	/// </summary>
	IEnumerator ShowBoost(int boostIndex)
	{
		yield return new WaitForSeconds(0.5f);
		boostSprite.GetComponent<SpriteRenderer>().sprite = boosts[boostIndex];
		boostSprite.SetActive(true);
		yield return new WaitForSeconds(1f);
		boostSprite.SetActive(false);
		yield return new WaitForSeconds(0.5f);
		RunNextMove();
	}

	/// <summary>
	/// Applies actions from currentAction onward. Immediate steps advance the cursor and fall
	/// through to a recursive call, while timed steps start a coroutine and return, and that
	/// coroutine calls back here when its waits finish. Reaching the end of the list stops the
	/// replay.
	/// </summary>
	void RunNextMove()
	{
		if(currentAction >= actions.Count)
		{
			return;
		}
		// A destroy that follows queued 112 flashes plays the flashes first and leaves the cursor
		// unchanged, so this same 102 is processed on the next call.
		if(actions[currentAction] == 102 && tilesToDestroy.Count > 0)
		{
			StartCoroutine("DestroyTiles");
			return;
		}
		switch(actions[currentAction])
		{
		   case 101:
			StartCoroutine("SwapTiles");
			return;
		   case 102:
			currentAction++;
			int destroyX = actions[currentAction];
			currentAction++;
			int destroyY = actions[currentAction];
			if(mpSprite[destroyX, destroyY] != null)
			{
				mpSprite[destroyX, destroyY].enabled = false;
			}
			currentAction++;
			break;
		   case 103:
			currentAction++;
			int x = actions[currentAction];
			currentAction++;
			int y = actions[currentAction];
			currentAction++;
			int type = actions[currentAction];
			// Spawn re-enables a sprite that a destroy may have hidden before setting the new
			// type.
			mpSprite[x, y].enabled = true;
			mpTiles[x, y].GetComponent<Tile>().tileType = (Tile.TileType)type;
			mpTiles[x, y].GetComponent<Tile>().SetSprite();
			currentAction++;
			break;
		   case 104:
			StartCoroutine("Pause");
			return;
		   case 105:
			currentAction++;
			int currentX = actions[currentAction];
			currentAction++;
			int currentY = actions[currentAction];
			currentAction++;
			int newX = actions[currentAction];
			currentAction++;
			int newY = actions[currentAction];
			// Copies a tile's type and upgrade to another cell's object and hides the source
			// sprite; no GameObject is moved.
			Tile.TileType currentType = mpTiles[currentX, currentY].GetComponent<Tile>().tileType;
			Tile.UpgradeType currentUpgrade = mpTiles[currentX, currentY].GetComponent<Tile>().upgradeType;
			mpSprite[currentX, currentY].enabled = false;
			Tile temp = mpTiles[newX, newY].GetComponent<Tile>();
			temp.tileType = currentType;
			temp.upgradeType = currentUpgrade;
			temp.SetSprite();
			currentAction++;
			break;
		   case 106:
			currentAction++;
			int upX = actions[currentAction];
			currentAction++;
			int upY = actions[currentAction];
			currentAction++;
			Tile.TileType upType = (Tile.TileType)actions[currentAction];
			currentAction++;
			Tile.MinerLetter letter = (Tile.MinerLetter)actions[currentAction];
			mpTiles[upX, upY].GetComponent<Tile>().tileType = upType;
			mpTiles[upX, upY].GetComponent<Tile>().minerLetter = letter;
			mpTiles[upX, upY].GetComponent<Tile>().SetSprite();
			currentAction++;
			break;

		   case 107:
			currentAction++;
			int spriteX = actions[currentAction];
			currentAction++;
			int spriteY = actions[currentAction];
			currentAction++;
			int spriteType = actions[currentAction];
			currentAction++;
			int upgradeType = actions[currentAction];
			mpTiles[spriteX, spriteY].GetComponent<Tile>().tileType = (Tile.TileType)spriteType;
			mpTiles[spriteX, spriteY].GetComponent<Tile>().upgradeType = (Tile.UpgradeType)upgradeType;
			mpTiles[spriteX, spriteY].GetComponent<Tile>().SetSprite();
			currentAction++;
			break;
		   case 108:
			currentAction++;
			int clearX = actions[currentAction];
			currentAction++;
			int clearY = actions[currentAction];
			currentAction++;
			int clearType = actions[currentAction];
			// Clear type 0 shows dirt and 1 shows coal; any other value keeps the previous sprite.
			mpClear[clearX, clearY].GetComponent<SpriteRenderer>().enabled = true;
			if(clearType == 0)
			{
				mpClear[clearX, clearY].GetComponent<SpriteRenderer>().sprite = clearDirt;
			}
			if(clearType == 1)
			{
				mpClear[clearX, clearY].GetComponent<SpriteRenderer>().sprite = clearCoal;
			}
			currentAction++;
			break;
		   case 109:
			currentAction++;
			int removeX = actions[currentAction];
			currentAction++;
			int removeY = actions[currentAction];
			mpClear[removeX, removeY].GetComponent<SpriteRenderer>().enabled = false;
			currentAction++;
			break;
		   case 110:
			currentAction++;
			actionScore = actions[currentAction];
			mpScore.GetComponent<TextMesh>().text = actionScore.ToString();
			currentAction++;
			break;
		   case 111:
			currentAction++;
			// Fade takes no operand, so the cursor moves by one.
			mpFade.GetComponent<GridFade>().StartFade();
			break;
		   case 112:
			currentAction++;
			int flashX = actions[currentAction];
			currentAction++;
			int flashY = actions[currentAction];
			// Only queued here; the flash is shown by DestroyTiles at the next 102.
			tilesToDestroy.Add(mpFlash[flashX, flashY]);
			currentAction++;
			break;
		   case 113:
			currentAction++;
			int showX = actions[currentAction];
			currentAction++;
			int showY = actions[currentAction];
			currentAction++;
			mpTiles[showX, showY].GetComponent<Tile>().ShowMinerLetter((Tile.MinerLetter)actions[currentAction]);
			mpClear[showX, showY].GetComponent<SpriteRenderer>().enabled = false;
			currentAction++;
			break;

		   case 114:
			currentAction++;
			int caseX = actions[currentAction];
			currentAction++;
			int caseY = actions[currentAction];
			currentAction++;
			// Health picks the case sprite counting from 4: health 4 uses minerCase[0] and health
			// 1 uses minerCase[3]; values that fall outside the array throw.
			mpClear[caseX, caseY].GetComponent<SpriteRenderer>().sprite = minerCase[4-actions[currentAction]];
			currentAction++;
			break;

		   case 115:
			currentAction++;
			StartCoroutine("ShowBoost", actions[currentAction]);
			currentAction++;
			return;
		}
		RunNextMove();
	}

	/// <summary>
	/// Appends a bare action number with no operands, and only while the game is running.
	/// </summary>
	public void SaveAction(int actionNumber)
	{
		if(!gameManager.gameOver)
		{
			myActions.Add(actionNumber);
		}
	}

	public void SaveSwap(int tileAx, int tileAy, int tileBx, int tileBy)
	{
		if(!gameManager.gameOver)
		{
			myActions.Add(101);
			myActions.Add(tileAx);
			myActions.Add(tileAy);
			myActions.Add(tileBx);
			myActions.Add(tileBy);
		}
	}

	/// <summary>
	/// Removes the last six entries, walking from the end so the remaining indices stay valid; with
	/// fewer than six entries RemoveAt throws ArgumentOutOfRangeException.
	/// </summary>
	public void ClearSwap()
	{
		int size = myActions.Count;
		for(int i = size-1; i >= size-6;  i--)
		{
			myActions.RemoveAt(i);
		}
	}

	public void SaveDestroy(int x, int y)
	{
		if(!gameManager.gameOver)
		{
			myActions.Add(102);
			myActions.Add(x);
			myActions.Add(y);
		}
	}

	public void SaveSpawn(int x, int y, int type)
	{
		if(!gameManager.gameOver)
		{
			myActions.Add(103);
			myActions.Add(x);
			myActions.Add(y);
			myActions.Add(type);
		}
	}

	public void AddWait()
	{
		if(!gameManager.gameOver)
		{
			myActions.Add(104);
		}
	}

	public void MoveTile(int currentX, int currentY, int newX, int newY)
	{
		if(!gameManager.gameOver)
		{
			myActions.Add(105);
			myActions.Add(currentX);
			myActions.Add(currentY);
			myActions.Add(newX);
			myActions.Add(newY);
		}
	}

	public void SaveGrid(int x, int y, int type, int letter)
	{
		if(!gameManager.gameOver)
		{
			myActions.Add(106);
			myActions.Add(x);
			myActions.Add(y);
			myActions.Add(type);
			myActions.Add(letter);
		}
	}

	public void ChangeSprite(int x, int y, int type, int upgrade)
	{
		if(!gameManager.gameOver)
		{
			myActions.Add(107);
			myActions.Add(x);
			myActions.Add(y);
			myActions.Add(type);
			myActions.Add(upgrade);
		}
	}

	/// <summary>
	/// Records dirt as 0 and coal as 1, matching replay case 108.
	/// </summary>
	public void ShowClear(int x, int y, string type)
	{
		if(!gameManager.gameOver)
		{
			myActions.Add(108);
			myActions.Add(x);
			myActions.Add(y);
			if(type == "dirt")
			{
				myActions.Add(0);
			}
			if(type == "coal")
			{
				myActions.Add(1);
			}
		}
	}

	public void HideClear(int x, int y)
	{
		if(!gameManager.gameOver)
		{
			myActions.Add(109);
			myActions.Add(x);
			myActions.Add(y);
		}
	}

	/// <summary>
	/// endGame lets the final score be recorded after gameOver is set.
	/// </summary>
	public void UpdateScore(int newScore, bool endGame)
	{
		if(!gameManager.gameOver || endGame)
		{
			myActions.Add(110);
			myActions.Add(newScore);
		}
	}

	/// <summary>
	/// Records the fade even after the game is over.
	/// </summary>
	public void FadeGrid()
	{
		myActions.Add(111);
	}

	public void FlashTile(int x, int y)
	{
		if(!gameManager.gameOver)
		{
			myActions.Add(112);
			myActions.Add(x);
			myActions.Add(y);
		}
	}

	public void ShowMiner(int x, int y, int minerLetter)
	{
		if(!gameManager.gameOver)
		{
			myActions.Add(113);
			myActions.Add(x);
			myActions.Add(y);
			myActions.Add(minerLetter);
		}
	}

	/// <summary>
	/// On replay, health becomes an index into minerCase counted down from 4.
	/// </summary>
	public void DowngradeMiner(int x, int y, int health)
	{
		if(!gameManager.gameOver)
		{
			myActions.Add(114);
			myActions.Add(x);
			myActions.Add(y);
			myActions.Add(health);
		}
	}

	public void UseBoost(int boostIndex)
	{
		if(!gameManager.gameOver)
		{
			myActions.Add(115);
			myActions.Add(boostIndex);
		}
	}
}
