/*
 * Tracks a glass case's health. Each DowngradeCase call lowers it, shows the sprite at the new
 * health index, spawns glass particles, and returns true only on the call that reaches zero.
 */
using UnityEngine;

public class MinerCase : MonoBehaviour {
	public int health = 4;
	public Sprite[] sprites;
	public Transform glassParticles;

	// Returns whether the miner is dead or not
	public bool DowngradeCase() {
		health--;
		if(health > -1) {
			GetComponent<SpriteRenderer>().sprite = sprites[health];
			Instantiate(glassParticles, transform.position, Quaternion.identity);
		}
		if(health == 0) {
			return true;
		}
		return false;
	}
}
