// Stand-in for the Facebook Unity SDK's FB (the sign-in service is absent): users, friends and scores from the users file of the services folder.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Facebook;
using Facebook.MiniJSON;

namespace Facebook
{
	public enum HttpMethod
	{
		GET,
		POST
	}
}

public static class FB
{
	private const string friendsQuery = "me?fields=friends{name,picture{url},scores{score}}";
	private const string profileQuery = "me?fields=name,picture{url}";

	public static string UserId { get; private set; }
	public static string AccessToken { get; private set; }
	public static bool IsLoggedIn { get; private set; }

	// Each start of the game begins signed out. The SDK answers once it has loaded, on the next frame (through the
	// caller's coroutine), so the Start of every object has run by then.
	public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null, string authResponse = null)
	{
		UserId = null;
		AccessToken = null;
		IsLoggedIn = false;
		((MonoBehaviour)onInitComplete.Target).StartCoroutine(Initialised(onInitComplete));
	}

	private static IEnumerator Initialised(InitDelegate onInitComplete)
	{
		yield return null;
		Debug.Log("FB: initialised");
		onInitComplete();
	}

	// Logs in the user that ServiceFolder.FacebookUser names, or the first of the users file.
	public static void Login(string scope, FacebookDelegate callback)
	{
		// The scope argument is ignored here, so no permission is requested or checked, whereas
		// the SDK's login asks the user for the listed permissions.
		List<object> users = FacebookUsers.Load();
		string id = ServiceFolder.FacebookUser;
		Dictionary<string, object> user = id == null && users.Count > 0 ? (Dictionary<string, object>)users[0] : FacebookUsers.Find(users, id);
		FBResult result;
		if (user == null)
		{
			result = new FBResult(null, "No Facebook user " + id + " in the users file");
		}
		else
		{
			UserId = user["id"].ToString();
			AccessToken = "token-" + UserId;
			IsLoggedIn = true;
			Dictionary<string, object> answer = new Dictionary<string, object>();
			answer["user_id"] = UserId;
			answer["access_token"] = AccessToken;
			result = new FBResult(Json.Serialize(answer));
		}
		Debug.Log("FB: login " + (result.Error ?? UserId));
		Answer(callback, result);
	}

	// Answers the friends and profile queries and stores "/me/scores" posts; any other query answers an error.
	public static void API(string query, Facebook.HttpMethod method, FacebookDelegate callback, Dictionary<string, string> formData = null)
	{
		string request = Uri.UnescapeDataString(query).TrimStart('/');
		Debug.Log("FB: " + method + " " + request);
		if (!IsLoggedIn)
		{
			Answer(callback, new FBResult(null, "Not logged in"));
			return;
		}
		List<object> users = FacebookUsers.Load();
		Dictionary<string, object> user = FacebookUsers.Find(users, UserId);
		Dictionary<string, object> answer = new Dictionary<string, object>();
		if (user == null)
		{
			Answer(callback, new FBResult(null, "User " + UserId + " is gone from the users file"));
			return;
		}
		answer["id"] = UserId;
		// Only these two exact query strings are answered here, so the same fields in another
		// order, or extra parameters, get the unsupported-request error, although the Graph API
		// would accept them.
		if (method == HttpMethod.GET && request == profileQuery)
		{
			answer["name"] = user["name"];
			answer["picture"] = FacebookUsers.Picture(user);
		}
		else if (method == HttpMethod.GET && request == friendsQuery)
		{
			List<object> friends = new List<object>();
			foreach (object friendId in (List<object>)user["friends"])
			{
				Dictionary<string, object> friend = FacebookUsers.Find(users, friendId.ToString());
				if (friend == null)
				{
					continue;
				}
				Dictionary<string, object> entry = new Dictionary<string, object>();
				entry["id"] = friend["id"];
				entry["name"] = friend["name"];
				entry["picture"] = FacebookUsers.Picture(friend);
				object score;
				if (friend.TryGetValue("score", out score) && score != null)
				{
					Dictionary<string, object> scoreEntry = new Dictionary<string, object>();
					scoreEntry["score"] = score;
					entry["scores"] = Data(new List<object> {scoreEntry});
				}
				friends.Add(entry);
			}
			answer["friends"] = Data(friends);
		}
		else if (method == HttpMethod.POST && request == "me/scores" && formData != null && formData.ContainsKey("score"))
		{
			long score;
			if (!long.TryParse(formData["score"], out score))
			{
				Answer(callback, new FBResult(null, "Not a score: " + formData["score"]));
				return;
			}
			user["score"] = score;
			FacebookUsers.Save(users);
			answer = new Dictionary<string, object>();
			answer["success"] = true;
		}
		else
		{
			Answer(callback, new FBResult(null, "Unsupported request: " + method + " " + query));
			return;
		}
		Answer(callback, new FBResult(Json.Serialize(answer)));
	}

	// Recorded as a line of requests.jsonl in the services folder.
	public static void AppRequest(string message, string[] to, List<object> filters, string[] excludeIds, int? maxRecipients, string data, string title, FacebookDelegate callback)
	{
		if (!IsLoggedIn)
		{
			Answer(callback, new FBResult(null, "Not logged in"));
			return;
		}
		// No dialog is shown here: the request is recorded and answered as sent at once, whereas
		// the SDK's dialog lets the user choose recipients or cancel.
		Dictionary<string, object> entry = new Dictionary<string, object>();
		entry["from"] = UserId;
		entry["to"] = to == null ? new List<object>() : new List<object>(to);
		entry["message"] = message;
		entry["title"] = title;
		entry["data"] = data;
		int number = FacebookUsers.Record("requests.jsonl", entry);
		Debug.Log("FB: app request " + title + " to " + Json.Serialize(entry["to"]));
		Dictionary<string, object> answer = new Dictionary<string, object>();
		answer["request"] = number.ToString();
		answer["to"] = entry["to"];
		Answer(callback, new FBResult(Json.Serialize(answer)));
	}

	// Recorded as a line of feeds.jsonl in the services folder.
	public static void Feed(string toId, string link, string linkName, string linkCaption, string linkDescription, string picture, string mediaSource, string actionName, string actionLink, string reference, Dictionary<string, string[]> properties, FacebookDelegate callback)
	{
		if (!IsLoggedIn)
		{
			Answer(callback, new FBResult(null, "Not logged in"));
			return;
		}
		Dictionary<string, object> entry = new Dictionary<string, object>();
		entry["from"] = UserId;
		entry["to"] = toId;
		entry["link"] = link;
		entry["linkName"] = linkName;
		entry["linkCaption"] = linkCaption;
		entry["linkDescription"] = linkDescription;
		entry["picture"] = picture;
		int number = FacebookUsers.Record("feeds.jsonl", entry);
		Debug.Log("FB: feed to " + toId + ": " + linkDescription);
		Dictionary<string, object> answer = new Dictionary<string, object>();
		answer["id"] = toId + "_" + number;
		Answer(callback, new FBResult(Json.Serialize(answer)));
	}

	private static Dictionary<string, object> Data(List<object> items)
	{
		Dictionary<string, object> data = new Dictionary<string, object>();
		data["data"] = items;
		return data;
	}

	private static void Answer(FacebookDelegate callback, FBResult result)
	{
		// Every callback runs inside the calling method, before it returns, whereas in the SDK
		// login, Graph and dialog answers arrive on a later frame.
		if (callback != null)
		{
			callback(result);
		}
	}
}
