using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Sets boards up through the game's own objects, so that a case does not rest on the random fill.
static class Boards
{
	// The kinds that fill the rest of the board: gems in a pattern where no three line up and no square forms,
	// which leaves the ores and the specials to each case.
	static readonly Tile.TileType[] gems = { Tile.TileType.Diamond, Tile.TileType.Sapphire, Tile.TileType.Topaz };

	static readonly Dictionary<char, Tile.TileType> kinds = new Dictionary<char, Tile.TileType>
	{
		{ 'G', Tile.TileType.Gold }, { 'S', Tile.TileType.Silver }, { 'C', Tile.TileType.Copper },
		{ 'X', Tile.TileType.TNT }, { 'K', Tile.TileType.Survey }, { 'P', Tile.TileType.Plutonium },
		{ 'O', Tile.TileType.Opal }, { 'H', Tile.TileType.Gold }, { 'V', Tile.TileType.Gold }
	};

	// Starts level n as Level Info's Play does (StartGame and the HUD), after its data is changed; past the
	// level's tutorial unless progress says otherwise.
	public static GameRun Play(int level, int progress = 6, Action<LevelData> change = null)
	{
		GameRun game = new GameRun().Start();
		game.Get<PlayerData>("GameManager").levelProgress = progress;
		if(change != null)
			change(Resources.Load<GameObject>("Levels/Level" + level).GetComponent<LevelData>());
		GameManager gameManager = game.Get<GameManager>("GameManager");
		gameManager.levelNumber = level;
		gameManager.StartGame();
		MenuManager menuManager = game.Get<MenuManager>("MenuManager");
		menuManager.StartCoroutine(menuManager.SwapMenu("UI SP Portrait"));
		game.Run("wait 1");
		return game;
	}

	// Gives the plain tiles the gem pattern (dirt, coal, opals and the like stay), then the named cells their
	// kinds: "G04 H25" is gold at (0,4) and an advanced gold that drills across at (2,5) (V: down).
	public static GridController Set(string cells)
	{
		GridController grid = GameObject.FindWithTag("GameCamera").GetComponent<GridController>();
		for(int x = 0; x < 9; x++)
			for(int y = 0; y < 9; y++)
			{
				Tile tile = At(x, y);
				if(tile != null && tile.tileType >= Tile.TileType.Gold && tile.tileType <= Tile.TileType.Topaz)
					Give(tile, gems[(x + 2 * y) % 3], Tile.UpgradeType.Regular);
			}
		// One move is left near the top right corner, so that the board is not shuffled while a case waits.
		foreach(Tile tile in new[] { At(7, 6), At(7, 7), At(6, 8) })
			Give(tile, Tile.TileType.Diamond, Tile.UpgradeType.Regular);
		foreach(string cell in cells.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
		{
			Tile tile = At(cell[1] - '0', cell[2] - '0');
			Give(tile, kinds[cell[0]], cell[0] == 'H' || cell[0] == 'V' ? Tile.UpgradeType.Advanced : Tile.UpgradeType.Regular);
			tile.advanceDirection = cell[0] == 'V' ? Tile.AdvanceDirection.Vertical : Tile.AdvanceDirection.Horizontal;
		}
		return grid;
	}

	static void Give(Tile tile, Tile.TileType type, Tile.UpgradeType upgrade)
	{
		tile.tileType = type;
		tile.upgradeType = upgrade;
		tile.SetSprite();
	}

	public static Tile At(int x, int y)
	{
		GameObject tile = GameObject.FindWithTag("GameCamera").GetComponent<GridController>()._tiles[x, y];
		return tile == null ? null : tile.GetComponent<Tile>();
	}

	// The cells whose tiles the game has recorded as destroyed (ActionController's record, read by its lengths).
	public static HashSet<(int, int)> Destroyed()
	{
		List<int> actions = GameObject.FindWithTag("GameCamera").GetComponent<ActionController>().myActions;
		int[] length = { 0, 5, 3, 4, 1, 5, 5, 5, 4, 3, 2, 1, 3, 4, 4, 2 };
		HashSet<(int, int)> cells = new HashSet<(int, int)>();
		for(int i = 0; i < actions.Count; i += length[actions[i] - 100])
			if(actions[i] == 102)
				cells.Add((actions[i + 1], actions[i + 2]));
		return cells;
	}

	// The "+N" that the current cascade shows.
	public static string Popup()
	{
		return GameObject.FindWithTag("ScorePopUp").GetComponent<UILabel>().text;
	}

	// Carries out the commands on another thread and tells whether they ended within the given seconds, so that a
	// board that stops the game fails its case instead of holding up the run.
	public static bool EndsWithin(GameRun game, int seconds, params string[] commands)
	{
		return System.Threading.Tasks.Task.Run(() => game.Run(commands)).Wait(seconds * 1000);
	}

	// Texts of the messages shown over the board at the moment.
	public static IEnumerable<string> Messages()
	{
		return Engine.SceneObjects().Where(go => go.activeInHierarchy && go.name.StartsWith("PopUp Text")).Select(go => go.GetComponent<UILabel>().text);
	}

	// Runs the game in steps of a tenth of a second until the condition holds or the time is up; gives back the
	// messages shown on the way.
	public static List<string> WaitFor(GameRun game, float seconds, Func<bool> done)
	{
		List<string> seen = new List<string>();
		for(float t = 0; t < seconds && !done(); t += 0.1f)
		{
			game.Run("wait 0.1");
			seen.AddRange(Messages().Where(m => !seen.Contains(m)));
		}
		return seen;
	}
}

// The rules the board rests on: the shapes a swap lines up and the specials they make, what each special clears,
// swapping back, dropping and refilling, how each target counts, and what the end of a level saves.
public class BoardRulesTests
{
	static readonly Tile.TileType Gold = Tile.TileType.Gold;

