/*
 * Drives the game through GameRun's text commands (wait, click, tap, swipe, show, board, tilt) and
 * checks the result three ways: components fetched by object name, the text that "show" prints for
 * HUD objects, and the board dump that Cell parses. PlayLevel writes level progress and boost
 * counts into PlayerData before walking the menus, so each test starts inside a level with its
 * chosen boosts in the HUD slots. MakePlutonium turns a tile into plutonium so that a boost tapped
 * on it takes its stronger form.
 */
using UnityEngine;
using Xunit;

// The in-level HUD and the boosts used during a level.
public class BoostTests
{
	// Opens a level (Level 1 unless named) from the main menu with the given boosts taken in Level Info, as a player
	// does, and closes the tutorial that the first levels open.
	static void PlayLevel(GameRun game, params string[] boosts)
	{
		PlayLevel(game, 1, boosts);
	}

	static void PlayLevel(GameRun game, int level, params string[] boosts)
	{
		// Two of each of these three boosts lets a test take the same one twice, as the pickaxe,
		// hard hat and multiplier tests do.
		PlayerData playerData = game.Get<PlayerData>("GameManager");
		playerData.levelProgress = level;
		playerData.boostMulti = 2;
		playerData.boostPickaxe = 2;
		playerData.boostHardHat = 2;
		game.Run("wait 2", "click Play", "wait 2", "click Level " + level, "wait 2", "click Tabs/Boosts/Button", "wait 1");
		foreach(string boost in boosts)
			game.Run("click Grid/" + boost);
		game.Run("click Grid/Play", "wait 4");
		// The tutorial is looked up rather than always clicked, so the helper also serves levels
		// that open none.
		if(Host.Find("Tutorial/Close") != null)
			game.Run("click Tutorial/Close", "wait 2");
	}

	static GridController Grid(GameRun game)
	{
		return game.Get<GridController>("GameCamera");
	}

	static Tile TileAt(GameRun game, int x, int y)
	{
		return Grid(game)._tiles[x, y].GetComponent<Tile>();
	}

	static void MakePlutonium(GameRun game, int x, int y)
	{
		TileAt(game, x, y).tileType = Tile.TileType.Plutonium;
		TileAt(game, x, y).SetSprite();
	}

	static float HighlightAlpha(int slot)
	{
		// The slot's Highlight sprite reads 1 while its boost is armed and 0 otherwise, as the
		// first test checks.
		return Host.Find("Active Boosts/Slot " + slot + "/Highlight").GetComponent<UISprite>().alpha;
	}

	// What the board shows at a cell: a sprite name, or "." when no tile is there.
	static string Cell(GameRun game, int x, int y)
	{
		// Each "board" line is a row number, a colon, then that row's cells separated by spaces;
		// for y = 4 the line starting "4:" is split after the colon and entry x is taken.
		foreach(string line in game.Run("board").Split('\n'))
			if(line.StartsWith(y + ":"))
				return line.Substring(line.IndexOf(':') + 1).Trim().Split(' ')[x];
		return null;
	}

