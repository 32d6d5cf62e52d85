/*
 * Turns mouse input on the game camera into actions on the sibling GridController. In normal mode,
 * a press on a swappable tile records it, and dragging onto an orthogonally adjacent swappable
 * tile starts the GridController.SwapTiles coroutine. In boost mode, set by StartBoostInput, a
 * click on an eligible tile is sent to GridController.UseBoost instead. Both paths need
 * GridController.canInput and this component's own canInput to be true. After a boost is used,
 * UseBoost leaves boost mode and raises OnBoostUsed, except for the shovel.
 */
using UnityEngine;

public class InputController : MonoBehaviour
{
	public delegate void BoostUsed();
	/// <summary>
	/// Raised after a boost other than the shovel has been applied to a tile.
	/// </summary>
	public static event BoostUsed OnBoostUsed;
	
	public bool activeInput = false;									// Whether the player is currently dragging
	public bool canInput = true;										// Whether input is available
	public Vector2 firstHitPos;											// Grid position of the tile the player first pressed
	bool hitFirst = false;												// Whether a valid first tile has been pressed
	public Vector2 secondHitPos;										// Grid position of the tile the player most recently pressed
	GridController gridController;										// Reference to the GridController component
	Camera gameCamera;													// Reference to the Camera component

	// Boost specific variables
	public bool boostInput = false;
	/// <summary>
	/// The boost chosen by StartBoostInput; it is kept after a shovel use and cleared after any
	/// other boost.
	/// </summary>
	string boostName = string.Empty;
	
	void Start()
	{
		// Get the GridController component
		gridController = GetComponent<GridController>();
		gameCamera = GetComponent<Camera>();
		ResetInput();
	}

	/// <summary>
	/// Cancels any pending first tile and allows input again.
	/// </summary>
	public void ResetInput()
	{
		hitFirst = false;
		canInput = true;
	}

	void OnGUI()
	{
	}

	void Update ()
	{
		// Boost mode takes over every click, so no drag or swap logic runs while a boost is
		// pending.
		if (boostInput) {
			if (Input.GetMouseButtonDown(0) && gridController.canInput && canInput) {
				RaycastHit2D hit;
				Vector3 ray = gameCamera.ScreenToWorldPoint(Input.mousePosition);
				// The mask 1<<8 limits the ray to physics layer 8, and 99 is the maximum distance;
				// the normal-mode rays below have no mask.
				hit = Physics2D.Raycast(ray, Vector2.zero, 99f, (1<<8));
				if (hit.collider != null && hit.collider.gameObject.tag == "Tile") {
					Tile.TileType type = hit.collider.GetComponent<Tile>().tileType;
					// Grid indices come from truncating the tile's world position, so tile
					// positions are expected to sit on whole units.
					int tileX = (int)hit.collider.transform.position.x;
					int tileY = (int)hit.collider.transform.position.y;
					if (type != Tile.TileType.Invisible &&
						type != Tile.TileType.Miner &&
						type != Tile.TileType.Survey &&
						type != Tile.TileType.Opal) {
						// Only the "tnt" boost has extra limits: the tile must have no miner case
						// and must not be Dirt or Coal; other boosts pass on the tile-type check
						// alone.
						if (boostName != "tnt" || (gridController._minerCases[tileX, tileY] == null && type != Tile.TileType.Dirt && type != Tile.TileType.Coal)) {
							// Dont allow interaction if game over
							if (!gridController.gameOver) {
								UseBoost((int)hit.collider.transform.position.x, (int)hit.collider.transform.position.y);
							}
						}
					}
				}
			}
		}
		else {
			if (Input.GetMouseButtonDown(0) && gridController.canInput && canInput) {
				// Hint
				if (!gridController.isTutorial) {
					// Any new press clears shown hint particles and restarts the hint timer,
					// except in the tutorial.
					GameObject[] hintParticles = GameObject.FindGameObjectsWithTag ("HintParticles");
					foreach (GameObject particle in hintParticles) {
						Destroy(particle);
					}
					gridController.HintTimer();
				}
				// Dragging starts even when the press misses a tile; without hitFirst the drag
				// does nothing.
				activeInput = true;
				RaycastHit2D hit;
				Vector3 ray = gameCamera.ScreenToWorldPoint(Input.mousePosition);
				hit = Physics2D.Raycast(ray, Vector2.zero);
				if(hit.collider != null && hit.collider.gameObject.tag == "Tile") {
					if(hit.collider.GetComponent<Tile>().tileType == Tile.TileType.Dirt
						|| hit.collider.GetComponent<Tile>().tileType == Tile.TileType.Coal
						|| hit.collider.GetComponent<Tile>().tileType == Tile.TileType.Invisible
						|| hit.collider.GetComponent<Tile>().tileType == Tile.TileType.Miner)
					{
						// Do nothing
					}
					else {
						firstHitPos = hit.collider.gameObject.transform.position;
						hitFirst = true;
					}
				}
			}
			// Releasing ends the drag, so a new swap needs a new press on a valid first tile.
			if(Input.GetMouseButtonUp(0)) {
				activeInput = false;
				hitFirst = false;
			}
			if(activeInput) {
				RaycastHit2D hit;
				Vector3 ray = gameCamera.ScreenToWorldPoint(Input.mousePosition);
				hit = Physics2D.Raycast(ray, Vector2.zero);
				if(hitFirst && hit.collider != null && hit.collider.gameObject.tag == "Tile") {
					if(hit.collider.GetComponent<Tile>().tileType == Tile.TileType.Dirt
						|| hit.collider.GetComponent<Tile>().tileType == Tile.TileType.Coal
						|| hit.collider.GetComponent<Tile>().tileType == Tile.TileType.Invisible
						|| hit.collider.GetComponent<Tile>().tileType == Tile.TileType.Miner)
					{
						// Do nothing
					}
					else {
						// While the pointer stays on the first tile, secondHit equals firstHitPos
						// and nothing happens yet.
						Vector2 secondHit = new Vector2(hit.transform.position.x, hit.transform.position.y);
						if (secondHit != firstHitPos) {
							float xLength = secondHit.x - firstHitPos.x;
							float yLength = secondHit.y - firstHitPos.y;
							// One delta must be zero and the other ±1. Example: from (3,4), (4,4)
							// gives 1,0 and swaps; (4,5) gives 1,1 and fails the zero test; (5,4)
							// gives 2,0 and fails the unit test.
							if (xLength == 0 || yLength == 0) {
								if (xLength == 1 || xLength == -1 || yLength == 1 || yLength == -1) {
									if (!gridController.gameOver) {
										secondHitPos = secondHit;
										// Ending the drag here means one gesture starts at most
										// one swap.
										activeInput = false;
										// Can swap
										gridController.StartCoroutine(gridController.SwapTiles(firstHitPos, secondHitPos));
									}
								}
							}
						}
					}
				}
			}
		}
	}

	public void StartBoostInput(string buttonName)
	{
		boostInput = true;
		boostName = buttonName;
	}

	public void StopBoostInput()
	{
		boostInput = false;
	}

	void UseBoost(int x, int y)
	{
		// Boost mode ends before the grid applies the boost, so the next click goes back to normal
		// input.
		boostInput = false;
		gridController.UseBoost(boostName, x, y);
		// The shovel keeps its name and does not raise OnBoostUsed here.
		if(boostName != "shovel") {
			boostName = string.Empty;
			if (OnBoostUsed != null) {
				OnBoostUsed();
			}
		}
		// Shovel has some extra steps before evaluation
	}
}
