using UnityEngine;
using System.Collections;
using Parse;
using System.Xml.Serialization;

/// <summary>
/// Needs PlayerData and StatController on the same GameObject. Every Google Play call here is
/// skipped unless the connection state is STATE_CONNECTED.
/// </summary>
public class MyAchievementsLeaderboards : MonoBehaviour
{
	private PlayerData playerData;
	private StatController statController;

	private void Awake()
	{

	}

	private void Start()
	{
		// If either component is missing, GetComponent returns null and SubmitAchievements throws
		// NullReferenceException once connected.
		playerData = GetComponent<PlayerData>();
		statController = GetComponent<StatController>();

		// Subscribe before the delayed connect starts, so the result of that first connect attempt
		// reaches the handler.
		GooglePlayConnection.ActionConnectionResultReceived += ActionConnectionResultReceived;	//Hook an event for when you can make API requests, can show achievements ui, etc.
		StartCoroutine("SomeDelay");	//Wait a second to ensure the GooglePlayConnection module has initialized before making a connection
	}

	private void OnDestroy()
	{
		GooglePlayConnection.ActionConnectionResultReceived -= ActionConnectionResultReceived;
	}

	private IEnumerator SomeDelay()	//Gentle delay to allow GooglePlayConnection module to initialize before trying to Connect()
	{
		yield return new WaitForSeconds(1f);
		// If the module still isn't initialized after one second, no connect happens here. Only
		// ShowAchievements and ShowLeaderboards try again later.
		if (SA_Singleton<GooglePlayConnection>.instance.isInitialized)
		{
			SA_Singleton<GooglePlayConnection>.instance.connect();
		}
	}

	private void ActionConnectionResultReceived(GooglePlayConnectionResult result)	//If for any reason the connection to Google Play fails, let the player know in some way (Optional)
	{
		if (result.IsSuccess)
		{
			Debug.Log("Google Play Connected!");
		}
		else
		{
			Debug.Log("Google Play Connection Failed! || " + result.code.ToString());
		}
	}

	/// <summary>
	/// When not connected, this only starts a connect. The UI is not shown, so the player has to
	/// press again after connecting.
	/// </summary>
	public void ShowAchievements()
	{
		if (GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED)
		{
			Debug.Log("We are connected!");
			SA_Singleton<GooglePlayManager>.instance.showAchievementsUI();
		}
		else 
		{
			Debug.Log("Not conncted... attempting to connect");
			SA_Singleton<GooglePlayConnection>.instance.connect();
		}

	}

	public void ShowLeaderboards()
	{
		if (GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED)	//If YES
		{
			Debug.Log("We are connected!");
			SA_Singleton<GooglePlayManager>.instance.ShowLeaderBoardsUI();
		}
		else 
		{																		//If NO
			Debug.Log("Not conncted... attempting to connect");
			SA_Singleton<GooglePlayConnection>.instance.connect();
		}
	}