	[Fact]
	public void BoostsTakenInLevelInfoFillTheHudSlotsAndAClickArmsDisarmsAndSpendsThem()
	{
		using(GameRun game = new GameRun().Start())
		{
			PlayLevel(game, "tnt", "pickaxe");
			// Slots fill in the order the boosts were taken, and an empty slot shows t_pixel.
			Assert.Equal("Boost t_Boost_Dymanite\n", game.Run("show Slot 0/Boost"));
			Assert.Equal("Boost t_Boost_Pick\n", game.Run("show Slot 1/Boost"));
			Assert.Equal("Boost t_pixel\n", game.Run("show Slot 2/Boost"));
			InputController input = game.Get<InputController>("GameCamera");

			// Clicking a filled slot arms its boost: boostInput turns true, the highlight shows
			// and the centre anchor reads BOOST ACTIVE; a second click disarms it.
			game.Run("click Slot 0", "wait 0.5");
			Assert.True(input.boostInput);
			Assert.Equal(1f, HighlightAlpha(0));
			Assert.Contains("\"BOOST ACTIVE\"", game.Run("show Anchor - Center"));
			game.Run("click Slot 0", "wait 0.5");
			Assert.False(input.boostInput);
			Assert.Equal(0f, HighlightAlpha(0));
			// An empty slot arms nothing.
			game.Run("click Slot 2", "wait 0.5");
			Assert.False(input.boostInput);

			// The default of 1 lets this pass whether boostTNT is still unsaved or holds 1; after
			// the tap below it must read 0.
			Assert.Equal(1, PlayerPrefs.GetInt("boostTNT", 1));
			// A tap while armed spends the boost: its slot empties, the pickaxe keeps slot 1 and
			// input is disarmed.
			game.Run("click Slot 0", "tap 4 4", "wait 3");
			Assert.Equal("Boost t_pixel\n", game.Run("show Slot 0/Boost"));
			Assert.Equal("Boost t_Boost_Pick\n", game.Run("show Slot 1/Boost"));
			Assert.False(input.boostInput);
			Assert.Equal(0, PlayerPrefs.GetInt("boostTNT", 1));
			// After the restart PlayerData still has boostTNT at 0, so the spent count was stored
			// and not only kept in memory.
			game.Restart();
			Assert.Equal(0, game.Get<PlayerData>("GameManager").boostTNT);
		}
	}

	[Fact]
	public void TntTurnsTheTileIntoTntThatClearsTheCellsAroundIt()
	{
		using(GameRun game = new GameRun().Start())
		{
			PlayLevel(game, "tnt");
			game.Run("click Slot 0", "tap 4 4");
			// The tap makes the tile TNT at once, both in its type and in the board dump.
			Assert.Equal(Tile.TileType.TNT, TileAt(game, 4, 4).tileType);
			Assert.Equal("t_tnt", Cell(game, 4, 4));
			// After 0.55 s the 3 by 3 block centred on (4, 4) is empty, while cells two away, such
			// as (2, 4) and (4, 6), keep their tiles.
			game.Run("wait 0.55");
			for(int x = 3; x <= 5; x++)
				for(int y = 3; y <= 5; y++)
					Assert.Equal(".", Cell(game, x, y));
			Assert.NotEqual(".", Cell(game, 2, 4));
			Assert.NotEqual(".", Cell(game, 4, 6));
			game.Run("wait 3");
			Assert.DoesNotContain(".", game.Run("board"));
			Assert.True(game.Get<GameManager>("GameManager").currentScore >= 1500);
		}
	}

	[Fact]
	public void ThePickaxeBreaksTheTileAndOnPlutoniumItsFourNeighboursToo()
	{
		using(GameRun game = new GameRun().Start())
		{
			PlayLevel(game, "pickaxe", "pickaxe");
			// The plain pickaxe clears only the tapped cell; its neighbours (1, 2) and (2, 1)
			// stay.
			game.Run("click Slot 0", "tap 1 1");
			Assert.Equal(".", Cell(game, 1, 1));
			Assert.NotEqual(".", Cell(game, 1, 2));
			Assert.NotEqual(".", Cell(game, 2, 1));
			game.Run("wait 3");

			MakePlutonium(game, 5, 5);
			game.Run("click Slot 1", "tap 5 5");
			foreach(int[] cell in new[] { new[] { 5, 5 }, new[] { 4, 5 }, new[] { 6, 5 }, new[] { 5, 4 }, new[] { 5, 6 } })
				Assert.Equal(".", Cell(game, cell[0], cell[1]));
			// On plutonium at (5, 5) the cross of five cells clears, while the diagonal cells (4,
			// 4) and (6, 6) stay.
			Assert.NotEqual(".", Cell(game, 4, 4));
			Assert.NotEqual(".", Cell(game, 6, 6));
		}
	}

