/*
 * Keeps the player's lifetime counters as public ints, persists them through PlayerPrefs and takes
 * snapshots of them so that gains during a session can be measured. LoadStats fills each lifetime
 * counter from the PlayerPrefs key of the same name. Other code then changes the public fields,
 * and SaveStats writes them back under those same keys. ResetStartVariables copies every lifetime
 * counter into its _start twin, so a counter minus its twin gives the change since that snapshot.
 * The single-game, moves and time fields at the end take part in none of the three methods.
 */
using UnityEngine;

/// <summary>
/// All fields are public and changed directly by callers. Nothing here validates or clamps them, so
/// whatever value a caller sets is what SaveStats stores.
/// </summary>
public class StatController : MonoBehaviour {
	/// <summary>
	/// The persisted set runs from here through beatHighScore, 48 fields. Each field name doubles
	/// as its PlayerPrefs key, and the three methods below must list the same fields.
	/// </summary>
	public int totalGold;
	public int totalSilver;
	public int totalCopper;
	public int totalSapphire;
	public int totalTopaz;
	public int totalDiamond;
	/// <summary>
	/// totalOres and totalGems are separate counters. Nothing in this class derives them from the
	/// per-metal or per-gem fields above, so they change only when a caller updates them.
	/// </summary>
	public int totalOres;
	public int totalGems;
	public int total3match;
	public int total4match;
	public int totalTruckMatch;
	public int total5match;
	public int totalCoalBlock;
	public int totalCoalClear;
	public int totalDirtBlock;
	public int totalDirtClear;
	public int totalOpalDrop;
	public int totalMinerCases;
	public int totalFromTruck;
	public int totalTNT;
	public int totalTruck;
	public int totalShinyTruck;
	public int totalDrill;
	public int totalPlutonium;
	public int totalPlutoniumDrill;
	public int totalPlutoniumTNT;
	public int totalPlutoniumTruck;
	public int totalPlutoniumHat;
	public int totalPlutoniumSluice;
	public int totalPlutoniumShovel;
	public int totalPlutoniumPickaxe;
	public int totalBoostHat;
	public int totalBoostSluice;
	public int totalBoostShovel;
	public int totalBoostTNT;
	public int totalBoostPickaxe;
	/// <summary>
	/// bestScore, highestCascade and highestCascadeScore are stored exactly like the counts. Any
	/// comparison that keeps a maximum happens outside this class, because the methods here only
	/// copy values.
	/// </summary>
	public int bestScore;
	public int challengesAccepted;
	public int challengesFailed;
	public int challengesPassed;
	public int challengesSent;
	public int timesBragged;
	public int highestCascade;
	public int highestCascadeScore;
	public int totalStars;
	public int winStreak;
	public int finishedGame;
	public int beatHighScore;
	/// <summary>
	/// The _start fields mirror the lifetime set one to one and are written only by
	/// ResetStartVariables. They are never saved to or loaded from PlayerPrefs, so their values do
	/// not survive a restart until the snapshot is taken again.
	/// </summary>
	public int totalGold_start;
	public int totalSilver_start;
	public int totalCopper_start;
	public int totalSapphire_start;
	public int totalTopaz_start;
	public int totalDiamond_start;
	public int totalOres_start;
	public int totalGems_start;
	public int total3match_start;
	public int total4match_start;
	public int totalTruckMatch_start;
	public int total5match_start;
	public int totalCoalBlock_start;
	public int totalCoalClear_start;
	public int totalDirtBlock_start;
	public int totalDirtClear_start;
	public int totalOpalDrop_start;
	public int totalMinerCases_start;
	public int totalFromTruck_start;
	public int totalTNT_start;
	public int totalTruck_start;
	public int totalShinyTruck_start;
	public int totalDrill_start;
	public int totalPlutonium_start;
	public int totalPlutoniumDrill_start;
	public int totalPlutoniumTNT_start;
	public int totalPlutoniumTruck_start;
	public int totalPlutoniumHat_start;
	public int totalPlutoniumSluice_start;
	public int totalPlutoniumShovel_start;
	public int totalPlutoniumPickaxe_start;
	public int totalBoostHat_start;
	public int totalBoostSluice_start;
	public int totalBoostShovel_start;
	public int totalBoostTNT_start;
	public int totalBoostPickaxe_start;
	public int bestScore_start;
	public int challengesAccepted_start;
	public int challengesFailed_start;
	public int challengesPassed_start;
	public int challengesSent_start;
	public int timesBragged_start;
	public int highestCascade_start;
	public int highestCascadeScore_start;
	public int totalStars_start;
	public int winStreak_start;
	public int finishedGame_start;
	public int beatHighScore_start;
	/// <summary>
	/// These per-game values sit outside the persisted set. They are never saved, loaded or
	/// snapshotted here, and nothing in this class resets them between games.
	/// </summary>
	public int singleGamePlutonium;
	public int singleGameTruck;
	public int movesLeft;
	public int timeLeft;
	public int movesLeftMP;
	public int timeLeftMP;
	public int singleGameBoostsUsed;