	// Each swipe moves the gold at (2,5) down to (2,4); the tile kept from a larger match is the moved one.
	[Theory]
	[InlineData("G04 G14 G25", "+150", 3, null)]
	[InlineData("G04 G14 G34 G25", "+300", 3, "Advanced")]
	[InlineData("G13 G14 G23 G25", "+300", 3, "Advanced")]
	[InlineData("G04 G14 G34 G44 G25", "+550", 4, "Plutonium")]
	[InlineData("G04 G14 G23 G22 G25", "+450", 4, "Survey")]
	[InlineData("G14 G34 G23 G22 G25", "+450", 4, "Survey")]
	public void AMatchClearsAndScoresAndALargerOneKeepsTheMovedTileAsItsSpecial(string cells, string points, int cleared, string special)
	{
		using(GameRun game = Boards.Play(1))
		{
			GridController grid = Boards.Set(cells);
			game.Run("swipe 2 5 2 4", "wait 0.3");

			Assert.Equal(points, Boards.Popup());
			Assert.Equal(cleared, Enumerable.Range(0, 81).Count(i => grid._tiles[i % 9, i / 9] == null));
			Tile kept = Boards.At(2, 4);
			if(special == null)
				Assert.Null(kept);
			else if(special == "Advanced")
				Assert.Equal((Gold, Tile.UpgradeType.Advanced), (kept.tileType, kept.upgradeType));
			else
				Assert.Equal(special, kept.tileType.ToString());
		}
	}

	[Fact]
	public void TwoMatchesOfDifferentKindsThatTouchLeaveATntAmongThem()
	{
		using(GameRun game = Boards.Play(1))
		{
			Boards.Set("G04 G14 S24 S05 S15 G25");
			game.Run("swipe 2 5 2 4", "wait 0.3");

			Assert.Equal("+300", Boards.Popup());
			List<Tile> left = new[] { 0, 1, 2 }.SelectMany(x => new[] { Boards.At(x, 4), Boards.At(x, 5) }).Where(t => t != null).ToList();
			Assert.Equal(Tile.TileType.TNT, Assert.Single(left).tileType);
		}
	}

	// A drill crosses the line it was matched across, TNT blasts the cells around it (two more each way with
	// plutonium), and a truck takes every tile of the kind it is swapped with.
	[Theory]
	[InlineData("G04 G14 H25", "2 5 2 4", "20 21 22 23 24 25 26 27 28")]
	[InlineData("X44", "4 4 5 4", "43 44 45 53 54 55 63 64 65")]
	[InlineData("P44 X54", "4 4 5 4", "22 23 24 25 26 32 33 34 35 36 42 43 44 45 46 52 53 54 55 56 62 63 64 65 66")]
	[InlineData("K44 G54 G00 G27 G88", "4 4 5 4", "44 54 00 27 88")]
	public void SpecialsClearWhatTheyCode(string cells, string swipe, string cleared)
	{
		using(GameRun game = Boards.Play(1))
		{
			Boards.Set(cells);
			game.Run("swipe " + swipe, "wait 3");

			HashSet<(int, int)> destroyed = Boards.Destroyed();
			foreach(string cell in cleared.Split(' '))
				Assert.Contains((cell[0] - '0', cell[1] - '0'), destroyed);
			Assert.Equal(19, game.Get<GameManager>("GameManager").limit);
		}
	}