	[Fact]
	public void TheHardHatAddsFiveMovesOrTenOnPlutonium()
	{
		using(GameRun game = new GameRun().Start())
		{
			PlayLevel(game, "hardhat", "hardhat");
			GameManager gameManager = game.Get<GameManager>("GameManager");
			int moves = gameManager.limit;
			game.Run("click Slot 0", "tap 4 4", "wait 2");
			Assert.Equal(moves + 5, gameManager.limit);
			Assert.Equal("Amount \"" + (moves + 5) + "\"\n", game.Run("show Limit/Amount"));
			MakePlutonium(game, 4, 4);
			game.Run("click Slot 1", "tap 4 4", "wait 2");
			// The second hard hat, used on plutonium, adds ten more, so the total is 15 over the
			// starting count.
			Assert.Equal(moves + 15, gameManager.limit);
		}
	}

	[Fact]
	public void OnATimedLevelTheHardHatAddsTenSecondsAndTheTimerRunsOnFromThere()
	{
		using(GameRun game = new GameRun().Start())
		{
			PlayLevel(game, 6, "hardhat");
			GameManager gameManager = game.Get<GameManager>("GameManager");
			// bMoves false marks level 6 as timed, so limit holds seconds that keep counting down.
			Assert.False(gameManager.bMoves);
			int seconds = gameManager.limit;
			game.Run("click Slot 0", "tap 4 4", "wait 2");
			// Ten seconds are added but about two pass during the wait, so limit lands between
			// seconds + 7 and + 9; three seconds later it is between + 4 and + 6.
			Assert.InRange(gameManager.limit, seconds + 7, seconds + 9);
			game.Run("wait 3");
			Assert.InRange(gameManager.limit, seconds + 4, seconds + 6);
			Assert.Equal("Amount \"" + CustomTime.ConvertSecondsToTime(gameManager.limit) + "\"\n", game.Run("show Limit/Amount"));
		}
	}

	[Fact]
	public void TheMultiplierDoublesPointsForTenSecondsAndASecondOneWaitsForIt()
	{
		using(GameRun game = new GameRun().Start())
		{
			PlayLevel(game, "multi", "multi", "hardhat");
			GameManager gameManager = game.Get<GameManager>("GameManager");
			InputController input = game.Get<InputController>("GameCamera");
			game.Run("click Slot 0", "tap 4 4", "wait 1");
			// One second after starting, the X2 fill is between 0.8 and 0.95, which fits a
			// ten-second run (0.9 left).
			Assert.Equal("Sluice Timer\n  Timer Sprite t_SluiceTimer\n  Label \"X2\"\n", game.Run("show Sluice Timer"));
			Assert.InRange(Host.Find("Sluice Timer/Timer Sprite").GetComponent<UISprite>().fillAmount, 0.8f, 0.95f);
			// A second multiplier cannot be armed while the first one runs.
			game.Run("click Slot 1", "wait 0.5");
			Assert.False(input.boostInput);

			int score = gameManager.currentScore;
			// The hard hat's tap, made while points are doubled, adds exactly 1000.
			game.Run("click Slot 2", "tap 4 4", "wait 3");
			Assert.Equal(score + 1000, gameManager.currentScore);

			// Seven more seconds take the run past ten: the timer is gone and the second
			// multiplier can now be armed.
			game.Run("wait 7");
			Assert.StartsWith("no active object", game.Run("show Sluice Timer"));
			game.Run("click Slot 1", "wait 0.5");
			Assert.True(input.boostInput);
		}
	}

