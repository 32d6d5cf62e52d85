using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game as the example does, each test in its own data and services folders.
public class GameRun : IDisposable
{
	public readonly string folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

	public GameRun()
	{
		Application.persistentDataPath = Path.Combine(folder, "data");
		ServiceFolder.Path = Path.Combine(folder, "services");
		ServiceFolder.FacebookUser = null;
		Environment.SetEnvironmentVariable("GAME_SEED", "7");
	}

	// Starts (or restarts, keeping the saved data) the scene.
	public GameRun Start(string scene = null)
	{
		Host.Start(scene == null ? null : Path.Combine(Resources.AssetsRoot, scene + ".txt"));
		return this;
	}

	// Carries out typed commands, one a line, and gives back what they print.
	public string Run(params string[] commands)
	{
		string output = "";
		foreach(string c in commands)
			output += Host.Execute(c);
		return output;
	}

	// One move that lines up three golds in the bottom row: golds at (0,0), (1,0) and (2,1), and (2,1) swiped down.
	public void LineUpGold()
	{
		GridController grid = Get<GridController>("GameCamera");
		foreach(int[] cell in new[] { new[] { 0, 0 }, new[] { 1, 0 }, new[] { 2, 1 } })
		{
			Tile tile = grid._tiles[cell[0], cell[1]].GetComponent<Tile>();
			tile.tileType = Tile.TileType.Gold;
			tile.SetSprite();
		}
		Run("swipe 2 1 2 0");
	}

	public T Get<T>(string tag) where T : Component
	{
		return GameObject.FindWithTag(tag).GetComponent<T>();
	}

	// Saves PlayerPrefs as quitting does and starts again.
	public GameRun Restart(string scene = null)
	{
		Assert.Empty(Engine.errors);
		Run("quit");
		return Start(scene);
	}

	public void Dispose()
	{
		Assert.Empty(Engine.errors);
		Engine.Reset();
		try { Directory.Delete(folder, true); } catch(IOException) { }
	}
}
