using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Facebook;
using GameAnalyticsSDK;

[System.Serializable]
public class FacebookFriend
{
	public string facebookID;
	public string name;
	public Texture profilePicture;
	public int level;
}
/// <summary>
/// Handles Facebook login, loading the profile and friends, posting scores, challenges and wall
/// posts. Requires PlayerData on the same GameObject and an options object with Grid/Facebook
/// holding a UIButton.
/// </summary>
public class MyFacebook : MonoBehaviour 
{
	public delegate void FacebookLoggedIn();
	/// <summary>
	/// Raised only from FriendsCallback after a friends request without error. It is never raised
	/// on profile load or on a failed friends request.
	/// </summary>
	public static event FacebookLoggedIn OnFacebookLogin;

	public string playerName; // FACEBOOK USERS NAME
	[SerializeField] public Texture2D playerProfilePicture; // FACEBOOK USERS PROFILE PICTURE
	public Texture2D defaultProfilePicture;
	public GameObject options; // THE OPTIONS GAMEOBJECT 
	public string challengeFriendsID; // THE FACEBOOK ID OF THE FRIEND YOU ARE CHALLENGING

	private PlayerData playerData;
	
	public List<FacebookFriend> facebookFriends = new List<FacebookFriend>(); // HOLDS ALL OF THE PLAYERS FACEBOOK FRIENDS THAT ARE PLAYING THIS GAME

	private void Start () 
	{
		playerData = GetComponent<PlayerData>();

		//INITIALIZE FACEBOOK
		Debug.Log("****INITILIZING FB****");
		// playerData is assigned before Init, because SetInit reads bUseFacebook when the SDK
		// finishes initializing.
		FB.Init(SetInit, null, null);
	}

	public void SetInit()
	{
		Debug.Log("****SET INIT RUNNING****");

		if(playerData.bUseFacebook == true) // IF THE USER WAS PREVIOUSLY LOGGED INTO FACEBOOK, CAN SKIP LOGIN SCREEN
		{
			if(FB.IsLoggedIn == true)
			{
				OnLoggedIn();											// ALREADY LOGGED IN
			}
			else
			{
				FacebookLogin();										// NOT LOGGED IN? LOG THE USER IN
			}
			
		}
		else // IF USER HAS NOT BEEN LOGGED IN
		{
			options.transform.FindChild("Grid").FindChild("Facebook").GetComponent<UIButton>().isEnabled = true; // ALLOW PLAYER TO LOGIN
		}
	}

	public void FacebookLogin() // MANUALLY CALL TO LOGIN TO FACEBOOK (IF AUTOLOGIN WAS SET TO FALSE)
	{
		Debug.Log("****FACEBOOK LOGIN RUNNING****");

		// Stays disabled until LoginCallback or OnLoggedIn turns it back on, so a second login
		// can't start while one is pending.
		options.transform.FindChild("Grid").FindChild("Facebook").GetComponent<UIButton>().isEnabled = false;	// SET BUTTON TO DISABLED WHILE WAITING FOR A RESPOSNE FROM FACEBOOK
		
		if(!FB.IsLoggedIn) // IF PLAYER IS NOT ALREADY LOGGED IN
		{
			Debug.Log("****USER NOT LOGGED IN, LOGGING IN NOW****");
			string perms = "email,public_profile,user_friends,publish_actions"; // STRING OF PERMISSIONS THAT THIS APP WILL REQUEST ACCESS TO
			FB.Login(perms, LoginCallback);														// CALL TO TO LOG THE PLAYER IN
		}
		else
		{
			OnLoggedIn();
		}
		
	}
	private void LoginCallback(FBResult result) // CALLBACK THAT EITHER TELLS US THE LOGIN WAS SUCCESFULL OR NOT SUCCESSFULL
	{
		if(FB.IsLoggedIn)
		{
			OnLoggedIn();
		}
		else
		{
			options.GetComponent<Menu_Options>().ToggleFacebookAuto(); // IF THE USER FAILED, TURN THIS TOGGLE OFF UNTIL THEY MANUALLY HIT THE BUTTON
		}
		options.transform.FindChild("Grid").FindChild("Facebook").GetComponent<UIButton>().isEnabled = true;	// TURN ON THE BUTTON WAITING FOR PLAYER INPUT
	}