	[Fact]
	public void TheShovelSwapsTheTilesUnderItsHalvesOnlyWhenEnoughCellsAreValid()
	{
		using(GameRun game = new GameRun().Start())
		{
			PlayLevel(game, "shovel");
			// Tapping places the shovel with both halves on valid cells, shown by canUse, the
			// green animator and the slot's activate highlight.
			game.Run("click Slot 0", "tap 4 4", "wait 0.5");
			ShovelController shovel = game.Get<ShovelController>("Shovel");
			ShovelParticle left = shovel.shovelL.GetComponentInChildren<ShovelParticle>();
			ShovelParticle right = shovel.shovelR.GetComponentInChildren<ShovelParticle>();
			Assert.True(left.canUse && right.canUse);
			Assert.Equal("Shovel Green", left.GetComponent<Animator>().runtimeAnimatorController.name);
			Assert.Equal("Highlight t_Boost_ShovelActivate\n", game.Run("show Slot 0/Highlight"));

			// Both halves on one cell: both red, and the slot's click leaves the shovel in place.
			game.Run("swipe 3 4 5 4");
			// The swipe drags the left half from (3, 4) onto (5, 4), so both halves cover one
			// cell.
			Assert.Equal(new Vector3(5, 4, 0), shovel.shovelL.transform.position);
			Assert.False(left.canUse || right.canUse);
			Assert.Equal("Shovel Red", left.GetComponent<Animator>().runtimeAnimatorController.name);
			// While either half is invalid, the slot's click keeps both the shovel and the boost.
			game.Run("click Slot 0", "wait 0.5");
			Assert.NotNull(GameObject.FindWithTag("Shovel"));
			Assert.Equal("Boost t_Boost_Shovel\n", game.Run("show Slot 0/Boost"));

			game.Run("swipe 5 4 2 7");
			Assert.True(left.canUse && right.canUse);
			// The tiles are taken before the swap so their new positions can be checked: each ends
			// up at the cell under the other half.
			GameObject fromLeft = Grid(game)._tiles[2, 7];
			GameObject fromRight = Grid(game)._tiles[5, 4];
			game.Run("click Slot 0", "wait 1.3");
			Assert.Null(GameObject.FindWithTag("Shovel"));
			Assert.Equal(new Vector3(5, 4, 0), fromLeft.transform.position);
			Assert.Equal(new Vector3(2, 7, 0), fromRight.transform.position);
			Assert.Equal("Boost t_pixel\n", game.Run("show Slot 0/Boost"));
			game.Run("wait 3");
			Assert.True(game.Get<InputController>("GameCamera").canInput);
		}
	}

	[Fact]
	public void ThePlutoniumShovelNeedsAllEightCellsValid()
	{
		using(GameRun game = new GameRun().Start())
		{
			PlayLevel(game, "shovel");
			MakePlutonium(game, 4, 4);
			game.Run("click Slot 0", "tap 4 4", "wait 0.5");
			ShovelController shovel = game.Get<ShovelController>("Shovel");
			Assert.True(shovel.isPlutonium);
			// A plutonium shovel has four particles per half, eight cells in all, and every one
			// must be valid.
			Assert.Equal(4, shovel.shovelL.transform.childCount);
			// One cell of the right half over another cell of the left half.
			game.Run("swipe 5 4 2 5");
			// Only the two overlapping particles are invalid, and that alone blocks the swap.
			Assert.Equal(2, System.Array.FindAll(GameObject.FindGameObjectsWithTag("ShovelParticle"), p => !p.GetComponent<ShovelParticle>().canUse).Length);
			game.Run("click Slot 0", "wait 0.5");
			Assert.NotNull(GameObject.FindWithTag("Shovel"));
			// The left half, first under the press, goes to the bottom right.
			game.Run("swipe 2 5 6 2");
			game.Run("click Slot 0", "wait 0.5");
			Assert.Null(GameObject.FindWithTag("Shovel"));
			Assert.Equal("Boost t_pixel\n", game.Run("show Slot 0/Boost"));
		}
	}

	[Fact]
	public void TiltingSwapsInTheLandscapeHudWithTheSameBoosts()
	{
		using(GameRun game = new GameRun().Start())
		{
			PlayLevel(game, "pickaxe");
			Vector3 portrait = Host.Find("Active Boosts/Slot 0").transform.position;
			game.Run("tilt landscape", "wait 1");
			// Tilting swaps in the landscape HUD, whose slot 0 still holds the pickaxe and still
			// arms it.
			Assert.Equal("UI SP Landscape", GameObject.FindWithTag("UI").name);
			Assert.NotEqual(portrait, Host.Find("Active Boosts/Slot 0").transform.position);
			Assert.Equal("Boost t_Boost_Pick\n", game.Run("show Slot 0/Boost"));
			game.Run("click Slot 0", "wait 0.5");
			Assert.True(game.Get<InputController>("GameCamera").boostInput);
			Assert.Equal(1f, HighlightAlpha(0));
		}
	}
}
