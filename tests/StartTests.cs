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
}
