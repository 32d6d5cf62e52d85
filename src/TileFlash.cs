/*
 * Flash logs a message, then punches the first child's scale by 2 per axis for 0.5 seconds.
 */
using UnityEngine;

public class TileFlash : MonoBehaviour {
		
	public void Flash () {
		Debug.Log("Flashing");
		GameObject childObj = transform.GetChild(0).gameObject;
		iTween.PunchScale(childObj, iTween.Hash("amount", new Vector3(2,2,2), "time", .5f, "easetype", iTween.EaseType.linear));
	}
}