	private void OnLoggedIn() // RUNS ONCE THE USER IS LOGGED IN
	{
		Debug.Log("****WE LOGGED INTO FACEBOOK WITH ID: " + FB.UserId + "****");
		GameAnalytics.SetFacebookId(FB.UserId); // PASS THE USER'S FACEBOOKID BACK TO THE GAMEANALYTICS SDK

		options.transform.FindChild("Grid").FindChild("Facebook").GetComponent<UIButton>().isEnabled = true; // TURN ON THE BUTTON
		// %7B and %7D are URL-encoded braces for field expansion, giving
		// friends{name,picture{url},scores{score}}. The two requests are independent, so their
		// callbacks may arrive in either order.
		FB.API ("me?fields=friends%7Bname,picture%7Burl%7D," + "scores%7Bscore%7D%7D", Facebook.HttpMethod.GET, FriendsCallback); //  GET DATA FROM USER
		FB.API("me?fields=name,picture%7Burl%7D", HttpMethod.GET, PlayerCallback); // GET PROFILE DATA FROM USER
			
	}

	private void PlayerCallback(FBResult result)	// RUNS AFTER RECEIVING DATA ABOUT THE PLAYER
	{
		if(result.Error != null)
		{
			Debug.Log("****ERROR RETRIEVING FACEBOOK PROFILE INFO****");
			Debug.Log(result.Error);
		}
		else
		{
			var dict = Facebook.MiniJSON.Json.Deserialize(result.Text) as IDictionary;

			// Indexing throws KeyNotFoundException if the response lacks name or picture. The
			// casts below expect MiniJSON's Dictionary<string,object>.
			playerName = dict["name"].ToString(); // GET THE PLAYERS NAME

			IDictionary pictureDictionary = dict["picture"] as IDictionary; // GET THE PLAYERS PROFILE PICTURE
			Dictionary<string,object> pictureData = (Dictionary<string,object>)(pictureDictionary)["data"];
			string profilePictureURL = pictureData["url"].ToString();
			
			StartCoroutine(GetProfilePic(profilePictureURL));
		}
	}

	/// <summary>
	/// ParseLogin runs only after the picture download completes, so the Parse login always follows
	/// the profile load.
	/// </summary>
	IEnumerator GetProfilePic(string url)
	{
		WWW www = new WWW(url);
		while(!www.isDone)
		{
			yield return null;
		}
		playerProfilePicture = www.texture;

		Debug.Log("****FACEBOOK USERS PROFILE INFORMATION RETRIEVED****");

		GetComponent<MyParse>().ParseLogin();
	}

	private void FriendsCallback(FBResult result)	// RUNS AFTER RECEIVING DATA ABOUT THE FRIEND
	{
		if(result.Error != null)
		{
			Debug.Log("****ERROR RETRIEVING FACEBOOK FRIEND LIST****");
		}
		else
		{
			Dictionary<string, object> response = Facebook.MiniJSON.Json.Deserialize(result.Text) as Dictionary<string, object>;
			object data;

			if (response.TryGetValue ("friends", out data))
			{
				List<object> friendList = (List<object>) ((Dictionary<string, object>)data)["data"]; // GET ALL OF THE PLAYERS FACEBOOK FRIENDS THAT PLAY MINER:GEM_QUEST
				Debug.Log("****WE FOUND " + friendList.Count.ToString() + " FRIENDS ON FACEBOOK PLAYING THIS GAME****");

				foreach (Dictionary<string, object> friend in friendList) // GET DATA ON EACH FRIEND AND HOLD IT IN THE FACEBOOKFRIENDS CLASS
				{
					FacebookFriend newFriend = new FacebookFriend();
					newFriend.facebookID = friend["id"].ToString();
					newFriend.name = friend["name"].ToString();
					
					Dictionary<string, object> picture = (Dictionary<string, object>) ((Dictionary<string, object>) friend["picture"])["data"];

					object scoresOBJ;
					if(friend.TryGetValue("scores", out scoresOBJ))
					{
						List<object> scores = (List<object>) ((Dictionary<string, object>) (scoresOBJ))["data"];
						// Uses the first score entry as the friend's level and assumes the list
						// has at least one. UpdateFacebookScore posts levelProgress as the score,
						// which is why it reads back as a level.
						Dictionary<string, object> latestScore = (Dictionary<string, object>) (scores[0]);
						
						newFriend.level = int.Parse(latestScore["score"].ToString());
					}
					
					// The friend is added before its picture arrives. LoadFriendsImage later
					// matches by ID, so a list cleared in between drops the picture.
					facebookFriends.Add(newFriend);

					StartCoroutine(LoadFriendsImage(newFriend.facebookID, picture["url"].ToString()));
				}

				Debug.Log("****FACEBOOK FRIENDS DATA COLLECTED****");
			}
			// Also raised when the response has no friends key, with the list left unchanged.
			if (OnFacebookLogin != null) OnFacebookLogin();
		}
	}

