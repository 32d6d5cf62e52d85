/*
 * Counts ShowAd calls while the player's data allows ads, and shows a Unity Ads ad from the
 * default zone once enough calls have built up.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class MyAds : MonoBehaviour 
{
	public int adCount = 0;
	private PlayerData playerData;	

	// Use this for initialization
	void Start () 
	{
		playerData = GameObject.FindWithTag("GameManager").GetComponent<PlayerData>();
	}

	public void ShowAd()
	{
		if(playerData.showAds == true)
		{
			adCount ++;

			Debug.Log("AD COUNTER = " + adCount.ToString());

			if(adCount > 2)
			{
				// Integer Random.Range excludes its max, so it returns 0 or 1. From call three
				// each call has even odds; from call five an ad shows whenever one is ready. The
				// count resets only after an ad shows.
				if(Random.Range(0,2) == 1 && Advertisement.IsReady("defaultZone"))
				{
					Advertisement.Show("defaultZone");
					adCount = 0;
				}
				else if(adCount > 4 && Advertisement.IsReady("defaultZone"))
				{
					Advertisement.Show("defaultZone");
					adCount = 0;
				}
			}
		}
	}
}
