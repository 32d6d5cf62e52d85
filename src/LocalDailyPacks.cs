/*
 * Serializable data for one daily pack: reward kind, amount, title and cost.
 */
using UnityEngine;

[System.Serializable]
public class LocalDailyPacks {
	public int ID;
	public enum RewardType {Lives, Coins, Shovel, Pickaxe, Sluice, TNT, HardHat};
	public RewardType rewardType;
	public int rewardAmount;
	public string packTitle;
	public string cost;
}
