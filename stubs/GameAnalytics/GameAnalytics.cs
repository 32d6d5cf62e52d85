// Stand-in for the GameAnalytics SDK (the analytics service is absent): each event is logged and kept in GameAnalytics.events.
using System.Collections.Generic;
using UnityEngine;

namespace GameAnalyticsSDK
{
	public static class GA_Progression
	{
		public enum GAProgressionStatus
		{
			GAProgressionStatusComplete,
			GAProgressionStatusFail
		}
	}

	public static class GA_Resource
	{
		public enum GAResourceFlowType
		{
			GAResourceFlowTypeSource,
			GAResourceFlowTypeSink
		}
	}

	public static class GameAnalytics
	{
		// Every event in order, as logged.
		public static List<string> events = new List<string>();

		public static void NewDesignEvent(string eventName, float eventValue)
		{
			Record("design " + eventName + " " + eventValue);
		}

		public static void NewProgressionEvent(GA_Progression.GAProgressionStatus progressionStatus, string progression01, int score)
		{
			Record("progression " + progressionStatus + " " + progression01 + " " + score);
		}

		public static void NewResourceEvent(GA_Resource.GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
		{
			Record("resource " + flowType + " " + currency + " " + amount + " " + itemType + " " + itemId);
		}

		public static void NewBusinessEventGooglePlay(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature)
		{
			// The receipt and signature are dropped here, whereas the SDK sends them with the
			// business event.
			Record("business " + currency + " " + amount + " " + itemType + " " + itemId + " " + cartType);
		}

		public static void SetFacebookId(string facebookId)
		{
			Record("facebook " + facebookId);
		}

		private static void Record(string entry)
		{
			events.Add(entry);
			Debug.Log("GameAnalytics: " + entry);
		}
	}
}
