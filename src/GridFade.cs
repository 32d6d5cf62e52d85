/*
 * Darkens the grid by tweening a black sprite's alpha from 0 to 0.75 over one second, and Reset
 * clears it back to transparent.
 */
using UnityEngine;

public class GridFade : MonoBehaviour 
{
	public void StartFade()
	{
		iTween.ValueTo(this.gameObject, iTween.Hash("from", 0, "to", 0.75f, "time", 1.0f, "easetype", iTween.EaseType.linear, "onupdate", "FadeColour"));
	}

	void FadeColour(float alpha)
	{
		GetComponent<SpriteRenderer>().color = new Color(0, 0, 0, alpha);
	}

	public void Reset()
	{
		GetComponent<SpriteRenderer>().color = new Color(0, 0, 0, 0);
	}
}
