// Stand-in for the Android Native plugin's GooglePlayManager (Google Play games services are absent): unlocks, increments and scores are recorded.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class GooglePlayManager : SA_Singleton<GooglePlayManager>
{
	// Every call in order ("unlock ID", "increment ID N", "score ID N"), also appended to googleplay.txt in the services folder.
	public static List<string> records = new List<string>();

	public void showAchievementsUI()
	{
		Debug.Log("Google Play: achievements shown");
	}

	public void ShowLeaderBoardsUI()
	{
		Debug.Log("Google Play: leaderboards shown");
	}

	public void UnlockAchievementById(string achievementId)
	{
		Record("unlock " + achievementId);
	}

	public void incrementAchievementById(string achievementId, int numsteps)
	{
		Record("increment " + achievementId + " " + numsteps);
	}

	public void SubmitScoreById(string leaderboardId, long score)
	{
		Record("score " + leaderboardId + " " + score);
	}

	private static void Record(string entry)
	{
		records.Add(entry);
		File.AppendAllText(Path.Combine(ServiceFolder.Path, "googleplay.txt"), entry + "\n");
		Debug.Log("Google Play: " + entry);
	}
}
