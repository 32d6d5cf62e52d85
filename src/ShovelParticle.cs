using UnityEngine;

/// <summary>
/// Re-evaluates its cell every frame and shows green or red; ShovelController reads canUse.
/// </summary>
public class ShovelParticle : MonoBehaviour {
	
	public bool canUse = false;					// Whether we can use this shovel
	
	GridController gc;								// Reference to the GridController component

	Tile.TileType type;
	public int x;
	public int y;

	public RuntimeAnimatorController animGreen;
	public RuntimeAnimatorController animRed;

	Animator myAnimator;

	void Awake () {
		gc = GameObject.FindGameObjectWithTag("GameCamera").GetComponent<GridController>();
		myAnimator = GetComponent<Animator>();
	}

	// Update is called once per frame
	void Update () {
		canUse = CheckTile();
		if(canUse) {
			// The controller is swapped only on change, so the animation does not restart every
			// frame.
			if (myAnimator.runtimeAnimatorController != animGreen) {
				myAnimator.runtimeAnimatorController = animGreen;
			}
		}
		else {
			if (myAnimator.runtimeAnimatorController != animRed) {
				myAnimator.runtimeAnimatorController = animRed;
			}
		}
	}
	
	// Check transforms in the grid, return true if it has valid target
	bool CheckTile () {
		x = (int)transform.position.x;
		y = (int)transform.position.y;

		// Two particles on the same cell both count as invalid.
		GameObject[] particles = GameObject.FindGameObjectsWithTag ("ShovelParticle");
		foreach (GameObject particle in particles) {
			if(particle != gameObject) {
				if(particle.transform.position == transform.position) {
					return false;
				}
			}
		}
		
		// Check for valid tile
		if (x >= 0 && x<9 && y>=0 && y<9) {
			// Get the tile
			if (gc._tiles[x,y] != null) {
				type = gc._tiles[x,y].GetComponent<Tile>().tileType;
				// A valid cell is inside the 9x9 grid, holds a tile, has no clear tile or miner
				// case, and its type is not excluded.
				if (gc._clearTiles[x, y] == null && gc._minerCases[x,y] == null && 
					type != Tile.TileType.Invisible &&
					type != Tile.TileType.Dirt &&
					type != Tile.TileType.Coal &&
					type != Tile.TileType.Miner &&
					type != Tile.TileType.Opal) {
					return true;
				}
				return false;
			}
			return false;
		}
		return false;
	}
}