	/// <summary>
	/// Writes all 48 lifetime counters under keys spelled exactly as the fields. A key changed here
	/// but not in LoadStats makes the value come back as 0. For example, saving totalGold as 12
	/// under "gold" while LoadStats reads "totalGold" loads 0.
	/// </summary>
	public void SaveStats(){
		PlayerPrefs.SetInt("totalGold",totalGold);
		PlayerPrefs.SetInt("totalSilver",totalSilver);
		PlayerPrefs.SetInt("totalCopper",totalCopper);
		PlayerPrefs.SetInt("totalSapphire",totalSapphire);
		PlayerPrefs.SetInt("totalTopaz",totalTopaz);
		PlayerPrefs.SetInt("totalDiamond",totalDiamond);
		PlayerPrefs.SetInt("totalOres",totalOres);
		PlayerPrefs.SetInt("totalGems",totalGems);
		PlayerPrefs.SetInt("total3match",total3match);
		PlayerPrefs.SetInt("total4match",total4match);
		PlayerPrefs.SetInt("totalTruckMatch",totalTruckMatch);
		PlayerPrefs.SetInt("total5match",total5match);
		PlayerPrefs.SetInt("totalCoalBlock",totalCoalBlock);
		PlayerPrefs.SetInt("totalCoalClear",totalCoalClear);
		PlayerPrefs.SetInt("totalDirtBlock",totalDirtBlock);
		PlayerPrefs.SetInt("totalDirtClear",totalDirtClear);
		PlayerPrefs.SetInt("totalOpalDrop",totalOpalDrop);
		PlayerPrefs.SetInt("totalMinerCases",totalMinerCases);
		PlayerPrefs.SetInt("totalFromTruck",totalFromTruck);
		PlayerPrefs.SetInt("totalTNT",totalTNT);
		PlayerPrefs.SetInt("totalTruck",totalTruck);
		PlayerPrefs.SetInt("totalShinyTruck",totalShinyTruck);
		PlayerPrefs.SetInt("totalDrill",totalDrill);
		PlayerPrefs.SetInt("totalPlutonium",totalPlutonium);
		PlayerPrefs.SetInt("totalPlutoniumDrill",totalPlutoniumDrill);
		PlayerPrefs.SetInt("totalPlutoniumTNT",totalPlutoniumTNT);
		PlayerPrefs.SetInt("totalPlutoniumTruck",totalPlutoniumTruck);
		PlayerPrefs.SetInt("totalPlutoniumHat",totalPlutoniumHat);
		PlayerPrefs.SetInt("totalPlutoniumSluice",totalPlutoniumSluice);
		PlayerPrefs.SetInt("totalPlutoniumShovel",totalPlutoniumShovel);
		PlayerPrefs.SetInt("totalPlutoniumPickaxe",totalPlutoniumPickaxe);
		PlayerPrefs.SetInt("totalBoostHat",totalBoostHat);
		PlayerPrefs.SetInt("totalBoostSluice",totalBoostSluice);
		PlayerPrefs.SetInt("totalBoostShovel",totalBoostShovel);
		PlayerPrefs.SetInt("totalBoostTNT",totalBoostTNT);
		PlayerPrefs.SetInt("totalBoostPickaxe",totalBoostPickaxe);
		PlayerPrefs.SetInt("bestScore",bestScore);
		PlayerPrefs.SetInt("challengesAccepted",challengesAccepted);
		PlayerPrefs.SetInt("challengesFailed",challengesFailed);
		PlayerPrefs.SetInt("challengesPassed",challengesPassed);
		PlayerPrefs.SetInt("challengesSent",challengesSent);
		PlayerPrefs.SetInt("timesBragged",timesBragged);
		PlayerPrefs.SetInt("highestCascade",highestCascade);
		PlayerPrefs.SetInt("highestCascadeScore",highestCascadeScore);
		PlayerPrefs.SetInt("totalStars",totalStars);
		PlayerPrefs.SetInt("winStreak",winStreak);
		PlayerPrefs.SetInt("finishedGame",finishedGame);
		PlayerPrefs.SetInt("beatHighScore",beatHighScore);		
	}

