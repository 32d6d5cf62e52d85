using UnityEngine;

/// <summary>
/// While the button is held over any collider, every tenth frame with a hit spawns a chicken at the
/// hit point, at z -5.
/// </summary>
public class InputNew : MonoBehaviour {

	private Camera gameCamera;				// Reference to the Camera component
	public Transform chicken;
	private int count;

	// Use this for initialization
	void Start () {
		gameCamera = GameObject.FindGameObjectWithTag("GameCamera").GetComponent<Camera>();
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetMouseButton(0)) {
			RaycastHit2D hit;
			Vector3 ray = gameCamera.ScreenToWorldPoint(Input.mousePosition);
			hit = Physics2D.Raycast(ray, Vector2.zero);
			if(hit.collider != null) {
				count++;
				if(count == 10) {
					Instantiate(chicken, new Vector3(hit.point.x, hit.point.y, -5), Quaternion.identity);
					count = 0;
				}
			}
		}
	}
}
