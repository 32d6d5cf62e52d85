/*
 * Serializable record of one in-app purchase pack: its server ID, purchase kind, reward type and
 * amount, plus inspector-hidden title, price text, price in cents and currency code.
 */
using UnityEngine;
using System.Xml.Serialization;


[System.Serializable]
public class IapPacks
{
    public enum BundleType
    {
        Consumable,
        NonConsumable,
        Daily_Consumable,
        Daily_NonConsumable
    };
    public enum RewardType
    {
        Lives,
        Coins
    };

    public string packServerID;
    public BundleType bundleType;
    public RewardType rewardType;
    public int rewardAmount;

    //HIDDEN FOR SAVING DATA
    [HideInInspector]
    public string _packTitle;
    [HideInInspector]
    public string _cost;
    [HideInInspector]
    public int _costCents;
    [HideInInspector]
    public string _currencyCode;

}