	[Fact]
	public void ASwapWithoutAMatchGoesBackAndCostsNoMove()
	{
		using(GameRun game = Boards.Play(1))
		{
			Boards.Set("G04");
			Tile a = Boards.At(0, 4), b = Boards.At(1, 4);
			game.Run("swipe 0 4 1 4", "wait 1");

			Assert.Equal(new Vector3(0, 4, 0), a.transform.position);
			Assert.Equal(new Vector3(1, 4, 0), b.transform.position);
			Assert.Same(a, Boards.At(0, 4));
			Assert.Equal(20, game.Get<GameManager>("GameManager").limit);
			Assert.DoesNotContain(101, game.Get<ActionController>("GameCamera").myActions);
			Assert.True(game.Get<GridController>("GameCamera").canInput);
		}
	}

	[Fact]
	public void TilesAboveAClearDropIntoItNewOnesFillTheBoardAndACascadeScoresAgain()
	{
		using(GameRun game = Boards.Play(1))
		{
			// Gold down the left column; the silver above it falls beside two more silvers.
			Boards.Set("G00 G01 G12 S03 S10 S20");
			Tile above = Boards.At(0, 4);
			game.Run("swipe 1 2 0 2", "wait 4");

			Assert.Equal(new Vector3(0, 0, 0), above.transform.position);
			Assert.Contains((1, 0), Boards.Destroyed());
			Assert.Contains((2, 0), Boards.Destroyed());
			Assert.True(game.Get<GameManager>("GameManager").currentScore >= 300);
			Assert.True(game.Get<StatController>("GameManager").highestCascade >= 2);
			GridController grid = game.Get<GridController>("GameCamera");
			Assert.All(Enumerable.Range(0, 81), i => Assert.True(grid._tiles[i % 9, i / 9] != null));
			Assert.Equal(81, GameObject.FindGameObjectsWithTag("Tile").Length);
		}
	}

	// Targets: level 2 counts copper, 3 the dirt and coal left, 4 the opals dropped, 5 the miner's letters.
	[Fact]
	public void ATileTargetCountsTheTilesOfItsKindCleared()
	{
		using(GameRun game = Boards.Play(2))
		{
			GameManager gameManager = game.Get<GameManager>("GameManager");
			Assert.Equal(("copper", 15), (gameManager.targetName, gameManager.targetProgress));
			Boards.Set("C04 C14 C25");
			game.Run("swipe 2 5 2 4", "wait 0.3");
			Assert.Equal(12, gameManager.targetProgress);
			Assert.Equal("12", Host.Find("UI SP Portrait/Target/Count").GetComponent<UILabel>().text);

			// Gold does not count.
			game.Run("wait 3");
			int left = gameManager.targetProgress;
			Boards.Set("G06 G16 G27");
			game.Run("swipe 2 7 2 6", "wait 0.3");
			Assert.Equal(left, gameManager.targetProgress);
		}
	}

	[Fact]
	public void ABlockingTargetCountsTheDirtAndCoalLeftAndAMatchBesideDirtTurnsItIntoCoveredOre()
	{
		using(GameRun game = Boards.Play(3))
		{
			GameManager gameManager = game.Get<GameManager>("GameManager");
			GridController grid = game.Get<GridController>("GameCamera");
			Assert.Equal((10, 10), (grid.GetClear(), gameManager.targetProgress));

			// Gold beside the three dirt tiles of the bottom row breaks each into an ore under a dirt cover.
			Boards.Set("G01 G11 G22");
			game.Run("swipe 2 2 2 1", "wait 0.3");
			for(int x = 0; x < 3; x++)
			{
				Assert.Contains(Boards.At(x, 0).tileType, new[] { Gold, Tile.TileType.Silver, Tile.TileType.Copper });
				Assert.StartsWith("Dirt", grid._clearTiles[x, 0].name);
			}
			Assert.Equal(10, grid.GetClear());
			game.Run("wait 3");
			Assert.Equal(grid.GetClear(), gameManager.targetProgress);

			// Matching the tile under the cover at (3,4) takes the cover away.
			int left = grid.GetClear();
			Boards.Set("G14 G34 G25");
			game.Run("swipe 2 5 2 4", "wait 0.3");
			Assert.True(grid._clearTiles[3, 4] == null);
			Assert.Equal((left - 1, left - 1), (grid.GetClear(), gameManager.targetProgress));
		}
	}

