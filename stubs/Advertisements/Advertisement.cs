// Stand-in for Unity Ads (UnityEngine.Advertisements; the ad service is absent): an ad is always ready, and each shown zone is logged and kept.
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
	public static class Advertisement
	{
		// The zones shown, in order.
		public static List<string> shown = new List<string>();

		public static bool IsReady(string zoneId)
		{
			return true;
		}

		public static void Show(string zoneId)
		{
			shown.Add(zoneId);
			Debug.Log("Ads: shown " + zoneId);
		}
	}
}
