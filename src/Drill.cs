using UnityEngine;

/// <summary>
/// The drill that crosses a row or column as it is cleared. It moves one cell each 0.1 seconds,
/// the pace at which GridController clears the cells, and is removed at the far side.
/// </summary>
public class Drill : MonoBehaviour
{
	public float speed = 10f;

	Vector3 endPosition;
	bool bMoving;

	/// <summary>
	/// Starts at startPosition, turned to face endPosition (the sprite points right at 0 degrees).
	/// </summary>
	public void SetMovement(Vector3 startPosition, Vector3 finishPosition)
	{
		transform.position = startPosition;
		endPosition = finishPosition;

		float angle = 0f;
		if(finishPosition.x < startPosition.x)
			angle = 180f;
		else if(finishPosition.y > startPosition.y)
			angle = 90f;
		else if(finishPosition.y < startPosition.y)
			angle = 270f;
		transform.localEulerAngles = new Vector3(0f, 0f, angle);

		bMoving = true;
	}

	void Update()
	{
		if(!bMoving)
			return;

		transform.position = Vector3.MoveTowards(transform.position, endPosition, speed * Time.deltaTime);
		if(transform.position == endPosition)
		{
			bMoving = false;
			Destroy(gameObject);
		}
	}
}
