using UnityEngine;

/// <summary>
/// Sits on the root of each level prefab (tagged Level) and describes how the level is played:
/// the move or time limit, the goal and the scores for each star.
/// </summary>
public class LevelData : MonoBehaviour
{
	public enum LimitType
	{
		Moves,
		Timed
	};
	public enum TargetType
	{
		Score,
		Blocking,
		Drop,
		Miner,
		Tile
	};
	public enum TargetTile
	{
		Advanced,
		Copper,
		Diamond,
		Gem,
		Gold,
		Ore,
		Sapphire,
		Silver,
		Survey,
		TNT,
		Topaz,
		Plutonium
	};

	public LimitType limitType;
	// Moves, or seconds for a timed level.
	public int limit;
	public TargetType targetType;
	// Read only when targetType is Tile.
	public TargetTile targetTile;
	// The score to reach, or how many targets to clear.
	public int targetLimit;
	public int starOne;
	public int starTwo;
	public int starThree;
}