	/// <summary>
	/// Overwrites every lifetime counter from PlayerPrefs and uses 0 for any missing key, so a
	/// first run or a cleared store starts all counts at 0. Calling it mid-session discards any
	/// increments made since the last SaveStats.
	/// </summary>
	public void LoadStats(){
		totalGold = PlayerPrefs.GetInt("totalGold",0);
		totalSilver = PlayerPrefs.GetInt("totalSilver",0);
		totalCopper = PlayerPrefs.GetInt("totalCopper",0);
		totalSapphire = PlayerPrefs.GetInt("totalSapphire",0);
		totalTopaz = PlayerPrefs.GetInt("totalTopaz",0);
		totalDiamond = PlayerPrefs.GetInt("totalDiamond",0);
		totalOres = PlayerPrefs.GetInt("totalOres",0);
		totalGems = PlayerPrefs.GetInt("totalGems",0);
		total3match = PlayerPrefs.GetInt("total3match",0);
		total4match = PlayerPrefs.GetInt("total4match",0);
		totalTruckMatch = PlayerPrefs.GetInt("totalTruckMatch",0);
		total5match = PlayerPrefs.GetInt("total5match",0);
		totalCoalBlock = PlayerPrefs.GetInt("totalCoalBlock",0);
		totalCoalClear = PlayerPrefs.GetInt("totalCoalClear",0);
		totalDirtBlock = PlayerPrefs.GetInt("totalDirtBlock",0);
		totalDirtClear = PlayerPrefs.GetInt("totalDirtClear",0);
		totalOpalDrop = PlayerPrefs.GetInt("totalOpalDrop",0);
		totalMinerCases = PlayerPrefs.GetInt("totalMinerCases",0);
		totalFromTruck = PlayerPrefs.GetInt("totalFromTruck",0);
		totalTNT = PlayerPrefs.GetInt("totalTNT",0);
		totalTruck = PlayerPrefs.GetInt("totalTruck",0);
		totalShinyTruck = PlayerPrefs.GetInt("totalShinyTruck",0);
		totalDrill = PlayerPrefs.GetInt("totalDrill",0);
		totalPlutonium = PlayerPrefs.GetInt("totalPlutonium",0);
		totalPlutoniumDrill = PlayerPrefs.GetInt("totalPlutoniumDrill",0);
		totalPlutoniumTNT = PlayerPrefs.GetInt("totalPlutoniumTNT",0);
		totalPlutoniumTruck = PlayerPrefs.GetInt("totalPlutoniumTruck",0);
		totalPlutoniumHat = PlayerPrefs.GetInt("totalPlutoniumHat",0);
		totalPlutoniumSluice = PlayerPrefs.GetInt("totalPlutoniumSluice",0);
		totalPlutoniumShovel = PlayerPrefs.GetInt("totalPlutoniumShovel",0);
		totalPlutoniumPickaxe = PlayerPrefs.GetInt("totalPlutoniumPickaxe",0);
		totalBoostHat = PlayerPrefs.GetInt("totalBoostHat",0);
		totalBoostSluice = PlayerPrefs.GetInt("totalBoostSluice",0);
		totalBoostShovel = PlayerPrefs.GetInt("totalBoostShovel",0);
		totalBoostTNT = PlayerPrefs.GetInt("totalBoostTNT",0);
		totalBoostPickaxe = PlayerPrefs.GetInt("totalBoostPickaxe",0);
		bestScore = PlayerPrefs.GetInt("bestScore",0);
		challengesAccepted = PlayerPrefs.GetInt("challengesAccepted",0);
		challengesFailed = PlayerPrefs.GetInt("challengesFailed",0);
		challengesPassed = PlayerPrefs.GetInt("challengesPassed",0);
		challengesSent = PlayerPrefs.GetInt("challengesSent",0);
		timesBragged = PlayerPrefs.GetInt("timesBragged",0);
		highestCascade = PlayerPrefs.GetInt("highestCascade",0);
		highestCascadeScore = PlayerPrefs.GetInt("highestCascadeScore",0);
		totalStars = PlayerPrefs.GetInt("totalStars",0);
		winStreak = PlayerPrefs.GetInt("winStreak",0);
		finishedGame = PlayerPrefs.GetInt("finishedGame",0);
		beatHighScore = PlayerPrefs.GetInt("beatHighScore",0);		
	}

