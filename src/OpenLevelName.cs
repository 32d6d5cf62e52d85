/*
 * Keeps this object alive across scene loads and holds a shared static levelName.
 */
using UnityEngine;

public class OpenLevelName : MonoBehaviour {

	public static string levelName;

	void Awake () {
		DontDestroyOnLoad(gameObject);
	}
}
