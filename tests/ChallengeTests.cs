/*
 * Drives whole game runs through a GameRun script host to check Facebook login, friend lists,
 * challenges stored as Parse objects and local saved games. Two players are simulated by quitting
 * and restarting the same GameRun with a different data folder and Facebook user, while Parse
 * objects, app requests and feed posts land in the shared ServiceFolder, where the tests read them
 * back. Helpers stack into scenarios: AdaAndBenLogIn makes both Challenges objects,
 * BenWinsAndAdaIsOnParse adds a won level 4, and BenChallengesAda sends the challenge that
 * AdaOpensHerChallenges then lists. Level 4's prefab is edited so that one match in one move wins,
 * which keeps every played level short and predictable.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Parse;
using UnityEngine;
using Xunit;

// Facebook and challenges: two players are two runs sharing the services folder, each with its own data folder
// and Facebook user.
public class ChallengeTests
{
	/// <summary>
	/// Facebook IDs of the two test players; the same strings are the FacebookID values stored on
	/// Parse and the from/to fields in the request and feed logs.
	/// </summary>
	const string Ada = "10001";
	const string Ben = "10002";

	// Starts the game as that player: its own data folder, the shared services folder.
	static void As(GameRun game, string user)
	{
		// Quits the run that is going, if any.
		if(Engine.frameCount > 0)
		{
			// Script errors from the run that is about to end are checked here, because quitting
			// and starting again would otherwise hide them.
			Assert.Empty(Engine.errors);
			game.Run("quit");
		}
		// Each user gets a subfolder of the game's folder, so saved data and preferences stay per
		// player, while Parse data in the shared services folder is seen by both.
		Application.persistentDataPath = Path.Combine(game.folder, user);
		// Must be set before Start, because the game reads the user while it starts and logs in.
		ServiceFolder.FacebookUser = user;
		game.Start();
		game.Run("wait 1");
	}

	// Quits and starts again with the saved data, checking the run had no script error.
	static void Again(GameRun game)
	{
		// Restart keeps the current data folder and Facebook user, so the next run loads what this
		// one saved.
		Assert.Empty(Engine.errors);
		game.Restart();
		game.Run("wait 1");
	}

	// The options' Facebook toggle, from the options panel.
	static void ToggleFacebook(GameRun game)
	{
		// Clicking the toggle both flips the saved choice and starts or ends the login; the two
		// second wait gives the login and its Parse query time to finish before the caller
		// asserts.
		game.Run("click Options Button", "click Options/Grid/Facebook", "click Options/Close", "wait 2");
	}

	// The player's Challenges object on Parse, or null.
	static ParseObject Challenges(string user)
	{
		// Looks up by the FacebookID field, which is how the game finds a player's object; a user
		// with no object makes the query fail.
		System.Threading.Tasks.Task<ParseObject> found = ParseObject.GetQuery("Challenges").WhereEqualTo("FacebookID", user).FirstAsync();
		// A faulted task gives null, which the tests use to check that no object was made for a
		// user.
		return found.IsFaulted ? null : found.Result;
	}

	/// <summary>
	/// Reads the state from the printed tree: any "disabled" in the path's dump counts as disabled,
	/// otherwise enabled.
	/// </summary>
	static string Button(GameRun game, string path)
	{
		return game.Run("show " + path).Contains("disabled") ? "disabled" : "enabled";
	}

	/// <summary>
	/// Covers one player going from off to on, through an automatic login on restart, and back to
	/// off after another restart.
	/// </summary>
	[Fact]
	public void TheFacebookToggleLogsInWithFriendsAndChallengesAndTheChoiceLastsToTheNextStart()
	{
		using(GameRun game = new GameRun())
		{
			As(game, Ada);
			Assert.Equal("disabled", Button(game, "Options/Grid/Challenges"));
			ToggleFacebook(game);

			// Fetched again after Again, because the restart makes a new GameManager and the old
			// component is gone.
			MyFacebook facebook = game.Get<MyFacebook>("GameManager");
			Assert.Equal("Ada Miner", facebook.playerName);
			Assert.NotNull(facebook.playerProfilePicture);
			// The friend list comes back in this order with each friend's level, and every friend
			// needs a picture loaded.
			Assert.Equal(new[] {"Ben Digger 12", "Cara Stone 3", "Dan Shaft 0"}, facebook.facebookFriends.Select(f => f.name + " " + f.level));
			Assert.All(facebook.facebookFriends, f => Assert.NotNull(f.profilePicture));
			Assert.NotNull(Challenges(Ada));
			Assert.Equal("enabled", Button(game, "Options/Grid/Challenges"));
			Assert.Equal("enabled", Button(game, "Main Menu/Dropdown Selections/Grid/Challenges"));

			// Left on, it logs in by itself, finding the Challenges object it made.
			Again(game);
			facebook = game.Get<MyFacebook>("GameManager");
			Assert.True(FB.IsLoggedIn);
			Assert.Equal(3, facebook.facebookFriends.Count);
			// One file in the Challenges folder proves the automatic login found the object made
			// in the first run instead of making another.
			Assert.Single(Directory.GetFiles(Path.Combine(ServiceFolder.Path, "parse", "Challenges")));
			Assert.Equal("enabled", Button(game, "Options/Grid/Challenges"));
			Assert.Equal("enabled", Button(game, "Main Menu/Dropdown Selections/Grid/Challenges"));

			ToggleFacebook(game);
			Assert.Empty(facebook.facebookFriends);
			Assert.Equal("disabled", Button(game, "Options/Grid/Challenges"));
			Assert.Equal("disabled", Button(game, "Main Menu/Dropdown Selections/Grid/Challenges"));

			Again(game);
			Assert.False(FB.IsLoggedIn);
			Assert.Contains("Facebook checked", game.Run("show Options/Grid"));
		}
	}

	/// <summary>
	/// Ben logs in first so that his object is the one that gets corrupted; Ada's object already
	/// exists when her login query fails.
	/// </summary>
	[Fact]
	public void ALoginWhoseQueryFailsForAnotherReasonThanNoMatchMakesNoSecondChallengesObject()
	{
		using(GameRun game = new GameRun())
		{
			As(game, Ben);
			ToggleFacebook(game);
			As(game, Ada);
			ToggleFacebook(game);
			// Ben's object is cut short, so that every query of the class fails.
			string[] objects = Directory.GetFiles(Path.Combine(ServiceFolder.Path, "parse", "Challenges"));
			// Only Ben's file is overwritten with a lone brace, which is not valid JSON, while
			// Ada's stays whole.
			File.WriteAllText(objects.Single(f => File.ReadAllText(f).Contains(Ben)), "{");
			Again(game);
			// Exactly one file holds Ada's ID after her restart, so a failed query did not make
			// the game create a duplicate object.
			Assert.Single(Directory.GetFiles(Path.Combine(ServiceFolder.Path, "parse", "Challenges")), f => File.ReadAllText(f).Contains(Ada));
		}
	}

	/// <summary>
	/// This user ID gets no login, so the choice must fall back to off and Challenges must stay
	/// disabled.
	/// </summary>
	[Fact]
	public void AFailedLoginTurnsTheToggleBackOffAndLeavesItClickable()
	{
		using(GameRun game = new GameRun())
		{
			As(game, "99999");
			ToggleFacebook(game);
			Assert.False(FB.IsLoggedIn);
			Assert.False(game.Get<PlayerData>("GameManager").bUseFacebook);
			Assert.Equal("Facebook checked", game.Run("show Options/Grid/Facebook").Trim());
			Assert.Equal("disabled", Button(game, "Options/Grid/Challenges"));
		}
	}

	/// <summary>
	/// Starts straight in the Level scene, where Save Local and Load Local write and read a file in
	/// the data folder.
	/// </summary>
	[Fact]
	public void TheLevelScenesSaveButtonWritesTheRecordedGameAndItsLoadButtonReplaysItInALaterRun()
	{
		using(GameRun game = new GameRun().Start("Level"))
		{
			game.Run("wait 1");
			MakeAMatch(game);
			game.Run("wait 3");
			// Copied, because the controller keeps adding to its own list while the game runs.
			List<int> recorded = new List<int>(game.Get<ActionController>("GameCamera").myActions);
			// The board as the level starts, a record a cell.
			Assert.Equal(106, recorded[0]);
			game.Run("click Save Local");

			// The data folder is kept, so the file written by Save Local is still there for the
			// next run.
			game.Restart("Level");
			// A new process starts with no game in memory.
			SaveFile.savedGame = new Game();
			game.Run("click Load Local", "wait 10");
			Assert.Equal(recorded, game.Get<ActionController>("GameCamera").actions);
			// The number after the last 110 in the record is the score that the replay ends on, so
			// the replay must have played to the end.
			Assert.Equal(recorded[recorded.LastIndexOf(110) + 1].ToString(), Host.Find("Replay Grid/mpScore").GetComponent<TextMesh>().text);
		}
	}

	/// <summary>
	/// Two cases: first there is no save file, then one whose stored count claims more actions than
	/// it holds; in both the game must keep its in-memory game.
	/// </summary>
	[Fact]
	public void LoadLocalKeepsTheGameInMemoryWhenTheSaveFileIsMissingOrCutShort()
	{
		using(GameRun game = new GameRun().Start())
		{
			List<int> kept = new List<int> {104, 110, 50};
			SaveFile.savedGame = new Game { actions = kept };
			// No file has been written yet in this fresh data folder, so the only actions
			// available are those set on savedGame.
			game.Run("send Game Camera LoadLocal");
			Assert.Equal(kept, game.Get<ActionController>("GameCamera").actions);

			// A count of three with only one action after it.
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllBytes(Path.Combine(Application.persistentDataPath, "save.miner"), new byte[] {3, 0, 0, 0, 104, 0, 0, 0});
			game.Run("send Game Camera LoadLocal");
			// Assert.Same, not Equal: the controller must still hold the very same list instance,
			// not a partial list read from the file.
			Assert.Same(kept, game.Get<ActionController>("GameCamera").actions);
		}
	}

	// The player has reached level 4 (which has no tutorial), made a score level won by one match in one move.
	static void AtOneMoveLevelFour(GameRun game)
	{
		// With progress at 4, the Level 4 icon is unlocked.
		game.Get<PlayerData>("GameManager").levelProgress = 4;
		// Changes the loaded prefab's LevelData, so every later load of Level 4 in this process
		// sees the score target of 1 and the single move.
		LevelData level = Resources.Load<GameObject>("Levels/Level4").GetComponent<LevelData>();
		level.targetType = LevelData.TargetType.Score;
		level.targetLimit = 1;
		level.limit = 1;
	}

	// Plays that level 4 from the main menu, with the boosts named taken into it, and makes the match; ends on
	// Level Passed.
	static void WinLevelFour(GameRun game, params string[] boosts)
	{
		// Must run before Play, since the level prefab is read when the level starts.
		AtOneMoveLevelFour(game);
		game.Run("click Play", "wait 3", "click Level 4", "wait 1");
		// Every boost is picked on the Boosts tab of Level Info before Play; each click fills the
		// next free slot.
		foreach(string boost in boosts)
			game.Run("click Tabs/Boosts/Button", "click Boost Screen/Scroll View/Grid/" + boost);
		game.Run("click Level Info/Dropdown Selections/Grid/Play", "wait 3");
		MakeAMatch(game);
		// Eight seconds lets the match clear and Level Passed open before it is checked.
		game.Run("wait 8");
		Assert.NotNull(Host.Find("Anchor - Center/Level Passed"));
	}

	// Swipes the first two neighbours whose swap lines up three ores or gems.
	static void MakeAMatch(GameRun game)
	{
		// Assumes a 9 by 9 board; x is the first index and y the second, matching the swipe
		// coordinates sent to the game.
		GameObject[,] tiles = game.Get<GridController>("GameCamera")._tiles;
		// Tries pairs in order: each cell with its right neighbour, then with the one below; the
		// first swap that lines up wins.
		for(int x = 0; x < 9; x++)
			for(int y = 0; y < 9; y++)
				foreach((int bx, int by) in new[] {(x + 1, y), (x, y + 1)})
				{
					// Skips neighbours off the board's last row or column.
					if(bx > 8 || by > 8)
						continue;
					// Rebuilt for every candidate pair, because the swap below changes the array
					// in place.
					int[,] kinds = new int[9, 9];
					for(int i = 0; i < 9; i++)
						for(int j = 0; j < 9; j++)
						{
							Tile tile = tiles[i, j] == null ? null : tiles[i, j].GetComponent<Tile>();
							// Only Gold to Topaz can match. Every other cell, or an empty one,
							// gets -1 - i - 9 * j, which differs for every cell: (0,0) gives -1
							// and (8,8) gives -81, so two such cells never count as alike.
							kinds[i, j] = tile == null || tile.tileType < Tile.TileType.Gold || tile.tileType > Tile.TileType.Topaz ? -1 - i - 9 * j : (int)tile.tileType;
						}
					(kinds[x, y], kinds[bx, by]) = (kinds[bx, by], kinds[x, y]);
					// The swap can only create a line through one of the two moved cells, so
					// checking both of them is enough.
					if(LinesUp(kinds, x, y) || LinesUp(kinds, bx, by))
					{
						game.Run("swipe " + x + " " + y + " " + bx + " " + by);
						return;
					}
				}
		// Reached when no swap on the board makes a line.
		Assert.Fail("no match to make");
	}

	/// <summary>
	/// Counts the run of equal kinds through (x, y) in each direction, the cell itself included.
	/// For example, if (2,y) and (3,y) hold 5 and the swap puts 5 at (4,y), across becomes 1 + 2 =
	/// 3 and the result is true.
	/// </summary>
	static bool LinesUp(int[,] kinds, int x, int y)
	{
		int across = 1, down = 1;
		for(int i = x - 1; i >= 0 && kinds[i, y] == kinds[x, y]; i--) across++;
		for(int i = x + 1; i < 9 && kinds[i, y] == kinds[x, y]; i++) across++;
		for(int j = y - 1; j >= 0 && kinds[x, j] == kinds[x, y]; j--) down++;
		for(int j = y + 1; j < 9 && kinds[x, j] == kinds[x, y]; j++) down++;
		return across >= 3 || down >= 3;
	}

	/// <summary>
	/// Ben's win at level 4 moves his progress to 5, and that progress is what Ada's friend list
	/// and Level Select markers show.
	/// </summary>
	[Fact]
	public void FinishingALevelPostsTheProgressThatPutsThePlayerUnderThatLevelOnFriendsMaps()
	{
		using(GameRun game = new GameRun())
		{
			As(game, Ben);
			ToggleFacebook(game);
			WinLevelFour(game);

			As(game, Ada);
			ToggleFacebook(game);
			// Ben's reported level is read from the freshly loaded friend list after Ada logs in.
			Assert.Equal(5, game.Get<MyFacebook>("GameManager").facebookFriends.Single(f => f.name == "Ben Digger").level);
			game.Run("click Play", "wait 3");
			foreach(int level in new[] {5, 3})
			{
				// Friend markers are added as children of the level icon that matches the friend's
				// level.
				Transform friend = Host.Find("Level Icons/Level " + level).transform.FindChild("Level Friend(Clone)");
				Assert.NotNull(friend.FindChild("Texture").GetComponent<UITexture>().mainTexture);
			}
			// Exactly two markers appear across the scene, at levels 5 and 3, and each has a
			// picture.
			Assert.Equal(2, Engine.SceneObjects().Count(go => go.name == "Level Friend(Clone)"));
		}
	}

	// Ada logs in once, which makes her Challenges object; then Ben logs in.
	static void AdaAndBenLogIn(GameRun game)
	{
		// Ada goes first so her Challenges object exists before Ben sends her anything; a
		// challenge to a friend without an object is dropped.
		As(game, Ada);
		ToggleFacebook(game);
		As(game, Ben);
		ToggleFacebook(game);
	}

	// Then Ben wins level 4 with a TNT boost.
	static void BenWinsAndAdaIsOnParse(GameRun game)
	{
		AdaAndBenLogIn(game);
		WinLevelFour(game, "tnt");
	}

	// Then Ben sends Ada his saved game as a challenge, the given number of times.
	static void BenSendsAda(GameRun game, int challenges)
	{
		// Challenges go out through direct messages: SaveGame stores the current game, and
		// SetChallenge uploads it to the given ID.
		AdaAndBenLogIn(game);
		for(int n = 0; n < challenges; n++)
			game.Run("send Game Camera SaveGame", "send GameManager SetChallenge " + Ada);
	}

	// Then Ben challenges the friend centred first in his list, Ada, to beat the score given (the score that the
	// challenge carries); gives back his recorded game.
	static List<int> BenChallengesAda(GameRun game, int score)
	{
		BenWinsAndAdaIsOnParse(game);
		// Set after the win but before Challenge, so the challenge carries this score instead of
		// the one actually played.
		game.Get<GameManager>("GameManager").currentScore = score;
		// The wait lets the friend list load, with LOADING shown until it does.
		game.Run("click Level Passed/Dropdown Selections/Grid/Challenge", "wait 6");
		game.Run("click Challenge Friend/Dropdown Selections/Container/Send", "wait 2");
		// Copied now, while Ben's recorded game is still in the controller, for later comparison
		// with the replay Ada receives.
		return new List<int>(game.Get<ActionController>("GameCamera").myActions);
	}

	// Ada, at the one move level 4, opens her challenges.
	static void AdaOpensHerChallenges(GameRun game)
	{
		As(game, Ada);
		// Ada's progress becomes 4 so a level 4 challenge is within reach, and the level is again
		// won by one match.
		AtOneMoveLevelFour(game);
		game.Run("click Main Menu/Dropdown Selections/Grid/Challenges", "wait 3");
	}

	/// <summary>
	/// Path prefix for the parts of Ada's Challenges panel.
	/// </summary>
	const string List = "Challenges/Dropdown Selections/Container/";

	[Fact]
	public void LevelPassedChallengesAFriendWithThisRunsReplayInAFreeSlotAndAnAppRequest()
	{
		using(GameRun game = new GameRun())
		{
			BenWinsAndAdaIsOnParse(game);
			game.Run("click Level Passed/Dropdown Selections/Grid/Challenge", "wait 2");
			// The list shows LOADING until the friends arrive.
			Assert.Contains("LOADING", game.Run("show Challenge Friend"));
			game.Run("wait 4");
			string list = game.Run("show Challenge Friend/Dropdown Selections/Container/Scroll View/Grid");
			// Ada is Friend_0, shown with ID 10001 and Ben's level 5 as LVL 5 (wording matches the
			// printed tree).
			Assert.Contains("Friend_0\n    FacebookID\n      10001\n    Name \"Ada Miner\"\n    Level \"LVL 5\"", list);
			Assert.Contains("Name \"Cara Stone\"", list);
			// The first friend in the list is the one selected when it opens.
			Assert.Equal("Friend_0", Host.Find("Challenge Friend").GetComponent<Menu_ChallengeFriend>().friendSelected.name);

			game.Run("click Challenge Friend/Dropdown Selections/Container/Send", "wait 2");
			ParseObject challenges = Challenges(Ada);
			// Slot 0 gets both a replay file and a data file; the pair forms one challenge.
			Assert.True(challenges.TryGetValue("Challenge_0", out ParseFile replay));
			Assert.True(challenges.TryGetValue("ChallengeData_0", out ParseFile data));
			// An app request from Ben to Ada is logged in the services folder.
			Assert.Contains("\"from\":\"10002\",\"to\":[\"10001\"]", File.ReadAllText(Path.Combine(ServiceFolder.Path, "facebook", "requests.jsonl")));
			// After sending, the game goes on to Level Select.
			Assert.NotNull(Host.Find("Anchor - Center/Level Select"));
		}
	}

	[Fact]
	public void AChallengeTakesTheFirstFreeOfFiveSlotsAndIsDroppedWhenAllAreTakenOrTheFriendHasNoObject()
	{
		using(GameRun game = new GameRun())
		{
			// Six sends to Ada: five fill Challenge_0 to Challenge_4 and the sixth finds no free
			// slot.
			BenSendsAda(game, 6);
			ParseObject challenges = Challenges(Ada);
			// Counts slots 0 to 5, so a sixth slot made by overflow would show up here.
			Assert.Equal(5, Enumerable.Range(0, 6).Count(i => challenges.TryGetValue("Challenge_" + i, out ParseFile f)));

			// 10003 has no Challenges object, so the challenge is dropped without making one.
			game.Run("send GameManager SetChallenge 10003");
			Assert.Null(Challenges("10003"));

			As(game, Ada);
			// Declining as Ada frees slot 2, and Ben's next challenge must take that first free
			// slot rather than fail.
			game.Run("send GameManager DeclineChallenge 2");
			As(game, Ben);
			game.Run("send Game Camera SaveGame", "send GameManager SetChallenge " + Ada);
			Assert.True(Challenges(Ada).TryGetValue("Challenge_2", out ParseFile again));
		}
	}
	/// <summary>
	/// Ada logs in but nobody has sent her a challenge.
	/// </summary>
	[Fact]
	public void WithoutChallengesTheListShowsItsErrorScreen()
	{
		using(GameRun game = new GameRun())
		{
			As(game, Ada);
			ToggleFacebook(game);
			game.Run("click Main Menu/Dropdown Selections/Grid/Challenges", "wait 3");
			// An empty list shows the error text, hides the loading indicator and disables Accept.
			Assert.Equal("Error \"NO CHALLENGES\"", game.Run("show " + List + "Error").Trim());
			Assert.Null(Host.Find(List + "Loading"));
			Assert.Equal("disabled", Button(game, List + "Accept"));
		}
	}

	[Fact]
	public void ChallengesWhoseDataIsMissingOrCorruptAreLeftOutOfTheList()
	{
		using(GameRun game = new GameRun())
		{
			// Three challenges go to slots 0 to 2; the data of slot 0 is deleted and that of slot
			// 1 is overwritten so it cannot be read.
			BenSendsAda(game, 3);
			Challenges(Ada).TryGetValue("ChallengeData_0", out ParseFile missing);
			Challenges(Ada).TryGetValue("ChallengeData_1", out ParseFile corrupt);
			// A ParseFile's URL points to a local file in the services folder, so the stored data
			// can be removed or damaged directly.
			File.Delete(missing.Url.LocalPath);
			File.WriteAllText(corrupt.Url.LocalPath, "corrupt");
			As(game, Ada);
			game.Run("click Main Menu/Dropdown Selections/Grid/Challenges", "wait 3");
			// Loading must still end even though two entries fail to load.
			Assert.Null(Host.Find(List + "Loading"));
			Assert.Contains("Challenge_2", game.Run("show " + List + "Scroll View/Grid"));
			Assert.Null(Host.Find("Challenge_0"));
			Assert.Null(Host.Find("Challenge_1"));
		}
	}

	/// <summary>
	/// Ben's first challenge is for level 4 with score 2500; his second, sent from Level Select
	/// after the win, is for level 5.
	/// </summary>
	[Fact]
	public void ReceivedChallengesAreListedDeclineRemovesOneAndAcceptWithinProgressOpensLevelInfoAsAChallenge()
	{
		using(GameRun game = new GameRun())
		{
			BenChallengesAda(game, 2500);
			// From Level Select, which moved Ben on to level 5: a challenge beyond Ada's progress.
			game.Run("send Game Camera SaveGame", "send GameManager SetChallenge " + Ada);
			AdaOpensHerChallenges(game);

			string row = game.Run("show " + List + "Scroll View/Grid/Challenge_0");
			Assert.Contains("Name \"Ben Digger\"\n  FacebookID\n    10002\n  Level \"LVL 4\"\n  Score \"2500\"", row);
			// The row lists the TNT boost Ben took in, as one of the t_Boost_Dymanite image.
			Assert.Contains("1\n      Image t_Boost_Dymanite", row);
			Assert.NotNull(Host.Find("Challenge_0/Picture").GetComponent<UITexture>().mainTexture);
			Assert.Contains("Level \"LVL 5\"", game.Run("show Challenge_1"));
			// Challenge_0 is centred first, and level 4 is within Ada's progress, so both buttons
			// are on.
			Assert.Equal(("enabled", "enabled"), (Button(game, List + "Accept"), Button(game, List + "Decline")));

			game.Run("click Challenge_1");
			// Selecting the level 5 challenge disables Accept because it is beyond Ada's progress;
			// Decline stays on.
			Assert.Equal(("disabled", "enabled"), (Button(game, List + "Accept"), Button(game, List + "Decline")));
			game.Run("click " + List + "Decline", "wait 1");
			Assert.Null(Host.Find("Challenge_1"));
			// Declining removes the slot from Ada's Parse object and leaves the other challenge in
			// place.
			Assert.False(Challenges(Ada).TryGetValue("Challenge_1", out ParseFile declined));
			Assert.True(Challenges(Ada).TryGetValue("Challenge_0", out ParseFile kept));

			game.Run("click Challenge_0", "click " + List + "Accept", "wait 6");
			// Accepting opens Level Info in challenge form, naming the challenger and relabelling
			// Play.
			Assert.Equal("LEVEL 4 CHALLENGE", Host.Find("Level Info/Dropdown Selections/Grid/Title").GetComponent<UILabel>().text);
			Assert.Contains("Name \"Ben Digger\"", game.Run("show Level Info/Dropdown Selections/Grid/Challenge"));
			Assert.Contains("Label \"START CHALLENGE\"", game.Run("show Level Info/Dropdown Selections/Grid/Play"));
			Assert.Equal("enabled", Button(game, "Level Info/Dropdown Selections/Grid/Play"));
		}
	}

	// Accepts the centred challenge and starts it from Level Info.
	static void PlayTheChallenge(GameRun game)
	{
		// The waits let Level Select open Level Info, then let the level load.
		game.Run("click " + List + "Accept", "wait 6", "click Level Info/Dropdown Selections/Grid/Play", "wait 3");
	}

	[Fact]
	public void BeatingAChallengeBesideItsReplayEndsInChallengeWonWhoseBragPostsAndWhoseEndDeclinesIt()
	{
		using(GameRun game = new GameRun())
		{
			// A score of 100 is low enough that one winning match beats it.
			List<int> recorded = BenChallengesAda(game, 100);
			AdaOpensHerChallenges(game);
			PlayTheChallenge(game);
			Assert.Contains("MP Header\n    Name \"Ben Digger\"\n    Score \"100\"", game.Run("show UI MP Portrait"));
			// The challenger header is checked in both portrait and landscape layouts.
			game.Run("tilt landscape", "wait 2");
			Assert.Contains("Name \"Ben Digger\"", game.Run("show UI MP Landscape/MP Header"));
			ActionController replay = game.Get<ActionController>("GameCamera");
			// The replay running beside Ada's game is Ben's recorded game.
			Assert.Equal(recorded, replay.actions);

			MakeAMatch(game);
			game.Run("wait 20");
			// The replay ran to Ben's final score.
			int final = recorded[recorded.LastIndexOf(110) + 1];
			// The replay score shows the value after the last 110 in Ben's record, so it ran to
			// the end.
			Assert.Equal(final.ToString(), Host.Find("Replay Grid/mpScore").GetComponent<TextMesh>().text);
			string passed = game.Run("show Level Passed");
			Assert.Contains("Title \"CHALLENGE WON!\"", passed);
			Assert.Contains("Name \"Ben Digger\"", game.Run("show Level Passed/Dropdown Selections/Grid/MP/Challenge"));
			Assert.Contains("Challenge\n        Label \"BRAG\"", passed);

			// Cleared so only the achievements unlocked by this brag are checked.
			GooglePlayManager.records.Clear();
			// After a win, the Challenge button brags; SubmitAchievements then pushes the unlocks
			// that are checked.
			game.Run("click Level Passed/Dropdown Selections/Grid/Challenge", "send GameManager SubmitAchievements");
			Assert.Contains("unlock ACHIEVEMENT_ID_49", GooglePlayManager.records);
			Assert.Contains("unlock ACHIEVEMENT_ID_44", GooglePlayManager.records);
			// The brag count starts at zero in this data folder, so one click gives 1.
			Assert.Equal(1, PlayerPrefs.GetInt("timesBragged"));
			string feed = File.ReadAllText(Path.Combine(ServiceFolder.Path, "facebook", "feeds.jsonl"));
			Assert.Contains("\"from\":\"10001\",\"to\":\"10002\"", feed);
			Assert.Contains("Ada Miner just beat Ben Digger's Challenge", feed);

			game.Run("click Level Passed/Dropdown Selections/Grid/Continue", "wait 1");
			// Continue declines the finished challenge, frees slot 0 and leaves multiplayer mode.
			Assert.False(Challenges(Ada).TryGetValue("Challenge_0", out ParseFile done));
			Assert.False(game.Get<GameManager>("GameManager").isMultiplayer);
			// Level Select opens the level after the challenge's, as after a single-player win.
			game.Run("wait 6");
			Assert.Equal("LEVEL 5", Host.Find("Level Info/Dropdown Selections/Grid/Title").GetComponent<UILabel>().text);
		}
	}

	[Fact]
	public void AChallengeWonWithABoostDoesNotUnlockTheNoBoostAchievement()
	{
		using(GameRun game = new GameRun())
		{
			// A score of 1 is beaten by any scoring move.
			BenChallengesAda(game, 1);
			AdaOpensHerChallenges(game);
			GooglePlayManager.records.Clear();
			game.Run("click " + List + "Accept", "wait 6", "click Tabs/Boosts/Button", "click Boost Screen/Scroll View/Grid/tnt");
			game.Run("click Level Info/Dropdown Selections/Grid/Play", "wait 3");
			// The boost's blast alone wins the challenge.
			game.Run("click Slot 0", "tap 4 4", "wait 20");
			Assert.Contains("Title \"CHALLENGE WON!\"", game.Run("show Level Passed"));
			// ACHIEVEMENT_ID_44 unlocked after the boostless win above but must not unlock here.
			Assert.DoesNotContain("unlock ACHIEVEMENT_ID_44", GooglePlayManager.records);
		}
	}

	[Fact]
	public void WinningTheLevelWithoutBeatingTheScoreShowsLevelFailedMPWithBothScoresAndDeclinesIt()
	{
		using(GameRun game = new GameRun())
		{
			// A score far above anything one move can reach, so Ada wins the level but loses the
			// challenge.
			BenChallengesAda(game, 10000000);
			AdaOpensHerChallenges(game);
			PlayTheChallenge(game);
			MakeAMatch(game);
			game.Run("wait 20");

			GameManager gameManager = game.Get<GameManager>("GameManager");
			// The level itself was won (victory true), which is what sends the game to Level
			// Failed MP rather than Level Failed.
			Assert.True(gameManager.victory);
			string failed = game.Run("show Level Failed MP");
			Assert.Contains("Title \"CHALLENGE LOST\"", failed);
			Assert.Contains("Score \"" + gameManager.currentScore + "\"", failed);
			Assert.Contains("Challenger Score \"10000000\"", failed);

			// Continue here also declines the challenge and ends multiplayer mode.
			game.Run("click Level Failed MP/Dropdown Selections/Grid/Continue", "wait 1");
			Assert.False(Challenges(Ada).TryGetValue("Challenge_0", out ParseFile done));
			Assert.False(gameManager.isMultiplayer);
		}
	}
}