	IEnumerator LoadFriendsImage(string friendsID, string imageURL)
	{
		WWW imageRequest = new WWW (imageURL);
			
		yield return imageRequest;
			
		foreach(FacebookFriend obj in facebookFriends)
		{
			if(obj.facebookID == friendsID)
			{
				obj.profilePicture = imageRequest.texture;
			}
		}
	}

	/// <summary>
	/// FriendsCallback appends without clearing, so call this before fetching friends again to
	/// avoid duplicate entries.
	/// </summary>
	public void ClearFriendsList()
	{
		facebookFriends.Clear();
	}

	public void UpdateFacebookScore()
	{
		if(playerData.bUseFacebook == true)
		{
			var scoreData = new Dictionary<string, string> {{"score",playerData.levelProgress.ToString()}};
			FB.API("/me/scores", Facebook.HttpMethod.POST, ScoreCallback, scoreData);
		}
	}

	private void ScoreCallback(FBResult result)
	{
		if(result.Error != null)
		{
			Debug.Log("***FACEBOOK COULD NOT UPDATE PLAYERS SCORE***");
		}
		else
		{
			Debug.Log("***FACEBOOK SCORE UPLOADED*** " + result.Text);
		}
	}

	public void ChallengeFriend()
	{
		Debug.Log("****SENDING FACEBOOK CHALLENGE REQUEST****");
	
		// The Parse challenge is recorded before the request is sent, regardless of whether the
		// request succeeds.
		GetComponent<MyParse>().SetChallenge(challengeFriendsID);

		string[] recipients = new string[] {challengeFriendsID};

		FB.AppRequest("Can you beat me at Miner: Gem Quest?", recipients ,null, null, null, null, "Miner:Gem Quest Challenge!", ChallengeCallback);

		// Cleared right after sending, so each challenge needs the friend's ID set again.
		challengeFriendsID = string.Empty;
	}

	private void ChallengeCallback(FBResult response)
	{
		if(response.Error != null)
		{
			Debug.Log("****FACEBOOK CHALLENGE REQUEST ERROR****");
		}
		else
		{
			Debug.Log("****FACEBOOK CHALLENGE SENT****");
		}
	}

	public void PostToWall()
	{
		FacebookDelegate callback = PostToWallCallBack;

		// Expects challengerInfo to have a FacebookID child whose first child's name is the target
		// ID, and a Name child with a UILabel.
		FB.Feed(GameManager.challengerInfo.transform.FindChild("FacebookID").GetChild(0).name, "www.gamesite.example", "Miner: Gem Quest", 
		        "I just beat your Challenge!", playerName + " just beat " + 
		        GameManager.challengerInfo.transform.FindChild("Name").GetComponent<UILabel>().text + "'s Challenge", 
		        string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, null, callback);
		GetComponent<StatController>().timesBragged++;
		GetComponent<StatController>().SaveStats();
	}

	private void PostToWallCallBack(FBResult result)
	{
		if(result.Error != null)
		{
			Debug.Log("****FACEBOOK POST TO WALL ERROR****");
		}
		else
		{
			Debug.Log("****FACEBOOK POST TO WALL SUCCESS****");
		}
	}
}
