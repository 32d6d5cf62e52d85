/*
 * Checks what a level's end passes on: stat totals kept across a restart, achievement unlocks and
 * increments, the leaderboard score, the ad counter and analytics events. Each test starts a run,
 * clears the recorded lists it will read, reshapes Level 1 through StartLevel and makes one gold
 * match with MatchGold. It then reads StatController, GooglePlayManager.records,
 * Advertisement.shown or GameAnalytics.events. Printed swaps the console writer to catch what a
 * command prints.
 */
using System;
using System.IO;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

// After each level: the lifetime stats kept, achievements and the best score sent to Google Play, an ad now and then,
// and the analytics events. The stand-ins' recorded lists are static: each test empties those it reads.
public class StatsTests
{
	// Opens Level 1 from the main menu, as Level Info's Play does, with that progress, limit and target score, and
	// closes the tutorial that the first level opens; the boosts named are taken into it.
	static void StartLevel(GameRun game, int progress, LevelData.LimitType limitType, int limit, int targetScore)
	{
		game.Get<PlayerData>("GameManager").levelProgress = progress;
		// The prefab is edited before any click, so the level built from it uses these values.
		LevelData level = Resources.Load<GameObject>("Levels/Level1").GetComponent<LevelData>();
		level.limitType = limitType;
		level.limit = limit;
		level.targetLimit = targetScore;
		game.Run("wait 2", "click Play", "wait 3", "click Level 1", "wait 1");
		game.Run("click Level Info/Dropdown Selections/Grid/Play", "wait 3");
		// The tutorial does not open on every start, so it is closed only when present.
		if(Host.Find("Tutorial/Close") != null)
			game.Run("click Tutorial/Close", "wait 2");
	}

	// The level's one move: three golds in the bottom row; then the level ends.
	static void MatchGold(GameRun game)
	{
		game.LineUpGold();
		// Twelve seconds for the match, the limit running out and the end menu to finish.
		game.Run("wait 12");
	}

	// What the commands print (the stand-ins of the services log what they are asked to show).
	static string Printed(GameRun game, params string[] commands)
	{
		TextWriter console = Console.Out;
		StringWriter printed = new StringWriter();
		Console.SetOut(printed);
		try
		{
			game.Run(commands);
		}
		finally
		{
			// Restored in finally, so a failing command does not leave later output captured.
			Console.SetOut(console);
		}
		return printed.ToString();
	}

	[Fact]
	public void TotalsGainedInALevelAreThereAfterARestart()
	{
		using(GameRun game = new GameRun().Start())
		{
			GameAnalytics.events.Clear();
			// One move against a target of 1000000 makes the single match end in failure.
			StartLevel(game, 2, LevelData.LimitType.Moves, 1, 1000000);
			MatchGold(game);
			Assert.Equal("Level Failed", game.Get<MenuManager>("MenuManager").currentMenu.name);
			StatController stats = game.Get<StatController>("GameManager");
			// At least 3, since the match takes three golds and cascades may add more.
			Assert.True(stats.totalGold >= 3);
			Assert.True(stats.total3match >= 1);
			int gold = stats.totalGold, ores = stats.totalOres, matches = stats.total3match;
			// The failed level reaches analytics with its score.
			Assert.Contains("progression GAProgressionStatusFail Level 1 " + game.Get<GameManager>("GameManager").currentScore, GameAnalytics.events);

			game.Restart();
			stats = game.Get<StatController>("GameManager");
			Assert.Equal(gold, stats.totalGold);
			Assert.Equal(ores, stats.totalOres);
			Assert.Equal(matches, stats.total3match);
		}
	}

	[Fact]
	public void AWonLevelUnlocksWhatIsReachedAndSendsTheLevelsGainAndTheBestScore()
	{
		using(GameRun game = new GameRun().Start())
		{
			StatController stats = game.Get<StatController>("GameManager");
			// Starting from 100, the increment below equals the gold gained in this level: a total
			// of 103 sends 3.
			stats.totalGold = 100;
			GooglePlayManager.records.Clear();
			// A target of 1 is met by any match, so the level passes.
			StartLevel(game, 1, LevelData.LimitType.Moves, 1, 1);
			MatchGold(game);
			Assert.Equal("Level Passed", game.Get<MenuManager>("MenuManager").currentMenu.name);

			int score = game.Get<GameManager>("GameManager").currentScore;
			Assert.Equal(score, stats.bestScore);
			Assert.Contains("unlock ACHIEVEMENT_ID_1", GooglePlayManager.records);
			Assert.DoesNotContain("unlock ACHIEVEMENT_ID_2", GooglePlayManager.records);
			Assert.True(stats.totalGold >= 103);
			Assert.Contains("increment ACHIEVEMENT_ID_19 " + (stats.totalGold - 100), GooglePlayManager.records);
			Assert.Contains("increment ACHIEVEMENT_ID_17 0", GooglePlayManager.records);
			// The best score is the last record sent, and it is also appended as a line to
			// googleplay.txt.
			Assert.Equal("score LEADERBOARD_ID_TOP_SCORERS " + score, GooglePlayManager.records[GooglePlayManager.records.Count - 1]);
			Assert.Contains("score LEADERBOARD_ID_TOP_SCORERS " + score + "\n", File.ReadAllText(Path.Combine(ServiceFolder.Path, "googleplay.txt")));
		}
	}

