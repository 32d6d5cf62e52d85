/*
 * Runs a 9×9 match-three board. It builds the level, handles swaps, finds and classifies matches,
 * destroys tiles, refills columns and drives the end-of-level bonus. Play moves through a chain of
 * coroutines: SwapTiles calls ClearScreen, and a pass that kills tiles starts DropTiles, then
 * DropNew, CheckEmpty and CheckMoving, which calls ClearScreen again until a pass kills nothing.
 * _tiles is the shared cell map and RefreshList rebuilds it from tile positions; _destroyer
 * collects what a pass removes, while _clearTiles, _minerCases and _void mark overlays, cases and
 * playable cells. The explodingTNT, poppingRandom and clearCount guards keep the drop chain from
 * restarting while drills or blasts are still running.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The component reads ActionController, CameraShake, SpriteManager and InputController from its
/// own object. It also finds objects tagged AudioManager, GameManager, Level, MenuManager and UI in
/// the scene, so all of these must exist before PrepareLevel or AddScore runs.
/// </summary>
public class GridController : MonoBehaviour {

	/// <summary>
	/// Each cell holds the tile whose position truncates to (x, y), or null. Nearly every method
	/// reads this map, moves keep it in step by hand, and RefreshList rebuilds it from scene
	/// positions.
	/// </summary>
	public GameObject[,] _tiles = new GameObject[9,9];
	/// <summary>
	/// A snapshot of _tiles that CheckMatch consumes, nulling each cell it visits, so each
	/// connected group is walked only once per ClearScreen pass.
	/// </summary>
	private GameObject[,] _tempTiles = new GameObject[9,9];
	private GameObject _currentTile;
	/// <summary>
	/// The two tile objects under the current swap, captured before they move. ClearScreen uses
	/// them to test only the swapped cells and to pick which tile of a four-or-more match is kept
	/// and upgraded. They are cleared at the end of each pass.
	/// </summary>
	private GameObject _tileA;
	private GameObject _tileB;
	private int _xCount;
	private int _yCount;
	/// <summary>
	/// CheckMatch fills collector with one connected same-type group. holder gets the tiles of
	/// whichever shape a Check method found, and stays filled after a success so that ClearTiles
	/// can read it.
	/// </summary>
	private List<GameObject> collector = new List<GameObject>();
	private List<GameObject> holder = new List<GameObject>();
	/// <summary>
	/// Candidate cells where two differently typed matched groups touch; PickTNT turns one of them
	/// into TNT.
	/// </summary>
	private List<GameObject> tntTiles = new List<GameObject>();
	/// <summary>
	/// Pool of inactive tile objects. RemoveTile pushes destroyed tiles here and AddTile pops from
	/// the end, so an empty pool makes a spawn fail.
	/// </summary>
	public List<GameObject> unusedTiles = new List<GameObject>();
	/// <summary>
	/// score is the banked total. myScore is the running tally of the current popup, which
	/// ShowScore folds into score.
	/// </summary>
	private int score;
	private int myScore;
	/// <summary>
	/// Point values passed to AddScore. Each is multiplied by boostMulti when it is added, so a
	/// 1500 TNT blast under a x2 boost adds 3000.
	/// </summary>
	private int singleTilePoints = 50;
	private int matchThreePoints = 150;
	private int matchFourPoints = 300;
	private int matchTPoints = 450;
	private int matchFivePoints = 550;
	private int opalPoints = 500;
	private int minerPoints = 750;
	private int minerCasePoints = 300;
	private int advancePoints = 1000;
	private int tntPoints = 1500;
	private int blockingPoints = 300;
	private int clearPoints = 500;
	private int surveyPoints = 1000;
	private int plutoniumTNTPoints = 7500;
	private int plutoniumAdvancedPoints = 7500;
	private int plutoniumPoints = 3500;
	private int pickAxePoints = 150;
	private int pickAxePlutoniumPoints = 750;
	private int shovelPoints = 350;
	private int shovelPlutoniumPoints = 900;
	private int hardHatPoints = 500;
	private int hardHatPlutoniumPoints = 1000;
	/// <summary>
	/// The popup label for the current tally. AddScore creates it whenever the tally starts from
	/// zero.
	/// </summary>
	private GameObject myScoreObject;
	/// <summary>
	/// hintTiles, hintPair and hintPriority are parallel lists: entry i means "swap hintTiles[i]
	/// with hintPair[i]". Priority 1 marks a bonus swap and priority 0 marks a plain match.
	/// </summary>
	private List<GameObject> hintTiles = new List<GameObject>();
	private List<GameObject> hintPair = new List<GameObject>();
	private List<int> hintPriority = new List<int>();
	private GameObject hintObject;
	private GameObject pairObject;
	/// <summary>
	/// Tiles marked for removal in the current pass, indexed by cell. The Check methods, Survey,
	/// ClearPlutonium, ClearBonus and PopRandom fill it, and the destroy loops walk it.
	/// </summary>
	private GameObject[,] _destroyer = new GameObject[9,9];
	/// <summary>
	/// Dirt or coal overlay objects by cell. A cell with an overlay cannot be swapped, is skipped
	/// by hints and shuffles, and blocks tiles from falling through it.
	/// </summary>
	public GameObject[,] _clearTiles = new GameObject[9,9];
	/// <summary>
	/// Void markers by cell. A cell is playable, meaning tiles may fall into or spawn in it, only
	/// when its entry is set.
	/// </summary>
	private GameObject[,] _void = new GameObject[9,9];
	/// <summary>
	/// Miner case objects by cell, filled by FindMiner. A tile under a case cannot be swapped or
	/// destroyed until HitMiner breaks the case.
	/// </summary>
	public GameObject[,] _minerCases = new GameObject[9,9];
	/// <summary>
	/// The five cases that hide a miner letter; HitMiner reveals a letter when one of these breaks.
	/// </summary>
	private List<GameObject> _hiddenMiner = new List<GameObject>();
	/// <summary>
	/// Tiles kept and upgraded in this pass, with their cells. A Vector3 z of 1 marks a Plutonium
	/// upgrade and 0 any other upgrade.
	/// </summary>
	private List<GameObject> _upgradedTiles = new List<GameObject>();
	private List<Vector3> _upgradedShiny = new List<Vector3>();
	private int[] minerCount = new int[5];
	private GameObject[] minerObjects = new GameObject[5];
	private bool[] usedMiner = new bool[5];
	/// <summary>
	/// Score multiplier from the multi boost: 1 normally, then 2 or 4 while AddBonus runs.
	/// </summary>
	private int boostMulti = 1;
	
	/// <summary>
	/// Bounding box of the visible tiles, filled by GetBoundaries.
	/// </summary>
	private float maxX;
	private float minX;
	private float maxY;
	private float minY;

	public Transform hintParticles;
	public Transform advanceParticles;
	public Transform upgradeParticles;
	public Transform destroyParticles;
	public Transform surveyAnimation;
	public Transform drill;
	public Transform normalShovel;
	public Transform plutoniumShovel;
	public Transform opalArrow;
	public Transform dirtBreak1;
	public Transform dirtBreak2;
	public Transform coalBreak1;
	public Transform coalBreak2;
	/// <summary>
	/// How many new tiles each column needs. DropTiles fills it and DropNew spends it, then resets
	/// it to zero.
	/// </summary>
	private int[] _numToSpawn = new int[9];
	public GameObject scoreDisplay;
	public GameObject popupScore;
	public GameObject particleManager;
	private ParticleManager pm;
	public Transform clearDirt;
	public Transform clearCoal;
	public Transform floatingText;
	public Transform tnt;
	public Transform plutoniumExplosion;
	public Transform plutoniumMini;
	/// <summary>
	/// The hint clock. Update shows a hint once two seconds have passed since HintTimer set
	/// startTime, and then clears timerStarted.
	/// </summary>
	private float startTime;
	private bool showHint;
	private bool timerStarted;
	/// <summary>
	/// Set when a ClearScreen pass destroyed anything. A set flag continues the cascade; a clear
	/// flag ends the turn.
	/// </summary>
	private bool _haveKilled;
	public bool gameOver;
	public string[] winningText;
	/// <summary>
	/// -1 after the victory text, -2 after the bonus round text, otherwise the index of the last
	/// winningText line shown, so PopRandom can avoid repeating it.
	/// </summary>
	public int lastWinning;
	private bool shownVictory;
	private bool shownBonus;
	/// <summary>
	/// usedAdvance makes the next DropTiles wait for drills and sets secondCall, which makes
	/// CheckEmpty add another pause before CheckMoving.
	/// </summary>
	private bool usedAdvance;
	private bool secondCall;
	/// <summary>
	/// runningSurvey and explodingTNT mark long effects in progress. They keep Update's watchdog
	/// and DropTiles from interfering.
	/// </summary>
	private bool runningSurvey;
	private bool explodingTNT;
	/// <summary>
	/// True between a player swap and its first ClearScreen pass. In that pass only the two swapped
	/// cells are checked for matches.
	/// </summary>
	private bool usedInput;
	public float tileSpeed;
	public bool isTutorial;
	/// <summary>
	/// Cascade depth of the current move. Each pass that kills tiles adds one, and CheckChain
	/// records the highest depth and resets it.
	/// </summary>
	public int chain;
	public int addScore;
	public bool canInput;
	/// <summary>
	/// Guard so that only one DropTiles pass runs at a time. It is cleared when the pass hands off
	/// to DropNew or restarts.
	/// </summary>
	private bool isDropping;
	public bool inGame;
	/// <summary>
	/// Alternate drill directions, so consecutive row or column drills sweep from opposite sides.
	/// </summary>
	private int rowDir;
	private int colDir;
	/// <summary>
	/// usePlutonium makes the next TNT blast 5×5 or the next drill three lines wide, and is
	/// consumed by that use. truckPlutonium makes the next Survey work on a whole ore or gem
	/// family.
	/// </summary>
	private bool usePlutonium;
	private bool truckPlutonium;
	public Transform tile;
	/// <summary>
	/// Set by plutonium combo swaps so that DestroyTile gives the plutonium only a sound, not its
	/// own mini blast and points.
	/// </summary>
	private bool matchedPlutonium;
	/// <summary>
	/// Number of multi boosts still running. The multiplier drops back to 1 only when the last one
	/// ends.
	/// </summary>
	private int multiCount;
	CameraShake cs;
	private bool isAI;
	/// <summary>
	/// Number of tagged tiles currently moving, recounted every frame in Update.
	/// </summary>
	public int movingCount;
	/// <summary>
	/// Counts consecutive frames in which the board is idle but input stays closed; Update uses it
	/// to restart a stalled drop.
	/// </summary>
	private int errorCount;
	/// <summary>
	/// True while PopRandom converts and fires the remaining moves. Drops and drill sounds check
	/// it.
	/// </summary>
	private bool poppingRandom;
	public bool clearingBonus;

	public Material mGold, mSilver, mCopper, mDiamond, mSapphire, mTopaz, mCoal, mDirt, mTNT, mSurvey, mPlutonium;
	bool isBeingDumb;
	/// <summary>
	/// opalCount counts opals on the board or already spawned, and opalTarget is the level's goal.
	/// canSpawnOpal lets DropNew roll one opal until ClearScreen re-arms it.
	/// </summary>
	public int opalCount;
	public int opalTarget;
	public int opalDropped;
	public bool canSpawnOpal;
	GameManager gameManager;
	public ActionController ac;
	AudioManager audioManager;
	SpriteManager spriteManager;
	StatController statController;
	public Transform minerParticles;
	public Transform minerCase;
	/// <summary>
	/// Number of miner letters revealed so far; the next letter shown has the value currentMiner +
	/// 1.
	/// </summary>
	int currentMiner;
	/// <summary>
	/// Tiles kept from the current match to be upgraded rather than destroyed.
	/// </summary>
	List<GameObject> _objToSave = new List<GameObject>();
	public bool isMultiplayer;

	
	//Setup the level
	public void PrepareLevel(){
		// Setup is started by name, so StopCoroutine("Setup") could stop it.
		StartCoroutine("Setup");
	}
	
	/// <summary>
	/// Builds a level in several steps that must run in order: gather the managers, fill the tile
	/// pool, read the level type, fix the starting board, save the grid, then check for an opening
	/// move and reset the per-game state.
	/// </summary>
	IEnumerator Setup() {
		//Setup managers
		ac = GetComponent<ActionController>();
		cs = GetComponent<CameraShake>();
		pm = particleManager.GetComponent<ParticleManager>();
		audioManager = GameObject.FindGameObjectWithTag("AudioManager").GetComponent<AudioManager>();
		gameManager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
		statController = GameObject.FindGameObjectWithTag("GameManager").GetComponent<StatController>();
		// The shared score and this component's score both start at zero for the new level.
		gameManager.currentScore = 0;
		spriteManager = GetComponent<SpriteManager>();
		GetComponent<InputController>().boostInput = false;
		audioManager.PlayMusic(2);
		if(gameManager.debugMode){
			scoreDisplay.GetComponent<MeshRenderer>().enabled = true;
		}
		
		yield return new WaitForEndOfFrame();
		canInput = true;
		score = 0;
		scoreDisplay.GetComponent<TextMesh>().text = score.ToString("#,#");

		//Setup empty tiles
		RefreshList(false);
		// RefreshClear and SetRandomClear come after RefreshList because SetRandomClear writes to
		// the _tiles entry under every overlay; an overlay on an empty cell would fail there.
		RefreshClear();
		SetRandomClear();
		GameObject p = GameObject.Find("_tiles");
		// Five spare inactive tiles are parented under the _tiles object. AddTile takes one per
		// spawned tile and RemoveTile returns each destroyed one.
		for (int x = 0; x < 5; x++){
			Transform ti = Instantiate(tile) as Transform;
			GameObject t = ti.gameObject;
			t.SetActive(false);
			unusedTiles.Add(t);
			t.transform.parent = p.transform;
		}

		//Determine level type
		if(gameManager.targetName == "drop"){
			// CheckOpal moves a dropped opal below the board without returning it to the pool. The
			// opalTarget extra spares make up one tile for each opal the level asks for.
			FindOpal();
			for (int x = 0; x < opalTarget; x++){
				Transform ti = Instantiate(tile) as Transform;
				GameObject t = ti.gameObject;
				t.SetActive(false);
				unusedTiles.Add(t);
				t.transform.parent = p.transform;
			}
		}
		else{
			opalCount = 0;
			opalTarget = 0;
		}
		// FindMiner must fill _minerCases before CheckStartup, because the reroll loop there
		// avoids tiles under cases.
		if(gameManager.targetName == "miner") FindMiner();

		//Find walls and startup matches
		CheckStartup();
		// GetVoid must run before any drop: DropTiles and DropNew treat a cell as playable only
		// when it has a void marker.
		GetVoid();
		GetBoundaries();


		// Starts an empty action list for the new game.
		ac.myActions = new List<int>();
		gameOver = false;
		gameManager.gameOver = false;

		// Waits one frame so that the rerolled tiles from CheckStartup are in place before the
		// grid is saved.
		yield return null;

		//Save the grid
		if(!isMultiplayer){
			// Records the type and miner letter of each occupied cell, column by column, unless in
			// multiplayer; empty cells are not passed on.
			for (int x = 0; x < 9; x++){
				for (int y = 0; y < 9; y++){
					int type = -1;
					if(_tiles[x,y] != null){
						type = (int)_tiles[x,y].GetComponent<Tile>().tileType;
						int letter = (int)_tiles[x,y].GetComponent<Tile>().minerLetter;
						ac.SaveGrid(x, y, type, letter);
					}
				}
			}
		}

		//Check for startup hint
		if(inGame)
			if(CheckHint(true) == 0)
				if(!isTutorial)
					if(canInput)
						if(movingCount == 0){
							// The board starts with no possible move, so it is shuffled before
							// play; tutorial boards are left as they are.
							Debug.Log("Shuffling at start");
							StartCoroutine("ShuffleBoard");
						}
		
		//Start hint timer
		HintTimer();
		// In multiplayer, LoadGame and EnableCamera are called and the accepted-challenges count
		// goes up by one.
		if(isMultiplayer) {
			ac.LoadGame();
			ac.EnableCamera();
			statController.challengesAccepted++;
		}

		//Setup all bools
		inGame = true;
		// All per-game flags, the multiplier and the single-game statistics are reset together at
		// the end of setup.
		showHint = false;
		_haveKilled = false;
		shownVictory = false;
		shownBonus = false;
		usedAdvance = false;
		secondCall = false;
		runningSurvey = false;
		explodingTNT = false;
		usedInput = false;
		isDropping = false;
		usePlutonium = false;
		truckPlutonium = false;
		matchedPlutonium = false;
		multiCount = 0;
		boostMulti = 1;
		GetComponent<InputController>().ResetInput();
		canInput = true;
		poppingRandom = false;
		statController.singleGamePlutonium = 0;
		statController.singleGameTruck = 0;
		statController.movesLeft = 0;
		statController.timeLeft = 0;
		statController.movesLeftMP = 0;
		statController.timeLeftMP = 0;
		statController.singleGameBoostsUsed = 0;
		statController.ResetStartVariables();
	}
	
	//Unlock the opal spawner
	public void FindOpal(){
		// Counts the opals already on the board against the level target. Spawning is allowed only
		// while fewer than the target exist.
		opalCount = 0;
		opalTarget = gameManager.levelTarget;
		foreach(GameObject tile in _tiles){
			if(tile != null){
				if(tile.GetComponent<Tile>().tileType == Tile.TileType.Opal){
					opalCount++;
				}
			}
		}
		if(opalCount < opalTarget)
			canSpawnOpal = true;

		// Places one arrow per column just below its lowest occupied cell. The break after the
		// first non-null tile stops the scan of that column, and invisible tiles get no arrow.
		GameObject level = GameObject.FindGameObjectWithTag("Level");
		for (int i = 0; i < 9; i++){
			for(int j = 0; j < 9; j++){
				if(_tiles[i,j] != null){
					if(_tiles[i,j].GetComponent<Tile>().tileType != Tile.TileType.Invisible){
						Transform arrow = Instantiate(opalArrow, new Vector3(i, j-0.7f, -2), Quaternion.identity) as Transform;
						arrow.parent = level.transform;
					}
					// Stopping at the lowest tile matches CheckOpal, which only ever looks at that
					// cell of each column.
					break;
				}
			}
		}
	}
	
	//Update the grid
	void Update(){
		
		// After two idle seconds a hint is computed and shown once. HintDelay then repeats the
		// particles while showHint stays true.
		if(timerStarted == true){
			if(Time.time > startTime+2f){
				Debug.Log("Calling from 2");
				CheckHint(true);
				showHint = true;
				timerStarted = false;
			}
		}

		// movingCount is recounted from scratch every frame, so any coroutine that reads it sees
		// this frame's count.
		movingCount = 0;
		GameObject[] allTiles = GameObject.FindGameObjectsWithTag("Tile");
		foreach (GameObject t in allTiles) { if(t.GetComponent<Tile>().isMoving) {movingCount++;} }
		
		// Watchdog: the board is idle, input is closed and no long effect is running, yet no
		// coroutine has reopened input. errorCount counts such frames in a row.
		if(inGame && !canInput && movingCount == 0 && !explodingTNT && !poppingRandom && !runningSurvey){
			errorCount++;
			// After 300 such frames, about five seconds at 60 frames per second, the map is
			// rebuilt and a drop pass is forced to restart the cascade.
			if(errorCount > 300){
				errorCount = 0;
				RefreshList(false);
				StartCoroutine("DropTiles", false);
			}
		}
		else if(movingCount > 0 || canInput){
			// Any movement or open input means the cascade is alive, so the counter starts over.
			if(errorCount > 0)
				errorCount = 0;
		}
	}
	
	//Check the boarders of the board
	void GetVoid(){
		
		// Void markers are found by tag, and their truncated positions give their cells. A marker
		// outside 0–8 would index past the array.
		GameObject[] voids = GameObject.FindGameObjectsWithTag("Void");
		//check all possible voids and add to current list
		foreach(GameObject obj in voids)
		{
			if(obj != null){
	  			int xpos= (int)obj.transform.position.x;
				int ypos= (int)obj.transform.position.y;
				_void[xpos, ypos] = obj;
			}
		}
	}
	
	//Used for determining the length of the clear pass
	void GetBoundaries(){
		// Starting at the infinities means the first visible tile sets all four bounds. If no
		// visible tile exists, the bounds stay infinite.
		maxX = float.NegativeInfinity;
		maxY = float.NegativeInfinity;
		minX = float.PositiveInfinity;
		minY = float.PositiveInfinity;
		for(int x = 0; x < 9; x++){
			for(int y = 0; y < 9; y++){
				if(_tiles[x,y] != null)
					if(_tiles[x,y].GetComponent<Tile>().tileType != Tile.TileType.Invisible){
						if(x > maxX){
							maxX = x;
						}
						if(x < minX){
							minX = x;
						}
						if(y > maxY){
							maxY = y;
						}
						if(y < minY){
							minY = y;
						}
					}
			}
		}
	}
	
	//Count the remaining dirt and coal
	public int GetClear(){
		// Counts overlays and dirt or coal tiles separately. A cell holding both an overlay and a
		// dirt tile adds 2, so the count is of hits needed, not of cells.
		int myCount = 0;
		for(int x = 0; x < 9; x++){
			for(int y = 0; y < 9; y++){
				if(_clearTiles[x,y] != null){
					myCount++;
				}
				if(_tiles[x,y] != null){
					Tile.TileType type = _tiles[x,y].GetComponent<Tile>().tileType;
					if(type == Tile.TileType.Dirt || type == Tile.TileType.Coal){
						myCount++;
					}
				}
			}
		}
		return myCount;
	}
	
	//Clear all matches and remove all walls
	void ClearScreen(){
		

		//Save current move
		if(!isMultiplayer){
			// Outside multiplayer, a wait step is added before this pass.
			ac.AddWait();
		}

		//Clear TNT list;
		tntTiles.Clear();
		// Each pass starts from an empty _destroyer and TNT candidate list, so nothing marked in
		// an earlier pass can be destroyed twice.
		ClearDestroyer();

		//Reset tiles
		foreach(GameObject tile in _tiles){
			if(tile != null){
				// Kept tiles from the previous pass were set canDie false; they can die again from
				// this pass on.
				tile.GetComponent<Tile>().canDie = true;
			}
		}
		// RefreshList(true) rebuilds _tiles from positions and snapshots it into _tempTiles for
		// CheckMatch.
		RefreshList(true);
		timerStarted = false;

		//Save swap
		_objToSave.Clear();
		_haveKilled = false;
		// In a cascade every remaining cell is tested, but CheckMatch nulls the snapshot for every
		// tile it reaches, so each group is classified once. Right after a player swap only the
		// two swapped cells are tested.
		if(!usedInput){
			for(int y = 0; y < 9; y++){
				for(int x = 0; x < 9; x++){
					if(_tempTiles[x,y] != null)
						ClearTiles(x, y);
				}
			}
		}
		else{
			if(_tileA != null){
				if(_tileB != null){
					// Cells come from the tiles' current positions, which by now are the swapped
					// targets.
					ClearTiles((int)_tileA.transform.position.x, (int)_tileA.transform.position.y);
					ClearTiles((int)_tileB.transform.position.x, (int)_tileB.transform.position.y);
				}
			}
		}

		// Outside multiplayer, a swap with both tiles set is recorded here, once per move. The
		// flag also lets ClearSwap run at the end of the move.
		bool savedSwap = false;
		if(_tileA != null){
			if(_tileB != null){
				savedSwap = true;
				if(!isMultiplayer){
					ac.SaveSwap((int)_tileA.transform.position.x, (int)_tileA.transform.position.y, (int)_tileB.transform.position.x, (int)_tileB.transform.position.y);
				}
			}
		}

		_tileA = null;
		_tileB = null;
		// Each marked tile looks at its four orthogonal neighbours for marked tiles of a different
		// plain type, which is where two matches touch.
		foreach(GameObject tile in _destroyer){
			if(tile != null)
					CheckTNT((int)tile.transform.position.x, (int)tile.transform.position.y);
		}
		// At most one TNT is made per pass, however many places two matches touch.
		if(tntTiles.Count > 0){
			PickTNT();
			tntTiles.Clear();
		}

		bool haveActivate = false;

		//Flash upgrades
		if(_upgradedTiles.Count > 0){
			// Only the first upgraded tile's cell is passed to FlashTile.
			if(!isMultiplayer){
				ac.FlashTile((int)_upgradedTiles[0].transform.position.x, (int)_upgradedTiles[0].transform.position.y);
			}
		}

		//Change upgrades
		if(_upgradedShiny.Count > 0){
			if(!isMultiplayer){
				// Passes each upgraded cell's new type and upgrade to ChangeSprite, read from the
				// live tile after ClearTiles changed it.
				foreach(Vector3 tile in _upgradedShiny){
					int myType = (int)_tiles[(int)tile.x, (int)tile.y].GetComponent<Tile>().tileType;
					int myAdvance = (int)_tiles[(int)tile.x, (int)tile.y].GetComponent<Tile>().upgradeType;
					
					ac.ChangeSprite((int)tile.x, (int)tile.y, myType, myAdvance);
				}
			}
		}
		_upgradedShiny.Clear();
		_upgradedTiles.Clear();
	
		//Animate
		foreach(GameObject tile in _destroyer){
			// Passes every marked cell to FlashTile outside multiplayer. haveActivate is set but
			// not read again in this method.
			if(tile != null){
				if(!isMultiplayer){
					ac.FlashTile((int)tile.transform.position.x, (int)tile.transform.position.y);
				}
				if(!haveActivate){
					haveActivate = true;
				}
			}
		}

		//Destroy tiles
		foreach(GameObject tile in _destroyer){
			// Each marked tile is destroyed at its own position; kept and TNT tiles were removed
			// from _destroyer earlier and survive.
			if(tile != null){
				int myX = (int)tile.transform.position.x;
				int myY = (int)tile.transform.position.y;
				Tile.TileType type = tile.GetComponent<Tile>().tileType;
				if(type == Tile.TileType.Dirt || type == Tile.TileType.Coal){
					DowngradeBlocking((int)tile.transform.position.x, (int)transform.position.y);
				}
				else{
					DestroyTile(myX, myY, true);
				}
				if(!_haveKilled)
					_haveKilled = true;
			}
		}
		
		//Check if any tiles were killed
		if(_haveKilled){
			// Something died, so the cascade continues. When drills are still sweeping (clearCount
			// above 0) or TNT is exploding, those effects start the drop themselves when they
			// finish.
			audioManager.PlaySFX(23, false);
			if(!isMultiplayer){
				ac.AddWait();
			}
			cs.SmallShake();
			usedInput = false;
			timerStarted = false;
			// clearCount counts running ClearRow and ClearColumn coroutines.
			if(clearCount == 0)
				if(!explodingTNT)
					StartCoroutine("DropTiles", true);
			ClearDestroyer();
			// Each pass that kills tiles deepens the cascade; SwapTiles reads chain right after
			// its synchronous ClearScreen call to decide whether to undo the swap.
			chain++;
		}
		else{
			// Nothing died, so the turn is over: the tally is banked and the game end is tested.
			StartCoroutine("ShowScore");
			// When CheckGame reports the end, the cascade is recorded before gameOver is set,
			// since CheckChain only records while gameOver is false.
			if(gameManager.CheckGame()){
				CheckChain();
				gameOver = true;
			}
			if(gameOver==true){
				Debug.Log("The game is over");
				timerStarted = false;
				showHint = false;

				usedInput = false;
				// A win goes through this method twice. The first time it starts StartVictory and
				// returns; StartVictory calls ClearScreen again, and the second call takes the
				// bonus path.
				if(gameManager.victory){
					if(!shownVictory){
						if(!isMultiplayer){
							ac.FadeGrid();
						}
						// movesLeft and timeLeft are filled here but not read later in this
						// method.
						int movesLeft = 0;
						int timeLeft = 0;
						if(gameManager.bMoves){
							movesLeft = gameManager.limit;
						}
						else{
							timeLeft = gameManager.limit;
						}
						shownVictory = true;
						// -1 tells the second call that the victory text has been shown and the
						// bonus round text may follow.
						lastWinning = -1;
						if(gameManager.bMoves)
							statController.movesLeft = gameManager.limit;
						else
							statController.timeLeft = gameManager.limit;
						statController.winStreak++;
						// Reaching level 200 sets finishedGame to 1.
						if(gameManager.levelNumber == 200)
							statController.finishedGame = 1;
						StartCoroutine("StartVictory");
						Debug.Log("Level Complete");
						return;
					}
					else{
						// When no moves or time remain (limit 0), the bonus text is skipped and
						// inGame is cleared. Otherwise "BONUS ROUND!" is shown once, while inGame
						// is still true so that ShowText displays it.
						if(lastWinning == -1){
							bool allowBonus = true;
							if(gameManager.limit == 0){
								allowBonus = false;
								inGame = false;
							}
							if(allowBonus && !shownBonus){
								ShowText("BONUS ROUND!");
								Debug.Log("Bonus Round");
								inGame = false;
								shownBonus = true;
								lastWinning = -2;
							}
						}
					}
				}
				else{
					// ShowText only works while inGame is true, so it is set just before the fail
					// text and cleared right after. In time mode no text is shown.
					if(gameManager.bMoves){
						inGame = true;
						statController.winStreak = 0;
						ShowText("LEVEL FAILED");
						audioManager.PlayMusic(11);
					}
					inGame = false;
					if(isMultiplayer){
						ac.DisableCamera();
					}
				}
				// From here the board plays out on its own, so input and the hint clock stay off.
				canInput = false;
				timerStarted = false;
				
				//Empty board, do bonus stuff
				Debug.Log("Checking bonus stuff");
				// Bonus clearing runs one kind per pass in a fixed order: plutonium, trucks, TNT,
				// advanced tiles, then the leftover moves. Each coroutine ends in a drop, which
				// leads back here until nothing of that kind is left.
				if(CheckPlutonium() > 0 && gameManager.victory){
					Debug.Log ("Clearing Plutonium");
					StartCoroutine("ClearPlutonium");
				}
				else if(CheckSurvey() > 0 && gameManager.victory){
					Debug.Log("Clearing trucks");
					StartCoroutine("ClearSurvey");
				}
				else if(FindTNT() > 0 && gameManager.victory){
					Debug.Log("Clearing TNT");
					StartCoroutine("ExplodeAllTNT");
				}
				else if(CheckBonus() > 0 && gameManager.victory){
					Debug.Log("Clearing bonus");
					StartCoroutine("ClearBonus");
				}
				else{ 
					// Leftover moves turn into bonus pops. Each remaining move is one pop.
					if(gameManager.bMoves){
						Debug.Log("Bonus is all clear - popping random (moves)");
						if(!poppingRandom)
							if(!explodingTNT)
								if(movingCount == 0){
									Debug.Log("POP!");
									StartCoroutine(PopRandom(gameManager.limit));
								}
					}
					else{
						Debug.Log("Bonus is all clear - popping random (time)");
						// In time mode each pop costs two seconds, so half the seconds are
						// requested, rounded up: 7 seconds gives CeilToInt(3.5) = 4 pops.
						float myTime = gameManager.limit / 2f;
						if(!poppingRandom)
							if(!explodingTNT)
								if(movingCount == 0){
									Debug.Log("POP!");
									StartCoroutine(PopRandom(Mathf.CeilToInt(myTime)));
								}
					}
				}
				
			}
			else if(inGame && CheckHint(true) == 0 && !isTutorial && !usedInput && movingCount == 0){
				// A live game with no possible move and no pending input gets a shuffle before
				// play resumes.
				Debug.Log("Shuffling in clear");
				StartCoroutine("ShuffleBoard");
			}
			else if(!gameOver){
				// A normal turn end: record the cascade, sync the overlay map, save, then reopen
				// input and restart the hint clock.
				usedInput = false;
				RefreshClear();
				CheckChain();
				if(savedSwap)
					if(!isMultiplayer){
						ac.ClearSwap();
					}
				if(!isMultiplayer){
					ac.UpdateScore(score, false);
					ac.AddWait();
				}
				
				
				// Re-arms opal spawning for the next drop while the level still needs more opals.
				if(opalCount < opalTarget){
					canSpawnOpal = true;
				}
				// The AI flag only decides whether DumbAI takes the next move. Input is reopened
				// either way.
				canInput = true;
				if(!isAI){
					canInput = true;
				}
				else{
					StartCoroutine("DumbAI");
				}
				Debug.Log("Starting hint timer");
				//Hint Timer
				HintTimer();
			}
		}
	}
	
	/// <summary>
	/// After 0.2 + 1.8 + 0.2 = 2.2 seconds of text and music, ClearScreen runs again with
	/// shownVictory set and enters the bonus path.
	/// </summary>
	IEnumerator StartVictory(){
		audioManager.PlayMusic(10);
		yield return new WaitForSeconds(0.2f);
		ShowText("TARGET REACHED!");
		lastWinning = -1;
		yield return new WaitForSeconds(1.8f);
		audioManager.PlayMusic(12);
		yield return new WaitForSeconds(0.2f);
		ClearScreen();
	}
	
	//Save the current cascade amount
	void CheckChain(){
		// A cascade counts toward the highest-cascade statistic only before the game ends. chain
		// is reset in every case.
		if(!gameOver)
			if(chain > statController.highestCascade)
				statController.highestCascade = chain;
		chain = 0;
	}
	
	//Refresh the list of tiles
	public void RefreshList(bool copyBoard){

		// Both maps are cleared first, so a stale entry cannot survive the rebuild.
		for(int x = 0; x < 9; x++){
			for(int y=0;y<9;y++){
				_tiles[x,y] = null;
				_tempTiles[x,y] = null;
			}
		}
		GameObject[] myTiles = GameObject.FindGameObjectsWithTag("Tile");
		// When any tile is still moving, both maps are left all null. Callers rely on the board
		// being still, and Update sets movingCount each frame.
		if(movingCount == 0){
			foreach(GameObject obj in myTiles){
				if(obj != null){
					// Only rows 0–8 are kept, so tiles still falling in from above and opals
					// dropped to y -1 stay out of the map.
					if(obj.transform.position.y < 9)
						if(obj.transform.position.y > -1){
							_tiles[(int)obj.transform.position.x, (int)obj.transform.position.y] = obj;
						}
				}
			}
			if(copyBoard){
				CopyBoard();
			}
		}
	}
	
	//Refresh the list of dirt & coal tiles
	private void RefreshClear(){
		
		// The overlay map is rebuilt from objects tagged ClearTile.
		for(int x = 0; x < 9; x++){
			for(int y=0;y<9;y++){
				_clearTiles[x,y] = null;
			}
		}
		GameObject[] myTiles = GameObject.FindGameObjectsWithTag("ClearTile");
		foreach(GameObject obj in myTiles){
			if(obj != null){
				// If two overlays land on one cell, the first one found is kept and every later
				// one is destroyed, so a cell never holds two overlays.
				if(_clearTiles[(int)obj.transform.position.x, (int)obj.transform.position.y] == null){
					_clearTiles[(int)obj.transform.position.x, (int)obj.transform.position.y] = obj;
				}
				else{
					Destroy(obj);
				}
			}
		}
	}

	//Swap the tiles
	public IEnumerator SwapTiles(Vector2 tileA, Vector2 tileB){
		
		// Runs one player or AI swap. It moves the tiles, handles special combinations, matches
		// normally, and undoes the swap when nothing matched.
		Debug.Log("Swapping Tiles");

		// bonusSwap is set by every special combination but not read again in this method.
		bool bonusSwap = false;
		usedInput = true;

		//Play a swap sound
		int swapSound = Random.Range(60, 62);
		audioManager.PlaySFX(swapSound, false);
		int aX = ((int)tileA.x);
		int aY = ((int)tileA.y);
		int bX = ((int)tileB.x);
		int bY = ((int)tileB.y);
		// The tile objects are taken before anything moves, so _tileA stays the tile that started
		// at tileA even after it moves to tileB.
		_tileA = _tiles[aX, aY];
		_tileB = _tiles[bX, bY];
		// A swap touching a miner case or an overlay is refused before input closes, so the player
		// can simply try another swap.
		if(_minerCases[aX, aY] != null || _minerCases[bX, bY] != null || _clearTiles[aX, aY] != null || _clearTiles[bX, bY] != null)
			yield break;

		//Check for nulls
		if(_tileA == null){
			Debug.LogWarning("Tile A is null");
		}
		if(_tileB == null){
			Debug.LogWarning("Tile B is null");
		}
		
		//Disable input
		canInput = false;
		timerStarted = false;
		showHint = false;
		bool canContinue = true;
		chain = 0;
		
		//Actually swap tiles
		AnimateTiles(tileA, tileB);

		//Wait for the animation
		yield return new WaitForSeconds(0.25f);

		//Refresh the list
		RefreshList(false);
		
		//Check for matches
		bool isBouncing = false;
		// After the move, the tile at tileA is the one that came from tileB. So typeA below is the
		// type of the tile that moved into tileA, while _tileA still refers to the tile now at
		// tileB.
		yield return null;
		// Special swaps are tested in order, and the first that fits wins. A truck with an
		// ordinary tile surveys that tile's type, and the advanced flag becomes the bouncing
		// argument passed to Survey.
		if(_tiles[(int)tileA.x, (int)tileA.y] != null && _tiles[(int)tileB.x, (int)tileB.y] != null){
			Tile.TileType typeA = _tiles[(int)tileA.x, (int)tileA.y].GetComponent<Tile>().tileType;
			Tile.TileType typeB = _tiles[(int)tileB.x, (int)tileB.y].GetComponent<Tile>().tileType;
			Tile.UpgradeType upgradeA = _tiles[(int)tileA.x, (int)tileA.y].GetComponent<Tile>().upgradeType;
			Tile.UpgradeType upgradeB = _tiles[(int)tileB.x, (int)tileB.y].GetComponent<Tile>().upgradeType;
			
			// The truck is excluded from pairing with another truck, TNT, an opal or plutonium;
			// those pairs fall through to the later tests or to a normal ClearScreen.
			if(typeA == Tile.TileType.Survey && typeB != Tile.TileType.Survey && typeB != Tile.TileType.TNT && typeB != Tile.TileType.Opal && typeB != Tile.TileType.Plutonium){
				_haveKilled = true;
				canContinue = false;
				bonusSwap = true;
				if(!isMultiplayer){
					ac.SaveSwap((int)tileA.x, (int)tileA.y, (int)tileB.x, (int)tileB.y);
				}
				if(upgradeB == Tile.UpgradeType.Advanced){
					isBouncing = true;
				}
				StartCoroutine(Survey(_tiles[(int)tileB.x, (int)tileB.y], isBouncing, _tiles[(int)tileA.x, (int)tileA.y]));
			}
			else if (typeB == Tile.TileType.Survey && typeA != Tile.TileType.Survey && typeA != Tile.TileType.TNT && typeA != Tile.TileType.Opal && typeA != Tile.TileType.Plutonium){
				_haveKilled = true;
				canContinue = false;
				bonusSwap = true;
				if(!isMultiplayer){
					ac.SaveSwap((int)tileA.x, (int)tileA.y, (int)tileB.x, (int)tileB.y);
				}
				if(upgradeA == Tile.UpgradeType.Advanced){
					isBouncing = true;
				}
				StartCoroutine(Survey(_tiles[(int)tileA.x, (int)tileA.y], isBouncing, _tiles[(int)tileB.x, (int)tileB.y]));
			}
			else if (typeA == Tile.TileType.Plutonium && typeB == Tile.TileType.TNT){
				_haveKilled = true;
				canContinue = false;
				bonusSwap = true;
				usePlutonium = true;
				matchedPlutonium = true;

				//Matching plutonium with TNT
				if(!isMultiplayer){
					ac.SaveSwap((int)tileA.x, (int)tileA.y, (int)tileB.x, (int)tileB.y);
				}
				DestroyTile((int)tileA.x, (int)tileA.y, true);
				DestroyTile((int)tileB.x, (int)tileB.y, true);
			}
			else if (typeB == Tile.TileType.Plutonium && typeA == Tile.TileType.TNT){
				_haveKilled = true;
				canContinue = false;
				bonusSwap = true;
				usePlutonium = true;
				matchedPlutonium = true;

				//Matching plutonium with TNT
				if(!isMultiplayer){
					ac.SaveSwap((int)tileA.x, (int)tileA.y, (int)tileB.x, (int)tileB.y);
				}
				DestroyTile((int)tileA.x, (int)tileA.y, true);
				DestroyTile((int)tileB.x, (int)tileB.y, true);
			}
			else if (typeA == Tile.TileType.TNT && typeB != Tile.TileType.Survey && typeB != Tile.TileType.TNT){
				_haveKilled = true;
				bonusSwap = true;
				canContinue = false;
				if(!isMultiplayer){
					ac.SaveSwap((int)tileA.x, (int)tileA.y, (int)tileB.x, (int)tileB.y);
				}
				DestroyTile((int)tileA.x, (int)tileA.y, true);
			}
			else if (typeB == Tile.TileType.TNT && typeA != Tile.TileType.Survey && typeA != Tile.TileType.TNT){
				_haveKilled = true;
				bonusSwap = true;
				canContinue = false;
				if(!isMultiplayer){
					ac.SaveSwap((int)tileA.x, (int)tileA.y, (int)tileB.x, (int)tileB.y);
				}
				DestroyTile((int)tileB.x, (int)tileB.y, true);
			}
			else if ((typeA == Tile.TileType.Plutonium && upgradeB == Tile.UpgradeType.Advanced) || (typeB == Tile.TileType.Plutonium && upgradeA == Tile.UpgradeType.Advanced)){
				_haveKilled = true;
				canContinue = false;
				bonusSwap = true;
				usePlutonium = true;
				matchedPlutonium = true;
				if(!isMultiplayer){
					ac.SaveSwap((int)tileA.x, (int)tileA.y, (int)tileB.x, (int)tileB.y);
				}
				DestroyTile((int)tileA.x, (int)tileA.y, true);
				DestroyTile((int)tileB.x, (int)tileB.y, true);
			}
			else if (typeA == Tile.TileType.Plutonium && typeB == Tile.TileType.Survey){
				canContinue = false;
				_haveKilled = true;
				truckPlutonium = true;
				bonusSwap = true;
				matchedPlutonium = true;
				if(!isMultiplayer){
					ac.SaveSwap((int)tileA.x, (int)tileA.y, (int)tileB.x, (int)tileB.y);
				}
				DestroyTile((int)tileA.x, (int)tileA.y, true);
				// DropTiles is started by name directly, because ClearScreen is not called for
				// this combination.
				_tileA.GetComponent<Tile>().SetAnimation(spriteManager.GetAnimation("plutoniumTruck"));
				StartCoroutine("DropTiles", true);
			}
			else if (typeB == Tile.TileType.Plutonium && typeA == Tile.TileType.Survey){
				canContinue = false;
				_haveKilled = true;
				bonusSwap = true;
				truckPlutonium = true;
				matchedPlutonium = true;
				if(!isMultiplayer){
					ac.SaveSwap((int)tileA.x, (int)tileA.y, (int)tileB.x, (int)tileB.y);
				}
				DestroyTile((int)tileB.x, (int)tileB.y, true);
				_tileB.GetComponent<Tile>().SetAnimation(spriteManager.GetAnimation("plutoniumTruck"));
				StartCoroutine("DropTiles", true);
			}
			else{
				ClearScreen();
			}
		}
		
		//Undo the swap
		if(chain == 0 && canContinue == true){
			Debug.Log("You didn't make a match");
			// Swapping the same two cells again returns both tiles to where they started.
			AnimateTiles(tileA, tileB);

			//Wait for the animation
			yield return new WaitForSeconds(0.25f);
			canInput = true;
			if(isAI){
				StartCoroutine("DumbAI");
			}
			else{
				HintTimer();
			}
		}
		else{
			// Any kept swap, plain or special, reaches CheckMove once.
			gameManager.CheckMove();
		}
	}
	
	//Flip the tiles
	private void AnimateTiles(Vector2 tileA, Vector2 tileB){
		// If either cell is empty nothing moves, so a swap with a missing tile does not shift the
		// map.
		if(_tiles[(int)tileA.x, (int)tileA.y] == null || _tiles[(int)tileB.x, (int)tileB.y] == null)
			return;
		_tiles[(int)tileA.x, (int)tileA.y].GetComponent<Tile>().SetMovement(new Vector3(tileB.x, tileB.y, 0), tileSpeed, false);
		_tiles[(int)tileB.x, (int)tileB.y].GetComponent<Tile>().SetMovement(new Vector3(tileA.x, tileA.y, 0), tileSpeed, false);
		
		// Exchanging the map entries right away keeps _tiles correct while the tiles are still
		// moving.
		GameObject temp = _tiles[(int)tileA.x, (int)tileA.y];
		GameObject temp2 = _tiles[(int)tileB.x, (int)tileB.y];
		_tiles[(int)tileA.x, (int)tileA.y] = temp2;
		_tiles[(int)tileB.x, (int)tileB.y] = temp;
	}
	
	//Copy the board
	void CopyBoard(){
		// Makes a shallow copy: both arrays point at the same tile objects, and only the
		// snapshot's cells are nulled during matching.
		for(int x = 0; x < 9; x++){
			for(int y = 0; y < 9; y++){
				_tempTiles[x,y] = _tiles[x,y];
			}
		}
	}
	
	//Recursively check a tile for a match
	private int CheckMatch(int x, int y){
		// Flood-fills from (x, y) through same-type orthogonal neighbours in the snapshot and
		// returns the group size. Every visited cell is nulled so it is never counted twice.
		int count = 0;
		// Opals and miners never match, and nulled cells end the walk, so recursion depth is at
		// most the 81 cells of the board.
		if(_tempTiles[x,y] == null || _tempTiles[x,y].GetComponent<Tile>().tileType == Tile.TileType.Opal || _tempTiles[x,y].GetComponent<Tile>().tileType == Tile.TileType.Miner)
			return 0;
		// The first call records the start tile as the type to match, counts it and removes it
		// from the snapshot. Later calls compare against that type.
		if(_currentTile == null){
			count++;
			_currentTile = _tempTiles[x,y];
			_tempTiles[x,y] = null;
			collector.Add(_currentTile);
			_xCount++;
			_yCount++;
		}
		// A neighbour of another type stops the walk in that direction and adds nothing.
		if(_tempTiles[x,y] != null){
			if(_tempTiles[x,y].GetComponent<Tile>().tileType != _currentTile.GetComponent<Tile>().tileType)
				return 0;
		}
		if(_tempTiles[x,y] != null){
			
			collector.Add(_tempTiles[x,y]);
			count++;
			_tempTiles[x,y] = null;
		}
		// Example: three golds at (2,4), (3,4) and (4,4) started from (3,4) add 1 for the start
		// and 1 for each gold neighbour, returning 3.
		if(x > 0){
			count += CheckMatch(x-1, y);
		}
		if(x < 8){
			count += CheckMatch(x+1, y);
		}
		if(y > 0){
			count += CheckMatch(x, y-1);
		}
		if(y < 8){
			count += CheckMatch(x, y+1);
		}
		return count;
	}

	//Count number of attached tiles
	int NeighbourCount(GameObject tile){
		int amount = 0;
		int x = (int)tile.transform.position.x;
		int y = (int)tile.transform.position.y;
		Tile.TileType type = tile.GetComponent<Tile>().tileType;
		if(x > 0){
			if(_tiles[x-1,y] != null)
				if(_tiles[x-1,y].GetComponent<Tile>().tileType == type){
					amount += NeighbourCount(_tiles[x-1, y]);
				}
		}
		if(x < 8){
			if(_tiles[x+1,y] != null)
				if(_tiles[x+1,y].GetComponent<Tile>().tileType == type){
					amount += NeighbourCount(_tiles[x+1, y]);
				}
		}
		if(y > 0){
			if(_tiles[x,y-1] != null)
				if(_tiles[x,y-1].GetComponent<Tile>().tileType == type){
					amount += NeighbourCount(_tiles[x, y-1]);
				}
		}
		if(y < 8){
			if(_tiles[x,y+1] != null)
				if(_tiles[x,y+1].GetComponent<Tile>().tileType == type){
					amount += NeighbourCount(_tiles[x, y+1]);
				}
		}
		return amount;
	}
	
	//Drop tiles into the empty spaces
	IEnumerator DropTiles(bool particles){
		// Pulls tiles down inside each column so that they fill empty playable cells, counts the
		// gaps, then hands the spawning to DropNew.
		usedInput = false;
		// Drills, TNT and pops each restart the drop when they finish, so a drop requested while
		// they run is dropped.
		if(explodingTNT || poppingRandom || clearCount > 0)
			yield break;
		// A second drop while one is running would move the same tiles twice.
		if(isDropping)
			yield break;
		isDropping = true;
		// After a drill or blast the drop waits longer, and secondCall adds a further pause in
		// CheckEmpty. Otherwise a particle wait of 0.25 seconds or a short 0.05 seconds is used.
		if(usedAdvance){
			usedAdvance = false;
			secondCall = true;
			yield return new WaitForSeconds(0.25f);
		}
		else if(particles){
			yield return new WaitForSeconds(0.25f);
		}
		else{
			yield return new WaitForSeconds(0.05f);
		}

		// Each column is scanned bottom to top. firstEmpty is the lowest empty playable cell not
		// yet filled, and emptyCount is how many empty playable cells there are above the last
		// blocker.
		for(int x = 0; x < 9; x++){
			int emptyCount = 0;
			int firstEmpty = -1;
			for(int y = 0; y < 9; y++){
				if(_tiles[x,y] == null && _void[x,y] != null)
					emptyCount++;
				if(_tiles[x,y] == null && firstEmpty < 0 && _void[x,y] != null){
					firstEmpty = y;
				}
				else if(_tiles[x,y] != null){
					Tile.TileType type = _tiles[x,y].GetComponent<Tile>().tileType;
					// Invisible, dirt, coal, miner, overlay and cased cells act as floors: tiles
					// above them cannot fall past, so counting starts again above them.
					if(type == Tile.TileType.Invisible || type == Tile.TileType.Dirt || type == Tile.TileType.Coal || type == Tile.TileType.Miner || _clearTiles[x,y] != null || _minerCases[x,y] != null){
						emptyCount = 0;
						firstEmpty = -1;
					}
				}
				// A tile above a gap falls to firstEmpty. Example: cells 0 and 1 empty and a tile
				// at 2 give firstEmpty 0, and the tile moves to row 0.
				if(firstEmpty > -1 && _tiles[x,y] != null && _void[x,y] != null){
					_tiles[x, firstEmpty] = _tiles[x,y];
					// The landing animation is suppressed when the cell diagonally below, on
					// either side, is still empty.
					bool canAnimate = true;
					if(firstEmpty > 0){
						if((x < 8 && _tiles[x+1, firstEmpty-1] == null) || (x > 1 && _tiles[x-1, firstEmpty-1] == null))
							canAnimate = false;
					}
					_tiles[x,y].GetComponent<Tile>().SetMovement(new Vector3(x, firstEmpty, 0), tileSpeed, canAnimate);
					if(!isMultiplayer){
						ac.MoveTile(x, y, x, firstEmpty);
					}
					_tiles[x,y] = null;
					// The next target is the next playable cell above; rows without a void marker
					// are skipped.
					int i = 1;
					while(i < 9 && _void[x, firstEmpty + i] == null)
						i++;
					firstEmpty += i;
				}
			}
			// In the example above, emptyCount counted rows 0 and 1 before the tile moved, so 2
			// new tiles are spawned for the column.
			_numToSpawn[x] = emptyCount;
		}

		// On drop levels, an opal now resting on the lowest tile of a column leaves the board. The
		// drop then runs again at once, with the guard cleared first so it is not blocked.
		if(gameManager.targetName == "drop" && CheckOpal()){
			isDropping = false;
			StartCoroutine("DropTiles", false);
		}
		else{
			StartCoroutine("DropNew");
		}
	}

	//Spawn new tiles from the top
	IEnumerator DropNew(){
		// Spawns the counted number of tiles per column above the board and sends each to the
		// lowest empty cell it can reach.
		bool haveSpawned = false;
		for(int x = 0; x < 9; x++){
			if(_numToSpawn[x] > 0){
				int pos = -1;
				// Spawn heights start at row 9 and go up by one per tile, so each column's new
				// tiles arrive in a stack.
				for(int y = 9; y < 9 + _numToSpawn[x]; y++){
					// The scan goes down from the top and stops at the first blocker, so pos ends
					// at the lowest empty playable cell above that blocker. AddTile fills that
					// cell at once, so the next spawn finds the cell above it.
					for(int i = 8; i > -1; i--){
						if(_tiles[x,i] == null && _void[x,i] != null)
							pos = i;
						if(_tiles[x,i] != null){
							Tile.TileType type = _tiles[x,i].GetComponent<Tile>().tileType;
							if(type == Tile.TileType.Invisible || type == Tile.TileType.Dirt || type == Tile.TileType.Coal || type == Tile.TileType.Miner || _clearTiles[x,i] != null || _minerCases[x,i] != null)
								break;
						}
					}
					// The landing animation is suppressed when the cell diagonally below, on
					// either side, is still empty.
					bool canAnimate = true;
					if(pos > 0){
						if((x < 8 && _tiles[x+1, pos-1] == null) || (x > 1 && _tiles[x-1, pos-1] == null))
							canAnimate = false;
					}
					bool isOpal = false;
					// While spawning is armed, each new tile has a one-in-three chance of being an
					// opal. The first opal disarms spawning, so a drop adds at most one.
					if(canSpawnOpal){
						int myRandom = Random.Range(0, 3);
						if(myRandom == 0){
							isOpal = true;
							canSpawnOpal = false;
							opalCount++;
						}
					}
					AddTile(new Vector3(x, y, 0), new Vector3(x, pos, 0), canAnimate, isOpal);
					haveSpawned = true;
				}
			}
			_numToSpawn[x] = 0;
		}
		if(haveSpawned){
			yield return new WaitForSeconds(0.01f);
		}
		// CheckEmpty then handles diagonal slides before the board is checked for matches.
		StartCoroutine("CheckEmpty");
	}
	
	//Clear out a set of tiles
	private void ClearTiles(int x, int y){
		// Classifies the group containing (x, y). It scores it, marks its tiles in _destroyer, and
		// may keep one tile as an upgrade.
		int count = 0;
		collector.Clear();
		int groupSize = 0;
		
		// groupSize is the size of the connected group, not the length of a line. The shape checks
		// below decide which pattern it actually forms.
		groupSize = CheckMatch(x, y);
		bool squareMatch = false;
		bool tMatch = false;
		bool lMatch = false;

		bool horizCheck = false;
		bool vertCheck = false;

		Tile.AdvanceDirection advanceType = Tile.AdvanceDirection.Horizontal;
		Tile.UpgradeType grabbedType = Tile.UpgradeType.Regular;
		Tile.TileType origType = Tile.TileType.Random;
		int matchSize = 0;
		// Groups under three tiles are skipped; the cleanup at the end still runs.
		if(groupSize > 2){
			
			//check for 5
			if(groupSize > 4){
				// For a group of five or more, bigger shapes are tried first: a five-line, then L,
				// then T, then a four-line, square and three-line. The first that fits decides
				// points, statistics and the upgrade. L and T both set matchSize 5 and both make a
				// truck.
				if(CheckDir(5, 1, 0, x, y)){ //horizontal
					matchSize = 5;
					horizCheck = true;
					StartCoroutine(AddScore(matchFivePoints));
					statController.total5match += 1;
				}
				else if (CheckDir(5, 0, 1, x, y)){ //vertical
					matchSize = 5;
					vertCheck = true;
					StartCoroutine(AddScore(matchFivePoints));
					statController.total5match += 1;
				}
				else if(CheckL(x, y)){ //l
					matchSize = 5;
					lMatch = true;
					StartCoroutine(AddScore(matchTPoints));
					statController.totalTruckMatch += 1;
				}			
				else if(CheckT(x, y)){ //t
					matchSize = 5;
					tMatch = true;
					StartCoroutine(AddScore(matchTPoints));
					statController.totalTruckMatch += 1;
				}
				else if(CheckDir(4, 1, 0, x, y)){ //horizontal
					matchSize = 4;
					horizCheck = true;
					StartCoroutine(AddScore(matchFourPoints));
					statController.total4match += 1;
				}
				else if (CheckDir(4, 0, 1, x, y)){ //vertical
					matchSize = 4;
					vertCheck = true;
					StartCoroutine(AddScore(matchFourPoints));
					statController.total4match += 1;
				}
				else if(CheckSquare(x, y)){ //square
					matchSize = 4;
					squareMatch = true;
					StartCoroutine(AddScore(matchFourPoints));
					statController.total4match += 1;
				}
				else if(CheckDir(3, 1, 0, x, y)){ //horizontal
					matchSize = 3;
					horizCheck = true;
					StartCoroutine(AddScore(matchThreePoints));
					statController.total3match += 1;
				}
				else if (CheckDir(3, 0, 1, x, y)){ //vertical
					matchSize = 3;
					vertCheck = true;
					StartCoroutine(AddScore(matchThreePoints));
					statController.total3match += 1;
				}
			}

			//check for 4
			else if(CheckDir(4, 1, 0, x, y)){ //horizontal
				// A group of three or four cannot form a five-line, L or T, so only the smaller
				// shapes are tried.
				matchSize = 4;
				horizCheck = true;
				StartCoroutine(AddScore(matchFourPoints));
				statController.total4match += 1;
			}
			else if (CheckDir(4, 0, 1, x, y)){ //vertical
				matchSize = 4;
				vertCheck = true;
				StartCoroutine(AddScore(matchFourPoints));
				statController.total4match += 1;
			}
			else if(CheckSquare(x, y)){ //square
				matchSize = 4;
				squareMatch = true;
				StartCoroutine(AddScore(matchFourPoints));
				statController.total4match += 1;
			}
			else if(CheckDir(3, 1, 0, x, y)){ //horizontal
				matchSize = 3;
				horizCheck = true;
				StartCoroutine(AddScore(matchThreePoints));
				statController.total3match += 1;
			}
			else if (CheckDir(3, 0, 1, x, y)){ //vertical
				matchSize = 3;
				vertCheck = true;
				StartCoroutine(AddScore(matchThreePoints));
				statController.total3match += 1;
			}
		
			// An advanced tile inside a straight match gets a drill at right angles to it: a
			// horizontal match gives a vertical drill and the reverse. L, T and square matches
			// leave the direction as it is.
			if(matchSize > 2)
				foreach(GameObject obj in holder)
					if(obj.gameObject.GetComponent<Tile>().upgradeType == Tile.UpgradeType.Advanced)
					{
						if(horizCheck)
							obj.gameObject.GetComponent<Tile>().advanceDirection = Tile.AdvanceDirection.Vertical;
						if(vertCheck)
							obj.gameObject.GetComponent<Tile>().advanceDirection = Tile.AdvanceDirection.Horizontal;
					}
			
			//Check if the current tiles contains a shiny
			if(matchSize > 3){
				// For 4 or more, the swapped tile in the match is kept and upgraded. Without a
				// swapped tile, as in a cascade, a random holder tile not inside a miner case is
				// picked. When every holder tile sits in a miner case, none is kept.
				foreach(GameObject obj in holder){
					// A swapped tile that is part of this match is the one kept; its old advanced
					// direction is remembered so its drill can still fire.
					if(_tiles[(int)obj.transform.position.x, (int)obj.transform.position.y] != null)
						if(_tiles[(int)obj.transform.position.x, (int)obj.transform.position.y] == _tileA || _tiles[(int)obj.transform.position.x, (int)obj.transform.position.y] == _tileB){
							_objToSave.Add(obj);
							if(obj.GetComponent<Tile>().upgradeType == Tile.UpgradeType.Advanced){
								advanceType = obj.GetComponent<Tile>().advanceDirection;
								grabbedType = Tile.UpgradeType.Advanced;
							}
						}
				}
				while(_objToSave.Count == 0 && holder.Exists(obj => _minerCases[(int)obj.transform.position.x, (int)obj.transform.position.y] == null)){
					
					//Check that isn't a miner
					int myRandom = Random.Range(0, holder.Count);
					while(_minerCases[(int)holder[myRandom].transform.position.x, (int)holder[myRandom].transform.position.y] != null)
						myRandom = Random.Range(0, holder.Count);

					_objToSave.Add(holder[myRandom]);
					if(_objToSave[0].GetComponent<Tile>().upgradeType == Tile.UpgradeType.Advanced){
						advanceType = _objToSave[0].GetComponent<Tile>().advanceDirection;
						grabbedType = Tile.UpgradeType.Advanced;
					}
					origType = _objToSave[0].GetComponent<Tile>().tileType;
					_destroyer[(int)_objToSave[0].transform.position.x, (int)_objToSave[0].transform.position.y] = null;
				}
			}
			
			//Turn the kept tile into a truck
			if((tMatch || lMatch) && _objToSave.Count > 0){
				// A kept tile in an L or T becomes a truck. Its cell is recorded with z 0 so that
				// ClearScreen updates its sprite.
				if(_objToSave[0].GetComponent<Tile>().upgradeType == Tile.UpgradeType.Advanced){
					advanceType = _objToSave[0].GetComponent<Tile>().advanceDirection;
					grabbedType = Tile.UpgradeType.Advanced;
				}
				origType = _objToSave[0].GetComponent<Tile>().tileType;
				_objToSave[0].GetComponent<Tile>().tileType = Tile.TileType.Survey;
				audioManager.PlaySFX(65, true);
				_upgradedShiny.Add(new Vector3((int)_objToSave[0].transform.position.x, (int)_objToSave[0].transform.position.y, 0));
				count++;
			} else if(_objToSave.Count > 0) {

				Tile.TileType myType = _objToSave[0].GetComponent<Tile>().tileType;
				Tile.UpgradeType myAdvance = _objToSave[0].GetComponent<Tile>().upgradeType;
				int myX = (int)_objToSave[0].transform.position.x;
				int myY = (int)_objToSave[0].transform.position.y;

				// Four in a line or a square makes the kept tile advanced. Five in a line makes it
				// plutonium, recorded with z 1.
				switch (matchSize) {
					case 4:
						if(myAdvance == Tile.UpgradeType.Advanced){
							advanceType = _objToSave[0].GetComponent<Tile>().advanceDirection;
							grabbedType = Tile.UpgradeType.Advanced;
						}
						origType = myType;
						_objToSave[0].GetComponent<Tile>().upgradeType = Tile.UpgradeType.Advanced;
						Transform par = Instantiate(advanceParticles, _objToSave[0].transform.position, Quaternion.identity) as Transform;
						par.parent = _objToSave[0].transform;
						audioManager.PlaySFX(63, true, 3);
						_upgradedShiny.Add(new Vector3(myX, myY, 0));
						count++;
						break;
					// Example: five golds in a row score 550, and the kept gold becomes plutonium.
					case 5:
						//Multi BONUS
						if(myAdvance == Tile.UpgradeType.Advanced){
							advanceType = _objToSave[0].GetComponent<Tile>().advanceDirection;
							grabbedType = Tile.UpgradeType.Advanced;
						}
						origType = myType;
						_objToSave[0].GetComponent<Tile>().tileType = Tile.TileType.Plutonium;
						_upgradedShiny.Add(new Vector3(myX, myY, 1));
						audioManager.PlaySFX(66, true);
						break;
					default:
						break;
				}
			}

			//Upgrade the shinies
			if(_objToSave.Count > 0)
				foreach(GameObject item in _objToSave){
					// canDie false shields the kept tile from this pass's destroy loop. It is also
					// taken out of _destroyer directly below.
					if(item != null){
						// SetSprite is called and upgrade particles are spawned at the tile's
						// position.
						item.GetComponent<Tile>().canDie = false;
						item.GetComponent<Tile>().SetSprite();
						if(upgradeParticles != null){
							Instantiate(upgradeParticles, item.transform.position, Quaternion.identity);
						}
						// When the kept tile was already advanced, its old drill fires before the
						// upgrade shows. When no direction was set, a random axis is picked.
						if(grabbedType == Tile.UpgradeType.Advanced){
							gameManager.CheckTargetTile("advanced");
							for(int j = 0; j < _objToSave[0].transform.childCount; j++){
								if(_objToSave[0].transform.GetChild(j).name == "advanceParticles(Clone)" && _objToSave[0].GetComponent<Tile>().upgradeType != Tile.UpgradeType.Advanced)
									Destroy(_objToSave[0].transform.GetChild(j).gameObject);
							}
							if(advanceType == Tile.AdvanceDirection.None){
								int rand = Random.Range(0, 2);
								if(rand == 0){
									advanceType = Tile.AdvanceDirection.Horizontal;
								}
								else{
									advanceType = Tile.AdvanceDirection.Vertical;
								}
							}
							UseAdvance((int)item.transform.position.x, (int)item.transform.position.y, advanceType);
						}
						// The kept tile is not destroyed, yet it still counts toward its type's
						// level target, as DestroyTile would count it.
						switch(origType){
						case Tile.TileType.Gold:
							gameManager.CheckTargetTile("gold");
							gameManager.CheckTargetTile("ore");
							break;
						case Tile.TileType.Silver:
							gameManager.CheckTargetTile("silver");
							gameManager.CheckTargetTile("ore");
							break;
						case Tile.TileType.Copper:
							gameManager.CheckTargetTile("copper");
							gameManager.CheckTargetTile("ore");
							break;
						case Tile.TileType.Diamond:
							gameManager.CheckTargetTile("diamond");
							gameManager.CheckTargetTile("gem");
							break;
						case Tile.TileType.Sapphire:
							gameManager.CheckTargetTile("sapphire");
							gameManager.CheckTargetTile("gem");
							break;
						case Tile.TileType.Topaz:
							gameManager.CheckTargetTile("topaz");
							gameManager.CheckTargetTile("gem");
							break;
						}

						// After leaving _destroyer, the kept tile still breaks any overlay under
						// it and downgrades neighbouring blockers, as a destroyed tile would.
						_destroyer[(int)item.transform.position.x, (int)item.transform.position.y] = null;
						CheckClear((int)item.transform.position.x, (int)item.transform.position.y);
						CheckBlocker((int)item.transform.position.x, (int)item.transform.position.y);
					}
				}
		}
		
		// Kept tiles are handed to ClearScreen for flashing before the per-group lists are
		// emptied.
		if(_objToSave.Count > 0){
			foreach(GameObject item in _objToSave){
				_upgradedTiles.Add(item);
			}
		}
		
		// All per-group state is reset, so the next ClearTiles call starts from a new group.
		holder.Clear();
		collector.Clear();
		_objToSave.Clear();
		_currentTile = null;
	}
	
	private bool CheckSquare(int x, int y){
		// Tries each collected tile as the lower-left corner of a 2×2 block of one type. Example:
		// a corner at (3,3) needs (3,4), (4,4) and (4,3).
		foreach(GameObject obj in collector){
			x = (int)obj.transform.position.x;
			y = (int)obj.transform.position.y;
			Tile.TileType type = obj.GetComponent<Tile>().tileType;
			// A group containing a dirt, coal, invisible, opal or miner tile can never form a
			// square.
			if(type == Tile.TileType.Dirt || type == Tile.TileType.Coal || type == Tile.TileType.Invisible || type == Tile.TileType.Opal || type == Tile.TileType.Miner){
				collector.Clear();
				return false;
			}
			// Corners in column 8 or row 8 have no room for the block, so they are skipped.
			if(x < 8){
				if(y < 8){
					AddToHolder(x, y);
					if(_tiles[x,y+1] != null)
						if(_tiles[x,y+1].GetComponent<Tile>().tileType == type)
							if(_tiles[x+1,y+1] != null)
								if(_tiles[x+1,y+1].GetComponent<Tile>().tileType == type)
									if(_tiles[x+1,y] != null)
										if(_tiles[x+1,y].GetComponent<Tile>().tileType == type){
											AddToHolder(x+1, y+1);
											AddToHolder(x, y+1);
											AddToHolder(x+1, y);
											collector.Clear();
											foreach(GameObject item in holder)
											AddToDestroyer((int)item.transform.position.x, (int)item.transform.position.y);
											return true;
										}
					// A failed corner's holder entry is dropped before the next corner is tried.
					holder.Clear();
				}
			}
		}
		// No corner worked, so nothing is left marked in holder.
		holder.Clear();
		return false;
	}
	
	/// <summary>
	/// CheckDir walks from each collected tile forward and then backward along (addX, addY),
	/// counting tiles of the same type in a row. Reaching `runLength` marks the run in the
	/// destroyer. For example, (4, 1, 0) needs four of a kind in a row horizontally.
	/// </summary>
	private bool CheckDir(int runLength, int addX, int addY, int x, int y){
		int count;
		foreach(GameObject obj in collector){
			Tile.TileType type = obj.GetComponent<Tile>().tileType;
			// Dirt, coal, invisible and opal groups never form a line; the collector is emptied
			// and the test fails.
			if(type == Tile.TileType.Dirt || type == Tile.TileType.Coal || type == Tile.TileType.Invisible || type == Tile.TileType.Opal){
				collector.Clear();
				return false;
			}
			AddToHolder((int)obj.transform.position.x, (int)obj.transform.position.y);
			x = (int)obj.transform.position.x;
			y = (int)obj.transform.position.y;
			count = 1;
			// Walks forward while the next cell is on the board and holds the same type, adding
			// each tile to holder. Example: golds at (1,5) through (4,5) checked from (2,5) count
			// 2 forward and 4 in total, enough for runLength 4.
			while(x+addX < 9 && y+addY < 9)
				if(_tiles[x+addX,y+addY] != null)
					if(_tiles[x+addX,y+addY].GetComponent<Tile>().tileType == type){
			    		x = x + addX;
						y = y + addY;
			    		AddToHolder(x, y);
			    		count++;
			    	}
					else{
						break;
					}
				else{
					break;
				}
			x = (int)obj.transform.position.x;
			y = (int)obj.transform.position.y;
			// Walks backward from the same start, so a tile in the middle of a run counts both
			// sides.
			while(x-addX > -1 && y-addY > -1)
				if(_tiles[x-addX,y-addY] != null)
					if(_tiles[x-addX,y-addY].GetComponent<Tile>().tileType == type){
						x = x - addX;
						y = y - addY;
						AddToHolder(x, y);
						count++;
					}
					else{
						break;
					}
				else{
					break;
				}
			if(count >= runLength){
				collector.Clear();
				foreach(GameObject item in holder){
					AddToDestroyer((int)item.transform.position.x, (int)item.transform.position.y);
				}
				return true;
			}
			// This start tile's run was too short, so its tiles leave holder before the next start
			// is tried.
			holder.Clear();
		}
		holder.Clear();
		return false;
	}
	
	private bool CheckL(int x, int y){
		// Tries each collected tile as the corner of an L: two same-type tiles to one side and two
		// above or below. Example: (2,2) with (3,2), (4,2), (2,3) and (2,4).
		foreach(GameObject obj in collector){
			x = (int)obj.transform.position.x;
			y = (int)obj.transform.position.y;
			Tile.TileType type = obj.GetComponent<Tile>().tileType;
			bool horiz1 = false, horiz2 = false, vert1 = false, vert2 = false;

			AddToHolder(x, y);

			if(x+2 < 9)
				if(_tiles[x+1,y] != null)
					if(_tiles[x+1,y].GetComponent<Tile>().tileType == type)
						if(_tiles[x+2,y] != null)
							if(_tiles[x+2,y].GetComponent<Tile>().tileType == type){
								AddToHolder(x+2, y);
			    				AddToHolder(x+1, y);
								horiz2 = true;
							}
			
			if(x-2 > -1)
				if(_tiles[x-1,y] != null)
					if(_tiles[x-1,y].GetComponent<Tile>().tileType == type)
						if(_tiles[x-2,y] != null)
							if(_tiles[x-2,y].GetComponent<Tile>().tileType == type){
								AddToHolder(x-2, y);
			    				AddToHolder(x-1, y);
								horiz1 = true;
							}

			if(y+2 < 9)
				if(_tiles[x,y+1] != null)
					if(_tiles[x,y+1].GetComponent<Tile>().tileType == type)
						if(_tiles[x,y+2] != null)
							if(_tiles[x,y+2].GetComponent<Tile>().tileType == type){
			    				AddToHolder(x, y+1);
			    				AddToHolder(x, y+2);
								vert2 = true;
							}

			if(y-2 > -1)
				if(_tiles[x,y-1] != null)
					if(_tiles[x,y-1].GetComponent<Tile>().tileType == type)
						if(_tiles[x,y-2] != null)
							if(_tiles[x,y-2].GetComponent<Tile>().tileType == type){
								AddToHolder(x, y-1);
			    				AddToHolder(x, y-2);
								vert1 = true;
							}
			// Both a horizontal arm and a vertical arm are required. Every arm found is marked, so
			// a corner with arms on both sides marks more than five tiles.
			if(horiz1 || horiz2)
				if(vert2 || vert1){
					foreach(GameObject item in holder){
						AddToDestroyer((int)item.transform.position.x, (int)item.transform.position.y);
					}
					return true;
				}
			holder.Clear();
		}
		holder.Clear();
		return false;
	}
	
	private bool CheckT(int x, int y){
		foreach(GameObject obj in collector){
			x = (int)obj.transform.position.x;
			y = (int)obj.transform.position.y;
			// Tries each collected tile as the point where a two-tile stem meets the middle of a
			// three-tile bar. Example: (4,4) with the stem (5,4), (6,4) and the bar (4,5), (4,3).
			// Stems are tried to the right, left, up and down, in that order.
			Tile.TileType type = obj.GetComponent<Tile>().tileType;
			//x+2
			if(x+2 < 9)
				if(_tiles[x+1,y] != null)
					if(_tiles[x+1,y].GetComponent<Tile>().tileType == type)
						if(_tiles[x+2,y] != null)
							if(_tiles[x+2,y].GetComponent<Tile>().tileType == type)
								if(y+1 < 9)
									if(_tiles[x,y+1] != null)
										if(_tiles[x,y+1].GetComponent<Tile>().tileType == type)
											if(y-1 > -1)
												if(_tiles[x,y-1] != null)
													if(_tiles[x,y-1].GetComponent<Tile>().tileType == type){
														AddToHolder(x+2, y);
			    										AddToHolder(x+1, y);
														AddToHolder(x, y);
														AddToHolder(x, y+1);
														AddToHolder(x, y-1);
														foreach(GameObject item in holder){
															AddToDestroyer((int)item.transform.position.x, (int)item.transform.position.y);
														}
														return true;
													}
			//x-2
			if(x-2 > -1)
				if(_tiles[x-1,y] != null)
					if(_tiles[x-1,y].GetComponent<Tile>().tileType == type)
						if(_tiles[x-2,y] != null)
							if(_tiles[x-2,y].GetComponent<Tile>().tileType == type)
								if(y+1 < 9)
									if(_tiles[x,y+1] != null)
										if(_tiles[x,y+1].GetComponent<Tile>().tileType == type)
											if(y-1 > -1)
												if(_tiles[x,y-1] != null)
													if(_tiles[x,y-1].GetComponent<Tile>().tileType == type){
														AddToHolder(x-2, y);
			    										AddToHolder(x-1, y);
														AddToHolder(x, y);
														AddToHolder(x, y+1);
														AddToHolder(x, y-1);
														foreach(GameObject item in holder){
															AddToDestroyer((int)item.transform.position.x, (int)item.transform.position.y);
														}
														return true;
													}
			//y+2
			if(y+2 < 9)
				if(_tiles[x,y+1] != null)
					if(_tiles[x,y+1].GetComponent<Tile>().tileType == type)
						if(_tiles[x,y+2] != null)
							if(_tiles[x,y+2].GetComponent<Tile>().tileType == type)
								if(x+1 < 9)
									if(_tiles[x+1,y] != null)
										if(_tiles[x+1,y].GetComponent<Tile>().tileType == type)
											if(x-1 > -1)
												if(_tiles[x-1,y] != null)
													if(_tiles[x-1,y].GetComponent<Tile>().tileType == type){
														AddToHolder(x-1, y);
			    										AddToHolder(x+1, y);
														AddToHolder(x, y);
														AddToHolder(x, y+1);
														AddToHolder(x, y+2);
														foreach(GameObject item in holder){
															AddToDestroyer((int)item.transform.position.x, (int)item.transform.position.y);
														}
														return true;
													}
			//y-2
			if(y-2 > -1)
				if(_tiles[x,y-1] != null)
					if(_tiles[x,y-1].GetComponent<Tile>().tileType == type)
						if(_tiles[x,y-2] != null)
							if(_tiles[x,y-2].GetComponent<Tile>().tileType == type)
								if(x+1 < 9)
									if(_tiles[x+1,y] != null)
										if(_tiles[x+1,y].GetComponent<Tile>().tileType == type)
											if(x-1 > -1)
												if(_tiles[x-1,y] != null)
													if(_tiles[x-1,y].GetComponent<Tile>().tileType == type){
														AddToHolder(x-1, y);
			    										AddToHolder(x+1, y);
														AddToHolder(x, y);
														AddToHolder(x, y-1);
														AddToHolder(x, y-2);
														foreach(GameObject item in holder){
															AddToDestroyer((int)item.transform.position.x, (int)item.transform.position.y);
														}
														return true;					
													}
		}
		holder.Clear();
		return false;
	}
	
	private void AddToDestroyer(int x, int y){
		// Marks a cell for removal using whatever tile the live map holds there now.
		_destroyer[x,y] = _tiles[x,y];
	} 
	
	private void AddToHolder(int x, int y){
		// Adds the live tile at the cell, which may be null, to holder.
		holder.Add(_tiles[x,y]);
	}
	
	private void ClearDestroyer(){
		// Empties the removal map so a new pass or effect starts with nothing marked.
		for(int x = 0; x < 9; x++){
			for(int y=0;y<9;y++){
				_destroyer[x,y] = null;
			}
		}
	}

	public void HintTimer(){
		// Stops any hint still blinking and restarts the two-second idle clock that Update
		// watches.
		StopCoroutine("HintDelay");
		startTime = Time.time; 
		timerStarted = true;
	}

	int CheckHint(bool show){
		// Counts the possible moves and can show one. After the game ends it returns 1, so callers
		// that shuffle on 0 never shuffle a finished board.
		if(gameOver == true){
			return 1;
		}
		// Each call rebuilds the hint lists from scratch.
		hintTiles.Clear();
		int hints = 0;
		hintPair.Clear();
		hintPriority.Clear();
		for(int x = 0; x < 9; x++){
			for(int y=0;y<9;y++){
				if(_tiles[x,y] != null){
					Tile.TileType type = _tiles[x,y].GetComponent<Tile>().tileType;
					// A truck or TNT can be swapped with any plain neighbour that is free to move;
					// one such neighbour is picked at random as the partner, with priority 1.
					if(type == Tile.TileType.Survey || type == Tile.TileType.TNT){
						List<GameObject> holdTNT = new List<GameObject>();
						Tile.TileType checkType = Tile.TileType.Invisible;
						if(x + 1 < 9){
							if(_tiles[x + 1, y] != null){
								checkType = _tiles[x + 1, y].GetComponent<Tile>().tileType;
								if(checkType != Tile.TileType.Dirt && checkType != Tile.TileType.Coal && checkType != Tile.TileType.Invisible && checkType != Tile.TileType.TNT && checkType != Tile.TileType.Survey && checkType != Tile.TileType.Miner)
									if(_clearTiles[x+1, y] == null)
										if(_minerCases[x+1, y] == null)
											holdTNT.Add(_tiles[x + 1, y]);
							}
						}
						if(x - 1 > -1){
							if(_tiles[x - 1, y] != null){	
								checkType = _tiles[x - 1, y].GetComponent<Tile>().tileType;
								if(checkType != Tile.TileType.Dirt && checkType != Tile.TileType.Coal && checkType != Tile.TileType.Invisible && checkType != Tile.TileType.TNT && checkType != Tile.TileType.Survey && checkType != Tile.TileType.Miner)
									if(_clearTiles[x-1, y] == null)
										if(_minerCases[x-1, y] == null)
											holdTNT.Add(_tiles[x - 1, y]);
							}
						}
						if(y + 1 < 9){
							if(_tiles[x, y + 1] != null){	
								checkType = _tiles[x, y + 1].GetComponent<Tile>().tileType;
								if(checkType != Tile.TileType.Dirt && checkType != Tile.TileType.Coal && checkType != Tile.TileType.Invisible && checkType != Tile.TileType.TNT && checkType != Tile.TileType.Survey && checkType != Tile.TileType.Miner)
									if(_clearTiles[x, y+1] == null)
										if(_minerCases[x, y+1] == null)
											holdTNT.Add(_tiles[x, y + 1]);
							}
						}
						if(y - 1 > -1){
							if(_tiles[x, y - 1] != null){	
								checkType = _tiles[x, y - 1].GetComponent<Tile>().tileType;
								if(checkType != Tile.TileType.Dirt && checkType != Tile.TileType.Coal && checkType != Tile.TileType.Invisible && checkType != Tile.TileType.TNT && checkType != Tile.TileType.Survey && checkType != Tile.TileType.Miner)
									if(_clearTiles[x, y-1] == null)
										if(_minerCases[x, y-1] == null)
											holdTNT.Add(_tiles[x, y - 1]);
							}
						}
						// A special tile adds one hint however many partners it has.
						if(holdTNT.Count > 0){
							hints++;
							if(show){
								hintTiles.Add(_tiles[x,y]);
								int myRand = Random.Range(0, holdTNT.Count);
								hintPair.Add(holdTNT[myRand]);
								hintPriority.Add(1);
							}
						}
						continue;
					}
					// Plutonium counts as a move only next to TNT or an advanced tile, the pairs
					// SwapTiles treats as plutonium combinations.
					if(type == Tile.TileType.Plutonium){
						List<GameObject> holdPlutonium = new List<GameObject>();
						if(x + 1 < 9){
							if(_tiles[x + 1, y] != null){
								if(_clearTiles[x+1, y] == null)
									if(_minerCases[x+1, y] == null)
										if(_tiles[x+1, y].GetComponent<Tile>().tileType == Tile.TileType.TNT || _tiles[x+1,y].GetComponent<Tile>().upgradeType == Tile.UpgradeType.Advanced)
											holdPlutonium.Add(_tiles[x + 1, y]);
							}
						}
						if(x - 1 > -1){
							if(_tiles[x - 1, y] != null){	
								if(_clearTiles[x-1, y] == null)
									if(_minerCases[x-1, y] == null)
										if(_tiles[x-1, y].GetComponent<Tile>().tileType == Tile.TileType.TNT || _tiles[x-1,y].GetComponent<Tile>().upgradeType == Tile.UpgradeType.Advanced)
											holdPlutonium.Add(_tiles[x - 1, y]);
							}
						}
						if(y + 1 < 9){
							if(_tiles[x, y + 1] != null){
								if(_clearTiles[x, y+1] == null)
									if(_minerCases[x, y+1] == null)
										if(_tiles[x, y+1].GetComponent<Tile>().tileType == Tile.TileType.TNT || _tiles[x,y+1].GetComponent<Tile>().upgradeType == Tile.UpgradeType.Advanced)
											holdPlutonium.Add(_tiles[x, y + 1]);
							}
						}
						if(y - 1 > -1){
							if(_tiles[x, y - 1] != null){
								if(_clearTiles[x, y-1] == null)
									if(_minerCases[x, y-1] == null)
										if(_tiles[x, y-1].GetComponent<Tile>().tileType == Tile.TileType.TNT || _tiles[x,y-1].GetComponent<Tile>().upgradeType == Tile.UpgradeType.Advanced)
											holdPlutonium.Add(_tiles[x, y - 1]);
							}
						}
						if(holdPlutonium.Count > 0){
							hints++;
							if(show){
								hintTiles.Add(_tiles[x,y]);
								int myRand = Random.Range(0, holdPlutonium.Count);
								hintPair.Add(holdPlutonium[myRand]);
								hintPriority.Add(1);
							}
						}
						continue;
					}
					// Blockers, opals and miners cannot start a plain match, so they are skipped.
					if(type == Tile.TileType.Dirt || type == Tile.TileType.Coal || type == Tile.TileType.Invisible || type == Tile.TileType.Opal || type == Tile.TileType.Miner)
						continue;

					//horizontal +2
					Tile.TileType pairType = Tile.TileType.Invisible;
					// Two in a row leftward with a movable third cell (x-2, y): a same-type tile
					// above, below or beyond that cell can be swapped in to make three. The target
					// cell becomes the pair.
					if(x > 1){
						if(_tiles[x-1,y] != null){
							if(_tiles[x-1,y].GetComponent<Tile>().tileType == type){
								if(x-2 > -1){
									if(_tiles[x-2,y] != null){
										pairType = _tiles[x-2,y].GetComponent<Tile>().tileType;
										if(pairType != Tile.TileType.Dirt && pairType != Tile.TileType.Coal && pairType != Tile.TileType.Invisible && pairType != Tile.TileType.Miner){
											if(y+1 < 9){
												if(_tiles[x-2,y+1] != null){
													if(_tiles[x-2,y+1].GetComponent<Tile>().tileType == type){
														hints++;
														if(show){
															hintTiles.Add(_tiles[x-2,y+1]);
															hintPair.Add(_tiles[x-2,y]);
															hintPriority.Add(0);
														}
													}
												}
											}
											if(y-1 > -1){
												if(_tiles[x-2,y-1] != null){
													if(_tiles[x-2,y-1].GetComponent<Tile>().tileType == type){
														hints++;
														if(show){
															hintTiles.Add(_tiles[x-2,y-1]);
															hintPair.Add(_tiles[x-2,y]);
															hintPriority.Add(0);
														}
													}
												}
											}
											if(x-3 > -1){
												if(_tiles[x-3,y] != null){
													if(_tiles[x-3,y].GetComponent<Tile>().tileType == type){
														hints++;
														if(show){
															hintTiles.Add(_tiles[x-3,y]);
															hintPair.Add(_tiles[x-2,y]);
															hintPriority.Add(0);
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
					// The same test mirrored to the right of (x, y).
					if(x < 7){
						if(_tiles[x+1,y] != null){
							if(_tiles[x+1,y].GetComponent<Tile>().tileType == type){
								if(x+2 < 9){
									if(_tiles[x+2,y] != null){
										pairType = _tiles[x+2,y].GetComponent<Tile>().tileType;
										if(pairType != Tile.TileType.Dirt && pairType != Tile.TileType.Coal && pairType != Tile.TileType.Invisible && pairType != Tile.TileType.Miner){
											if(y+1 < 9){
												if(_tiles[x+2,y+1] != null){		
													if(_tiles[x+2,y+1].GetComponent<Tile>().tileType == type){
														hints++;
														if(show){
															hintTiles.Add(_tiles[x+2,y+1]);
															hintPair.Add(_tiles[x+2,y]);
															hintPriority.Add(0);
														}
													}
												}
											}
											if(y-1 > -1){
												if(_tiles[x+2,y-1] != null){
													if(_tiles[x+2,y-1].GetComponent<Tile>().tileType == type){
														hints++;
														if(show){
															hintTiles.Add(_tiles[x+2,y-1]);
															hintPair.Add(_tiles[x+2,y]);
															hintPriority.Add(0);
														}
													}
												}
											}
											if(x+3 < 9){
												if(_tiles[x+3,y] != null){
													if(_tiles[x+3,y].GetComponent<Tile>().tileType == type){
														hints++;
														if(show){
															hintTiles.Add(_tiles[x+3,y]);
															hintPair.Add(_tiles[x+2,y]);
															hintPriority.Add(0);
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
					//vertical +2
					if(y < 7){
						// The same test for a vertical pair going upward.
						if(_tiles[x,y+1] != null){
							if(_tiles[x,y+1].GetComponent<Tile>().tileType == type){
								if(y+2 < 9){
									if(_tiles[x,y+2] != null){
										pairType = _tiles[x,y+2].GetComponent<Tile>().tileType;
										if(pairType != Tile.TileType.Dirt && pairType != Tile.TileType.Coal && pairType != Tile.TileType.Invisible && pairType != Tile.TileType.Miner){
											if(x+1 < 9){
												if(_tiles[x+1,y+2] != null){
													if(_tiles[x+1,y+2].GetComponent<Tile>().tileType == type){
														hints++;
														if(show){
															hintTiles.Add(_tiles[x+1,y+2]);
															hintPair.Add(_tiles[x,y+2]);
															hintPriority.Add(0);
														}
													}
												}
											}
											if(x-1 > -1){
												if(_tiles[x-1,y+2] != null){
													if(_tiles[x-1,y+2].GetComponent<Tile>().tileType == type){
														hints++;
														if(show){
															hintTiles.Add(_tiles[x-1,y+2]);
															hintPair.Add(_tiles[x,y+2]);
															hintPriority.Add(0);
														}
													}
												}
											}
											if(y+3 < 9){
												if(_tiles[x,y+3] != null){
													if(_tiles[x,y+3].GetComponent<Tile>().tileType == type){
														hints++;
														if(show){
															hintTiles.Add(_tiles[x,y+3]);
															hintPair.Add(_tiles[x,y+2]);
															hintPriority.Add(0);
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
					// The same test for a vertical pair going downward.
					if(y > 1){
						if(_tiles[x,y-1] != null){
							if(_tiles[x,y-1].GetComponent<Tile>().tileType == type){
								if(y-2 > -1){
									if(_tiles[x,y-2] != null){
										pairType = _tiles[x,y-2].GetComponent<Tile>().tileType;
										if(pairType != Tile.TileType.Dirt && pairType != Tile.TileType.Coal && pairType != Tile.TileType.Invisible && pairType != Tile.TileType.Miner){
											if(x+1 < 9){
												if(_tiles[x+1,y-2] != null){
													if(_tiles[x+1,y-2].GetComponent<Tile>().tileType == type){
														hints++;
														if(show){
															hintTiles.Add(_tiles[x+1,y-2]);
															hintPair.Add(_tiles[x,y-2]);
															hintPriority.Add(0);
														}
													}
												}
											}
											if(x-1 > -1){
												if(_tiles[x-1,y-2] != null){
													if(_tiles[x-1,y-2].GetComponent<Tile>().tileType == type){
														hints++;
														if(show){
															hintTiles.Add(_tiles[x-1,y-2]);
															hintPair.Add(_tiles[x,y-2]);
															hintPriority.Add(0);
														}
													}
												}
											}
											if(y-3 > -1){
												if(_tiles[x,y-3] != null){
													if(_tiles[x,y-3].GetComponent<Tile>().tileType == type){
														hints++;
														if(show){
															hintTiles.Add(_tiles[x,y-3]);
															hintPair.Add(_tiles[x,y-2]);
															hintPriority.Add(0);
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
					//square check
					if(y < 8 && y > 0){
						// (x, y) plus two same-type tiles at the diagonal corners to one side:
						// swapping into the middle side cell completes three in a line.
						if(x > 0){
							if(_tiles[x-1,y-1] != null){
								if(_tiles[x-1,y-1].GetComponent<Tile>().tileType == type){
									if(_tiles[x-1,y+1] != null){
										if(_tiles[x-1,y+1].GetComponent<Tile>().tileType == type){
											if(_tiles[x-1,y] != null){
												pairType = _tiles[x-1,y].GetComponent<Tile>().tileType;
												if(pairType != Tile.TileType.Dirt && pairType != Tile.TileType.Miner && pairType != Tile.TileType.Coal && pairType != Tile.TileType.Invisible){
													hints++;
													if(show){
														hintTiles.Add(_tiles[x,y]);
														hintPair.Add(_tiles[x-1,y]);
														hintPriority.Add(0);
													}
												}
											}
										}
									}
								}
							}
						}
						if(x < 8){
							if(_tiles[x+1,y-1] != null){
								if(_tiles[x+1,y-1].GetComponent<Tile>().tileType == type){
									if(_tiles[x+1,y+1] != null){
										if(_tiles[x+1,y+1].GetComponent<Tile>().tileType == type){
											if(_tiles[x+1,y] != null){
												pairType = _tiles[x+1,y].GetComponent<Tile>().tileType;
												if(pairType != Tile.TileType.Dirt && pairType != Tile.TileType.Miner && pairType != Tile.TileType.Coal && pairType != Tile.TileType.Invisible){
													hints++;
													if(show){
														hintTiles.Add(_tiles[x,y]);
														hintPair.Add(_tiles[x+1,y]);
														hintPriority.Add(0);
													}
												}
											}
										}
									}
								}
							}
						}
					}
					// The same test with the two matching tiles above or below, for a horizontal
					// line.
					if(x < 8 && x > 0){
						if(y < 8){
							if(_tiles[x-1,y+1] != null){
								if(_tiles[x-1,y+1].GetComponent<Tile>().tileType == type){
									if(_tiles[x+1,y+1] != null){
										if(_tiles[x+1,y+1].GetComponent<Tile>().tileType == type){
											if(_tiles[x,y+1] != null){
												pairType = _tiles[x,y+1].GetComponent<Tile>().tileType;
												if(pairType != Tile.TileType.Dirt && pairType != Tile.TileType.Miner && pairType != Tile.TileType.Coal && pairType != Tile.TileType.Invisible){
													hints++;
													if(show){
														hintTiles.Add(_tiles[x,y]);
														hintPair.Add(_tiles[x,y+1]);
														hintPriority.Add(0);
													}
												}
											}
										}
									}
								}
							}
						}
						if(y > 0){
							if(_tiles[x-1,y-1] != null){
								if(_tiles[x-1,y-1].GetComponent<Tile>().tileType == type){
									if(_tiles[x+1,y-1] != null){
										if(_tiles[x+1,y-1].GetComponent<Tile>().tileType == type){
											if(_tiles[x,y-1] != null){
												pairType = _tiles[x,y-1].GetComponent<Tile>().tileType;
												if(pairType != Tile.TileType.Dirt && pairType != Tile.TileType.Miner && pairType != Tile.TileType.Coal && pairType != Tile.TileType.Invisible){
													hints++;
													if(show){
														hintTiles.Add(_tiles[x,y]);
														hintPair.Add(_tiles[x,y-1]);
														hintPriority.Add(0);
													}
												}
											}
										}
									}
								}
							}
						}
					}
					// Swapping (x, y) into (x+1, y) would complete a 2×2 square with (x+2, y) and
					// the two tiles above or below them. The tile moved out of (x+1, y) must not
					// be a blocker.
					if(x < 7){
						if(_tiles[x+1,y] != null){
							pairType = _tiles[x+1,y].GetComponent<Tile>().tileType;
							if(pairType != Tile.TileType.Coal && pairType != Tile.TileType.Dirt && pairType != Tile.TileType.Invisible){
								if(_tiles[x+2,y] != null)
									if(_tiles[x+2,y].GetComponent<Tile>().tileType == type){
										if((y < 8 && _tiles[x+2,y+1] != null && _tiles[x+2,y+1].GetComponent<Tile>().tileType == type && _tiles[x+1,y+1] != null && _tiles[x+1,y+1].GetComponent<Tile>().tileType == type)
										   || (y > 0 && _tiles[x+2,y-1] != null && _tiles[x+2,y-1].GetComponent<Tile>().tileType == type && _tiles[x+1,y-1] != null && _tiles[x+1,y-1].GetComponent<Tile>().tileType == type)){
											hints++;
											if(show){
												hintTiles.Add(_tiles[x,y]);
												hintPair.Add(_tiles[x+1,y]);
												hintPriority.Add(0);
											}
										}
									}
							}
						}
					}
					// The same square completion going up the column.
					if(y < 7){
						if(_tiles[x,y+1] != null){
							pairType = _tiles[x,y+1].GetComponent<Tile>().tileType;
							if(pairType != Tile.TileType.Coal && pairType != Tile.TileType.Dirt && pairType != Tile.TileType.Invisible && pairType != Tile.TileType.Miner){
								if(_tiles[x,y+2] != null)
									if(_tiles[x,y+2].GetComponent<Tile>().tileType == type){
										if((x < 8 && _tiles[x+1,y+2] != null && _tiles[x+1,y+2].GetComponent<Tile>().tileType == type && _tiles[x+1,y+1] != null && _tiles[x+1,y+1].GetComponent<Tile>().tileType == type)
										   || (x > 0 && _tiles[x-1,y+2] != null && _tiles[x-1,y+2].GetComponent<Tile>().tileType == type && _tiles[x-1,y+1] != null && _tiles[x-1,y+1].GetComponent<Tile>().tileType == type)){
											hints++;
											if(show){
												hintTiles.Add(_tiles[x,y]);
												hintPair.Add(_tiles[x,y+1]);
												hintPriority.Add(0);
											}
										}
									}
							}
						}
					}
					// The same square completion to the left.
					if(x > 1){
						if(_tiles[x-1,y] != null){
							pairType = _tiles[x-1,y].GetComponent<Tile>().tileType;
							if(pairType != Tile.TileType.Coal && pairType != Tile.TileType.Dirt && pairType != Tile.TileType.Invisible && pairType != Tile.TileType.Miner){
								if(_tiles[x-2,y] != null)
									if(_tiles[x-2,y].GetComponent<Tile>().tileType == type){
										if((y > 0 && _tiles[x-2,y-1] != null && _tiles[x-2,y-1].GetComponent<Tile>().tileType == type && _tiles[x-1,y-1] != null && _tiles[x-1,y-1].GetComponent<Tile>().tileType == type)
										   || (y < 8 && _tiles[x-2,y+1] != null && _tiles[x-2,y+1].GetComponent<Tile>().tileType == type && _tiles[x-1,y+1] != null && _tiles[x-1,y+1].GetComponent<Tile>().tileType == type)){
											hints++;
											if(show){
												hintTiles.Add(_tiles[x,y]);
												hintPair.Add(_tiles[x-1,y]);
												hintPriority.Add(0);
											}
										}
									}
							}
						}
					}
					// The same square completion down the column.
					if(y > 1){
						if(_tiles[x,y-1] != null){
							pairType = _tiles[x,y-1].GetComponent<Tile>().tileType;
							if(pairType != Tile.TileType.Coal && pairType != Tile.TileType.Dirt && pairType != Tile.TileType.Invisible && pairType != Tile.TileType.Miner){
								if(_tiles[x,y-2] != null)
									if(_tiles[x,y-2].GetComponent<Tile>().tileType == type){
										if((x < 8 && _tiles[x+1,y-2] != null && _tiles[x+1,y-2].GetComponent<Tile>().tileType == type && _tiles[x+1,y-1] != null && _tiles[x+1,y-1].GetComponent<Tile>().tileType == type)
										   || (x > 0 && _tiles[x-1,y-2] != null && _tiles[x-1,y-2].GetComponent<Tile>().tileType == type && _tiles[x-1,y-1] != null && _tiles[x-1,y-1].GetComponent<Tile>().tileType == type)){
											hints++;
											if(show){
												hintTiles.Add(_tiles[x,y]);
												hintPair.Add(_tiles[x,y-1]);
												hintPriority.Add(0);
											}
										}
									}
							}
						}
					}
				}
			}
		}
		// hasPlainMove is true when at least one normal match exists. Then the picked hint avoids
		// bonus swaps, so players are shown plain moves first.
		bool hasPlainMove = false;
		// For players only, swaps involving TNT, a truck, or plutonium with an advanced partner
		// are retagged as bonus swaps. hasPlainMove stays false for the AI, so its pick below is
		// uniform.
		if(hints > 0){
			if(!isAI){
				for(int i = 0; i < hintTiles.Count; i++){
					if(hintTiles[i] != null){
						Tile.TileType hintType = hintPair[i].GetComponent<Tile>().tileType;
						if(hintType == Tile.TileType.TNT || hintType == Tile.TileType.Survey || (hintType == Tile.TileType.Plutonium && hintTiles[i].GetComponent<Tile>().upgradeType == Tile.UpgradeType.Advanced))
							hintPriority[i] = 1;
						if(hintPriority[i] == 0)
							hasPlainMove = true;
					}
				}
			}
			// Walks backward so that RemoveAt does not shift entries not yet checked. Hints
			// touching an overlay or a miner case are removed, and hints whose positions fall off
			// the board are left in place.
			for(int i = hintTiles.Count-1; i >= 0; i--){
				if(hintTiles[i] != null)
					if(hintPair[i] != null){
						int tileX = (int)hintTiles[i].transform.position.x;
						int tileY = (int)hintTiles[i].transform.position.y;
						int pairX = (int)hintPair[i].transform.position.x;
						int pairY = (int)hintPair[i].transform.position.y;
						
						//Remove any hints with issues
						if(tileX > 8 || tileX < 0 || tileY > 8 || tileY < 0 || pairX > 8 || pairX < 0 || pairY > 8 || pairY < 0)
							continue;
						// Each removed entry also lowers the count, so a board whose only moves
						// are blocked returns 0 and gets shuffled.
						if(_clearTiles[tileX, tileY] != null || _clearTiles[pairX, pairY] != null || _minerCases[tileX, tileY] != null || _minerCases[pairX, pairY] != null){
							hintPair.RemoveAt(i);
							hintTiles.RemoveAt(i);
							hintPriority.RemoveAt(i);
							hints--;
						}
					}
			}
		}
		if(!hasPlainMove && show && !isAI){
			Debug.Log("Only bonus matches exist");
		}

		// No move left: the board shuffles, but only in a live non-tutorial game with input open.
		if(hints == 0){
			if(inGame){
				if(!isTutorial){
					if(canInput){
						Debug.Log ("Shuffling from hint system");
						StartCoroutine("ShuffleBoard");
					}
				}
			}
		}
		else if(hints > 0){
			if(show){
				// A random entry is picked; while plain entries remain, bonus entries are redrawn
				// so players see plain moves first.
				int rand = Random.Range(0, hintTiles.Count);
				// This loop ends only while an entry of priority 0 is left; the removals above can
				// take away every plain hint.
				if(hasPlainMove && hintPriority.Contains(0))
					while(hintPriority[rand] == 1)
						rand = Random.Range(0, hintTiles.Count);
				hintObject = hintTiles[rand];
				pairObject = hintPair[rand];
				StartCoroutine("HintDelay");
			}
		}

		return hints;
	}

	void AI(){
		// Recomputes the hints and swaps the chosen hint pair, or shuffles when no move exists.
		int checkHint = CheckHint(true);
		if(CheckHint(true) > 0){
			Vector2 tileA = new Vector2(hintObject.transform.position.x, hintObject.transform.position.y);
			Vector2 tileB = new Vector2(pairObject.transform.position.x, pairObject.transform.position.y);
			StartCoroutine(SwapTiles(tileA, tileB));
		}
		else{
			if(inGame){
				Debug.Log ("Shuffling because AI");
				StartCoroutine("ShuffleBoard");
			}
		}
	}

	/// <summary>
	/// DumbAI picks a random valid tile and one random neighbour; a pair that fails makes the
	/// loop try again.
	/// </summary>
	IEnumerator DumbAI(){
		// The flag lets only one pending AI move run at a time. It is cleared just before the swap
		// starts.
		if(!isBeingDumb){
			isBeingDumb = true;
			yield return new WaitForSeconds(1.0f);
			bool validTileA = false;
			bool validTileB = false;
			Vector2 aPos = new Vector2(0,0);
			Vector2 bPos = new Vector2(0,0);

			// Rejection sampling: a random free tile and one random orthogonal neighbour, both not
			// blockers, overlays or cases. It repeats until both are valid.
			while(!validTileA || !validTileB){
				validTileA = false;
				validTileB = false;
				int randomX = Random.Range(0,9);
				int randomY = Random.Range(0,9);
				if(_tiles[randomX, randomY] != null){
					Tile.TileType typeA = _tiles[randomX, randomY].GetComponent<Tile>().tileType;
					Tile.UpgradeType upgradeA = _tiles[randomX, randomY].GetComponent<Tile>().upgradeType;
					if(typeA != Tile.TileType.Invisible && typeA != Tile.TileType.Coal && typeA != Tile.TileType.Dirt && typeA != Tile.TileType.Miner)
						if(_clearTiles[randomX,randomY] == null)
							if(_minerCases[randomX,randomY] == null){
								validTileA = true;
								aPos = new Vector2(randomX, randomY);
							}
					if(validTileA){
						// Direction 0–3 maps to right, left, up and down.
						int dir = Random.Range(0,4);
						int xDir = 0;
						int yDir = 0;
						switch (dir) {
							case 0:
								xDir = 1;
								yDir = 0;
								break;
							case 1:
								xDir = -1;
								yDir = 0;
								break;
							case 2:
								xDir = 0;
								yDir = 1;
								break;
							case 3:
								xDir = 0;
								yDir = -1;
								break;
						}
						xDir += randomX;
						yDir += randomY;
						if(xDir < 9 && xDir > -1 && yDir > -1 && yDir < 9)
							if(_tiles[xDir, yDir] != null){
								Tile.TileType typeB = _tiles[xDir, yDir].GetComponent<Tile>().tileType;
								Tile.UpgradeType upgradeB = _tiles[xDir, yDir].GetComponent<Tile>().upgradeType;
								if(typeB != Tile.TileType.Invisible && typeB != Tile.TileType.Coal && typeB != Tile.TileType.Dirt && typeB != Tile.TileType.Miner)
									if(_clearTiles[xDir,yDir] == null)
										if(_minerCases[xDir,yDir] == null){
											validTileB = true;
											bPos = new Vector2(xDir, yDir);
										}
							}
					}
				}
			}

			// The pair may not match; SwapTiles then swaps it back and starts DumbAI again.
			if(validTileA && validTileB){
				isBeingDumb = false;
				StartCoroutine(SwapTiles(aPos, bPos));
			}
			else{
				Debug.Log("WHAT");
			}
		}
	}

	IEnumerator HintDelay(){
		
		// AI games never show hints.
		if(isAI){
			yield break;
		}
		// With no hint chosen yet, the hints are recomputed, which picks one and restarts this
		// coroutine.
		if(hintObject == null){
			Debug.Log("Calling from 1");
			CheckHint(true);
		}
		else{
			// Every three seconds, while showHint holds, particles are spawned on both hint tiles;
			// the coroutine then restarts itself.
			yield return new WaitForSeconds(3.0f);
			if(showHint){
				if(hintParticles != null && hintObject != null && pairObject != null){
					Instantiate(hintParticles, hintObject.transform.position, Quaternion.identity);
					Instantiate(hintParticles, pairObject.transform.position, Quaternion.identity);
				}
				StartCoroutine("HintDelay");
			}
		}
	}
	
	IEnumerator CheckEmpty(){
		// Slides tiles diagonally into gaps that nothing can fill from straight above, then either
		// drops again or moves on to match checking.
		bool hasBelow = false;
		
		// Any slide clears canClear, so the board settles again before matching.
		bool canClear = true;
		for(int x = 0; x < 9; x++){
			for(int y = 0; y < 9; y++){
				// A free tile moves down-left when that cell is empty and playable, and a blocker
				// sits anywhere in the left column from this row upward, so nothing can fall
				// straight into the gap.
				if(x-1 > -1)
					if(y-1 > -1)
						if(_tiles[x,y] != null)
							if(_clearTiles[x,y] == null)
								if(_minerCases[x,y] == null)
									if(_tiles[x-1,y-1] == null)
										if(_tiles[x,y].GetComponent<Tile>().tileType != Tile.TileType.Dirt)
											if(_tiles[x,y].GetComponent<Tile>().tileType != Tile.TileType.Coal)
												if(_tiles[x,y].GetComponent<Tile>().tileType != Tile.TileType.Invisible)
													if(_tiles[x,y].GetComponent<Tile>().tileType != Tile.TileType.Miner)
														if(_void[x-1, y-1] != null){
															int tempX = x;
															int tempY = y;
															hasBelow = false;
															// hasBelow is true when the landing cell rests on a
															// tile or on the bottom row. It is passed as the
															// landing animation flag.
															if(tempY-2 > -1)
																if(_tiles[tempX-1,tempY-2] != null)
																	hasBelow = true;													
															if(tempY-2 < 0)
																hasBelow = true;
															bool hasAboveL = false;
															for(int i = y; i < 9; i++)
																if(_tiles[x-1, i] != null){
																	Tile.TileType lType = _tiles[x-1, i].GetComponent<Tile>().tileType;
																	if(lType == Tile.TileType.Dirt || lType == Tile.TileType.Coal ||
																		lType == Tile.TileType.Invisible || lType == Tile.TileType.Miner ||
																		_clearTiles[x-1, i] != null || _minerCases[x-1, i] != null){
																		hasAboveL = true;	
																	}
																}
															if(hasAboveL){
																if(!_tiles[x,y].GetComponent<Tile>().isMoving){
																	_tiles[x,y].GetComponent<Tile>().SetMovement(new Vector3(tempX-1, tempY-1, 0), tileSpeed, hasBelow);
																	if(!isMultiplayer){
																		ac.MoveTile(x, y, tempX-1, tempY-1);
																	}
																	_tiles[tempX-1,tempY-1] = _tiles[x,y];
																	_tiles[x,y] = null;
																	// Setting y to 8 ends this column's scan after one
																	// slide; the next drop pass handles the rest.
																	y = 8;
																}
																canClear = false;
															}
														}
				// The mirror case: sliding down-right into a gap shadowed by a blocker in the
				// right column.
				if(x+1 < 9)
					if(y-1 > -1)
						if(_tiles[x,y] != null)
							if(_clearTiles[x,y] == null)
								if(_minerCases[x,y] == null)
									if(_tiles[x+1,y-1] == null)
										if(_tiles[x,y].GetComponent<Tile>().tileType != Tile.TileType.Dirt)
											if(_tiles[x,y].GetComponent<Tile>().tileType != Tile.TileType.Coal)
												if(_tiles[x,y].GetComponent<Tile>().tileType != Tile.TileType.Invisible)
													if(_tiles[x,y].GetComponent<Tile>().tileType != Tile.TileType.Miner)
														if(_void[x+1, y-1] != null) {
															int tempX = x;
															int tempY = y;
															hasBelow = false;
															if(tempY-2 > -1)
																if(_tiles[tempX+1,tempY-2] != null)
																	hasBelow = true;													
															if(tempY-2 < 0)
																hasBelow = true;
															bool hasAboveR = false;
															for(int i = y; i < 9; i++)
																if(_tiles[x+1, i] != null){
																	Tile.TileType rType = _tiles[x+1, i].GetComponent<Tile>().tileType;
																	if(rType == Tile.TileType.Dirt || rType == Tile.TileType.Coal ||
																		rType == Tile.TileType.Invisible || rType == Tile.TileType.Miner ||
																		_clearTiles[x+1, i] != null || _minerCases[x+1, i] != null){
																		hasAboveR = true;
																	}
																}
															if(hasAboveR){
																if(!_tiles[x,y].GetComponent<Tile>().isMoving){
																	_tiles[x,y].GetComponent<Tile>().SetMovement(new Vector3(tempX+1, tempY-1, 0), tileSpeed, hasBelow);
																	if(!isMultiplayer){
																		ac.MoveTile(x, y, tempX+1, tempY-1);
																	}
																	_tiles[tempX+1,tempY-1] = _tiles[x,y];
																	_tiles[x,y] = null;
																	y = 8;
																}
																canClear = false;
															}
														}

			}
		}
		// Any slide means the new gaps must be filled, so the drop runs again with its guard
		// cleared.
		if(!canClear){
			isDropping = false;
			StartCoroutine("DropTiles", false);
			yield break;
		}
		// Nothing slid, so after the extra pause that drills ask for, the board is handed to
		// CheckMoving.
		if(canClear){
			if(secondCall){
				yield return new WaitForSeconds(0.3f);
				secondCall = false;
			}
			isDropping = false;
			StartCoroutine("CheckMoving");
		}
	}
	
	IEnumerator CheckMoving(){

		// A running drill or pop ends in its own drop, so this check stops without doing anything.
		if(clearCount > 0 || poppingRandom)
			yield break;

		// Polls every half second until no tile is moving, then tests the board.
		if(movingCount > 0){
			yield return new WaitForSeconds(0.5f);
			StartCoroutine("CheckMoving");
		}
		else{
			// A landed opal leaves the board and triggers a new drop before any match test.
			// Otherwise ClearScreen runs the next pass.
			if(CheckOpal()){
				StartCoroutine("DropTiles", false);
			}
			else{
				if(!isMultiplayer){
					ac.AddWait();
				}
				ClearScreen();
			}
		}
	}
	
	void ClearTemp(){
		// Empties the match snapshot.
		for(int y = 0; y < 9; y++){
			for(int x = 0; x < 9; x++){
				_tempTiles[x,y] = null;
			}
		}
	}

	bool CheckOpal(){
		// Tests only the lowest occupied cell of each column; the break stops after it. An opal
		// there is sent to y -1, where RefreshList no longer sees it, and counts toward the drop
		// target.
		bool found = false;
		for(int x = 0; x < 9; x++){
			for(int y = 0; y < 9; y++){
				if(_tiles[x,y] != null){
					if(_tiles[x,y].GetComponent<Tile>().tileType == Tile.TileType.Opal){
						_tiles[x,y].GetComponent<Tile>().SetMovement(new Vector3(x, (-1), 0), tileSpeed, false);
						_tiles[x,y] = null;
						found = true;
						audioManager.PlaySFX(42, true);
						opalDropped++;
						statController.totalOpalDrop++;
						StartCoroutine(AddScore(opalPoints));
						gameManager.CheckTargetTile("drop");
					}
					// Only the bottom tile of a column is tested, so an opal sitting higher waits
					// until the tiles under it are cleared.
					break;
				}
			}
		}
		return found;
	}
	
	/// <summary>
	/// Count of running ClearRow and ClearColumn coroutines. The last one to finish starts the
	/// drop, and drops and CheckMoving stop early while it is above zero.
	/// </summary>
	int clearCount;
	
	//ClearRow(Y)
	IEnumerator ClearRow(int y){
		// Sweeps a drill along row y, hitting one cell every 0.1 seconds. A full row takes about
		// 0.9 seconds plus a 0.2-second tail.
		clearCount++;
		statController.totalDrill++;
		for(int x = 0; x < 9; x++){
			if(!isMultiplayer){
				ac.FlashTile(x, y);
			}
		}
		// The drill is created after the flashes, at the end of the frame.
		yield return new WaitForEndOfFrame();
		Transform d = Instantiate(drill) as Transform;
		d.parent = GameObject.FindGameObjectWithTag("Level").transform;
		// The drill sound plays unless the game is over and a pop or bonus clear is running at the
		// same time.
		if(!gameOver || (!poppingRandom && !clearingBonus))
			audioManager.PlaySFX(33, true, 1);

		//Animate
		if(rowDir == 0){
			// Left-to-right sweep: dirt and coal are downgraded, miners get a case hit, and
			// everything else visible is destroyed.
			rowDir = 1;
			d.GetComponent<Drill>().SetMovement(new Vector3(-1, y, 0), new Vector3(9, y, 0));
			for(int x = 0; x < 9; x++){
				if(_tiles[x, y] != null)
					if(_tiles[x,y].GetComponent<Tile>().tileType != Tile.TileType.Invisible){
						Tile.TileType type = _tiles[x, y].GetComponent<Tile>().tileType;
						if(type == Tile.TileType.Dirt || type == Tile.TileType.Coal){
							DowngradeBlocking(x, y);
						}
						else if(type == Tile.TileType.Miner){
							HitMiner(x, y);
						}
						else{
							DestroyTile(x, y, true);
						}
					}
				yield return new WaitForSeconds(.1f);
			}
		}
		else{
			// Right-to-left sweep: miners get a case hit and other visible tiles go to
			// DestroyTile, which downgrades dirt and coal itself.
			rowDir = 0;
			d.GetComponent<Drill>().SetMovement (new Vector3(9, y, 0), new Vector3(-1, y, 0));
			for(int x = 8; x > -1; x--){
				if(_tiles[x, y] != null)
					if(_tiles[x,y].GetComponent<Tile>().tileType == Tile.TileType.Miner){
						HitMiner(x, y);
					}
					else if(_tiles[x,y].GetComponent<Tile>().tileType != Tile.TileType.Invisible){
						DestroyTile(x, y, true);
					}
				yield return new WaitForSeconds(.1f);
			}
		}
		yield return new WaitForSeconds(.2f);
		// Only the last drill to finish starts the drop, and not during pops or TNT, which restart
		// it themselves.
		clearCount--;
		if(clearCount == 0)
			if(!poppingRandom)
				if(!explodingTNT)
					StartCoroutine("DropTiles", true);
		
	}
	
	void HitMiner(int x, int y){
		// Scans every case for one at (x, y). A case that DowngradeCase reports broken reveals a
		// letter when it was hiding one; otherwise its tile and case are removed.
		foreach(GameObject obj in _minerCases){
			if(obj != null){
				int caseX = (int)obj.transform.position.x;
				int caseY = (int)obj.transform.position.y;
				if(x == caseX && y == caseY){
					if(obj.GetComponent<MinerCase>().DowngradeCase()){
						statController.totalMinerCases++;
						if(_hiddenMiner.Contains(obj)){
							// The count goes up before the cast, so the first revealed letter has
							// value 1, the second 2, and so on.
							currentMiner++;
							_tiles[caseX, caseY].GetComponent<Tile>().ShowMinerLetter((Tile.MinerLetter)currentMiner);
							gameManager.CheckTargetTile("miner");
							StartCoroutine(AddScore(minerPoints));
							_hiddenMiner.Remove(obj);
							audioManager.PlaySFX(40, true);
						}
						else{
							audioManager.PlaySFX(41, true);
							StartCoroutine(AddScore(minerCasePoints));
							RemoveTile(_tiles[caseX, caseY]);
							Destroy(obj);
						}
					}
					else{
						audioManager.PlaySFX(39, true);
					}
				}
			}
		}
	}

	void FindMiner(){
		// Rebuilds the case map from tagged objects; a second case on the same cell is ignored.
		currentMiner = 0;
		//Find all the miner tiles
		for(int x = 0; x < 9; x++){
			for(int y = 0; y < 9; y++){
				_minerCases[x,y] = null;
			}
		}
		GameObject[] tiles = GameObject.FindGameObjectsWithTag("MinerCase");
		foreach(GameObject tile in tiles){
			if(_minerCases[(int)tile.transform.position.x, (int)tile.transform.position.y] == null){
				_minerCases[(int)tile.transform.position.x, (int)tile.transform.position.y] = tile;
			}
		}
		
		//Add all the miner tiles to the hidden list
		if(tiles.Length == 5){
			// With exactly five cases, every case hides a letter. With more, five distinct cases
			// are drawn at random and the rest are plain cases.
			foreach(GameObject tile in tiles){
				_hiddenMiner.Add(tile);
			}
		}
		else{
			for(int x = 0; x < 5; x++){
				int rand = Random.Range(0, tiles.Length);
				while(_hiddenMiner.Contains(tiles[rand])){
					rand = Random.Range(0, tiles.Length);
				}
				_hiddenMiner.Add(tiles[rand]);
			}
		}
	}
	
	//ClearColumn(X)
	IEnumerator ClearColumn(int x){
		// Sweeps a drill down column x. It works like ClearRow, but the forward sweep leaves opals
		// in place so they can still fall.
		clearCount++;
		statController.totalDrill++;
		for(int y = 0; y < 9; y++){
			if(!isMultiplayer){
				ac.FlashTile(x, y);
			}
		}
		yield return new WaitForEndOfFrame();
		Transform d = Instantiate(drill) as Transform;
		d.parent = GameObject.FindGameObjectWithTag("Level").transform;
		if(!gameOver || (!poppingRandom && !clearingBonus))
			audioManager.PlaySFX(33, true, 1);
		
		//Animate
		if(colDir == 0){
			colDir = 1;
			d.GetComponent<Drill>().SetMovement(new Vector3(x, -1, 0), new Vector3(x, 9, 0));
			for(int y = 0; y < 9; y++){
				if(_tiles[x, y] != null)
					if(_tiles[x,y].GetComponent<Tile>().tileType != Tile.TileType.Invisible){
						//Downgrade
						Tile.TileType type = _tiles[x, y].GetComponent<Tile>().tileType;
						if(type == Tile.TileType.Dirt || type == Tile.TileType.Coal){
							DowngradeBlocking(x, y);
						}
						else if(type == Tile.TileType.Miner){
							HitMiner(x, y);
						}
						else if(type != Tile.TileType.Opal){
							// Opals survive the upward sweep; the downward sweep passes them to
							// DestroyTile, which also refuses to destroy them.
							DestroyTile(x, y, true);
						}
					}
				yield return new WaitForSeconds(.1f);
			}
		}
		else{
			// Downward sweep: miners get a case hit and other visible tiles go to DestroyTile.
			colDir = 0;
			d.GetComponent<Drill>().SetMovement(new Vector3(x, 9, 0), new Vector3(x, -1, 0));
			for(int y = 8; y > -1; y--){
				if(_tiles[x, y] != null)
					if(_tiles[x,y].GetComponent<Tile>().tileType == Tile.TileType.Miner){
						HitMiner(x, y);
					}
					else if(_tiles[x,y].GetComponent<Tile>().tileType != Tile.TileType.Invisible){
						DestroyTile(x, y, true);
					}
				yield return new WaitForSeconds(.1f);
			}
		}
		yield return new WaitForSeconds(.2f);
		clearCount--;
		if(clearCount == 0)
			if(!poppingRandom)
				if(!explodingTNT)
					StartCoroutine("DropTiles", true);
	}
	
	bool CheckClear(int x, int y){
		// Breaks the overlay at (x, y), if any, and hits a miner case there. It returns true only
		// when an overlay was removed, which DestroyTile rewards with clearPoints.
		bool haveClear = false;
		// The overlay map is rebuilt first, so an overlay just created by DowngradeBlocking is
		// seen.
		RefreshClear();
		if(_clearTiles[x, y] != null){
			// The break effect and statistics are chosen from the overlay object's name. The
			// overlay is destroyed and counts toward the blocking target either way.
			if(_clearTiles[x, y].name.Contains("Dirt")){
				audioManager.PlaySFX(36, false);
				Instantiate(dirtBreak2, _clearTiles[x, y].transform.position, Quaternion.identity);
				statController.totalDirtClear++;
			}
			if(_clearTiles[x, y].name.Contains("Coal")){
				audioManager.PlaySFX(38, false);
				Instantiate(coalBreak2, _clearTiles[x, y].transform.position, Quaternion.identity);
				statController.totalCoalClear++;
			}
			Destroy(_clearTiles[x,y]);
			gameManager.CheckTargetTile("blocking");
			//Save clear
			if(!isMultiplayer){
				ac.HideClear(x, y);
			}
			haveClear = true;
		}
		// A case on this cell is hit even when there was no overlay.
		if(_minerCases[x, y]!= null){
			HitMiner(x, y);
		}
		return haveClear;
	}
	
	//Check for walls to clear
	void CheckBlocker(int x, int y){
		// Downgrades blockers next to a cleared tile. An empty cell or a dirt or coal centre does
		// nothing.
		if(_tiles[x, y] == null)
			return;
		if(_tiles[x, y].GetComponent<Tile>().tileType == Tile.TileType.Dirt || _tiles[x, y].GetComponent<Tile>().tileType == Tile.TileType.Coal)
			return;
		for(int newX = x-1; newX <= x+1; newX++){
			for(int newY = y-1; newY <= y+1; newY++){
				if(newX > -1 && newX < 9 && newY > -1 && newY < 9){
					// Only the four orthogonal neighbours are checked; diagonals never count.
					if((newX == x+1 || newX == x-1) && newY == y || (newY == y-1 || newY == y+1) && newX == x){
						if(_tiles[newX, newY] != null){
							Tile.TileType nType = _tiles[x, y].GetComponent<Tile>().tileType;
							Tile.TileType cType = _tiles[newX, newY].GetComponent<Tile>().tileType;
							// Dirt breaks only next to a gold, silver, copper or plutonium centre,
							// and coal only next to a diamond, sapphire, topaz or plutonium
							// centre. Example: gold at (4,4) downgrades dirt at (4,5) but not coal
							// at (3,4).
							if((cType == Tile.TileType.Dirt && (nType == Tile.TileType.Gold || nType == Tile.TileType.Silver || nType == Tile.TileType.Copper || nType == Tile.TileType.Plutonium))
							   || (cType == Tile.TileType.Coal && (nType == Tile.TileType.Diamond || nType == Tile.TileType.Sapphire || nType == Tile.TileType.Topaz || nType == Tile.TileType.Plutonium))){
								string type = string.Empty;
								if(cType == Tile.TileType.Dirt)
									type = "dirt";
								else
									type = "coal";
								if(cType == Tile.TileType.Dirt || cType == Tile.TileType.Coal)
									DowngradeBlocking(newX, newY);
							}
						}
					}
				}
			}
		}
	}
	
	//Survey Bonus
	IEnumerator Survey(GameObject tile, bool isBouncing, GameObject delTile){
		// Runs a truck: tile is the target and delTile is the truck. All tiles of the target's
		// type, or in plutonium mode its whole ore or gem family, are marked, shaken, then
		// destroyed.
		StartCoroutine(AddScore(surveyPoints));
		// Marks the survey as running, so Update's watchdog and the drop chain leave it alone.
		runningSurvey = true;
		errorCount = 0;
		bool upgradeTiles = false;
		bool mega = false;
		// The truck itself is destroyed with the others. A pending plutonium truck flag is
		// consumed here, so it works on the whole family only once.
		if(delTile != null){
			AddToDestroyer((int)delTile.transform.position.x, (int)delTile.transform.position.y);
			if(truckPlutonium){
				mega = true;
				truckPlutonium = false;
				audioManager.PlaySFX(34, true, 7);
			}
		}
		// An advanced target makes each collected tile call PickRandomAdvance and get advance
		// particles, outside miner cases, before it is destroyed.
		if(tile.GetComponent<Tile>().upgradeType == Tile.UpgradeType.Advanced){
			upgradeTiles = true;
			statController.totalShinyTruck++;
		}
		statController.totalTruck++;
		statController.singleGameTruck++;
		audioManager.PlaySFX(30, true);
		string type = string.Empty;
		
		// In plutonium mode the target's family is set: ore for gold, silver and copper, gem for
		// the three gems. Any other target type leaves it empty and matches nothing.
		if(mega){
			statController.totalPlutoniumTruck++;
			Tile.TileType tempType = tile.GetComponent<Tile>().tileType;
			if(tempType == Tile.TileType.Gold || tempType == Tile.TileType.Silver || tempType == Tile.TileType.Copper){
				type = "ore";
			}
			if(tempType == Tile.TileType.Diamond || tempType == Tile.TileType.Topaz || tempType == Tile.TileType.Sapphire){
				type = "gem";
			}
		}
		
		for(int x = 0; x < 9; x++){
			for(int y = 0; y < 9; y++){
				// Normal mode marks every tile of the target's type, including the target, with 50
				// points each.
				if(_tiles[x, y] != null && _tiles[x,y].GetComponent<Tile>().tileType == tile.GetComponent<Tile>().tileType && !mega){
					if(!mega){
						if(!isMultiplayer){
							ac.FlashTile(x, y);
						}
						AddToDestroyer(x, y);
						StartCoroutine(AddScore(singleTilePoints));
						if(upgradeTiles){
							_tiles[x,y].GetComponent<Tile>().PickRandomAdvance();
							if(_minerCases[x,y] == null){
								Transform par = Instantiate(advanceParticles, _tiles[x,y].transform.position, Quaternion.identity) as Transform;
								par.parent = _tiles[x,y].transform;
							}
						}
					}
				}
				else if(_tiles[x, y] != null && mega){
					// Plutonium mode marks every tile in the target's family instead.
					Tile.TileType thisType = _tiles[x,y].GetComponent<Tile>().tileType;
					if((type == "gem" && (thisType == Tile.TileType.Diamond || thisType == Tile.TileType.Sapphire || thisType == Tile.TileType.Topaz)) ||
					   (type == "ore" && (thisType == Tile.TileType.Gold || thisType == Tile.TileType.Silver || thisType == Tile.TileType.Copper))){
						if(!isMultiplayer){
							ac.FlashTile(x, y);
						}
						AddToDestroyer(x, y);
						StartCoroutine(AddScore(singleTilePoints));
						if(upgradeTiles){
							_tiles[x,y].GetComponent<Tile>().PickRandomAdvance();
							if(_minerCases[x,y] == null){
								Transform par = Instantiate(advanceParticles, _tiles[x,y].transform.position, Quaternion.identity) as Transform;
								par.parent = _tiles[x,y].transform;
							}
						}
					}
				}
			}
		}
		yield return new WaitForSeconds(0.2f);
		audioManager.PlaySFX(32, true, 0);
		// Marked tiles, except trucks, shake and grow for half a second, and each counts toward
		// the tiles-from-truck statistic.
		foreach(GameObject tempTile in _destroyer){
			if(tempTile != null){
				if(tempTile.GetComponent<Tile>().tileType != Tile.TileType.Survey){
					iTween.ShakePosition(tempTile, iTween.Hash("amount", new Vector3(0.1f, 0.1f, 0.1f), "time", 0.5f));
					iTween.ScaleTo(tempTile, iTween.Hash("scale", new Vector3(1.2f, 1.2f, 1.0f), "time", 0.5f, "easetype", "linear"));
					statController.totalFromTruck++;
				}
			}
		}
		yield return new WaitForSeconds(0.6f);
		cs.BigShake();
		audioManager.PlaySFX(23, false);
		// Scale is restored before destruction, since destroyed tiles go back to the pool for
		// reuse.
		foreach(GameObject tempTile in _destroyer){
			if(tempTile != null){
				tempTile.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
				DestroyTile((int)tempTile.transform.position.x, (int)tempTile.transform.position.y, true);
			}
		}
		// The survey counts as one cascade step and then starts the drop, which leads back to
		// ClearScreen.
		yield return new WaitForSeconds(0.3f);
		chain++;
		runningSurvey = false;
		StartCoroutine("DropTiles", true);
	}
	
	IEnumerator ShuffleBoard(){
		// Reshuffles the free tiles among the cells they already occupy, so blockers, opals,
		// miners, overlays and cases stay where they are.
		audioManager.PlaySFX(62, true);
		ShowText("SHUFFLING BOARD");
		canInput = false;
		timerStarted = false;
		showHint = false;
		Tile.TileType type = Tile.TileType.Invisible;
		// Input and hints are already off, and the shuffle text shows for half a second before
		// tiles move.
		yield return new WaitForSeconds(0.5f);
		
		List<Vector3> shuffleList = new List<Vector3>();
		List<GameObject> tempList = new List<GameObject>();
		List<GameObject> startList = new List<GameObject>();
		
		// Only free plain or special tiles take part, and each is sent toward y -1.
		for(int x = 0; x < 9; x++){
			for(int y = 0; y < 9; y++){
				if(_tiles[x, y] != null)
					if(_clearTiles[x, y] == null)
						if(_minerCases[x, y] == null){
							type = _tiles[x, y].GetComponent<Tile>().tileType;
							if(type != Tile.TileType.Invisible && type != Tile.TileType.Dirt && type != Tile.TileType.Coal && type != Tile.TileType.Opal && type != Tile.TileType.Miner){
								tempList.Add(_tiles[x, y]);
								startList.Add(_tiles[x, y]);
								_tiles[x, y].GetComponent<Tile>().SetMovement(new Vector3(_tiles[x, y].transform.position.x, -1, 0), tileSpeed, false);
							}
						}
			}
		}
		
		// Draws positions without replacement, giving a random order of the same set of cells.
		while(tempList.Count > 0){
			int rand = Random.Range(0, tempList.Count);
			shuffleList.Add(tempList[rand].transform.position);
			tempList.Remove(tempList[rand]);
		}
		
		int count = shuffleList.Count;
		// Each tile moves at speed 15 to its drawn position. _tiles is not updated here;
		// CheckMoving's ClearScreen rebuilds it from positions.
		for(int i = 0; i < startList.Count; i++){
			startList[i].GetComponent<Tile>().SetMovement(shuffleList[i], 15, false);
		}
		
		// A fixed two-second wait lets the shuffle settle before the board is tested.
		yield return new WaitForSeconds(2.0f);
		
		StartCoroutine("CheckMoving");
	}
	
	int CheckSurvey(){
		// Counts trucks left on the board; ClearScreen's bonus order uses the count.
		int myCount = 0;
		for(int x = 0; x < 9; x++){
			for(int y = 0; y < 9; y++){
				if(_tiles[x, y] != null)
					if(_tiles[x,y].GetComponent<Tile>().tileType == Tile.TileType.Survey)
						myCount++;
			}
		}
		return myCount;
	}
	
	IEnumerator ClearSurvey(){
		// Fires one truck per call: the first truck found tries up to ten random neighbours for a
		// target. After it fires, the drop brings ClearScreen back for the next truck.
		yield return new WaitForSeconds(0.2f);
		
		for(int x = 0; x < 9; x++){
			for(int y = 0; y < 9; y++){
				if(_tiles[x, y] != null){
					bool hasRun = false;
					// Only the first truck with a valid target fires; the yield break ends this
					// call.
					if(_tiles[x,y].GetComponent<Tile>().tileType == Tile.TileType.Survey){
						GameObject tile = null;
						int count = 0;
						// Ten random draws from four directions usually find a valid neighbour,
						// but a truck with none gives up after the tenth try.
						while(tile == null && count < 10 && !hasRun){
							count++;
							int rand = Random.Range(0, 4);
							int newX = x;
							int newY = y;
							switch (rand) {
							 	case 0:
									newX = x-1;
									newY = y;
									break;
							 	case 1:
									newX = x+1;
									newY = y;
									break;
							 	case 2:
									newX = x;
									newY = y-1;
									break;
							 	case 3:
									newX = x;
									newY = y+1;
									break;
								default:
									break;
							}
							// Targets must be plain tiles; blockers, miners, trucks and TNT are
							// skipped, and off-board directions are skipped.
							if(newX > -1 && newX < 9 && newY > -1 && newY < 9)
								if(_tiles[newX,newY] != null){
									Tile.TileType type = _tiles[newX, newY].GetComponent<Tile>().tileType;
									if(type != Tile.TileType.Dirt && type != Tile.TileType.Coal && type != Tile.TileType.Miner && type != Tile.TileType.Invisible && type != Tile.TileType.Survey && type != Tile.TileType.TNT){
										hasRun = true;
										bool isBouncing = false;
										if(_tiles[newX, newY].GetComponent<Tile>().upgradeType == Tile.UpgradeType.Advanced){
											isBouncing = true;
										}
										StartCoroutine(Survey(_tiles[newX, newY], isBouncing, _tiles[x, y]));
									}
								}
						}
						// The truck is cleared from its cell once its Survey has started.
						if(hasRun){
							CheckClear(x, y);
							CheckBlocker(x, y);
							RemoveTile(_tiles[x, y]);
							yield break;
						}
					}
				}
			}
		}
		
		// No truck could fire, so whatever is marked is destroyed; this happens only when
		// destroyParticles is assigned.
		foreach(GameObject tile in _destroyer){
			if(tile != null)
				if(destroyParticles != null){
					DestroyTile((int)tile.transform.position.x, (int)tile.transform.position.y, true);
				}
		}
		StartCoroutine("DropTiles", true);
	}
	
	int CheckBonus(){
		// Counts advanced tiles, ignoring advanced miners, for the bonus order in ClearScreen.
		int myCount = 0;
		for(int x = 0; x < 9; x++){
			for(int y = 0; y < 9; y++){
				if(_tiles[x, y] != null)
					if(_tiles[x,y].GetComponent<Tile>().upgradeType == Tile.UpgradeType.Advanced && _tiles[x,y].GetComponent<Tile>().tileType != Tile.TileType.Miner)
						myCount++;
			}
		}
		return myCount;
	}
	
	int CheckPlutonium(){
		// Counts plutonium tiles for the bonus order in ClearScreen.
		int myCount = 0;
		for(int x = 0; x < 9; x++){
			for(int y = 0; y < 9; y++){
				if(_tiles[x, y] != null)
					if(_tiles[x, y].GetComponent<Tile>().tileType == Tile.TileType.Plutonium)
						myCount++;
			}
		}
		return myCount;	
	}
	
	IEnumerator ClearPlutonium(){
		// Plays out one plutonium per call. A plutonium next to TNT or an advanced tile is swapped
		// with it to fire the combination; lone plutonium is destroyed.
		yield return new WaitForSeconds(0.2f);
		
		bool haveMatched = false;
		List<Vector2> plutoniumTiles = new List<Vector2>();
		List<Vector2> plutoniumMatch = new List<Vector2>();
		
		for(int x = 0; x < 9; x++){
			for(int y = 0; y < 9; y++){
				// Once a pair is found, haveMatched stops the scan from recording or marking any
				// more cells, so only one pair is ever recorded.
				if(_tiles[x, y] != null && _tiles[x, y].GetComponent<Tile>().tileType == Tile.TileType.Plutonium && !haveMatched){
					if(x > 0 && _tiles[x-1, y] != null && (_tiles[x-1, y].GetComponent<Tile>().tileType == Tile.TileType.TNT || _tiles[x-1, y].GetComponent<Tile>().upgradeType == Tile.UpgradeType.Advanced)){
						plutoniumTiles.Add(new Vector2(x, y));
						plutoniumMatch.Add(new Vector2(x-1, y));
						haveMatched = true;
					}
					else if(x < 8 && _tiles[x+1, y] != null && (_tiles[x+1, y].GetComponent<Tile>().tileType == Tile.TileType.TNT || _tiles[x+1, y].GetComponent<Tile>().upgradeType == Tile.UpgradeType.Advanced)){
						plutoniumTiles.Add(new Vector2(x, y));
						plutoniumMatch.Add(new Vector2(x+1, y));
						haveMatched = true;
					}
					else if(y > 0 && _tiles[x, y-1] != null && (_tiles[x, y-1].GetComponent<Tile>().tileType == Tile.TileType.TNT || _tiles[x, y-1].GetComponent<Tile>().upgradeType == Tile.UpgradeType.Advanced)){
						plutoniumTiles.Add(new Vector2(x, y));
						plutoniumMatch.Add(new Vector2(x, y-1));
						haveMatched = true;
					}
					else if(y < 8 && _tiles[x, y+1] != null && (_tiles[x, y+1].GetComponent<Tile>().tileType == Tile.TileType.TNT || _tiles[x, y+1].GetComponent<Tile>().upgradeType == Tile.UpgradeType.Advanced)){
						plutoniumTiles.Add(new Vector2(x, y));
						plutoniumMatch.Add(new Vector2(x, y+1));
						haveMatched = true;
					}
					// Plutonium scanned before the first pair is marked for destruction.
					AddToDestroyer(x, y);
				}
			}
		}
		// With a pair found, the marks are dropped and the pair is swapped instead; SwapTiles
		// takes it through the plutonium combination.
		if(haveMatched){
			Debug.Log ("FOUND MATCH");
			ClearDestroyer();
			int mySelection = Random.Range(0, plutoniumTiles.Count);
			StartCoroutine(SwapTiles(plutoniumTiles[mySelection], plutoniumMatch[mySelection]));
		}
		else{
			// No pair exists, so every marked plutonium is destroyed alone, with its mini blast
			// and points.
			foreach(GameObject tile in _destroyer){
				if(tile != null)
					DestroyTile((int)tile.transform.position.x, (int)tile.transform.position.y, true);
			}
		}
		// The drop after 0.4 seconds keeps the bonus sequence moving either way.
		yield return new WaitForSeconds(0.4f);
		StartCoroutine("DropTiles", true);
	}
	
	//Clear out Advanced Bonuses
	IEnumerator ClearBonus(){
		// Fires every advanced tile at once, each with a random direction. clearingBonus keeps
		// each drill from playing its own sound while the game is over.
		Debug.Log ("Starting ClearBonus");
		clearingBonus = true;
		yield return new WaitForSeconds(0.2f);
		for(int x = 0; x < 9; x ++){
			for(int y = 0; y < 9; y++){
				if(_tiles[x, y] != null){
					Tile temp = _tiles[x,y].GetComponent<Tile>();
					if(temp.upgradeType == Tile.UpgradeType.Advanced){
						// Each advanced tile calls PickRandomDir before being marked; DestroyTile
						// then fires its drill.
						temp.PickRandomDir();
						AddToDestroyer(x,y);
					}
				}
			}
		}
		// One shared drill sound stands in for all the drills.
		audioManager.PlaySFX(33, true, 1);

		foreach(GameObject tile in _destroyer){
			if(tile != null)
				DestroyTile((int)tile.transform.position.x, (int)tile.transform.position.y, true);
		}
		Debug.Log ("Finishing Clear Bonus");
		clearingBonus = false;

	}
	
	//Turn the remaining moves into random bonus tiles
	IEnumerator PopRandom(int numToPop){
		//Pick random tiles
		if(!poppingRandom){
			// Only one PopRandom runs at a time; a second call ends at once.
			poppingRandom = true;
			errorCount = 0;
			// Nothing left to pop, or a lost game, ends play. On a win, a final bonus is added and
			// the game is handed to EndGame.
			if(numToPop == 0 || !gameManager.GetComponent<GameManager>().victory){
				int bonusPoints = 10000;

				if(gameManager.GetComponent<GameManager>().victory){
					// Redraws until the index differs from the last winning text shown.
					int ran = Random.Range(0, winningText.Length);
					while(ran == lastWinning)
						ran = Random.Range(0, winningText.Length);
					lastWinning = ran;
					// The final bonus is 10,000 plus a random 100–499.
					yield return new WaitForSeconds(1.5f);
					if(bonusPoints > 0){
						bonusPoints += Random.Range(100, 500);
					}
					else{
						bonusPoints = 500;
					}
					StartCoroutine(AddScore(bonusPoints));
					StartCoroutine("ScoreDelay", 1.5f);
					CheckChain();
					if(!isMultiplayer){
						ac.UpdateScore(score, true);
					}
					else{
						ac.DisableCamera();
						isMultiplayer = false;
					}
					audioManager.PlayMusic(13);
					gameManager.EndGame();
				}
				yield break;
			}
			// Otherwise each remaining move converts one random free tile into TNT or an advanced
			// tile, then all converted tiles fire together.
			yield return new WaitForSeconds (.5f);
			int amount = 0;
			
			// amount counts exactly the tiles the picking loop below accepts.
			foreach(GameObject tile in _tiles){
				if(tile != null){
					Tile.TileType type = tile.GetComponent<Tile>().tileType;
					if(type != Tile.TileType.Invisible && type != Tile.TileType.Dirt && type != Tile.TileType.Coal && type != Tile.TileType.Miner && type != Tile.TileType.Survey
					   && type != Tile.TileType.TNT && tile.GetComponent<Tile>().upgradeType != Tile.UpgradeType.Advanced)
						amount ++;
				}
			}
			// Pops are capped at the number of eligible tiles and at 10. Example: 7 moves left and
			// 30 eligible tiles gives 7 pops.
			if(numToPop > amount){
				numToPop = amount;
			}
			if(numToPop > 10){
				numToPop = 10;
			}
			// Each pop costs one move, or two seconds clamped at zero, and the limit display is
			// updated.
			for(int i = 0; i < numToPop; i++){
				if(gameManager.bMoves){
					gameManager.limit--;
				}
				else{
					gameManager.limit -= 2;
					if(gameManager.limit < 0)
						gameManager.limit = 0;
				}
				gameManager.UpdateLimit();
				// Rejection sampling over the whole board. numToPop was capped to amount and each
				// converted tile becomes ineligible, so an eligible cell is always left.
				int ranX = Random.Range(0,9);
				int ranY = Random.Range(0,9);
				Tile.TileType ranType = Tile.TileType.Invisible;
				if(_tiles[ranX, ranY] != null){
					ranType = _tiles[ranX, ranY].GetComponent<Tile>().tileType;
				}
				while(_tiles[ranX, ranY] == null || ranType == Tile.TileType.Survey || ranType == Tile.TileType.Coal || ranType == Tile.TileType.Dirt || ranType == Tile.TileType.Invisible || ranType == Tile.TileType.Miner || ranType == Tile.TileType.TNT || _tiles[ranX, ranY].GetComponent<Tile>().upgradeType == Tile.UpgradeType.Advanced){
					ranX = Random.Range(0,9);
					ranY = Random.Range(0,9);
					if(_tiles[ranX, ranY] != null){
						ranType = _tiles[ranX, ranY].GetComponent<Tile>().tileType;
					}
					else
						ranType = Tile.TileType.Invisible;
				}

				// One chance in four of TNT; otherwise the tile becomes advanced with a random
				// direction.
				int myType = Random.Range(0, 4);
				if(myType == 0){
					_tiles[ranX, ranY].GetComponent<Tile>().tileType = Tile.TileType.TNT;
					audioManager.PlaySFX(64, true, 3);
				}
				else{
					Tile temp = _tiles[ranX, ranY].GetComponent<Tile>();
					temp.upgradeType = Tile.UpgradeType.Advanced;
					audioManager.PlaySFX(63, true, 3);
					temp.PickRandomDir();
				}
				Instantiate(upgradeParticles, _tiles[ranX, ranY].transform.position, Quaternion.identity);
				_tiles[ranX, ranY].GetComponent<Tile>().SetSprite();
				AddToDestroyer(ranX, ranY);
				yield return new WaitForSeconds(0.5f);
			}
			
			// All TNT fires before the advanced tiles, with one sound for each kind.
			int tntCount = 0;
			int advanceCount = 0;
			foreach(GameObject tile in _destroyer){
				if(tile != null){
					if(tile.GetComponent<Tile>().tileType == Tile.TileType.TNT){
						tntCount++;
						DestroyTile((int)tile.transform.position.x, (int)tile.transform.position.y, true);
					}
				}
			}
			foreach(GameObject tile in _destroyer){
				if(tile != null){
					if(tile.GetComponent<Tile>().tileType != Tile.TileType.TNT){
						advanceCount++;
						DestroyTile((int)tile.transform.position.x, (int)tile.transform.position.y, true);
					}
				}
			}
			if(tntCount > 0){
				audioManager.PlaySFX(28, true, 2);
			}
			if(advanceCount > 0){
				audioManager.PlaySFX(33, true, 1);
			}
			yield return new WaitForSeconds(0.1f);
			// Pops finished; the blasts and drills restart the drop, and ClearScreen calls
			// PopRandom again with the remaining limit until it reaches zero.
			poppingRandom = false;
		}
		else{
			yield break;
		}
	}
	
	public GameObject clown;
	
	IEnumerator Clown(){
		// Enables the renderer on clown for 0.05 seconds, then disables it again.
		clown.GetComponent<SpriteRenderer>().enabled = true;
		yield return new WaitForSeconds(0.05f);
		clown.GetComponent<SpriteRenderer>().enabled = false;
		
	}
	
	//DESTROY!
	public void DestroyTile(int x, int y, bool checkBlocker){
		// Removes the tile at (x, y) and triggers its effect. Tiles with canDie false, such as
		// kept upgrades or new TNT, are skipped entirely.
		if(_tiles[x, y] != null)
			if(_tiles[x, y].GetComponent<Tile>().canDie == true){
				// A cased cell absorbs the hit: the overlay and case take it, and the tile
				// underneath survives.
				if(_minerCases[x, y] != null && _tiles[x,y].GetComponent<Tile>().tileType != Tile.TileType.Miner){
					CheckClear(x, y);
					return;
				}
				
				Tile.UpgradeType upgradeType = _tiles[x, y].GetComponent<Tile>().upgradeType;
				Tile.TileType typeTile = _tiles[x, y].GetComponent<Tile>().tileType;
				Tile.AdvanceDirection advanceDir = _tiles[x, y].GetComponent<Tile>().advanceDirection;
				
				// The advanced direction is read before the tile returns to the pool, and a
				// missing direction gets a random axis.
				if(upgradeType == Tile.UpgradeType.Advanced)
					if(advanceDir == Tile.AdvanceDirection.None){
						int rand = Random.Range(0, 2);
						if(rand == 0){
							advanceDir = Tile.AdvanceDirection.Horizontal;
						}
						else{
							advanceDir = Tile.AdvanceDirection.Vertical;
						}
					}
				// Opals and miners are never destroyed here; opals leave through CheckOpal and
				// miners through HitMiner.
				if(typeTile == Tile.TileType.Opal || typeTile == Tile.TileType.Miner)
					return;
							
				// The particle material follows the tile type; types without a material get null.
				if(destroyParticles != null){
					Material tempMat = null;
					switch(_tiles[x,y].GetComponent<Tile>().tileType){
						case Tile.TileType.Gold:
						tempMat = mGold;
						break;
						case Tile.TileType.Silver:
						tempMat = mSilver;
						break;
						case Tile.TileType.Copper:
						tempMat = mCopper;
						break;
						case Tile.TileType.Diamond:
						tempMat = mDiamond;
						break;
						case Tile.TileType.Sapphire:
						tempMat = mSapphire;
						break;
						case Tile.TileType.Topaz:
						tempMat = mTopaz;
						break;
						case Tile.TileType.TNT:
						tempMat = mTNT;
						break;
						case Tile.TileType.Survey:
						tempMat = mSurvey;
						break;
						case Tile.TileType.Plutonium:
						tempMat = mPlutonium;
						break;
					}
					pm.UseParticle(_tiles[x,y].transform.position, tempMat);
				}
				// Advanced tiles count toward the advanced target, and every plain type counts
				// toward its own target and its family target.
				if(upgradeType == Tile.UpgradeType.Advanced)
					gameManager.CheckTargetTile("advanced");

				switch(typeTile){
					case Tile.TileType.Gold:
						gameManager.CheckTargetTile("gold");
						gameManager.CheckTargetTile("ore");
						statController.totalGold++;
						statController.totalOres++;
						break;
					case Tile.TileType.Silver:
						gameManager.CheckTargetTile("silver");
						gameManager.CheckTargetTile("ore");
						statController.totalSilver++;
						statController.totalOres++;
						break;
					case Tile.TileType.Copper:
						gameManager.CheckTargetTile("copper");
						gameManager.CheckTargetTile("ore");
						statController.totalCopper++;
						statController.totalOres++;
						break;
					case Tile.TileType.Diamond:
						gameManager.CheckTargetTile("diamond");
						gameManager.CheckTargetTile("gem");
						statController.totalDiamond++;
						statController.totalGems++;
						break;
					case Tile.TileType.Sapphire:
						gameManager.CheckTargetTile("sapphire");
						gameManager.CheckTargetTile("gem");
						statController.totalSapphire++;
						statController.totalGems++;
						break;
					case Tile.TileType.Topaz:
						gameManager.CheckTargetTile("topaz");
						gameManager.CheckTargetTile("gem");
						statController.totalTopaz++;
						statController.totalGems++;
						break;
					case Tile.TileType.TNT:
						gameManager.CheckTargetTile("tnt");
						break;
					case Tile.TileType.Survey:
						gameManager.CheckTargetTile("survey");
						statController.totalTruck++;
						break;
					case Tile.TileType.Plutonium:
						gameManager.CheckTargetTile("plutonium");
						statController.totalPlutonium++;
						break;
				}
				
				// Clearing an overlay under the tile earns extra points.
				if(CheckClear(x, y)){
					StartCoroutine(AddScore(clearPoints));
				}
				
				bool saveRemove = true;
				// Dirt and coal are downgraded in place instead of removed; every other tile
				// breaks its blocking neighbours and returns to the pool.
				if(typeTile == Tile.TileType.Dirt || typeTile == Tile.TileType.Coal){
					DowngradeBlocking(x, y);
					saveRemove = false;
				}
				else{
					CheckBlocker(x, y);
					RemoveTile(_tiles[x,y]);
				}
				
				// Effects run after removal: TNT starts its blast, and an advanced tile fires its
				// drill using the direction read earlier. usedAdvance makes the next drop wait for
				// the drill.
				if (typeTile == Tile.TileType.TNT) {
					StartCoroutine(ExplodeTNT(x, y));
				}
				else if(upgradeType == Tile.UpgradeType.Advanced){
					usedAdvance = true;
					UseAdvance(x, y, advanceDir);
					_tiles[x, y] = null;
				}
				else if (typeTile == Tile.TileType.Survey){
				}
				else if(typeTile == Tile.TileType.Dirt || typeTile == Tile.TileType.Coal){
					//in downgrade blocking
				}
				else if(typeTile == Tile.TileType.Plutonium){
					// A plutonium destroyed alone gives a mini blast and plutoniumPoints. Inside a
					// combination it only plays a sound, and the flag is cleared for the next one.
					statController.singleGamePlutonium++;
					if(matchedPlutonium){
						matchedPlutonium = false;
						audioManager.PlaySFX(34, true, 7);
					}
					else{
						Instantiate(plutoniumMini, new Vector3(x, y, 0), Quaternion.identity);
						audioManager.PlaySFX(57, true, 2);
						StartCoroutine(AddScore(plutoniumPoints));
					}
				}
				
				// Outside multiplayer, every tile except dirt and coal has its destroyed cell
				// saved.
				if(typeTile != Tile.TileType.Dirt && typeTile != Tile.TileType.Coal)
				if(!isMultiplayer){
					ac.SaveDestroy(x,y);
				}
			}
	}
	
	//Advanced clear
	private void UseAdvance(int x, int y){
		// Fires a drill from the tile at (x, y) using its stored direction, with a random axis
		// when none is set.
		CheckBlocker(x, y);
		Tile.AdvanceDirection dir = _tiles[x, y].GetComponent<Tile>().advanceDirection;
		
		// The cell must still hold a tile, because the direction is read from it.
		if(dir == Tile.AdvanceDirection.None){
			int rand = Random.Range(0, 2);
			if(rand == 0){
				dir = Tile.AdvanceDirection.Horizontal;
			}
			else{
				dir = Tile.AdvanceDirection.Vertical;
			}
		}
		
		// A plutonium drill scores more and covers three lines; the flag is consumed so only one
		// drill is widened.
		if(usePlutonium){
			statController.totalDrill++;
			StartCoroutine(AddScore(plutoniumAdvancedPoints));
		}
		else{
			StartCoroutine(AddScore(advancePoints));
		}
		// Horizontal drills sweep rows and vertical drills sweep columns. Near an edge the widened
		// drill loses the line off the board, so y 0 sweeps only rows 1 and 0.
		if(dir == Tile.AdvanceDirection.Horizontal){
			if(usePlutonium){
				audioManager.PlaySFX(34, true, 7);
				if(y+1 < 9){
					StartCoroutine(ClearRow(y+1));
				}
				StartCoroutine(ClearRow(y));
				if(y-1 >= 0){
					StartCoroutine(ClearRow(y-1));
				}
				usePlutonium = false;
			}
			else{
				StartCoroutine(ClearRow(y));
			}
		}
		if(dir == Tile.AdvanceDirection.Vertical){
			if(usePlutonium){
				audioManager.PlaySFX(34, true, 7);
				if(x+1 < 9){
					StartCoroutine(ClearColumn(x+1));
				}
				StartCoroutine(ClearColumn(x));
				if(x-1 >= 0){
					StartCoroutine(ClearColumn(x-1));
				}
				usePlutonium = false;
			}
			else{
				StartCoroutine(ClearColumn(x));
			}
		}
	}
	
	/// <summary>
	/// This overload takes the direction explicitly, because the tile may already have been changed
	/// or removed. Plutonium widens it to three rows or columns, and usePlutonium is consumed so
	/// only one drill is boosted.
	/// </summary>
	private void UseAdvance(int x, int y, Tile.AdvanceDirection dir){
		CheckBlocker(x, y);
		// Scoring and the plutonium statistic work as in the other overload, without its extra
		// sound.
		if(usePlutonium){
			StartCoroutine(AddScore(plutoniumAdvancedPoints));
			statController.totalPlutoniumDrill++;
		}
		else{
			StartCoroutine(AddScore(advancePoints));
		}
		// Row drills for horizontal and column drills for vertical, widened to three lines when
		// usePlutonium is set and clamped at the edges.
		if(dir == Tile.AdvanceDirection.Horizontal){
			if(usePlutonium){
				if(y+1 < 9){
					StartCoroutine(ClearRow(y+1));
				}
				StartCoroutine(ClearRow(y));
				if(y-1 >= 0){
					StartCoroutine(ClearRow(y-1));
				}
				usePlutonium = false;
			}
			else{
				StartCoroutine(ClearRow(y));
			}
		}
		if(dir == Tile.AdvanceDirection.Vertical){
			if(usePlutonium){
				if(x+1 < 9){
					StartCoroutine(ClearColumn(x+1));
				}
				StartCoroutine(ClearColumn(x));
				if(x-1 >= 0){
					StartCoroutine(ClearColumn(x-1));
				}
				usePlutonium = false;
			}
			else{
				StartCoroutine(ClearColumn(x));
			}
		}
	}
	
	int FindTNT(){
		// Counts TNT on the board for the bonus order in ClearScreen.
		List<GameObject> tntList = new List<GameObject>();
		for(int x = 0; x < 9; x++){
			for(int y = 0; y < 9; y++){
				if(_tiles[x, y] != null)
					if(_tiles[x, y].GetComponent<Tile>().tileType == Tile.TileType.TNT){
						tntList.Add(_tiles[x, y]);
					}
			}
		}
		return tntList.Count;
	}
	
	IEnumerator ExplodeAllTNT(){
		// Destroys every TNT at once; each DestroyTile starts its own ExplodeTNT.
		yield return new WaitForSeconds(0.2f);
		List<GameObject> tntList = new List<GameObject>();
		for(int x = 0; x < 9; x++){
			for(int y = 0; y < 9; y++){
				if(_tiles[x, y] != null)
					if(_tiles[x, y].GetComponent<Tile>().tileType == Tile.TileType.TNT){
						tntList.Add(_tiles[x, y]);
					}
			}
		}
		
		audioManager.PlaySFX(28, true, 2);
		// The list is built before any blast, so TNT already destroyed by an earlier blast is
		// found empty by DestroyTile and skipped.
		foreach(GameObject obj in tntList){
			DestroyTile((int)obj.transform.position.x, (int)obj.transform.position.y, true);
		}
	}

	//Collect the matched neighbours of another colour as TNT candidates
	void CheckTNT(int x, int y){
		// Runs only when the cell still holds a tile; the neighbours' types are compared with it.
		if(_tiles[x, y] != null)
			for(int newX = x-1; newX <= x+1; newX++){
				for(int newY = y-1; newY <= y+1; newY++){
					// Only the four orthogonal neighbours are examined.
					if(newX < 9 && newY < 9 && newX > -1 && newY > -1)
						if((newX == x+1 || newX == x-1) && newY == y ||
						   (newY == y+1 || newY == y-1) && newX == x){
							if(_destroyer[newX, newY] != null){
								Tile.TileType t = _destroyer[newX, newY].GetComponent<Tile>().tileType;
								// A marked neighbour of a different plain type, not advanced, is a
								// place where two matches touch. Example: a matched gold row over
								// a matched silver row puts the touching silvers on the list.
								if(t != _tiles[x, y].GetComponent<Tile>().tileType
									&& t != Tile.TileType.Dirt 
									&& t != Tile.TileType.Coal 
									&& t != Tile.TileType.Invisible 
									&& t != Tile.TileType.Miner 
									&& t != Tile.TileType.Survey 
									&& t != Tile.TileType.TNT
									&& _destroyer[newX, newY].GetComponent<Tile>().upgradeType != Tile.UpgradeType.Advanced){
									tntTiles.Add(_tiles[newX, newY]);
								}
							}
						}
				}
			}
	}
	
	//Pick a random matchable tile to change into TNT
	void PickTNT(){
		// Draws candidates until one is non-null and outside a miner case.
		int rand = Random.Range(0, tntTiles.Count);
		while(tntTiles[rand] == null || _minerCases[(int)tntTiles[rand].transform.position.x, (int)tntTiles[rand].transform.position.y] != null){
			rand = Random.Range(0, tntTiles.Count);
		}
		int myX = (int)tntTiles[rand].transform.position.x;
		int myY = (int)tntTiles[rand].transform.position.y;
		// canDie false keeps the new TNT alive through this pass's destroy loop.
		_tiles[myX, myY].GetComponent<Tile>().canDie = false;
		// An advanced candidate fires its drill now, before it becomes TNT.
		if(_tiles[myX, myY].GetComponent<Tile>().upgradeType == Tile.UpgradeType.Advanced){
			if(_tiles[myX, myY].GetComponent<Tile>().advanceDirection == Tile.AdvanceDirection.Horizontal){
				StartCoroutine(ClearRow(myY));
			}
			else if(_tiles[myX, myY].GetComponent<Tile>().advanceDirection == Tile.AdvanceDirection.Vertical){
				StartCoroutine(ClearColumn(myX));
			}
		}
		
		//make new particles
		if(upgradeParticles != null){
			Instantiate(upgradeParticles, new Vector3(myX, myY, 0), Quaternion.identity);
		}
		
		// The converted tile still breaks an overlay under it and downgrades neighbouring
		// blockers, as a destroyed tile would.
		CheckClear(myX, myY);
		CheckBlocker(myX, myY);
		_tiles[myX, myY].GetComponent<Tile>().tileType = Tile.TileType.TNT;
		_tiles[myX, myY].GetComponent<Tile>().SetSprite();
		audioManager.PlaySFX(64, true, 3);
		if(!isMultiplayer){
			ac.ChangeSprite(myX, myY, (int)Tile.TileType.TNT, (int)Tile.UpgradeType.Regular);
			ac.FlashTile(myX, myY);
		}
		// Taking the cell out of _destroyer keeps the destroy loop from touching it.
		_destroyer[myX, myY] = null;
	}
	
	//Setup TNT between matches
	IEnumerator ExplodeTNT(int x, int y){

		// Blasts the area around (x, y) after 0.4 seconds. While it runs it suspends the drop
		// chain, and when no other TNT was caught it starts the drop again.
		explodingTNT = true;
		List<GameObject> tntList = new List<GameObject>();
		// A TNT that was one of the swapped tiles counts toward the cascade once the blast ends.
		bool fromInput = false;
		if(_tiles[x,y] == _tileA || _tiles[x,y] == _tileB){
			fromInput = true;
		}
		statController.totalTNT++;
		// A plutonium blast covers the 5×5 square around the TNT, and the flag is consumed.
		if(usePlutonium){
			statController.totalPlutoniumTNT++;
			audioManager.PlaySFX(34, true, 7);
			audioManager.PlaySFX(28, true, 2);
			Instantiate(plutoniumExplosion, new Vector3(x, y, 0), Quaternion.identity);
			cs.MegaShake();
			StartCoroutine(AddScore(plutoniumTNTPoints));
			usePlutonium = false;
			for(int newX = x-2; newX < x+3; newX++){
				for(int newY = y-2; newY < y+3; newY++){
					if(newX < 9 && newX > -1 && newY < 9 && newY > -1)
						if(newX != x || newY != y)
							if(_tiles[newX, newY] != null){
								tntList.Add(_tiles[newX, newY]);
								if(_tiles[newX, newY].GetComponent<Tile>().tileType != Tile.TileType.Invisible){
									if(!isMultiplayer){
										ac.FlashTile(newX, newY);
									}
								}
							}
				}
			}
		}
		else{
			Instantiate(tnt, new Vector3(x, y, 0), Quaternion.identity);
			if(!gameOver)
				audioManager.PlaySFX(28, true, 2);
			cs.BigShake();
			StartCoroutine(AddScore(tntPoints));
			// A normal blast covers the 3×3 square, clipped at the edges: a TNT at (0,0) hits only
			// 3 cells.
			for(int newX = x-1; newX < x+2; newX++){
				for(int newY = y-1; newY < y+2; newY++){
					if(newX < 9 && newX > -1 && newY < 9 && newY > -1)
						if(newX != x || newY != y)
							if(_tiles[newX, newY] != null){
								tntList.Add(_tiles[newX, newY]);
								if(_tiles[newX, newY].GetComponent<Tile>().tileType != Tile.TileType.Invisible){
									if(!isMultiplayer){
										ac.FlashTile(newX, newY);
									}
								}
							}
				}
			}
		}
		if(!isMultiplayer){
			ac.FlashTile(x, y);
		}
		// Another TNT inside the blast chains. Its own ExplodeTNT restarts the drop, so this one
		// leaves explodingTNT set and returns without dropping.
		bool moreTNT = false;
		_tiles[x, y] = null;
		int tempX;
		int tempY;
		foreach(GameObject tile in tntList){
			if(tile != null){
				tempX = (int)tile.transform.position.x;
				tempY = (int)tile.transform.position.y;
				if(tile.GetComponent<Tile>().tileType == Tile.TileType.TNT){
					moreTNT = true;
				}
			}
		}
		// Named coroutines are stopped so that tiles do not refill while the blast is pending.
		// isDropping is cleared because the stopped DropTiles cannot clear it.
		StopCoroutine("DropTiles");
		isDropping = false;

		StopCoroutine("DropNew");
		StopCoroutine("CheckEmpty");
		StopCoroutine("CheckMoving");

		if(!gameOver || !poppingRandom)
			audioManager.PlaySFX(23, false);
		// The 0.4-second delay lets the blast effect play before the tiles vanish.
		yield return new WaitForSeconds(0.4f);
		
		// Dirt and coal are downgraded, miners get a case hit, opals are spared, and everything
		// else is destroyed.
		foreach(GameObject tile in tntList){
			if(tile != null){
				tempX = (int)tile.transform.position.x;
				tempY = (int)tile.transform.position.y;
				if(tile != null){
					if(tile.GetComponent<Tile>().tileType != Tile.TileType.Invisible){
						Tile.TileType type = tile.GetComponent<Tile>().tileType;
						if(type == Tile.TileType.Dirt || type == Tile.TileType.Coal){
							DowngradeBlocking((int)tile.transform.position.x, (int)tile.transform.position.y);
						}
						else if(type == Tile.TileType.Miner){
							HitMiner(tempX, tempY);
						}
						else if(type != Tile.TileType.Opal){
							DestroyTile(tempX, tempY, true);
						}
					}
				}
			}
		}
		// Waits a frame so that chained TNT has started, then hands back to the drop unless drills
		// or pops are still running.
		yield return new WaitForEndOfFrame();
		if(!moreTNT){
			if(fromInput){
				chain++;
			}
			explodingTNT = false;
			usedAdvance = true;
			if(!poppingRandom)
				if(clearCount == 0)
					StartCoroutine("DropTiles", true);
		}
	}
	
	//DOWNGRADE!
	private void DowngradeBlocking(int x, int y){
		// Turns a dirt tile into a random ore and a coal tile into a random gem, and adds an
		// overlay there. The cell then needs another hit to clear the overlay.
		if(_tiles[x,y] != null){
			
			Tile.TileType typeTile = _tiles[x,y].GetComponent<Tile>().tileType;
			Material tempMat = null;
			GameObject empty = GameObject.Find("_tiles");
			
			// Dirt gets an ore through PickRandom("ore"), a dirt overlay at z -1 and a break
			// effect in front of it.
			if(typeTile == Tile.TileType.Dirt){
				audioManager.PlaySFX(35, false);
				_tiles[x,y].GetComponent<Tile>().PickRandom("ore");
				Transform t = Instantiate(clearDirt, new Vector3(x, y, -1), Quaternion.identity) as Transform;
				t.parent = empty.transform;
				Instantiate(dirtBreak1, new Vector3(x, y, -2), Quaternion.identity);
				tempMat = mDirt;
				statController.totalDirtBlock++;
				if(!isMultiplayer){
					ac.ShowClear(x, y, "dirt");
				}
			}
			// Coal gets a gem through PickRandom("gem"), a coal overlay and its own break effect.
			if(typeTile == Tile.TileType.Coal){
				audioManager.PlaySFX(37, false);
				_tiles[x,y].GetComponent<Tile>().PickRandom("gem");
				Transform t = Instantiate(clearCoal, new Vector3(x, y, -1), Quaternion.identity) as Transform;
				t.parent = empty.transform;
				Instantiate(coalBreak1, new Vector3(x, y, -2), Quaternion.identity);
				tempMat = mCoal;
				statController.totalCoalBlock++;
				if(!isMultiplayer){
					ac.ShowClear(x, y, "coal");
				}
			}
			// Each downgrade scores blockingPoints and uses the dirt or coal particle material.
			pm.UseParticle(_tiles[x, y].transform.position, tempMat);
			StartCoroutine(AddScore(blockingPoints));

			// The overlay map is rebuilt. Outside multiplayer, the tile's new type is saved as a
			// plain tile.
			RefreshClear();
			int type = (int)_tiles[x, y].GetComponent<Tile>().tileType;
			if(!isMultiplayer){
				ac.ChangeSprite(x, y, type, (int)Tile.UpgradeType.Regular);
			}
		}
	}
	
	private void SetRandomClear(){
		// Each cell under a dirt overlay gets a random ore and each cell under coal a random gem,
		// set through the RandomOre and RandomGem placeholders and CheckRandom.
		for(int x = 0; x < 9; x++){
			for(int y = 0; y < 9; y++){
				if(_clearTiles[x,y] != null){
					string type = _clearTiles[x,y].name;
					if(type.Contains("Dirt")){
						_tiles[x, y].GetComponent<Tile>().tileType = Tile.TileType.RandomOre;
					}
					if(type.Contains("Coal")){
						_tiles[x, y].GetComponent<Tile>().tileType = Tile.TileType.RandomGem;
					}
					_tiles[x, y].GetComponent<Tile>().CheckRandom();
				}
			}
		}
	}
	
	//Replace starting matches
	public void CheckStartup(){
		// Rerolls one tile of any starting three-in-a-line or 2×2 square, then calls itself again
		// until a full scan finds none.
		bool foundMatch = false;
		int myLoop = 0;
		// Dirt, coal and invisible tiles never start a match.
		for(int x = 0; x < 9; x++){
			for(int y = 0; y < 9; y++){
				if(_tiles[x,y] != null)
					if(_tiles[x,y].GetComponent<Tile>().tileType != Tile.TileType.Dirt)
						if(_tiles[x,y].GetComponent<Tile>().tileType != Tile.TileType.Coal)
							if(_tiles[x,y].GetComponent<Tile>().tileType != Tile.TileType.Invisible)
							{
								Tile.TileType type = _tiles[x,y].GetComponent<Tile>().tileType;
								// Checks a line of three ending at (x, y) in each of four
								// directions; every line found rerolls one of its tiles.
								if(x-2 > -1)
									if(_tiles[x-1,y] != null)
										if(_tiles[x-2,y] != null)
											if(_tiles[x-1,y].GetComponent<Tile>().tileType == type && 
										   		_tiles[x-2,y].GetComponent<Tile>().tileType == type)
											{
												foundMatch = true;
												GameObject[] startTiles = new GameObject[3];
												startTiles[0] = _tiles[x, y];
												startTiles[1] = _tiles[x-1, y];
												startTiles[2] = _tiles[x-2, y];
												// The tile to reroll is chosen at random among the
												// three.
												int rand = Random.Range(0,3);
												int startX = (int)startTiles[rand].transform.position.x;
												int startY = (int)startTiles[rand].transform.position.y;
												myLoop = 0;
												// Up to ten redraws avoid tiles under miner cases;
												// after ten, the last pick is used anyway.
												while(_minerCases[startX, startY] != null && myLoop < 10){
													myLoop++;
													rand = Random.Range(0,3);
													startX = (int)startTiles[rand].transform.position.x;
													startY = (int)startTiles[rand].transform.position.y;
												}
												// A free tile becomes any random type, while a tile
												// under an overlay is rerolled within its ore or gem
												// family so it still suits its overlay.
												if(_clearTiles[startX, startY] == null){
													startTiles[rand].GetComponent<Tile>().tileType = Tile.TileType.Random;
												}
												else{
													if(_clearTiles[startX, startY].name.Contains("Dirt"))
														startTiles[rand].GetComponent<Tile>().tileType = Tile.TileType.RandomOre;
													if(_clearTiles[startX, startY].name.Contains("Coal"))
														startTiles[rand].GetComponent<Tile>().tileType = Tile.TileType.RandomGem;
												}
												startTiles[rand].GetComponent<Tile>().CheckRandom();
												startTiles[rand].GetComponent<Tile>().SetSprite();
											}
								if(x+2 < 9)
									if(_tiles[x+1,y] != null)
										if(_tiles[x+2,y] != null)
											if(_tiles[x+1,y].GetComponent<Tile>().tileType == type && 
										   		_tiles[x+2,y].GetComponent<Tile>().tileType == type)
											{
												foundMatch = true;
												GameObject[] startTiles = new GameObject[3];
												startTiles[0] = _tiles[x, y];
												startTiles[1] = _tiles[x+1, y];
												startTiles[2] = _tiles[x+2, y];
												int rand = Random.Range(0,3);
												int startX = (int)startTiles[rand].transform.position.x;
												int startY = (int)startTiles[rand].transform.position.y;
												myLoop = 0;
												while(_minerCases[startX, startY] != null && myLoop < 10){
													myLoop++;
													rand = Random.Range(0,3);
													startX = (int)startTiles[rand].transform.position.x;
													startY = (int)startTiles[rand].transform.position.y;
												}
												if(_clearTiles[startX, startY] == null){
													startTiles[rand].GetComponent<Tile>().tileType = Tile.TileType.Random;
												}
												else{
													if(_clearTiles[startX, startY].name.Contains("Dirt"))
														startTiles[rand].GetComponent<Tile>().tileType = Tile.TileType.RandomOre;
													if(_clearTiles[startX, startY].name.Contains("Coal"))
														startTiles[rand].GetComponent<Tile>().tileType = Tile.TileType.RandomGem;
												}
												startTiles[rand].GetComponent<Tile>().CheckRandom();
												startTiles[rand].GetComponent<Tile>().SetSprite();
											}
								if(y-2 > -1)
									if(_tiles[x,y-1] != null)
										if(_tiles[x,y-2] != null)
											if(_tiles[x,y-1].GetComponent<Tile>().tileType == type && 
										   		_tiles[x,y-2].GetComponent<Tile>().tileType == type)
											{
												foundMatch = true;
												GameObject[] startTiles = new GameObject[3];
												startTiles[0] = _tiles[x, y];
												startTiles[1] = _tiles[x, y-1];
												startTiles[2] = _tiles[x, y-2];
												int rand = Random.Range(0,3);
												int startX = (int)startTiles[rand].transform.position.x;
												int startY = (int)startTiles[rand].transform.position.y;
												myLoop = 0;
												while(_minerCases[startX, startY] != null && myLoop < 10){
													myLoop++;
													rand = Random.Range(0,3);
													startX = (int)startTiles[rand].transform.position.x;
													startY = (int)startTiles[rand].transform.position.y;
												}
												if(_clearTiles[startX, startY] == null){
													startTiles[rand].GetComponent<Tile>().tileType = Tile.TileType.Random;
												}
												else{
													if(_clearTiles[startX, startY].name.Contains("Dirt"))
														startTiles[rand].GetComponent<Tile>().tileType = Tile.TileType.RandomOre;
													if(_clearTiles[startX, startY].name.Contains("Coal"))
														startTiles[rand].GetComponent<Tile>().tileType = Tile.TileType.RandomGem;
												}
												startTiles[rand].GetComponent<Tile>().CheckRandom();
												startTiles[rand].GetComponent<Tile>().SetSprite();
											}
								if(y+2 < 9)
									if(_tiles[x,y+1] != null)
										if(_tiles[x,y+2] != null)
											if(_tiles[x,y+1].GetComponent<Tile>().tileType == type && 
										   		_tiles[x,y+2].GetComponent<Tile>().tileType == type)
											{
												foundMatch = true;
												GameObject[] startTiles = new GameObject[3];
												startTiles[0] = _tiles[x, y];
												startTiles[1] = _tiles[x, y+1];
												startTiles[2] = _tiles[x, y+2];
												int rand = Random.Range(0,3);
												int startX = (int)startTiles[rand].transform.position.x;
												int startY = (int)startTiles[rand].transform.position.y;
												myLoop = 0;
												while(_minerCases[startX, startY] != null && myLoop < 10){
													myLoop++;
													rand = Random.Range(0,3);
													startX = (int)startTiles[rand].transform.position.x;
													startY = (int)startTiles[rand].transform.position.y;
												}
												if(_clearTiles[startX, startY] == null){
													startTiles[rand].GetComponent<Tile>().tileType = Tile.TileType.Random;
												}
												else{
													if(_clearTiles[startX, startY].name.Contains("Dirt"))
														startTiles[rand].GetComponent<Tile>().tileType = Tile.TileType.RandomOre;
													if(_clearTiles[startX, startY].name.Contains("Coal"))
														startTiles[rand].GetComponent<Tile>().tileType = Tile.TileType.RandomGem;
												}
												startTiles[rand].GetComponent<Tile>().CheckRandom();
												startTiles[rand].GetComponent<Tile>().SetSprite();
											}
								//SQUARES!
								if(x < 8 && y < 8)
								if(_tiles[x,y+1] != null)
									if(_tiles[x,y+1].GetComponent<Tile>().tileType == type)
										if(_tiles[x+1,y] != null)
											if(_tiles[x+1,y].GetComponent<Tile>().tileType == type)
												if(_tiles[x+1,y+1] != null)
													if(_tiles[x+1,y+1].GetComponent<Tile>().tileType == type){
														// A 2×2 block of one type also counts as a starting
														// match; one of its four tiles is rerolled the same
														// way.
														foundMatch = true;
														GameObject[] startTiles = new GameObject[4];
														startTiles[0] = _tiles[x, y];
														startTiles[1] = _tiles[x+1, y];
														startTiles[2] = _tiles[x, y+1];
														startTiles[3] = _tiles[x+1, y+1];
														int rand = Random.Range(0,4);
														int startX = (int)startTiles[rand].transform.position.x;
														int startY = (int)startTiles[rand].transform.position.y;
														myLoop = 0;
														while(_minerCases[startX, startY] != null && myLoop < 10){
															myLoop++;
															rand = Random.Range(0,4);
															startX = (int)startTiles[rand].transform.position.x;
															startY = (int)startTiles[rand].transform.position.y;
														}
														if(_clearTiles[startX, startY] == null){
															startTiles[rand].GetComponent<Tile>().tileType = Tile.TileType.Random;
														}
														else{
															if(_clearTiles[startX, startY].name.Contains("Dirt"))
																startTiles[rand].GetComponent<Tile>().tileType = Tile.TileType.RandomOre;
															if(_clearTiles[startX, startY].name.Contains("Coal"))
																startTiles[rand].GetComponent<Tile>().tileType = Tile.TileType.RandomGem;
														}
														startTiles[rand].GetComponent<Tile>().CheckRandom();
														startTiles[rand].GetComponent<Tile>().SetSprite();
													}
							}
			}
		}
		// A reroll can create a new match, so the whole board is scanned again until a pass
		// changes nothing.
		if(foundMatch == true){
			CheckStartup();
		}
	}

	void ShowText(string text){
		// Text appears only while inGame is true; callers set inGame before showing end-of-game
		// text.
		if(inGame){
			Menu_PopUpText.CreateBonusText(text);
		}
	}
	
	void ShowVictory(string text, int points){
		// Shows the text on a floating label and adds points through the usual tally.
		Transform t = Instantiate(floatingText) as Transform;
		t.GetComponent<TextFade>().UpdateText(text);
		StartCoroutine(AddScore(points));
	}
	
	//Adding up score until animation is done - then add all to total
	IEnumerator ScoreDelay(float delay){
		// Banks the current tally after a delay, so the popup has time to show.
		yield return new WaitForSeconds(delay);
		StartCoroutine("ShowScore");
	}
	
	IEnumerator ShowScore(){
		// The tally joins the total every time. It also counts for the highest-cascade-score
		// statistic, but only before the game ends.
		score += myScore;
		if(!gameOver)
			if(myScore > statController.highestCascadeScore)
				statController.highestCascadeScore = myScore;
		gameManager.currentScore = score;
		if(gameManager.targetName == "score")
			gameManager.targetProgress = score;

		// The total is captured now, so the display shows this value after the 0.15-second wait.
		int tempScore = score;

		// While a popup exists, it moves to the score label, the tally resets and the display and
		// target are updated.
		if(myScoreObject != null){
			myScoreObject.GetComponent<Menu_PopUpScore>().MoveToScoreLabel();
			myScore = 0;
			yield return new WaitForSeconds(0.15f);
			scoreDisplay.GetComponent<TextMesh>().text = tempScore.ToString("#,#");
			gameManager.CheckTargetScore();
		}
		
	}
	IEnumerator AddScore(int amount){
		// A tally starting from zero gets a new popup under the menu's centre anchor.
		if(myScore == 0){
			myScoreObject = NGUITools.AddChild(GameObject.FindWithTag("MenuManager").transform.FindChild("Anchor - Center").gameObject, popupScore);
		}
		// The multiplier applies when points are added: 300 under x2 adds 600, even if the boost
		// ends before banking.
		myScore += (amount * boostMulti);
		// The label updates one frame later, so several AddScore calls in a frame show their
		// combined total. Example: 150 and 300 with no boost show +450.
		yield return null;
		myScoreObject.GetComponent<UILabel>().text = ("+" + myScore.ToString("#,#"));
	}
	
	//Use a Boost!
	public void UseBoost(string boostName, int x, int y){
		// Every case reads _tiles[x, y], so the chosen cell must hold a tile. An unknown boost
		// name matches no case and leaves input closed.
		statController.singleGameBoostsUsed = 1;
		timerStarted = false;
		showHint = false;
		canInput = false;
		Tile.TileType createType = Tile.TileType.Invisible;
		Tile.UpgradeType createUpgrade = Tile.UpgradeType.Regular;
		switch (boostName) {
		case "survey":{
			bool isBouncing = false;
			// A truck boost surveys the chosen tile's type with no truck to destroy, so it does
			// not consume truckPlutonium.
			if(_tiles[x, y].GetComponent<Tile>().upgradeType == Tile.UpgradeType.Advanced){
				isBouncing = true;
			}
			StartCoroutine(Survey(_tiles[x, y], isBouncing, null));
			break;
		}
		case "shovel":
			// The shovel destroys only plutonium here; on any other tile it scores shovelPoints.
			// UsedShovel later runs ClearScreen.
			if(_tiles[x,y].GetComponent<Tile>().tileType == Tile.TileType.Plutonium){
				statController.totalPlutoniumShovel++;
				audioManager.PlaySFX(34, true, 7);
				DestroyTile(x, y, false);
				Instantiate(plutoniumShovel);
				StartCoroutine(AddScore(shovelPlutoniumPoints));
			}
			else{
				Instantiate(normalShovel);
				StartCoroutine(AddScore(shovelPoints));
			}
			statController.totalBoostShovel++;
			StartCoroutine("ScoreDelay", 1.5f);
			if(!isMultiplayer){
				ac.UseBoost(2);
			}
			canInput = true;
			break;
		case "pickaxe":
			// On plutonium the pickaxe also destroys the four orthogonal neighbours; either way,
			// the chosen tile is destroyed.
			if(_tiles[x,y].GetComponent<Tile>().tileType == Tile.TileType.Plutonium){
				statController.totalPlutoniumPickaxe++;
				audioManager.PlaySFX(34, true, 7);
				if(x-1 > -1){
					if(_tiles[x-1,y] != null){
						DestroyTile(x-1, y, true);
					}
				}
				if(x+1 < 9){
					if(_tiles[x+1,y] != null){
						DestroyTile(x+1, y, true);
					}
				}
				if(y-1 > -1){
					if(_tiles[x,y-1] != null){
						DestroyTile(x, y-1, true);
					}
				}
				if(y+1 < 9){
					if(_tiles[x,y+1] != null){
						DestroyTile(x, y+1, true);
					}
				}
				StartCoroutine(AddScore(pickAxePlutoniumPoints));
			}
			else{
				StartCoroutine(AddScore(pickAxePoints));
			}
			statController.totalBoostPickaxe++;
			audioManager.PlaySFX(45, true, 0);
			if(!isMultiplayer){
				ac.UseBoost(0);
			}
			audioManager.PlaySFX(23, false);
			// The map is rebuilt after the hits and the drop starts unless drills, pops or TNT
			// will start it themselves.
			DestroyTile(x, y, true);
			RefreshList(false);
			if(clearCount == 0)
				if(!poppingRandom)
					if(!explodingTNT)
						StartCoroutine("DropTiles", true);
			break;
		case "tnt":
			statController.totalBoostTNT++;
			// A TNT boost on plutonium sets usePlutonium, so the blast covers 5×5. The tile turns
			// into TNT and explodes 0.1 seconds later through TNTDelay.
			if(_tiles[x,y].GetComponent<Tile>().tileType == Tile.TileType.Plutonium){
				usePlutonium = true;
			}
			createType = Tile.TileType.TNT;
			createUpgrade = Tile.UpgradeType.Regular;
			_tiles[x, y].GetComponent<Tile>().tileType = Tile.TileType.TNT;
			_tiles[x, y].GetComponent<Tile>().SetSprite();
			if(!isMultiplayer){
				ac.UseBoost(1);
			}
			StartCoroutine(TNTDelay(x,y));
			break;
		case "hardhat":
			// The hard hat adds 5 moves or 10 seconds; on plutonium it adds 10 moves or 20 seconds
			// and destroys the tile.
			if(_tiles[x,y].GetComponent<Tile>().tileType == Tile.TileType.Plutonium){
				statController.totalPlutoniumHat++;
				audioManager.PlaySFX(34, true, 7);
				StartCoroutine(AddScore(hardHatPlutoniumPoints));
				DestroyTile(x, y, true);
				if(gameManager.bMoves){
					gameManager.limit += 10;
				}
				else{
					gameManager.limit += 20;
				}
			}
			else{
				StartCoroutine(AddScore(hardHatPoints));
				if(gameManager.bMoves){
					gameManager.limit += 5;
				}
				else{
					gameManager.limit += 10;
				}
			}
			statController.totalBoostHat++;
			audioManager.PlaySFX(43, true, 0);
			// In time mode, ResetTimer is called after the limit changes.
			gameManager.UpdateLimit();
			if(!gameManager.bMoves)
				gameManager.ResetTimer();
			if(!isMultiplayer){
				ac.UseBoost(3);
			}
			canInput = true;
			StartCoroutine("DropTiles", true);
			break;
		case "multi":
			// Multi starts a 10-second multiplier: x4 on plutonium, which is destroyed, and x2
			// otherwise, with a sluice timer of 4 or 2.
			if(_tiles[x,y].GetComponent<Tile>().tileType == Tile.TileType.Plutonium){
				statController.totalPlutoniumSluice++;
				audioManager.PlaySFX(34, true, 7);
				DestroyTile(x, y, true);
				StartCoroutine(AddBonus(true));
				GameObject.FindGameObjectWithTag("UI").GetComponent<Menu_UI>().sluiceTimer.StartTimer(4);
			}
			else{
				StartCoroutine(AddBonus(false));
				GameObject.FindGameObjectWithTag("UI").GetComponent<Menu_UI>().sluiceTimer.StartTimer(2);
			}
			statController.totalBoostSluice++;
			audioManager.PlaySFX(47, true, 0);
			if(!isMultiplayer){
				ac.UseBoost(4);
			}
			canInput = true;
			StartCoroutine("DropTiles", true);
			break;
		}
	}
	
	public void UsedShovel(){
		// Closes input until ShovelDelay's ClearScreen pass resolves the board.
		canInput = false;
		StartCoroutine("ShovelDelay");
	}

	IEnumerator TNTDelay(int x, int y){
		// The short delay lets the TNT sprite show before DestroyTile starts the blast.
		yield return new WaitForSeconds(0.1f);
		DestroyTile(x, y, true);
	}

	IEnumerator ShovelDelay(){
		// The map is rebuilt first, then the board is tested for matches 1.5 seconds later.
		RefreshList(false);
		yield return new WaitForSeconds(1.5f);
		ClearScreen();
	}
	
	IEnumerator AddBonus(bool fromPlutonium){
		// Overlapping boosts each add to multiCount, and the latest boost sets the multiplier.
		// Example: two boosts five seconds apart leave multiCount at 1 when the first ends, and
		// only the second's end returns the multiplier to 1.
		multiCount++;
		if(fromPlutonium){
			boostMulti = 4;
			ShowText("x4 POINTS");
		}
		else{
			boostMulti = 2;
			ShowText("x2 POINTS");
		}
		yield return new WaitForSeconds(10.0f);
		multiCount--;
		if(multiCount == 0){
			ShowText("MULTI BONUS FINISHED");
			boostMulti = 1;
		}
	}

	void RemoveTile(GameObject tile){
		// The cell is found from the tile's position and cleared, so the tile must still be at its
		// cell.
		int tileX = (int)tile.transform.position.x;
		int tileY = (int)tile.transform.position.y;
		_tiles[tileX, tileY] = null;
		// The tile is hidden and pooled rather than destroyed, and any attached advance particles
		// are removed.
		tile.SetActive(false);
		unusedTiles.Add(tile);

		//Remove any particles attached
		if(tile.transform.FindChild("advanceParticles(Clone)"))
			Destroy(tile.transform.FindChild("advanceParticles(Clone)").gameObject);
	}

	void AddTile(Vector3 startPos, Vector3 moveTo, bool canAnimate, bool isOpal){
		// Takes the most recently pooled tile and resets it to a plain random tile or an opal.
		int tempSpot = unusedTiles.Count - 1;
		GameObject tempObj = unusedTiles[tempSpot];
		Tile tempTile = tempObj.GetComponent<Tile>();
		tempTile.upgradeType = Tile.UpgradeType.Regular;
		if(isOpal){
			tempTile.tileType = Tile.TileType.Opal;
		}
		else{
			tempTile.tileType = Tile.TileType.Random;
		}
		tempObj.SetActive(true);
		//Remove any particles attached
		for(int i = 0; i < tempObj.transform.childCount; i++){
			// Leftover advance particles are removed from the reused tile; only the first matching
			// child is destroyed.
			if(tempObj.transform.GetChild(i).name.Contains("advance")){
				Destroy(tempObj.transform.GetChild(i).gameObject);
				break;
			}
		}
		// The tile leaves the pool, starts at startPos and moves toward its target cell.
		unusedTiles.RemoveAt(tempSpot);
		tempObj.transform.position = startPos;
		tempTile.SetMovement(moveTo, tileSpeed, canAnimate);
		// The target cell is filled right away, so DropNew's next scan sees it as taken.
		_tiles[(int)moveTo.x, (int)moveTo.y] = tempObj;
		if(!isMultiplayer){
			ac.SaveSpawn((int)moveTo.x, (int)moveTo.y, (int)tempTile.GetComponent<Tile>().tileType);
		}
	}
}