	/// <summary>
	/// Nothing is recorded while disconnected. Unlocks for conditions already met are sent again on
	/// every call. Each incremental amount is a delta against its *_start snapshot, for example
	/// totalTNT 30 and totalTNT_start 25 send 5. An unchanged stat sends 0.
	/// </summary>
	public void SubmitAchievements()		//As long as the player is connected to a GooglePlay Account, submit an achievement call for any achievement acheived
	{
		if (GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED)	
		{
			if (playerData.levelProgress >= 2)
				SA_Singleton<GooglePlayManager>.instance.UnlockAchievementById("ACHIEVEMENT_ID_1");			//World 2 reached
			if (playerData.levelProgress >= 11)
				SA_Singleton<GooglePlayManager>.instance.UnlockAchievementById("ACHIEVEMENT_ID_2");			//World 12 reached
			if (playerData.levelProgress >= 51)
				SA_Singleton<GooglePlayManager>.instance.UnlockAchievementById("ACHIEVEMENT_ID_3");			//World 52 reached
			if (playerData.levelProgress >= 101)
				SA_Singleton<GooglePlayManager>.instance.UnlockAchievementById("ACHIEVEMENT_ID_4");			//World 102 reached
			if (playerData.levelProgress >= 151)
				SA_Singleton<GooglePlayManager>.instance.UnlockAchievementById("ACHIEVEMENT_ID_5");			//World 152 reached
			if (statController.finishedGame == 1)
				SA_Singleton<GooglePlayManager>.instance.UnlockAchievementById("ACHIEVEMENT_ID_6");			//Finished the game
			if (statController.total4match >= 1)
				SA_Singleton<GooglePlayManager>.instance.UnlockAchievementById("ACHIEVEMENT_ID_7");			//Matched four gems in one match
			if (statController.totalPlutonium >= 1)
				SA_Singleton<GooglePlayManager>.instance.UnlockAchievementById("ACHIEVEMENT_ID_8");			//Made a plutonium
			if (statController.totalTNT >= 1)
				SA_Singleton<GooglePlayManager>.instance.UnlockAchievementById("ACHIEVEMENT_ID_9");			//Made a TNT
			if (statController.totalTruck >= 1)
				SA_Singleton<GooglePlayManager>.instance.UnlockAchievementById("ACHIEVEMENT_ID_10");			//Cleared a truck
			if (statController.totalShinyTruck >= 1)
				SA_Singleton<GooglePlayManager>.instance.UnlockAchievementById("ACHIEVEMENT_ID_11");			//Cleared a shiny truck
			if (statController.totalPlutoniumTNT >= 1)
				SA_Singleton<GooglePlayManager>.instance.UnlockAchievementById("ACHIEVEMENT_ID_12");			//Made a plutonium tnt
			if (statController.totalBoostSluice >= 1)
				SA_Singleton<GooglePlayManager>.instance.UnlockAchievementById("ACHIEVEMENT_ID_13");			//collected a Boost
			if (playerData.levelProgress >= 32)
				SA_Singleton<GooglePlayManager>.instance.UnlockAchievementById("ACHIEVEMENT_ID_14");			//World 32  reached
			if (statController.totalBoostHat >= 1)
				SA_Singleton<GooglePlayManager>.instance.UnlockAchievementById("ACHIEVEMENT_ID_15");			//Turned a boost into a hat
			// Once the threshold is reached, the fixed step (3 here, and likewise 10, 200, 50, 20,
			// 5 and 25 below) is sent on every call, not the stat's own value.
			if (statController.singleGamePlutonium >= 3)
				SA_Singleton<GooglePlayManager>.instance.incrementAchievementById("ACHIEVEMENT_ID_16", 3);		//Cleared 3 plutonium in one match
			SA_Singleton<GooglePlayManager>.instance.incrementAchievementById("ACHIEVEMENT_ID_17", statController.totalTNT-statController.totalTNT_start);//cleared total TNT by 50
			if (statController.highestCascade >= 10)
				SA_Singleton<GooglePlayManager>.instance.incrementAchievementById("ACHIEVEMENT_ID_18", 10);		//Cascaded 10 times or more

			SA_Singleton<GooglePlayManager>.instance.incrementAchievementById("ACHIEVEMENT_ID_19", statController.totalGold-statController.totalGold_start);//total gold gems collected
			SA_Singleton<GooglePlayManager>.instance.incrementAchievementById("ACHIEVEMENT_ID_20", statController.totalSilver-statController.totalSilver_start);//total silver
			SA_Singleton<GooglePlayManager>.instance.incrementAchievementById("ACHIEVEMENT_ID_21", statController.totalCopper-statController.totalCopper_start);//total copper
			SA_Singleton<GooglePlayManager>.instance.incrementAchievementById("ACHIEVEMENT_ID_22", statController.totalDiamond-statController.totalDiamond_start);//total diamonds
			SA_Singleton<GooglePlayManager>.instance.incrementAchievementById("ACHIEVEMENT_ID_23", statController.totalTopaz-statController.totalTopaz_start);//total Topaz
			SA_Singleton<GooglePlayManager>.instance.incrementAchievementById("ACHIEVEMENT_ID_24", statController.totalOpalDrop-statController.totalOpalDrop_start);//total opals
			SA_Singleton<GooglePlayManager>.instance.incrementAchievementById("ACHIEVEMENT_ID_25", statController.totalCoalClear-statController.totalCoalClear_start);//total coal
			SA_Singleton<GooglePlayManager>.instance.incrementAchievementById("ACHIEVEMENT_ID_26", statController.totalDirtClear-statController.totalDirtClear_start);//total dirt
			SA_Singleton<GooglePlayManager>.instance.incrementAchievementById("ACHIEVEMENT_ID_27", statController.totalFromTruck-statController.totalFromTruck_start);//500bonus
			// Both star achievements check totalStars but use different thresholds and steps: 200
			// stars adds 200, and 600 stars adds 50.
			if (statController.totalStars >= 200)
				SA_Singleton<GooglePlayManager>.instance.incrementAchievementById("ACHIEVEMENT_ID_28", 200);	//earned 200 stars MAX
			if (statController.totalStars >= 600)
				SA_Singleton<GooglePlayManager>.instance.incrementAchievementById("ACHIEVEMENT_ID_29", 50);	//earned 600 stars MAX
			if (statController.bestScore >= 150000)
				SA_Singleton<GooglePlayManager>.instance.UnlockAchievementById("ACHIEVEMENT_ID_30");			//150k highscore
			// Equality checks: only exactly 1 move or 1 second left unlocks these. 0 or 2 do not.
			if (statController.movesLeft == 1)
				SA_Singleton<GooglePlayManager>.instance.UnlockAchievementById("ACHIEVEMENT_ID_31");			//completed WORLD with 1 move left
			if (statController.timeLeft == 1)
				SA_Singleton<GooglePlayManager>.instance.UnlockAchievementById("ACHIEVEMENT_ID_32");			//completed WORLD with 1 second left
			if (statController.singleGameTruck >= 5)
				SA_Singleton<GooglePlayManager>.instance.UnlockAchievementById("ACHIEVEMENT_ID_33");			//cleared 5 trucks in 1 match
			SA_Singleton<GooglePlayManager>.instance.incrementAchievementById("ACHIEVEMENT_ID_34", statController.totalPlutonium-statController.totalPlutonium_start);//cleared total plutonium 50
			if (statController.totalMinerCases >= 5)
				SA_Singleton<GooglePlayManager>.instance.UnlockAchievementById("ACHIEVEMENT_ID_35");			//earned enough stars for a 5th miner case
			if (statController.winStreak >= 20)
				SA_Singleton<GooglePlayManager>.instance.incrementAchievementById("ACHIEVEMENT_ID_36", 20);	//20 win streak
			if (statController.highestCascadeScore >= 20000)
				SA_Singleton<GooglePlayManager>.instance.UnlockAchievementById("ACHIEVEMENT_ID_37");			//scored 20k in one cascade
			// Level thresholds are not in ascending order here: 2, 11, 51, 101, 151, 32, 50. Each
			// one is checked on its own.
			if (playerData.levelProgress >= 50)
				SA_Singleton<GooglePlayManager>.instance.UnlockAchievementById("ACHIEVEMENT_ID_38");			//World 50 reached
			if (statController.beatHighScore >= 1)
				SA_Singleton<GooglePlayManager>.instance.UnlockAchievementById("ACHIEVEMENT_ID_39");
			if (statController.challengesAccepted >= 1)
				SA_Singleton<GooglePlayManager>.instance.UnlockAchievementById("ACHIEVEMENT_ID_40");
			if (statController.challengesSent >= 1)
				SA_Singleton<GooglePlayManager>.instance.UnlockAchievementById("ACHIEVEMENT_ID_41");
			if (statController.challengesPassed >= 5)
				SA_Singleton<GooglePlayManager>.instance.incrementAchievementById("ACHIEVEMENT_ID_42", 5);	//5 Challenge WINS
			if (statController.challengesFailed >= 1)
				SA_Singleton<GooglePlayManager>.instance.UnlockAchievementById("ACHIEVEMENT_ID_43");
			if (statController.singleGameBoostsUsed == 0 && statController.challengesPassed > statController.challengesPassed_start)
				SA_Singleton<GooglePlayManager>.instance.UnlockAchievementById("ACHIEVEMENT_ID_44");			//Win 1 Challenge WITHOUT USING BOOSTS
			if (statController.movesLeftMP >= 10)
				SA_Singleton<GooglePlayManager>.instance.UnlockAchievementById("ACHIEVEMENT_ID_45");			//10 moves left during a challenge
			if (statController.timeLeftMP >= 20)
				SA_Singleton<GooglePlayManager>.instance.UnlockAchievementById("ACHIEVEMENT_ID_46");			//20 seconds left during challenge
			if (statController.challengesPassed >= 25)
				SA_Singleton<GooglePlayManager>.instance.incrementAchievementById("ACHIEVEMENT_ID_47", 25);	//Win 25 Challenges MAX
			if (statController.challengesSent >= 25)
				SA_Singleton<GooglePlayManager>.instance.UnlockAchievementById("ACHIEVEMENT_ID_48");			//Send 25 Challenges MAX
			if (statController.timesBragged >= 1)
				SA_Singleton<GooglePlayManager>.instance.UnlockAchievementById("ACHIEVEMENT_ID_49");
		}
	}

	public void UpdateLeaderboards()	//As long as the player is connected to a GooglePlay Account, submit the players topscore to the global leaderboards
	{
		if (GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED)
		{
			//**************************************POSSIBLE LEADERBOARDS*****************************************
			//1. Top Scorers!

			SA_Singleton<GooglePlayManager>.instance.SubmitScoreById("LEADERBOARD_ID_TOP_SCORERS", statController.bestScore);
		}
	}
}