	[Fact]
	public void ADropTargetCountsTheOpalsThatReachTheBottom()
	{
		using(GameRun game = Boards.Play(4))
		{
			GameManager gameManager = game.Get<GameManager>("GameManager");
			Boards.Set("O41 G20 G30 G50");
			Tile opal = Boards.At(4, 1);
			game.Run("swipe 5 0 4 0", "wait 0.7");

			Assert.Equal(1, gameManager.targetProgress);
			Assert.Equal(1, game.Get<GridController>("GameCamera").opalDropped);
			game.Run("wait 0.5");
			Assert.True(opal.transform.position.y < 0);
		}
	}

	[Fact]
	public void AMinerTargetCountsTheLettersFreedFromTheirCases()
	{
		using(GameRun game = Boards.Play(5))
		{
			GameManager gameManager = game.Get<GameManager>("GameManager");
			GridController grid = game.Get<GridController>("GameCamera");
			MinerCase glass = grid._minerCases[4, 4].GetComponent<MinerCase>();
			Boards.Set("G24 G44 G35");
			// A match beside the case takes one of its four hits; the tile inside stays.
			game.Run("swipe 3 5 3 4", "wait 0.3");
			Assert.Equal((3, 5), (glass.health, gameManager.targetProgress));
			Assert.Equal(Gold, Boards.At(4, 4).tileType);
			game.Run("wait 3");

			glass.health = 1;
			Boards.Set("G24 G44 G35");
			game.Run("swipe 3 5 3 4", "wait 0.3");
			Assert.Equal(4, gameManager.targetProgress);
			Assert.Equal(Tile.TileType.Miner, Boards.At(4, 4).tileType);
			Assert.Equal("t_Hazard_M", Boards.At(4, 4).GetComponent<SpriteRenderer>().sprite.name);
		}
	}

	[Fact]
	public void AFollowOnMatchOfFourWhoseTilesAreAllInCasesHitsTheCasesAndPlayGoesOn()
	{
		using(GameRun game = Boards.Play(5))
		{
			GridController grid = game.Get<GridController>("GameCamera");
			GameObject glass = grid._minerCases[4, 4];
			foreach(int x in new[] { 2, 3, 5 })
				grid._minerCases[x, 4] = UnityEngine.Object.Instantiate(glass, new Vector3(x, 4, -1), Quaternion.identity) as GameObject;
			Boards.Set("G24 G34 G44 G54 S06 S16 S27");
			Assert.True(Boards.EndsWithin(game, 30, "swipe 2 7 2 6", "wait 3"));

			// Each scan after a drop finds the line again and hits every case, until the cases break.
			Assert.Equal(0, glass.GetComponent<MinerCase>().health);
			Assert.Equal(Tile.TileType.Miner, Boards.At(4, 4).tileType);
		}
	}

	// The end of a won level: stars from the score, the best score and its stars kept only when beaten, a coin for
	// the first win or for passing the third star, and the next level opened from the furthest one only.
	[Theory]
	[InlineData(4, 4, 0, 0, 20000, 1, 20000, true, 5, 1)]
	[InlineData(1, 3, 12000, 1, 35000, 3, 35000, true, 3, 1)]
	[InlineData(1, 3, 25000, 2, 28000, 2, 28000, true, 3, 0)]
	[InlineData(1, 3, 25000, 2, 9000, 2, 25000, false, 3, 0)]
	[InlineData(6, 6, 0, 0, 5000, 0, 5000, true, 6, 1)]
	public void AWinSavesStarsBestScoreCoinAndProgressByTheRules(int level, int progress, int best, int stars, int score, int newStars, int newBest, bool highscore, int newProgress, int coins)
	{
		using(GameRun game = Boards.Play(level, progress))
		{
			PlayerData playerData = game.Get<PlayerData>("GameManager");
			playerData.highscore[level] = best;
			playerData.starRating[level] = stars;
			int coinsBefore = playerData.coins;
			GameManager gameManager = game.Get<GameManager>("GameManager");
			gameManager.victory = true;
			gameManager.currentScore = score;
			gameManager.EndGame();
			game.Run("wait 2.5");

			Assert.Equal((newStars, newBest, highscore), (playerData.starRating[level], playerData.highscore[level], gameManager.newHighscore));
			Assert.Equal((newProgress, coinsBefore + coins), (playerData.levelProgress, playerData.coins));
			Assert.Equal(newBest, PlayerPrefs.GetInt("highscore_" + level, 0));
			Assert.NotNull(Host.Find("Anchor - Center/Level Passed"));
		}
	}
}
