/*
 * Checks Level Select and Level Info through whole game runs: which icons open at a given
 * progress, what Level Info shows for a level's best and target, how boosts move between stock and
 * the three slots, and that Play starts the level with them. Tests change PlayerData and the
 * loaded level prefab's LevelData before the screens read them, then assert on labels, sprites and
 * the printed scene tree.
 */
using UnityEngine;
using Xunit;

// Choosing a level: Level Select's icons, Level Info and its boosts, and starting the level.
public class ChooseLevelTests
{
	/// <summary>
	/// Path prefixes for Level Info's panel and the boost list.
	/// </summary>
	const string Info = "Level Info/Dropdown Selections/Grid/";
	const string Boosts = "Boost Screen/Scroll View/Grid/";

	// From the main menu to Level Select, with the levels up to progress open.
	static GameRun OpenLevelSelect(int progress)
	{
		// Progress is set after Start but before Play, so Level Select builds its icons from it.
		GameRun game = new GameRun().Start();
		game.Get<PlayerData>("GameManager").levelProgress = progress;
		game.Run("wait 2", "click Play", "wait 3");
		return game;
	}

	// The level as Level Info and the game load it (tests change it before either reads it).
	static LevelData Level(int n)
	{
		return Resources.Load<GameObject>("Levels/Level" + n).GetComponent<LevelData>();
	}

	/// <summary>
	/// Text of the UILabel at path; throws if nothing is found there.
	/// </summary>
	static string Text(string path)
	{
		return Host.Find(path).GetComponent<UILabel>().text;
	}

	[Fact]
	public void PlayOpensLevelSelectWhereAnUnlockedIconOpensItsLevelAndCloseGoesBackToTheMainMenu()
	{
		using(GameRun game = OpenLevelSelect(2))
		{
			Assert.DoesNotContain("Lock", game.Run("show Level 1"));
			Assert.DoesNotContain("Lock", game.Run("show Level 2"));
			Assert.Contains("Lock", game.Run("show Level 3"));
			// A locked icon does not take clicks, and the host reports the click as refused.
			Assert.Equal("Level 3 does not take clicks\n", game.Run("click Level 3"));

			game.Run("click Level 2", "wait 1");
			Assert.Equal("LEVEL 2", Text(Info + "Title"));

			// Closing Level Info returns to Level Select; closing that removes it and shows the
			// main menu again.
			game.Run("click Level Info/Close", "wait 2", "click Level Select/Close", "wait 1");
			Assert.Null(Host.Find("Level Select"));
			Assert.NotNull(Host.Find("Anchor - Center/Main Menu"));
		}
	}

	[Fact]
	public void LevelInfoShowsTheLevelAndItsBestAndTakesBoostsIntoTheLevelThatPlayStarts()
	{
		using(GameRun game = new GameRun().Start())
		{
			PlayerData playerData = game.Get<PlayerData>("GameManager");
			playerData.levelProgress = 2;
			// Index 1 holds level 1's best, as Level Info shows it for LEVEL 1.
			playerData.highscore[1] = 1500;
			playerData.starRating[1] = 2;
			LevelData level = Level(1);
			game.Run("wait 2", "click Play", "wait 3", "click Level 1", "wait 4");

			Assert.Equal("LEVEL 1", Text(Info + "Title"));
			Assert.Equal("1500", Text(Info + "History/Highscore"));
			// Two stars earned: star 2 is fully shown and star 3 hidden, by alpha.
			Assert.Equal(1f, Host.Find("Stars/Star 2").GetComponent<UISprite>().alpha);
			Assert.Equal(0f, Host.Find("Stars/Star 3").GetComponent<UISprite>().alpha);
			Assert.Equal(level.limit + " MOVES", Text(Info + "Target Screen/Limit"));

			game.Run("click Tabs/Boosts/Button", "click " + Boosts + "shovel");
			// The label shows the stock left after the shovel went into a slot.
			Assert.Equal("0", Text(Boosts + "shovel/Amount/Amount Label"));
			Assert.Equal("t_Boost_Shovel", Host.Find("Slot 0/Boost").GetComponent<UISprite>().spriteName);

			game.Run("click " + Info + "Play", "wait 2");
			// Play loads the level, which then holds the boost, and switches to the single-player
			// portrait UI.
			Assert.NotNull(GameObject.FindWithTag("Level"));
			Assert.Equal("shovel", game.Get<ActionController>("GameCamera").boost1);
			Assert.Equal("UI SP Portrait", game.Get<MenuManager>("MenuManager").currentMenu.name);
		}
	}