	[Fact]
	public void StarsGainedOverTheLevelsRatingAreCountedAndNeitherTheNoBoostNorThe200StarAchievementComesEarly()
	{
		using(GameRun game = new GameRun().Start())
		{
			GooglePlayManager.records.Clear();
			// Before the level, the total is 49 stars and Level 1 holds 1 star. With thresholds 1,
			// 2 and 1000000 the new score earns 2, so only the one new star is added, giving 50.
			game.Get<StatController>("GameManager").totalStars = 49;
			PlayerData playerData = game.Get<PlayerData>("GameManager");
			playerData.highscore[1] = 1;
			playerData.starRating[1] = 1;
			LevelData level = Resources.Load<GameObject>("Levels/Level1").GetComponent<LevelData>();
			level.starOne = 1;
			level.starTwo = 2;
			level.starThree = 1000000;
			StartLevel(game, 1, LevelData.LimitType.Moves, 1, 1);
			MatchGold(game);
			Assert.Equal(50, game.Get<StatController>("GameManager").totalStars);
			// Fifty stars send no increment for ACHIEVEMENT_ID_28.
			Assert.DoesNotContain(GooglePlayManager.records, r => r.StartsWith("increment ACHIEVEMENT_ID_28 "));
			// The no-boost achievement is for a challenge won (see ChallengeTests).
			Assert.DoesNotContain("unlock ACHIEVEMENT_ID_44", GooglePlayManager.records);
		}
	}

	[Fact]
	public void NothingIsSentWhileNotConnectedAndTheMenuButtonsConnectBeforeShowing()
	{
		using(GameRun game = new GameRun().Start())
		{
			game.Run("wait 2");
			GooglePlayConnection.state = GPConnectionState.STATE_DISCONNECTED;
			int sent = GooglePlayManager.records.Count;
			// While disconnected, both calls send no records.
			game.Run("send GameManager SubmitAchievements", "send GameManager UpdateLeaderboards");
			Assert.Equal(sent, GooglePlayManager.records.Count);

			const string Buttons = "Main Menu/Dropdown Selections/Grid/";
			// The first click only connects; the second click shows the achievements.
			Assert.DoesNotContain("achievements shown", Printed(game, "click " + Buttons + "Achievements"));
			Assert.Equal(GPConnectionState.STATE_CONNECTED, GooglePlayConnection.state);
			Assert.Contains("achievements shown", Printed(game, "click " + Buttons + "Achievements"));

			GooglePlayConnection.state = GPConnectionState.STATE_DISCONNECTED;
			Assert.DoesNotContain("leaderboards shown", Printed(game, "click " + Buttons + "Leaderboards"));
			// Leaderboards follow the same pattern: the first click connects, the second shows
			// them.
			Assert.Contains("leaderboards shown", Printed(game, "click " + Buttons + "Leaderboards"));
		}
	}

	[Fact]
	public void LevelsAreCountedAndAnAdMayShowFromTheThirdAndAlwaysDoesByTheFifth()
	{
		using(GameRun game = new GameRun().Start())
		{
			Advertisement.shown.Clear();
			// A timed limit of 1 runs out during the six-second wait, so the level fails and
			// adCount is 1.
			StartLevel(game, 2, LevelData.LimitType.Timed, 1, 1000000);
			game.Run("wait 6");
			Assert.Equal("Level Failed", game.Get<MenuManager>("MenuManager").currentMenu.name);
			MyAds ads = game.Get<MyAds>("GameManager");
			Assert.Equal(1, ads.adCount);

			// The ends of the next levels, as EndDelay calls it.
			for(int round = 0; round < 2; round++)
			{
				int levels = ads.adCount;
				// ShowAd is called until this round's ad is recorded or six levels are counted.
				// Round 0 starts at 1, so an ad on the second call stops at 3; after an ad the
				// counter is back to 0.
				while(Advertisement.shown.Count == round && levels < 6)
				{
					game.Run("send GameManager ShowAd");
					levels++;
				}
				Assert.InRange(levels, 3, 5);
				Assert.Equal("defaultZone", Advertisement.shown[round]);
				Assert.Equal(0, ads.adCount);
			}
		}
	}

