/*
 * Checks single-player play from end to end: a board filled with no ready-made line of three, a
 * swipe that scores and refills, hints and shuffles, move and time limits, the pass and fail
 * screens with what they save, and the standalone Level scene. Tests either edit the loaded
 * LevelData through StartLevel's callback before Play is clicked or use Boards.Play. Boards.Set
 * then places the tiles that a given swipe will match. Boards.WaitFor keeps the game running until
 * a condition holds and returns the text seen along the way, which tests search for on-screen
 * messages.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Playing a level, each from the start: Main Menu, Play, a level's icon and Level Info's Play; then the board, swipes
// and waiting. The boards are set through the game's tiles after the fill (see Boards).
public class PlayTests
{
	const string Info = "Level Info/Dropdown Selections/Grid/";

	/// <summary>
	/// change edits the Level N prefab's LevelData before any click, so the level that opens uses
	/// the edited values, and null keeps the level as it is. The caller owns the returned run and
	/// must dispose it.
	/// </summary>
	static GameRun StartLevel(int level, int progress, System.Action<LevelData> change = null)
	{
		GameRun game = new GameRun().Start();
		game.Get<PlayerData>("GameManager").levelProgress = progress;
		if(change != null)
			change(Resources.Load<GameObject>("Levels/Level" + level).GetComponent<LevelData>());
		game.Run("wait 2", "click Play", "wait 3", "click Level " + level, "wait 2", "click " + Info + "Play", "wait 3");
		return game;
	}

	static string Text(string path)
	{
		return Host.Find(path).GetComponent<UILabel>().text;
	}

	// The board as the camera shows it: rows of sprite names, top row first.
	static string[][] Board(GameRun game)
	{
		// Each printed row begins with three characters that Substring(3) drops before the split
		// on spaces. Trim removes the final newline so no empty last row appears.
		return game.Run("board").Trim().Split('\n').Select(row => row.Substring(3).Split(' ')).ToArray();
	}

	[Fact]
	public void TheBoardFillsAndASwipeMatchesScoresRefillsAndAnIdleBoardHintsOrShuffles()
	{
		// A target out of reach keeps the level going.
		using(GameRun game = StartLevel(1, 1, level => level.targetLimit = 100000))
		{
			// The first level opens its tutorial over the board once.
			Assert.NotNull(Host.Find("Anchor - Center/Tutorial"));
			game.Run("click Tutorial/Close", "wait 2");
			string[][] board = Board(game);
			// Every cell holds a tile sprite (names starting t_), so the fill leaves no hole.
			Assert.All(board.SelectMany(row => row), cell => Assert.StartsWith("t_", cell));
			// The board is 9 by 9, and x stops at 6 so x + 2 stays within 8. The same index pair
			// checks a row and, swapped, a column, so no three alike stand in a line after the
			// fill.
			for(int y = 0; y < 9; y++)
				for(int x = 0; x < 7; x++)
				{
					Assert.False(board[y][x] == board[y][x + 1] && board[y][x] == board[y][x + 2]);
					Assert.False(board[x][y] == board[x + 1][y] && board[x][y] == board[x + 2][y]);
				}

			// The tiles are placed so that the swipe from 2 5 to 2 4 is sure to make a match.
			Boards.Set("G04 G14 G25");
			game.Run("swipe 2 5 2 4", "wait 3");
			Assert.NotEqual("0", Text("UI SP Portrait/Score/Amount"));
			Assert.Equal("19", Text("UI SP Portrait/Limit/Amount"));
			Assert.Equal("100000", Text("UI SP Portrait/Target/Target Score"));
			Assert.All(Board(game).SelectMany(row => row), cell => Assert.StartsWith("t_", cell));
			Assert.Contains(101, game.Get<ActionController>("GameCamera").myActions);

			// Left alone, the board points out a move.
			game.Run("wait 5");
			Assert.True(GameObject.FindGameObjectsWithTag("HintParticles").Length >= 2);

			// A board without a move is shuffled once a touch restarts the hint's wait.
			Tile.TileType[] kinds = { Tile.TileType.Copper, Tile.TileType.Diamond, Tile.TileType.Sapphire, Tile.TileType.Topaz };
			// The kind steps by 1 along a row and by 2 along a column, modulo 4, so no two
			// neighbours match: (0,0) Copper, (1,0) Diamond, (0,1) Sapphire, (2,0) Sapphire.
			for(int x = 0; x < 9; x++)
				for(int y = 0; y < 9; y++)
				{
					Tile tile = Boards.At(x, y);
					tile.tileType = kinds[(x + 2 * y) % 4];
					// Regular clears any special upgrade, so no bonus move remains either;
					// SetSprite keeps the printed board in line with the new kind.
					tile.upgradeType = Tile.UpgradeType.Regular;
					tile.SetSprite();
				}
			// Kept to show the shuffle swaps tile objects rather than recolouring them, since
			// At(0,0) must return another object afterwards.
			Tile corner = Boards.At(0, 0);
			game.Run("tap 0 0");
			Assert.Contains("SHUFFLING BOARD", Boards.WaitFor(game, 3, () => Boards.Messages().Contains("SHUFFLING BOARD")));
			GridController grid = game.Get<GridController>("GameCamera");
			// Input is checked only once the shuffled tiles have stopped moving, with up to 20
			// seconds allowed.
			Boards.WaitFor(game, 20, () => grid.canInput && grid.movingCount == 0);
			Assert.NotSame(corner, Boards.At(0, 0));
			Assert.All(Board(game).SelectMany(row => row), cell => Assert.StartsWith("t_", cell));
		}
	}

	// The only plain move swaps a tile under a cover, which a hint leaves out; the hint then points at the TNT.
	[Fact]
	public void AHintWhosePlainMovesAreAllUnderCoversPointsAtABonusMove()
	{
		using(GameRun game = Boards.Play(3))
		{
			Boards.Set("G14 G24 G35 X77");
			foreach(Tile tile in new[] { Boards.At(7, 6), Boards.At(6, 8) })
			{
				tile.tileType = Tile.TileType.Sapphire;
				tile.SetSprite();
			}
			Assert.True(Boards.EndsWithin(game, 30, "wait 6"));
			// The hint marks the TNT at (7, 7) instead of the plain move.
			Assert.Contains(GameObject.FindGameObjectsWithTag("HintParticles"), p => p.transform.position == new Vector3(7, 7, 0));
		}
	}

	[Fact]
	public void MovesCountDownPerSwapAndATimedLevelCountsDownInSeconds()
	{
		using(GameRun game = StartLevel(6, 6))
		{
			GameManager gameManager = game.Get<GameManager>("GameManager");
			// Level 6 is timed, so bMoves is false and the limit heading reads TIME LEFT.
			Assert.False(gameManager.bMoves);
			Assert.Equal("TIME LEFT", Text("UI SP Portrait/Limit/Heading"));
			int left = gameManager.limit;
			// The clock already runs during the start's waits, hence a range and not a single
			// value.
			Assert.InRange(left, 55, 59);
			Assert.Equal(CustomTime.ConvertSecondsToTime(left), Text("UI SP Portrait/Limit/Amount"));

			// A swap costs no time.
			Boards.Set("G04 G14 G25");
			game.Run("swipe 2 5 2 4", "wait 5");
			// Five seconds of waiting take exactly five off (for example 57 becomes 52), and the
			// swipe itself adds nothing.
			Assert.Equal(left - 5, gameManager.limit);
			Assert.Equal(CustomTime.ConvertSecondsToTime(left - 5), Text("UI SP Portrait/Limit/Amount"));
			// In a score-target level, target progress is the score itself.
			Assert.Equal(gameManager.currentScore, gameManager.targetProgress);
		}
	}

	[Fact]
	public void ReachingTheTargetPlaysTheBonusRoundThenLevelPassedSavesAndOpensTheNextLevel()
	{
		// A target of 100 is met by the first match, and a limit of 3 leaves moves unspent, which
		// lets the bonus round follow.
		using(GameRun game = StartLevel(1, 1, level => { level.targetLimit = 100; level.limit = 3; }))
		{
			game.Run("click Tutorial/Close", "wait 2");
			Boards.Set("G04 G14 G25");
			game.Run("swipe 2 5 2 4");
			// Up to 90 seconds for the bonus round to play out; seen holds the messages shown
			// along the way.
			var seen = Boards.WaitFor(game, 90, () => Host.Find("Anchor - Center/Level Passed") != null);
			Assert.Contains("TARGET REACHED!", seen);
			Assert.Contains("BONUS ROUND!", seen);

			GameManager gameManager = game.Get<GameManager>("GameManager");
			PlayerData playerData = game.Get<PlayerData>("GameManager");
			const string Passed = "Level Passed/Dropdown Selections/Grid/";
			game.Run("wait 5");
			Assert.Equal("LEVEL 1 PASSED", Text(Passed + "Title"));
			Assert.Equal("NEW HIGHSCORE!", Text(Passed + "SP/Score Heading"));
			Assert.Equal(gameManager.currentScore.ToString(), Text(Passed + "SP/Score"));
			int stars = gameManager.tempStarRating;
			// Stars count the thresholds 10000, 20000 and 30000 that the score meets, so a score
			// of 23500 gives 2.
			Assert.Equal(stars, new[] { 10000, 20000, 30000 }.Count(s => gameManager.currentScore >= s));
			for(int i = 1; i <= 3; i++)
				Assert.Equal(i <= stars ? 1f : 0f, Host.Find(Passed + "SP/Stars/Star " + i).GetComponent<UISprite>().alpha);
			// Progress goes from 1 to 2, Level 1's score and stars are stored at index 1, and
			// coins rise from the starting 20 to 21.
			Assert.Equal((2, gameManager.currentScore, stars, 21), (playerData.levelProgress, playerData.highscore[1], playerData.starRating[1], playerData.coins));

			// On to Level Select, where level 2 is open and its Level Info comes up.
			game.Run("click " + Passed + "Continue", "wait 5");
			Assert.DoesNotContain("Lock", game.Run("show Level 2"));
			Assert.Equal("LEVEL 2", Text(Info + "Title"));

			int score = gameManager.currentScore;
			// Restart builds a new game, so PlayerData is looked up again; equal values show that
			// the pass was saved.
			game.Restart();
			playerData = game.Get<PlayerData>("GameManager");
			Assert.Equal((2, score, stars, 21), (playerData.levelProgress, playerData.highscore[1], playerData.starRating[1], playerData.coins));
		}
	}

	[Fact]
	public void RunningOutOfMovesShowsLevelFailedTakesALifeAndRetryReopensTheLevel()
	{
		// One move and an unreachable target: the single swipe ends the level in failure.
		using(GameRun game = StartLevel(1, 2, level => { level.targetLimit = 100000; level.limit = 1; }))
		{
			Boards.Set("G04 G14 G25");
			game.Run("swipe 2 5 2 4");
			Assert.Contains("LEVEL FAILED", Boards.WaitFor(game, 10, () => Host.Find("Anchor - Center/Level Failed") != null));

			const string Failed = "Level Failed/Dropdown Selections/Grid/";
			game.Run("wait 4");
			int score = game.Get<GameManager>("GameManager").currentScore;
			Assert.Equal("LEVEL 1 FAILED", Text(Failed + "Title"));
			Assert.Equal(score.ToString(), Text(Failed + "Score"));
			// A fail takes a life, leaving 4, and stores no highscore for Level 1.
			Assert.Equal("X4 LIVES", Text(Failed + "Lives"));
			Assert.Equal(4, game.Get<PlayerData>("GameManager").lives);
			Assert.Equal(0, game.Get<PlayerData>("GameManager").highscore[1]);

			game.Run("click " + Failed + "Retry", "wait 6");
			Assert.Equal("LEVEL 1", Text(Info + "Title"));
		}
	}

	[Fact]
	public void TheLevelSceneRunsOneLevelWithDebugTextsAndItsPointerToys()
	{
		// Starts the Level scene directly, without the menus.
		using(GameRun game = new GameRun().Start("Level"))
		{
			game.Run("wait 1");
			string camera = game.Run("show Game Camera");
			Assert.Contains("Target Name \"Target: score\"", camera);
			Assert.Contains("Target Number \"0 / 4000\"", camera);
			Assert.Contains("Limit \"Time: 59s\"", camera);

			Boards.Set("G04 G14 G25");
			game.Run("swipe 2 5 2 4", "wait 3");
			int score = game.Get<GameManager>("GameManager").currentScore;
			Assert.True(score >= 150);
			// "#,#" groups thousands, so 1500 shows as "1,500"; the score is at least 150 here, so
			// the text is never empty.
			Assert.Equal(score.ToString("#,#"), game.Get<GridController>("GameCamera").scoreDisplay.GetComponent<TextMesh>().text);
			Assert.Contains("Target Number \"" + score + " / 4000\"", game.Run("show Game Camera"));

			// The sphere follows a held pointer; a chicken drops every tenth frame it is held over a tile.
			Transform sphere = Host.Find("Sphere").transform;
			Input.Press(new Vector3(3, 3, 0));
			Host.Frames(20);
			Assert.Equal(new Vector3(3, 3, -4), sphere.position);
			// Twenty held frames at one drop per tenth frame give two chickens.
			Assert.Equal(2, Engine.SceneObjects().Count(go => go.name == "Chicken(Clone)"));
			Input.Release();
			Host.Frames(1);
			Assert.Equal(new Vector3(-10, -10, -10), sphere.position);
		}
	}
}
