/*
 * Covers boot and what survives a restart: the main menu and options panel after start, PlayerData
 * and SaveFile values, the credits and options menus, and the tutorial pausing the game.
 * Persistence tests change values, save them, call game.Restart and then fetch the component again
 * before reading.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void TheGameBootsToItsMainMenuWithTheOptionsPanel()
	{
		using(GameRun game = new GameRun().Start())
		{
			game.Run("wait 2");
			string screen = game.Run("show Anchor - Center");
			Assert.Contains("Main Menu", screen);
			Assert.Contains("Play", screen);
			Assert.Contains("Challenges disabled", screen);
			Assert.Contains("Marketplace", game.Run("show Options"));
			// The dropdown has slid in to where the menu file placed it.
			Assert.Equal(0f, Host.Find("Main Menu/Dropdown Selections/Grid").transform.localPosition.y, 1);
		}
	}

	[Fact]
	public void PlayerDataKeepsCoinsBoostsAndLivesAcrossARestart()
	{
		using(GameRun game = new GameRun().Start())
		{
			PlayerData data = game.Get<PlayerData>("GameManager");
			// A fresh profile starts with 20 coins.
			Assert.Equal(20, data.coins);
			data.coins = 75;
			data.boostTNT = 4;
			data.lives = 2;
			// Saved explicitly before the restart, which then reads the values back.
			data.Save();
			game.Restart();
			data = game.Get<PlayerData>("GameManager");
			Assert.Equal(75, data.coins);
			Assert.Equal(4, data.boostTNT);
			Assert.Equal(2, data.lives);
		}
	}

	[Fact]
	public void TheSaveFileKeepsARecordedGameAndIgnoresATruncatedOne()
	{
		using(GameRun game = new GameRun().Start())
		{
			SaveFile.savedGame = new Game();
			SaveFile.savedGame.actions = new List<int> { 3, 14, 15, 92 };
			SaveFile.Save();
			// A new empty Game is set first, so the later equality can only come from Load.
			SaveFile.savedGame = new Game();
			SaveFile.Load();
			Assert.Equal(new List<int> { 3, 14, 15, 92 }, SaveFile.savedGame.actions);

			// A count larger than the bytes that follow leaves the loaded game as it was.
			System.IO.File.WriteAllBytes(Application.persistentDataPath + "/save.miner", new byte[] { 9, 0, 0, 0, 1, 0, 0, 0 });
			SaveFile.Load();
			// The four actions from the earlier load remain, so a failed Load leaves savedGame
			// untouched.
			Assert.Equal(4, SaveFile.savedGame.actions.Count);
		}
	}

	[Fact]
	public void CreditsOpenFromTheMainMenuAndCloseBackToIt()
	{
		using(GameRun game = new GameRun().Start())
		{
			game.Run("wait 2", "click Main Menu/Dropdown Selections/Grid/Credits", "wait 3");
			Assert.Contains("\"CREDITS\"", game.Run("show Anchor - Center"));
			game.Run("click Credits/Close", "wait 3");
			string screen = game.Run("show Anchor - Center");
			Assert.Contains("Main Menu", screen);
			// After Close, the credits content no longer sits under the centre anchor.
			Assert.DoesNotContain("Credits\n    Gears", screen);
		}
	}

	[Fact]
	public void OptionsChangeSoundAndShakeAndTheSoundChoicesShowAtTheNextStart()
	{
		using(GameRun game = new GameRun().Start())
		{
			game.Run("wait 2", "click Options Button", "wait 1.5");
			Menu_Options options = game.Get<Menu_Options>("Options");
			// The options grid has slid to showPosY, compared to one decimal place.
			Assert.Equal(options.showPosY, options.options.parent.Find("Grid").localPosition.y, 1);
			// Each click switches its setting off, as the three False checks show.
			game.Run("click Grid/SFX", "click Grid/Music", "click Grid/Camera Shake");
			AudioManager audio = game.Get<AudioManager>("AudioManager");
			Assert.False(audio.bSFX);
			Assert.False(audio.bMusic);
			Assert.False(game.Get<PlayerData>("GameManager").cameraShakeEnabled);
			game.Run("click Options/Close", "wait 1.5");
			Assert.False(options.closeButton.activeSelf);

			game.Restart();
			game.Run("wait 1");
			string panel = game.Run("show Options/Grid");
			Assert.Contains("SFX checked", panel);
			Assert.Contains("Music checked", panel);
			// The sound setting switched off before the restart is loaded again at start.
			Assert.False(game.Get<AudioManager>("AudioManager").bSFX);
		}
	}
}

public class TutorialTests
{
	/// <summary>
	/// The tutorial page that the grid is currently centred on.
	/// </summary>
	static GameObject Centred()
	{
		return Host.Find("Tutorial/Dropdown Selections/Grid").GetComponent<UICenterOnChild>().centeredObject;
	}

	[Fact]
	public void TheTutorialOpensByItselfOnItsLevelsAndFromTheOptionsPausingTheGameUntilClosed()
	{
		using(GameRun game = new GameRun().Start())
		{
			PlayerData data = game.Get<PlayerData>("GameManager");
			data.levelProgress = 2;
			// Saved so that progress 2 holds when the level opens.
			data.Save();
			game.Run("wait 2", "click Play", "wait 2", "click Level 2", "wait 2", "click Grid/Play", "wait 4");
			// Level 2 at progress 2 opens the second page.
			Assert.Equal("Specials", Centred().name);
			// The open tutorial stops time and input until Close restores both.
			Assert.Equal(0f, Time.timeScale);
			Assert.False(game.Get<InputController>("GameCamera").canInput);
			game.Run("click Tutorial/Close", "wait 2");
			Assert.Equal(1f, Time.timeScale);
			Assert.True(game.Get<InputController>("GameCamera").canInput);
			Assert.Contains("UI SP Portrait", game.Run("show Anchor - Center"));

			// From the options, the tutorial opens at Targets whatever centerChild held, and
			// resets centerChild to 0.
			Menu_Tutorial.centerChild = 3;
			game.Run("click Options Button", "wait 1", "click Grid/Tutorial", "wait 2");
			Assert.Equal("Targets", Centred().name);
			Assert.Equal(0f, Time.timeScale);
			Assert.Equal(0, Menu_Tutorial.centerChild);
			// A page clicked is centred.
			game.Run("click Tutorial/Dropdown Selections/Grid/Boosts");
			Assert.Contains("Grid centred on Boosts", game.Run("show Tutorial"));
			game.Run("click Tutorial/Close", "wait 2");
			Assert.Equal(1f, Time.timeScale);
		}
	}
}
