/*
 * Holds a reference to a camera object; its Awake does nothing.
 */
using UnityEngine;

public class MultiplayerController : MonoBehaviour {

	public GameObject mpCamera;

	void Awake()
	{
		
	}
}
