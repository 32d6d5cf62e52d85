/*
 * Drives a TextMesh and its first child's TextMesh together. UpdateText sets both texts, and Fade
 * moves the object down 0.75 units and shrinks it to zero over 0.2 seconds, then destroys it after
 * 2 seconds.
 */
using UnityEngine;

public class TextFade : MonoBehaviour {
	private TextMesh myTextMesh;
	private TextMesh childTextMesh;
	private Color myColor;
	private Color childColor;
	private float setAlpha = 1f;
	// Use this for initialization
	void Awake () {
		myTextMesh = GetComponent<TextMesh>();
		myColor = myTextMesh.color;
		// Requires a child at index 0 that carries a TextMesh.
		childTextMesh = transform.GetChild (0).GetComponent<TextMesh>();
		childColor = childTextMesh.color;
	}
	
	public void UpdateText (string newText) {
		myTextMesh.text = newText;
		childTextMesh.text = newText;
		setAlpha = 1;
	}

	public void Fade () {
		Destroy(this.gameObject, 2);
		float newY = transform.position.y - .75f;
		iTween.MoveTo(gameObject, iTween.Hash("y", newY, "time", .2f, "easetype", iTween.EaseType.linear));
		iTween.ScaleTo(gameObject, iTween.Hash("scale", new Vector3(0,0,0), "time", .2f, "easetype", iTween.EaseType.linear));
	}

}
