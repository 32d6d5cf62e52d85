/*
 * While the left mouse button is held, this object follows the cursor in world space at z -4;
 * otherwise it parks at (-10,-10,-10).
 */
using UnityEngine;

public class Sphere : MonoBehaviour {
    private Camera gameCamera;

	void Awake () {
        // Needs an object tagged GameCamera that carries a Camera.
        gameCamera = GameObject.FindGameObjectWithTag("GameCamera").GetComponent<Camera>();

	}
	
	void Update () {
        if (Input.GetMouseButton(0))
        {
            Vector3 spherePos = gameCamera.ScreenToWorldPoint(Input.mousePosition);
            transform.position = new Vector3(spherePos.x, spherePos.y, -4);
        }
        else
        {
            transform.position = new Vector3(-10, -10, -10);
        }
	}
}
