/*
 * Checks the life system through whole game runs: losing a life by leaving or failing a level, the
 * wait before one comes back, and the timer text in Level Info and Level Failed. Time passing is
 * faked by moving the stored start of the wait into the past through PlayerPrefs, so lives come
 * back, even across a quit, from the elapsed time alone. The last test checks CustomTime's date
 * and clock helpers on their own.
 */
using System;
using UnityEngine;
using Xunit;

// Lives: lost for a lost or left level, given back one a wait, shown as the time to the next; and the
// date and clock helpers of CustomTime.
public class LivesAndTimeTests
{
	/// <summary>
	/// One wait in seconds; 1800 is the 30:00 the timer shows after a loss.
	/// </summary>
	const int Wait = 1800;

	// Moves the start of the running wait back, as time passing would.
	static void WaitedSeconds(double seconds)
	{
		// Stored as UTC ticks under lifeRegainStart; setting it 600 seconds back leaves 1800 - 600
		// = 1200 seconds, shown as 20:00.
		PlayerPrefs.SetString("lifeRegainStart", DateTime.UtcNow.AddSeconds(-seconds).Ticks.ToString());
	}

	/// <summary>
	/// Both strings are read as two-digit minutes, a colon and seconds: "30:00" is 1800 seconds,
	/// and any shown value from 1798 to 1800 passes.
	/// </summary>
	static void AssertTimer(string expected, string timer)
	{
		// The clock runs while the test does: a second may have gone.
		int wanted = int.Parse(expected.Substring(0, 2)) * 60 + int.Parse(expected.Substring(3));
		int shown = int.Parse(timer.Substring(0, 2)) * 60 + int.Parse(timer.Substring(3));
		Assert.InRange(shown, wanted - 2, wanted);
	}

	[Fact]
	public void LeavingALevelCostsALifeAndWithNoneLeftLevelInfoCountsDownToTheNextOne()
	{
		using(GameRun game = new GameRun().Start())
		{
			PlayerData playerData = game.Get<PlayerData>("GameManager");
			playerData.levelProgress = 2;
			playerData.lives = 1;
			// The single life is spent when the level is left through Home.
			game.Run("wait 2", "click Play", "wait 3", "click Level 1", "wait 1", "click Level Info/Dropdown Selections/Grid/Play", "wait 2");
			game.Run("click Options Button", "click Options/Grid/Home", "wait 2");
			Assert.Equal(0, playerData.lives);
			Assert.NotNull(Host.Find("Anchor - Center/Main Menu"));

			game.Run("click Play", "wait 3", "click Level 1", "wait 1");
			UILabel label = Host.Find("Level Info/Dropdown Selections/Grid/Play/Label").GetComponent<UILabel>();
			// With no lives, Play's label becomes the countdown and the button is disabled.
			AssertTimer("30:00", label.text);
			Assert.Contains("disabled", game.Run("show Level Info/Dropdown Selections/Grid/Play"));
			WaitedSeconds(Wait - 60);
			game.Run("wait 1");
			AssertTimer("01:00", label.text);

			// A full wait has passed, so one life comes back and Play is enabled again.
			WaitedSeconds(Wait);
			game.Run("wait 0.1");
			Assert.Equal(1, playerData.lives);
			Assert.Equal("START", label.text);
			Assert.DoesNotContain("disabled", game.Run("show Level Info/Dropdown Selections/Grid/Play"));
		}
	}

	[Fact]
	public void ALostLevelCostsALifeAndLevelFailedShowsTheTimeToTheNext()
	{
		using(GameRun game = new GameRun().Start())
		{
			PlayerData playerData = game.Get<PlayerData>("GameManager");
			playerData.levelProgress = 2;
			LevelData level = Resources.Load<GameObject>("Levels/Level1").GetComponent<LevelData>();
			level.limitType = LevelData.LimitType.Timed;
			// A two-second timed level with an unreachable score is certain to fail within the ten
			// seconds waited.
			level.limit = 2;
			level.targetType = LevelData.TargetType.Score;
			level.targetLimit = 1000000;
			game.Run("wait 2", "click Play", "wait 3", "click Level 1", "wait 1", "click Level Info/Dropdown Selections/Grid/Play", "wait 10");
			// Lives start at five here, and the failure costs one.
			Assert.Equal(4, playerData.lives);
			Assert.Equal("Level Failed", game.Get<MenuManager>("MenuManager").currentMenu.name);
			AssertTimer("30:00", game.Get<LifeSystem>("GameManager").lifeTimer);
			Assert.Contains("\"" + game.Get<LifeSystem>("GameManager").lifeTimer + "\"", game.Run("show Level Failed"));

			// Retry goes back through Level Select, which opens Level Info for the same level.
			game.Run("click Level Failed/Dropdown Selections/Grid/Retry", "wait 6");
			Assert.Equal("LEVEL 1", Host.Find("Level Info/Dropdown Selections/Grid/Title").GetComponent<UILabel>().text);
		}
	}

