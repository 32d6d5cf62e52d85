/*
 * Drives the running game through scripted commands and checks what a device tilt changes: the
 * menu anchor's height, the game camera's size and position, the replay camera in a challenge,
 * which in-level HUD is open, and the Level Select grid's scale and offset. Each test owns a fresh
 * GameRun inside a using block and sets levelProgress before clicking into Level Info. It then
 * alternates tilt commands with short waits and reads objects back through Host.Find and game.Get.
 * Values captured before a tilt, such as the score text and the printed board, are compared after
 * it to show that the turn leaves game state alone.
 */
using UnityEngine;
using Xunit;

// Turning the device: the menu anchor, the cameras, the level's HUD and Level Select follow it.
public class OrientationTests
{
	/// <summary>
	/// Level Info's Play button path; every level start here clicks it after the level's icon has
	/// opened Level Info.
	/// </summary>
	const string Play = "click Level Info/Dropdown Selections/Grid/Play";

	/// <summary>
	/// For single-player levels the game camera stays at (4, 4, -10) in both orientations, so only
	/// the orthographic size tells them apart: 8.5 in portrait and 6.5 in landscape in the tests
	/// below.
	/// </summary>
	static void AssertCamera(float size, GameRun game)
	{
		Camera camera = game.Get<Camera>("GameCamera");
		Assert.Equal(size, camera.orthographicSize);
		Assert.Equal(new Vector3(4, 4, -10), camera.transform.position);
	}

	/// <summary>
	/// Host.Find returns null for a closed HUD (see the Null checks below), so callers only pass
	/// paths inside a HUD that is open.
	/// </summary>
	static string Label(string path)
	{
		return Host.Find(path).GetComponent<UILabel>().text;
	}

	[Fact]
	public void InALevelTheHudTurnsToItsOtherLayoutWhileTheBoardScoreAndLimitStay()
	{
		using(GameRun game = new GameRun().Start())
		{
			game.Get<PlayerData>("GameManager").levelProgress = 2;
			// Boot, Main Menu's Play, Level 1's icon, then Level Info's Play, with waits between
			// clicks so each menu has opened before the next click reaches it.
			game.Run("wait 2", "click Play", "wait 3", "click Level 1", "wait 1", Play, "wait 3");
			// One gold match, then four seconds to settle, so the score is no longer 0 and the
			// limit has dropped from 20 (a fresh level, see the sideways start below) to 19 before
			// the tilt.
			game.LineUpGold();
			game.Run("wait 4");
			// This board printout is the reference that both tilts must leave unchanged.
			string board = game.Run("board");
			string score = Label("UI SP Portrait/Score/Amount");
			Assert.NotEqual("0", score);
			Assert.Equal("19", Label("UI SP Portrait/Limit/Amount"));
			MenuManager menus = game.Get<MenuManager>("MenuManager");

			// The portrait HUD is destroyed rather than hidden: after the turn Host.Find no longer
			// finds it.
			game.Run("tilt landscape", "wait 0.5");
			Assert.Equal("UI SP Landscape", menus.currentMenu.name);
			Assert.Null(Host.Find("UI SP Portrait"));
			Assert.Equal(new Vector3(-560, -60, 0), Host.Find("UI SP Landscape/Score").transform.localPosition);
			Assert.Equal(score, Label("UI SP Landscape/Score/Amount"));
			Assert.Equal("19", Label("UI SP Landscape/Limit/Amount"));
			Assert.Equal(board, game.Run("board"));
			// Landscape uses a smaller orthographic size than portrait while the camera keeps its
			// position.
			AssertCamera(6.5f, game);

			game.Run("tilt portrait", "wait 0.5");
			Assert.Equal("UI SP Portrait", menus.currentMenu.name);
			Assert.Null(Host.Find("UI SP Landscape"));
			Assert.Equal(score, Label("UI SP Portrait/Score/Amount"));
			Assert.Equal("19", Label("UI SP Portrait/Limit/Amount"));
			Assert.Equal(board, game.Run("board"));
			AssertCamera(8.5f, game);
		}
	}

