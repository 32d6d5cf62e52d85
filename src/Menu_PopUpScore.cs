using UnityEngine;

/// <summary>
/// The "+N" label of a cascade's points (the popupScore prefab, tagged ScorePopUp). When the
/// cascade is counted it flies to the score label of the level's UI and is removed there.
/// </summary>
public class Menu_PopUpScore : MonoBehaviour
{
	public float moveTime = 0.5f;

	Vector3 startPosition;
	Transform scoreLabel;
	float timeMoved;

	public void MoveToScoreLabel()
	{
		scoreLabel = GameObject.FindGameObjectWithTag("UI").GetComponent<Menu_UI>().score.transform;
		startPosition = transform.position;
		timeMoved = 0f;
	}

	void Update()
	{
		if(scoreLabel == null)
			return;

		timeMoved += Time.deltaTime;
		transform.position = Vector3.Lerp(startPosition, scoreLabel.position, Mathf.Clamp01(timeMoved / moveTime));
		if(timeMoved >= moveTime)
		{
			scoreLabel = null;
			Destroy(gameObject);
		}
	}
}