	[Fact]
	public void LosingALifeStartsTheWaitOnlyFromFullAndNeverGoesBelowNone()
	{
		using(GameRun game = new GameRun().Start())
		{
			PlayerData playerData = game.Get<PlayerData>("GameManager");
			LifeSystem lifeSystem = game.Get<LifeSystem>("GameManager");
			// Full lives give an empty timer.
			Assert.Equal("", lifeSystem.lifeTimer);

			lifeSystem.LoseLife();
			game.Run("wait 0.1");
			Assert.Equal(4, playerData.lives);
			AssertTimer("30:00", lifeSystem.lifeTimer);

			// A second loss keeps the wait that runs.
			WaitedSeconds(600);
			lifeSystem.LoseLife();
			game.Run("wait 0.1");
			Assert.Equal(3, playerData.lives);
			AssertTimer("20:00", lifeSystem.lifeTimer);

			playerData.lives = 0;
			// Losing at zero stays at zero.
			lifeSystem.LoseLife();
			Assert.Equal(0, playerData.lives);
		}
	}

	[Fact]
	public void EachWaitGivesOneLifeBackEvenWhileTheGameIsClosedUpToFive()
	{
		using(GameRun game = new GameRun().Start())
		{
			LifeSystem lifeSystem = game.Get<LifeSystem>("GameManager");
			lifeSystem.LoseLife();
			lifeSystem.LoseLife();
			lifeSystem.LoseLife();
			// Three losses leave 2 lives; 1.5 waits give one back, with half a wait left, shown as
			// 15:00.
			WaitedSeconds(Wait * 1.5);
			game.Run("wait 0.1");
			Assert.Equal(3, game.Get<PlayerData>("GameManager").lives);
			AssertTimer("15:00", lifeSystem.lifeTimer);

			// Closed for three more waits: lives come back to five and no more.
			game.Run("quit");
			// Saved before Start so the next run reads the moved start; 4.5 waits would give four
			// more lives but lives stop at five and the timer clears.
			WaitedSeconds(Wait * 4.5);
			PlayerPrefs.Save();
			game.Start();
			game.Run("wait 0.1");
			Assert.Equal(5, game.Get<PlayerData>("GameManager").lives);
			Assert.Equal("", game.Get<LifeSystem>("GameManager").lifeTimer);
		}
	}

	[Fact]
	public void BoughtLivesStopAtFiveAndLeaveTheWaitAsItIsAndInfiniteLivesAreNeverLost()
	{
		using(GameRun game = new GameRun().Start())
		{
			PlayerData playerData = game.Get<PlayerData>("GameManager");
			LifeSystem lifeSystem = game.Get<LifeSystem>("GameManager");
			lifeSystem.LoseLife();
			lifeSystem.LoseLife();
			WaitedSeconds(600);
			// Adding a life keeps the wait that is running, so the timer still shows 20:00.
			lifeSystem.AddLife(false);
			game.Run("wait 0.1");
			Assert.Equal(4, playerData.lives);
			AssertTimer("20:00", lifeSystem.lifeTimer);

			lifeSystem.AddLife(false);
			lifeSystem.AddLife(false);
			game.Run("wait 0.1");
			Assert.Equal(5, playerData.lives);
			Assert.Equal("", lifeSystem.lifeTimer);

			// With infinite lives on, LoseLife leaves the count unchanged.
			playerData.infiniteLives = true;
			lifeSystem.LoseLife();
			Assert.Equal(5, playerData.lives);
		}
	}

	[Fact]
	public void ANewDayIsALaterDateOrNoneStoredAndTheClockShowsMinutesAndSeconds()
	{
		// "Never" and any earlier date count as a new day; today's date does not.
		Assert.True(CustomTime.NewDay("Never"));
		Assert.True(CustomTime.NewDay(DateTime.Today.AddDays(-1).ToString()));
		Assert.False(CustomTime.NewDay(DateTime.Today.ToString()));
		// Minutes are not padded here, unlike the two-digit minutes of lifeTimer that AssertTimer
		// reads.
		Assert.Equal("1:30", CustomTime.ConvertSecondsToTime(90));
		Assert.Equal("0:05", CustomTime.ConvertSecondsToTime(5));
		Assert.Equal("10:00", CustomTime.ConvertSecondsToTime(600));
	}
}