	[Fact]
	public void IconsFollowTheProgressAndLockedOnesStayLockedAfterLevelInfoCloses()
	{
		// Progress 1 opens only level 1; closing Level Info must not turn on level 2's collider.
		using(GameRun game = OpenLevelSelect(1))
		{
			Assert.DoesNotContain("Lock", game.Run("show Level 1"));
			Assert.Contains("Lock", game.Run("show Level 2"));
			game.Run("click Level 1", "wait 1", "click Level Info/Close", "wait 2");
			Assert.Equal("Level 2 does not take clicks\n", game.Run("click Level 2"));
			Assert.True(Host.Find("Level 1").GetComponent<BoxCollider>().enabled);
		}
		// All that ship are open at the last level; the icons past them stay locked.
		using(GameRun game = OpenLevelSelect(6))
		{
			Assert.DoesNotContain("Lock", game.Run("show Level 5"));
			Assert.DoesNotContain("Lock", game.Run("show Level 6"));
			Assert.Contains("Lock", game.Run("show Level 7"));
			Assert.Equal("Level 200 does not take clicks\n", game.Run("click Level 200"));
		}
	}

	[Fact]
	public void BoostsFillTheNextFreeSlotFromStockAndGoBackWhenRemoved()
	{
		using(GameRun game = new GameRun().Start())
		{
			PlayerData playerData = game.Get<PlayerData>("GameManager");
			// TNT stock 3 is enough for two picks; pickaxe stock 0 makes its button disabled.
			playerData.boostTNT = 3;
			playerData.boostPickaxe = 0;
			game.Run("wait 2", "click Play", "wait 3", "click Level 1", "wait 1", "click Tabs/Boosts/Button");
			Assert.Contains("pickaxe disabled", game.Run("show " + Boosts + "pickaxe"));

			game.Run("click " + Boosts + "tnt", "click " + Boosts + "hardhat", "click " + Boosts + "tnt");
			// Slots fill in click order, and the same boost may take two slots, each from stock: 3
			// - 2 = 1.
			Assert.Equal(new[] { "tnt", "hardhat", "tnt" }, game.Get<GameManager>("GameManager").activeBoosts);
			Assert.Equal(1, playerData.boostTNT);
			// Hardhat goes disabled after its only one is taken.
			Assert.Contains("hardhat disabled", game.Run("show " + Boosts + "hardhat"));

			// All three slots are full: nothing more is taken.
			game.Run("click " + Boosts + "tnt");
			Assert.Equal(1, playerData.boostTNT);
			Assert.Equal("1", Text(Boosts + "tnt/Amount/Amount Label"));

			game.Run("click Slot 1");
			// Removing slot 1 returns its hardhat to stock and empties the slot's sprite, so the
			// next pick fills that freed slot.
			Assert.Equal(1, playerData.boostHardHat);
			Assert.Equal("t_pixel", Host.Find("Slot 1/Boost").GetComponent<UISprite>().spriteName);
			game.Run("click " + Boosts + "multi");
			Assert.Equal("multi", game.Get<GameManager>("GameManager").activeBoosts[1]);
			Assert.Equal("t_Boost_Sluice", Host.Find("Slot 1/Boost").GetComponent<UISprite>().spriteName);

			// An empty slot gives nothing back.
			game.Run("click Slot 0", "click Slot 0");
			// The first click on slot 0 returns a TNT (1 to 2); the second finds the slot empty
			// and changes nothing.
			Assert.Equal(2, playerData.boostTNT);
		}
	}

	[Fact]
	public void TheTargetShowsTheScoreOrTheAmountAndIconAndATimedLimitAsAClock()
	{
		using(GameRun game = new GameRun().Start())
		{
			LevelData level = Level(1);
			// The level prefab is changed between openings; Level Info reads it anew each time it
			// opens.
			level.targetType = LevelData.TargetType.Score;
			level.targetLimit = 4000;
			game.Run("wait 2", "click Play", "wait 3", "click Level 1", "wait 1");
			Assert.Equal("SCORE: 4000", Text(Info + "Target Screen/Target Info/Score"));
			// A score target shows only the score label, not the amount or icon.
			Assert.Null(Host.Find("Target Info/Amount"));
			Assert.Null(Host.Find("Target Info/Icon"));

			level.targetType = LevelData.TargetType.Tile;
			level.targetTile = LevelData.TargetTile.Gold;
			level.targetLimit = 12;
			level.limitType = LevelData.LimitType.Timed;
			level.limit = 95;
			game.Run("click Level Info/Close", "wait 2", "click Level 1", "wait 1");
			Assert.Null(Host.Find("Target Info/Score"));
			Assert.Equal("12", Text("Target Info/Amount"));
			Assert.Equal("t_Gold", Host.Find("Target Info/Icon").GetComponent<UITexture>().mainTexture.name);
			// A timed limit of 95 seconds shows as 1:35, minutes and seconds.
			Assert.Equal("1:35", Text(Info + "Target Screen/Limit"));

			// Blocking targets show each blocking picture in turn.
			level.targetType = LevelData.TargetType.Blocking;
			game.Run("click Level Info/Close", "wait 2", "click Level 1", "wait 1");
			UITexture icon = Host.Find("Target Info/Icon").GetComponent<UITexture>();
			Assert.Equal("t_Dirt", icon.mainTexture.name);
			// After 1.5 seconds the icon has moved on to the next blocking picture.
			game.Run("wait 1.5");
			Assert.Equal("t_Coal", icon.mainTexture.name);
		}
	}
}
