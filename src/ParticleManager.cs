/*
 * Keeps a fixed pool of particle effect objects and replays them in turn at requested positions.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParticleManager : MonoBehaviour {

	public int numInPool;
	public GameObject particles;

	private int currentCount = 0;


	List<GameObject> particleList = new List<GameObject>();


	// Use this for initialization
	void Start () {

		for( int i = 0; i < numInPool; i++){
			GameObject tempObj = Instantiate(particles) as GameObject;
			tempObj.transform.parent = transform;
			tempObj.SetActive(false);
			particleList.Add(tempObj);
		}
	}
	
	/// <summary>
	/// Reuses pool entries round-robin and restarts an entry even if it is still playing; with a
	/// pool of 3, calls use entries 0, 1, 2, 0. Start must have run with numInPool of at least 1.
	/// </summary>
	public void UseParticle(Vector3 pos, Material mat){
		GameObject usedParticle = particleList[currentCount];
		ParticleSystem particleSystem = usedParticle.GetComponent<ParticleSystem>();
		usedParticle.SetActive(true);
		usedParticle.transform.position = pos;
		particleSystem.GetComponent<Renderer>().material = mat;
		particleSystem.Play();

		currentCount++;
		if(currentCount == particleList.Count){
			currentCount = 0;
		}
	}
}