	/// <summary>
	/// Takes a snapshot of the current lifetime values into the _start fields. It should run after
	/// LoadStats; otherwise the snapshot holds whatever the fields contained before loading.
	/// Example: totalGold loads as 40, so totalGold_start becomes 40. After 7 more gold, totalGold
	/// is 47, and 47 minus 40 reports 7 for the session.
	/// </summary>
	public void ResetStartVariables (){
		totalGold_start = totalGold;
		totalSilver_start = totalSilver;
		totalCopper_start = totalCopper;
		totalSapphire_start = totalSapphire;
		totalTopaz_start = totalTopaz;
		totalDiamond_start = totalDiamond;
		totalOres_start = totalOres;
		totalGems_start = totalGems;
		total3match_start = total3match;
		total4match_start = total4match;
		totalTruckMatch_start = totalTruckMatch;
		total5match_start = total5match;
		totalCoalBlock_start = totalCoalBlock;
		totalCoalClear_start = totalCoalClear;
		totalDirtBlock_start = totalDirtBlock;
		totalDirtClear_start = totalDirtClear;
		totalOpalDrop_start = totalOpalDrop;
		totalMinerCases_start = totalMinerCases;
		totalFromTruck_start = totalFromTruck;
		totalTNT_start = totalTNT;
		totalTruck_start = totalTruck;
		totalShinyTruck_start = totalShinyTruck;
		totalDrill_start = totalDrill;
		totalPlutonium_start = totalPlutonium;
		totalPlutoniumDrill_start = totalPlutoniumDrill;
		totalPlutoniumTNT_start = totalPlutoniumTNT;
		totalPlutoniumTruck_start = totalPlutoniumTruck;
		totalPlutoniumHat_start = totalPlutoniumHat;
		totalPlutoniumSluice_start = totalPlutoniumSluice;
		totalPlutoniumShovel_start = totalPlutoniumShovel;
		totalPlutoniumPickaxe_start = totalPlutoniumPickaxe;
		totalBoostHat_start = totalBoostHat;
		totalBoostSluice_start = totalBoostSluice;
		totalBoostShovel_start = totalBoostShovel;
		totalBoostTNT_start = totalBoostTNT;
		totalBoostPickaxe_start = totalBoostPickaxe;
		// Record values are included, so bestScore minus bestScore_start shows how far the best
		// score rose since the snapshot, or 0 if it did not change.
		bestScore_start = bestScore;
		challengesAccepted_start = challengesAccepted;
		challengesFailed_start = challengesFailed;
		challengesPassed_start = challengesPassed;
		challengesSent_start = challengesSent;
		timesBragged_start = timesBragged;
		highestCascade_start = highestCascade;
		highestCascadeScore_start = highestCascadeScore;
		totalStars_start = totalStars;
		winStreak_start = winStreak;
		finishedGame_start = finishedGame;
		beatHighScore_start = beatHighScore;
	}
}
