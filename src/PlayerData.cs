/*
 * Holds the player's settings, progress, boosts, lives and coins in public fields. They are loaded
 * from PlayerPrefs in Awake and written back only when Save is called, so MyIAP, for one, changes
 * fields directly and then calls Save. The component also tracks whether the device is in portrait
 * and raises OnOrientationChange when Update sees it switch between portrait and landscape.
 */
using UnityEngine;

public class PlayerData : MonoBehaviour {

	public delegate void ScreenOrientationChanged();                // declare what type of delegates we want to use.
	public static event ScreenOrientationChanged OnOrientationChange;  //declare the actual event of this type

	/////////////////////////////////////////////////////
	public int numberOfLevels;
	public bool isPortrait;
	public bool bUseFacebook;
	public bool cameraShakeEnabled;

	/////////////////////////////////////////////////////
	public int levelProgress;
	public int[] starRating;
	public int[] highscore;

	/////////////////////////////////////////////////////
	public int boostTNT;
	public int boostPickaxe;
	public int boostShovel;
	public int boostHardHat;
	public int boostJig;
	public int boostSluice;
	public int boostMulti;

	/////////////////////////////////////////////////////
	public int lives;
	public bool infiniteLives;
	public int coins;
	public bool showAds;

	void Awake () {
		Load ();
		CheckInitialOrientation();
	}

	/// <summary>
	/// Booleans are stored as the strings "true" and "false" and read with bool.Parse, which throws
	/// on any other text. Missing keys fall back to the defaults given here, such as 5 lives, 20
	/// coins and one of each boost.
	/// </summary>
	void Load () {
		bUseFacebook = bool.Parse(PlayerPrefs.GetString("bUseFacebook", "false"));
		cameraShakeEnabled = bool.Parse(PlayerPrefs.GetString("cameraShakeEnabled", "true"));



		showAds = bool.Parse(PlayerPrefs.GetString("showAds", "true"));



		levelProgress = PlayerPrefs.GetInt ("levelProgress", 1);
		// Each array has one extra element so level numbers index it directly; with 30 levels the
		// length is 31 and index 0 is never read or written.
		starRating = new int[numberOfLevels + 1];
		highscore = new int[numberOfLevels + 1];
		for ( int i = 1; i <= numberOfLevels; i ++) {
			starRating[i] = PlayerPrefs.GetInt ("starRating_" + i, 0);
			highscore[i] = PlayerPrefs.GetInt("highscore_" + i, 0);
		}

		boostTNT = PlayerPrefs.GetInt ("boostTNT", 1);
		boostPickaxe = PlayerPrefs.GetInt ("boostPickaxe", 1);
		boostShovel = PlayerPrefs.GetInt ("boostShovel", 1);
		boostHardHat = PlayerPrefs.GetInt ("boostHardHat", 1);
		boostJig = PlayerPrefs.GetInt ("boostJig", 1);
		boostSluice = PlayerPrefs.GetInt ("boostSluice", 1);
		boostMulti = PlayerPrefs.GetInt ("boostMulti", 1);

		lives = PlayerPrefs.GetInt ("lives", 5);
		infiniteLives = bool.Parse(PlayerPrefs.GetString("infiniteLives", "false"));
		coins = PlayerPrefs.GetInt ("coins", 20);
		// A negative stored coin count is reset to 0 and written back at once.
		if (coins < 0) {
			coins = 0;
			Save();
		}
	}

	/// <summary>
	/// Writes every field under the same keys Load reads.
	/// </summary>
	public void Save () {
		if (bUseFacebook == true) {
			PlayerPrefs.SetString("bUseFacebook", "true");
		} else {
			PlayerPrefs.SetString("bUseFacebook", "false");
		}
		if (cameraShakeEnabled == true) {
			PlayerPrefs.SetString("cameraShakeEnabled", "true");
		} else {
			PlayerPrefs.SetString("cameraShakeEnabled", "false");
		}
		if (showAds == true) {
			PlayerPrefs.SetString("showAds", "true");
		} else {
			PlayerPrefs.SetString("showAds", "false");
		}

		PlayerPrefs.SetInt ("levelProgress", levelProgress);
		for (int i = 1; i <= numberOfLevels; i++) {
			PlayerPrefs.SetInt ("starRating_" + i, starRating[i]);
			PlayerPrefs.SetInt ("highscore_" + i, highscore[i]);
		}

		PlayerPrefs.SetInt ("boostTNT", boostTNT);
		PlayerPrefs.SetInt ("boostPickaxe", boostPickaxe);
		PlayerPrefs.SetInt ("boostShovel", boostShovel);
		PlayerPrefs.SetInt ("boostHardHat", boostHardHat);
		PlayerPrefs.SetInt ("boostJig", boostJig);
		PlayerPrefs.SetInt ("boostSluice", boostSluice);
		PlayerPrefs.SetInt ("boostMulti", boostMulti);

		PlayerPrefs.SetInt ("lives", lives);
		if (infiniteLives == true) {
			PlayerPrefs.SetString("infiniteLives", "true");
		} else {
			PlayerPrefs.SetString("infiniteLives", "false");
		}
		PlayerPrefs.SetInt ("coins", coins);
		
	}

	/// <summary>
	/// PortraitUpsideDown matches neither test and leaves isPortrait as it was.
	/// </summary>
	void CheckInitialOrientation () {
		if (Input.deviceOrientation == DeviceOrientation.Portrait || Input.deviceOrientation == DeviceOrientation.FaceUp || Input.deviceOrientation == DeviceOrientation.Unknown || Input.deviceOrientation == DeviceOrientation.FaceDown) {
			isPortrait = true;
		}
		if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft || Input.deviceOrientation == DeviceOrientation.LandscapeRight) {
			isPortrait = false;
		}
	}

	/// <summary>
	/// Raises OnOrientationChange only on a change: portrait while flagged landscape, or landscape
	/// while flagged portrait. Unknown while flagged landscape sets the flag and resets the screen
	/// orientation without raising the event. FaceUp and FaceDown change nothing here.
	/// </summary>
	void Update () {
		if (Input.GetKeyDown("space")){
		}

		if (Input.deviceOrientation == DeviceOrientation.Portrait && isPortrait == false) {
			Debug.Log ("////Device now in portrait orientation, triggering event!////");
			isPortrait = true;
			OnOrientationChange();
		} else if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft || Input.deviceOrientation == DeviceOrientation.LandscapeRight) { 
	
			if (isPortrait == true) {
				Debug.Log ("////Device now in landscape orientation, triggering event!////");
				isPortrait = false;
				OnOrientationChange();
			}
		} else if (Input.deviceOrientation == DeviceOrientation.Unknown && isPortrait == false) {
			Debug.Log ("////Device now Faceup, make it portrait////");
			isPortrait = true;
			Screen.orientation = ScreenOrientation.Portrait;
			Screen.orientation = ScreenOrientation.AutoRotation;
		}
	}


}
