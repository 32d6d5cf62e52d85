/*
 * Stores and fetches friend challenges on Parse, using one "Challenges" object per Facebook ID.
 * ParseLogin signs in through Facebook and makes sure the player's object exists. SetChallenge
 * writes a serialized Game and GameData pair into the first free numbered slot of a friend's
 * object. RefreshChallenges downloads every GameData in the player's own slots into challengeData,
 * and RetrieveGame loads one slot's Game into SaveFile.savedGame. Login and query tasks are
 * awaited by coroutines that poll each frame, and downloads are decoded through ChallengeBinder.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Security;
using Parse;
using System.Threading.Tasks;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

public class MyParse : MonoBehaviour
{
	/// <summary>
	/// Disabled in Start and enabled only when Facebook is in use and the player's Parse object is
	/// known to exist.
	/// </summary>
	public UIButton challengeButtonCollider;

	/// <summary>
	/// Slot fields are named Challenge_0, ChallengeData_0 and so on, up to maxSaveSlots - 1.
	/// </summary>
	public int maxSaveSlots;
	/// <summary>
	/// Set by UpdateDataFiles and serialized by SetChallenge, so UpdateDataFiles must be called
	/// first.
	/// </summary>
	private Game challengeToSend;
	private GameData challengeDataToSend;
	private PlayerData playerData;

	/// <summary>
	/// Keyed ChallengeData_i by slot; a slot that failed to download or decode has no entry.
	/// </summary>
	public Dictionary<string, GameData> challengeData = new Dictionary<string, GameData>();
	/// <summary>
	/// Reset by RetrieveGame and set true by DeserializeChallengeFile once SaveFile.savedGame holds
	/// the downloaded game, so callers can poll it.
	/// </summary>
	public bool challengeLoaded;
	/// <summary>
	/// Keys are URL_i, holding the ParseFile that RefreshChallenges found in slot i.
	/// </summary>
	private Dictionary<string, ParseFile> challengeDataFiles = new Dictionary<string, ParseFile>();
	private Game recievedGame;

	bool parseLoadedChallenges = false;

	void Start ()
	{
		playerData = GetComponent<PlayerData>();
		challengeButtonCollider.isEnabled = false;
	}

	/// <summary>
	/// On failure or cancellation this only logs, so action never runs.
	/// </summary>
	public IEnumerator ParseLoginCoroutine (Task<ParseUser> task, System.Action<ParseObject> action)
	{  
		while (!task.IsCompleted) yield return null;
		if (task.IsFaulted || task.IsCanceled) {
			Debug.Log ("****PARSE LOGIN FAULTED OR CANCELLED****");
		} else {
			Debug.Log ("****PARSE LOGGED IN WITH FACEBOOK****"); 

			action (task.Result);
		}
	}

	/// <summary>
	/// A query that fails with ParseException ObjectNotFound passes null to action, which callers
	/// take to mean the player has no object yet. Any other failure only logs.
	/// </summary>
	public IEnumerator ParseQueryCoroutine (Task<ParseObject> task, System.Action<ParseObject> action)
	{
		while (!task.IsCompleted) yield return null;
		if (task.IsFaulted && task.Exception.InnerException is ParseException && ((ParseException)task.Exception.InnerException).Code == ParseException.ErrorCode.ObjectNotFound) {
			Debug.Log ("****NO FACEBOOK ID ON PARSE CHALLENGES... STORING NEW USERS INFORMATION****"); 
			action (null);
		} else if (task.IsFaulted || task.IsCanceled) {
			Debug.Log ("****PARSE QUERY FAILED****");
		} else {
			action (task.Result);
		}
	}

	/// <summary>
	/// Login comes first; the Challenges lookup for FB.UserId then either creates the object or
	/// enables the challenge button.
	/// </summary>
	public void ParseLogin ()
	{   
		StartCoroutine (ParseLoginCoroutine (ParseFacebookUtils.LogInAsync (FB.UserId, FB.AccessToken, DateTime.Now), (ParseObject userObject) => {
			StartCoroutine (ParseQueryCoroutine (ParseObject.GetQuery ("Challenges").WhereEqualTo ("FacebookID", FB.UserId).FirstAsync (), (ParseObject parseObject) => {
			
				if (parseObject == null) {
					StartCoroutine (CreateNewUserObject ());
				} else {
					if (playerData.bUseFacebook == true) {
						challengeButtonCollider.isEnabled = true;
					}
				}
			}));
		}));
	}

	/// <summary>
	/// The challenge button is enabled once the save task completes, if Facebook is in use.
	/// </summary>
	public IEnumerator CreateNewUserObject ()
	{
		Debug.Log ("****CREATING NEW USER OBJECT****");
		ParseObject challengeObject = new ParseObject ("Challenges");
		challengeObject ["FacebookID"] = FB.UserId;
		Debug.Log ("****SAVING NEW USER OBJECT****");
		Task saveTask = challengeObject.SaveAsync ();
		while (!saveTask.IsCompleted)
			yield return null;
		Debug.Log ("****PARSE DATA SAVED****");
		if (playerData.bUseFacebook == true) {
			challengeButtonCollider.isEnabled = true;
		}
	}

	public void RefreshChallenges ()
	{
		// Both are filled with Dictionary.Add, which throws on a key left over from a previous
		// refresh, so they are cleared first.
		challengeDataFiles.Clear ();
		challengeData.Clear ();
		if (playerData.bUseFacebook == true) {
			Debug.Log ("****REFRESHING CHALLENGE DATA****");
			StartCoroutine (ParseQueryCoroutine (ParseObject.GetQuery ("Challenges").WhereEqualTo ("FacebookID", FB.UserId).FirstAsync (), (ParseObject parseObject) => {

				if (parseObject == null) {
					StartCoroutine (CreateNewUserObject ());
				} else {
					Debug.Log ("****PARSE FOUND USER****");
					Debug.Log ("****SEARCHING THROUGH PLAYER CHALLENGES LEFT ON SERVER****");
					ParseFile tempParseFile;
					// Only the ChallengeData_i fields are gathered here; each Challenge_i game is
					// fetched on its own by RetrieveGame.
					for (int i = 0; i < maxSaveSlots; i++) {
						if (parseObject.TryGetValue ("ChallengeData_" + i, out tempParseFile)) {
							challengeDataFiles.Add ("URL_" + i, tempParseFile);
							Debug.Log ("****FOUND CHALLENGE DATA IN SLOT " + i + "****");
						} else {
							Debug.Log ("****NO CHALLENGE DATA IN SLOT " + i + "****");
						}
					}
					StartCoroutine (DeserializeChallengeDataFiles ());
				}
			}));
		} else {
			Debug.Log ("****USER NOT LOGGED IN - CANNOT RETRIEVE CHALLENGES****");
			GameObject.Find ("Anchor - Center").transform.GetChild (0).GetComponent<Menu_Challenges> ().ChallengesRetrieved (false);
		}
	}

	/// <summary>
	/// A caller polling challengeLoaded sees false from here until this slot's game has arrived.
	/// </summary>
	public void RetrieveGame (int slotNumber)
	{
		recievedGame = null;
		challengeLoaded = false;
		if (playerData.bUseFacebook == true) {
			Debug.Log ("****RETRIEVING GAME FROM SERVER****");
			StartCoroutine (ParseQueryCoroutine (ParseObject.GetQuery ("Challenges").WhereEqualTo ("FacebookID", FB.UserId).FirstAsync (), (ParseObject parseObject) => {
				if (parseObject == null) {
					StartCoroutine (CreateNewUserObject ());
				} else {
					Debug.Log ("****PARSE FOUND USER****");
					StartCoroutine (DeserializeChallengeFile (slotNumber, parseObject));
				}
			}));
		} else {
			Debug.Log ("****USER NOT LOGGED IN - CANNOT RETRIEVE CHALLENGES****");
		}
	}

	/// <summary>
	/// Both files are serialized before the query starts, so an UpdateDataFiles call made later
	/// does not change this send.
	/// </summary>
	public void SetChallenge (string facebookID)
	{
		ParseFile challengeDataFile = SerializeChallengeDataFile ();
		ParseFile challengeFile = SerializeChallengeFile ();
		Debug.Log ("****SETTING UP PLAYER CHALLENGE****");
		StartCoroutine (ParseQueryCoroutine (ParseObject.GetQuery ("Challenges").WhereEqualTo ("FacebookID", facebookID).FirstAsync (), (ParseObject parseObject) => {

			if (parseObject == null) {
				Debug.Log ("****PARSE ERROR WITH SETTING CHALLENGE... POSSIBLY NO USER WITH THAT ID ON PARSE****");
			} else {
				Debug.Log ("****FOUND FRIEND DATA ON PARSE****");
				int challengeSlot = -1;
				// Takes the first slot with no Challenge_i field; with maxSaveSlots 3 and slots 0
				// and 1 filled, challengeSlot becomes 2. When all are filled it stays -1 and
				// nothing is written.
				for (int i = 0; i < maxSaveSlots; i++) {
					object savedChallenge;
					if (parseObject.TryGetValue ("Challenge_" + i, out savedChallenge)) {
						Debug.Log ("****SLOT " + i + " ALREADY IN USE****");
					} else {
						challengeSlot = i;
						break;
					}
				}
				if (challengeSlot != -1) {
					Debug.Log ("****SETTING NEW CHALLENGE AND CHALLENGE DATA IN SLOT " + challengeSlot + " ****");
					parseObject ["ChallengeData_" + challengeSlot] = challengeDataFile;
					parseObject ["Challenge_" + challengeSlot] = challengeFile;
					var saveTask = parseObject.SaveAsync ();
					saveTask.ContinueWith (t => Debug.Log (t.IsFaulted ? "****COULD NOT SAVE CHALLENGE ON FRIENDS PARSE ACCOUNT****" : "****CHALLENGE SAVED ON FRIENDS PARSE ACCOUNT****"));
				} else {
					Debug.Log ("****ALL SAVE SLOTS OCCUPIED!... CANNOT SAVE THIS CHALLENGE****");
				}
			}
		}));
	}

	public void DeclineChallenge (int slotNumber)
	{
		if (playerData.bUseFacebook == true) {
			Debug.Log ("****DELETING GAME IN SLOT " + slotNumber + " ****");
			StartCoroutine (ParseQueryCoroutine (ParseObject.GetQuery ("Challenges").WhereEqualTo ("FacebookID", FB.UserId).FirstAsync (), (ParseObject parseObject) => {
				if (parseObject == null) {
					Debug.Log ("****COULD NOT FIND PLAYERS ACCOUNT!****");
				} else {
					// Both fields go together, so SetChallenge sees the slot as free and
					// RefreshChallenges skips it.
					parseObject.Remove ("Challenge_" + slotNumber);
					parseObject.Remove ("ChallengeData_" + slotNumber);
					Task saveTask = parseObject.SaveAsync ();
					saveTask.ContinueWith (t => Debug.Log (t.IsFaulted ? "****COULD NOT DELETE CHALLENGE****" : "****CHALLENGE DELETED****"));
				}
			}));
		} else {
			Debug.Log ("****PLAYER NOT LOGGED INTO PARSE****");
		}
	}

	private ParseFile SerializeChallengeDataFile ()
	{
		BinaryFormatter bf = new BinaryFormatter ();
		MemoryStream file = new MemoryStream ();
		bf.Serialize (file, challengeDataToSend);

		return new ParseFile ("Data", file.ToArray ());
	}

	private ParseFile SerializeChallengeFile ()
	{
		BinaryFormatter bf = new BinaryFormatter ();
		MemoryStream file = new MemoryStream ();
		bf.Serialize (file, challengeToSend);
		
		return new ParseFile ("Challenge", file.ToArray ());
	}

	IEnumerator DeserializeChallengeDataFiles ()
	{
		// Slots are downloaded one after another, and a download error or unreadable payload skips
		// only that slot. The menu is told true after the loop even when no slot produced data.
		for (int i = 0; i < maxSaveSlots; i++) {
			ParseFile tempParseFile;
			if (challengeDataFiles.TryGetValue ("URL_" + i, out tempParseFile)) {
				WWW request = new WWW (tempParseFile.Url.ToString ());
				while (!request.isDone)
					yield return null;
				if (request.error != null) {
					Debug.Log ("****COULD NOT DOWNLOAD CHALLENGE DATA IN SLOT " + i + "****");
					continue;
				}
				BinaryFormatter binaryFormatter = new BinaryFormatter ();
				binaryFormatter.Binder = new ChallengeBinder ();
				MemoryStream mStream = new MemoryStream (request.bytes);
				try {
					GameData tempDataGame = binaryFormatter.Deserialize (mStream) as GameData;
					challengeData.Add ("ChallengeData_" + i, tempDataGame);
				} catch (SerializationException) {
					Debug.Log ("****CHALLENGE DATA IN SLOT " + i + " CANNOT BE READ****");
				}
			}
		}
		GameObject.Find ("Anchor - Center").transform.FindChild ("Challenges").GetComponent<Menu_Challenges> ().ChallengesRetrieved (true);
	}

	/// <summary>
	/// When the slot has no Challenge_i field, this only logs and challengeLoaded stays false.
	/// </summary>
	IEnumerator DeserializeChallengeFile (int slotNumber, ParseObject parseObject)
	{
		ParseFile tempParseFile;
		if (parseObject.TryGetValue ("Challenge_" + slotNumber, out tempParseFile)) {
			Debug.Log ("****FOUND GAME IN SLOT " + slotNumber + "****");
			WWW request = new WWW (tempParseFile.Url.ToString ());
			while (!request.isDone)
				yield return null;
			BinaryFormatter binaryFormatter = new BinaryFormatter ();
			binaryFormatter.Binder = new ChallengeBinder ();
			MemoryStream mStream = new MemoryStream (request.bytes);
			Game tempGame = binaryFormatter.Deserialize (mStream) as Game;
			SaveFile.savedGame = tempGame;
			Debug.Log ("****GAME RECIEVED AND IS READY TO PLAY****");
			challengeLoaded = true;
		} else {
			Debug.Log ("****NO GAME IN SLOT " + slotNumber + "****");
		}

	}

	/// <summary>
	/// Stores the pair the next SetChallenge call will serialize.
	/// </summary>
	public void UpdateDataFiles (GameData gd, Game g)
	{
		challengeDataToSend = gd;
		challengeToSend = g;
	}

	// Only lets the game's own types, plain values and generic collections of them through.
	private sealed class ChallengeBinder : SerializationBinder
	{
		/// <summary>
		/// Type.GetType returns null for an unknown name. Unknown and disallowed types both end
		/// deserialization with SerializationException.
		/// </summary>
		public override Type BindToType (string assemblyName, string typeName)
		{
			Type type = Type.GetType (typeName + ", " + assemblyName);
			if (type == null || !IsAllowed (type)) {
				throw new SerializationException ("Type not allowed in challenge file: " + typeName);
			}
			return type;
		}

		static bool IsAllowed (Type type)
		{
			// Arrays are judged by their element type, so int[][] reduces to int.
			if (type.IsArray) {
				return IsAllowed (type.GetElementType ());
			}
			if (type.Assembly == typeof(MyParse).Assembly || type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime)) {
				return true;
			}
			// A generic from the core library's System.Collections.Generic passes only when every
			// type argument passes. Dictionary<string, List<int>> passes because string, and in
			// turn int, are allowed.
			if (type.IsGenericType && type.Assembly == typeof(List<>).Assembly && type.Namespace == "System.Collections.Generic") {
				foreach (Type argument in type.GetGenericArguments ()) {
					if (!IsAllowed (argument)) {
						return false;
					}
				}
				return true;
			}
			// Everything else is refused, including non-generic collections and types from other
			// assemblies.
			return false;
		}
	}
}
