using UnityEngine;

/// <summary>
/// Data for one shop pack; prices are kept both as a cash string and a coin count.
/// </summary>
[System.Serializable]
public class Details
{
    public string name;
    public string productID;
    public string cashPrice;
    public int coinPrice;
    public string description;
    public itemType type;
    public boostType booster;
    public int amount;
}

/// <summary>
/// Attaches pack data to each shop grid item; the marketplace reads its name for the purchase
/// label.
/// </summary>
public class PackDetails : MonoBehaviour
{
    public Details details;

	// Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}
}