	[Fact]
	public void ABoostArmedBeforeATurnIsLetGoSoTheNextTapIsPlainAndTheBoostStaysInItsSlot()
	{
		using(GameRun game = new GameRun().Start())
		{
			game.Get<PlayerData>("GameManager").levelProgress = 2;
			game.Run("wait 2", "click Play", "wait 3", "click Level 1", "wait 1", "click Tabs/Boosts/Button", "click Grid/tnt", Play, "wait 3");
			// The boost is armed in portrait and the tilt comes between arming and the tap, so the
			// tap at 4 4 tests the state the turn left behind.
			game.Run("click Slot 0", "tilt landscape", "wait 1", "tap 4 4", "wait 3");
			Assert.Empty(Engine.errors);
			Assert.False(game.Get<InputController>("GameCamera").boostInput);
			Assert.Equal("Boost t_Boost_Dymanite\n", game.Run("show UI SP Landscape/Active Boosts/Slot 0/Boost"));
			// A score still at 0 shows that the tap fired no TNT and made no match.
			Assert.Equal("0", Label("UI SP Landscape/Score/Amount"));
		}
	}

	[Fact]
	public void ALevelStartedSidewaysOpensTheLandscapeHud()
	{
		using(GameRun game = new GameRun().Start())
		{
			game.Get<PlayerData>("GameManager").levelProgress = 2;
			// The tilt happens while Level Info is open, so the level opens straight into the
			// landscape HUD with its full limit of 20.
			game.Run("wait 2", "click Play", "wait 3", "click Level 1", "wait 1", "tilt landscape", Play, "wait 3");
			Assert.Equal("UI SP Landscape", game.Get<MenuManager>("MenuManager").currentMenu.name);
			Assert.Equal("20", Label("UI SP Landscape/Limit/Amount"));
			AssertCamera(6.5f, game);
		}
	}

	[Fact]
	public void InAChallengeBothCamerasMoveForEachWay()
	{
		using(GameRun game = new GameRun().Start())
		{
			// As accepting a challenge sets it, before its level starts.
			game.Get<GameManager>("GameManager").isMultiplayer = true;
			Camera replay = game.Get<Camera>("mpCamera");
			// The tilt comes before any level opens, so the isMultiplayer flag alone makes both
			// cameras move.
			game.Run("wait 1", "tilt landscape");
			Assert.Equal(new Vector3(1020.96f, 8.3f, -10), replay.transform.position);
			Assert.Equal(16.7f, replay.orthographicSize);
			AssertCamera(6.5f, game);

			game.Run("tilt portrait");
			Assert.Equal(new Vector3(994.5f, -16.6f, -10), replay.transform.position);
			Assert.Equal(25.7f, replay.orthographicSize);
			// In a challenge, portrait raises the game camera to y 5.6 instead of the 4 that
			// AssertCamera expects, so it is checked by hand here.
			Assert.Equal(new Vector3(4, 5.6f, -10), game.Get<Camera>("GameCamera").transform.position);
			Assert.Equal(8.5f, game.Get<Camera>("GameCamera").orthographicSize);
		}
	}

	[Fact]
	public void MenusMoveTheAnchorAndLevelSelectRescalesItsGridAndCentresTheLevelAgain()
	{
		using(GameRun game = new GameRun().Start())
		{
			game.Get<PlayerData>("GameManager").levelProgress = 3;
			// The icon of the furthest level, away from the middle of the list.
			Resources.Load<GameObject>("Menus/Level Select").transform.Find("Scroll View/Grid/Level Icons/Level 3").localPosition = new Vector3(300, 1200, 0);
			MenuManager menus = game.Get<MenuManager>("MenuManager");
			game.Run("wait 2", "tilt landscape");
			// On the main menu, landscape lowers the shared anchor from 400 to 350.
			Assert.Equal(new Vector3(0, 350, 0), menus.anchorCenter.transform.localPosition);

			game.Run("click Play", "wait 3", "tilt portrait", "wait 0.5");
			Assert.Equal(new Vector3(0, 400, 0), menus.anchorCenter.transform.localPosition);
			Transform grid = Host.Find("Level Select/Scroll View/Grid").transform;
			Assert.Equal(new Vector3(0.65f, 0.65f, 0.65f), grid.localScale);
			// The grid's parent is offset by the moved Level 3 icon scaled and negated, which
			// centres that icon: 300 × 0.65 = 195 and 1200 × 0.65 = 780 give (-195, -780).
			Assert.Equal(new Vector3(-195, -780, 0), grid.parent.localPosition);

			game.Run("tilt landscape", "wait 0.5");
			Assert.Equal(new Vector3(0, 350, 0), menus.anchorCenter.transform.localPosition);
			Assert.Equal(new Vector3(0.9f, 0.9f, 0.9f), grid.localScale);
			// Same rule at the landscape scale: 300 × 0.9 = 270 and 1200 × 0.9 = 1080 give (-270,
			// -1080).
			Assert.Equal(new Vector3(-270, -1080, 0), grid.parent.localPosition);
		}
	}
}
