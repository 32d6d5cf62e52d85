/*
 * Persists the replay action list to a binary file in the app's persistent data folder and reads
 * it back into the shared static savedGame. The format is a 32-bit count followed by that many
 * 32-bit ints. Load leaves savedGame unchanged when the file is missing, too short, or has a count
 * that disagrees with its length.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class SaveFile
{
	public static Game savedGame = new Game();

	public static void Save()
	{
		FileStream file = File.Create(Application.persistentDataPath + "/save.miner");
		BinaryWriter writer = new BinaryWriter(file);
		// A null list is written as a count of 0.
		List<int> actions = SaveFile.savedGame.actions ?? new List<int>();
		writer.Write(actions.Count);
		foreach(int action in actions)
		{
			writer.Write(action);
		}
		writer.Flush();
		file.Close();
	}

	public static void Load()
	{
		if(File.Exists(Application.persistentDataPath + "/save.miner"))
		{
			FileStream file = File.Open(Application.persistentDataPath + "/save.miner", FileMode.Open);
			BinaryReader reader = new BinaryReader(file);
			if(file.Length >= 4)
			{
				int count = reader.ReadInt32();
				// Each action takes four bytes after the four-byte count, so a 20-byte file allows
				// at most 4 entries; a negative or larger count is rejected.
				if(count >= 0 && count <= (file.Length - 4) / 4)
				{
					Game game = new Game();
					for(int i = 0; i < count; i++)
					{
						game.actions.Add(reader.ReadInt32());
					}
					SaveFile.savedGame = game;
				}
			}
			file.Close();
		}
	}
}

[System.Serializable]
public class Game
{
	public System.Collections.Generic.List<int> actions = new System.Collections.Generic.List<int>();
}

[System.Serializable]
public class GameData
{
	public int level;
	public int score;
	public string boostOne;
	public string boostTwo;
	public string boostThree; 
	public byte[] playerProfilePicture;
	public string playerName = "empty";
	public string facebookID = string.Empty;
}