	[Fact]
	public void AfterTheNoAdsPurchaseLevelsAreNotCountedAndNoAdShows()
	{
		using(GameRun game = new GameRun().Start())
		{
			Advertisement.shown.Clear();
			game.Run("wait 2", "click Options Button");
			// Only the No Ads purchase is marked paid, which lets it succeed.
			AndroidInAppPurchaseManager.MarkNextPurchasePaid();
			game.Run("click Grid/No Ads", "wait 1");
			for(int level = 0; level < 6; level++)
				game.Run("send GameManager ShowAd");
			Assert.Equal(0, game.Get<MyAds>("GameManager").adCount);
			Assert.Empty(Advertisement.shown);
		}
	}

	[Fact]
	public void TheSignInAWonLevelAndASentChallengeReachAnalyticsAndTheSentChallengeUnlocksItsAchievement()
	{
		using(GameRun game = new GameRun().Start())
		{
			GameAnalytics.events.Clear();
			game.Run("wait 2", "click Options Button", "wait 1.5", "click Grid/Facebook", "wait 3", "click Options/Close", "wait 1.5");
			Assert.Equal(new[] { "facebook 10001" }, GameAnalytics.events);

			StartLevel(game, 1, LevelData.LimitType.Moves, 1, 1);
			MatchGold(game);
			int score = game.Get<GameManager>("GameManager").currentScore;
			Assert.Equal("progression GAProgressionStatusComplete Level 1 " + score, GameAnalytics.events[1]);

			game.Run("click Level Passed/Dropdown Selections/Grid/Challenge", "wait 7", "click Challenge Friend/Dropdown Selections/Container/Send", "wait 1");
			// Only the events after the first two, the sign-in and the completed level.
			Assert.Equal(new[] { "design ChallengesSent:Level1 1" }, GameAnalytics.events.GetRange(2, GameAnalytics.events.Count - 2));
			// Kept at once, without another level's end.
			Assert.Equal(1, PlayerPrefs.GetInt("challengesSent"));
			// As the next level's end does.
			game.Run("send GameManager SubmitAchievements");
			Assert.Contains("unlock ACHIEVEMENT_ID_41", GooglePlayManager.records);
		}
	}

	[Fact]
	public void CoinsSpentInTheShopAndAPaidPackReachAnalyticsWithTheirAmountsAndPrice()
	{
		using(GameRun game = new GameRun())
		{
			// The run is not started yet, so these prefs are in place when the game first loads
			// its data.
			PlayerPrefs.Reload();
			PlayerPrefs.SetInt("coins", 100);
			PlayerPrefs.SetInt("lives", 3);
			PlayerPrefs.Save();
			game.Start();
			game.Run("wait 2", "click Options Button", "click Grid/Marketplace", "wait 3");
			GameAnalytics.events.Clear();

			game.Run("click Boost Packs/tnt", "click Container/Purchase");
			game.Run("click Tabs/Lives/Button", "wait 1", "click Life Packs/Pack 1", "click Container/Purchase");
			game.Run("click Tabs/Coins/Button", "wait 1", "click Coin Packs/Pouch of Coins");
			// Only the coin pouch is marked paid; the boost and the life are paid with coins.
			AndroidInAppPurchaseManager.MarkNextPurchasePaid();
			game.Run("click Container/Purchase", "wait 1");

			// 100 starting coins plus the 50 bought, minus what is left: 15 for the TNT and 10 for
			// the life make 25.
			int spent = 100 + 50 - game.Get<PlayerData>("GameManager").coins;
			Assert.Equal(new[]
			{
				"resource GAResourceFlowTypeSink Coins 15 boostPurchase TNT Boost Purchased",
				"resource GAResourceFlowTypeSink Coins 10 purchase Life Purchased",
				"business USD 99 Consumable Pouch of Coins Main Menu",
				"resource GAResourceFlowTypeSource Coins 50 purchase LifePurchased"
			}, GameAnalytics.events);
			Assert.Equal(25, spent);
		}
	}
}
