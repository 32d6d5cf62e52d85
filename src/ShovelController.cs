using UnityEngine;

/// <summary>
/// Drives the two shovel halves. Each child of ShovelL is paired by index with the same child of
/// ShovelR, and SwapTiles exchanges the tiles under each pair.
/// </summary>
public class ShovelController : MonoBehaviour {

	public delegate void ShovelActivated();
	public static event ShovelActivated OnShovelActivated;

	public GameObject shovelL;
	public GameObject shovelR;

	public bool isPlutonium = false;

	private GridController gc;
	private InputController ic;
	private Camera gameCamera;

	private int currentRotation = 0;		// The current rotation of the shovel
	public GameObject moveObj;				// The shovel particle we're currently moving

	AudioManager audioManager;

	// Use this for initialization
	void Awake () {
		// Get the shovel particle transforms
		shovelL = transform.FindChild("ShovelL").gameObject;
		shovelR = transform.FindChild("ShovelR").gameObject;
		gc = GameObject.FindGameObjectWithTag("GameCamera").GetComponent<GridController>();
		ic = GameObject.FindGameObjectWithTag("GameCamera").GetComponent<InputController>();
		gameCamera = GameObject.FindGameObjectWithTag("GameCamera").GetComponent<Camera>();
		audioManager = GameObject.FindGameObjectWithTag ("AudioManager").GetComponent<AudioManager>();

		// Play sound
		audioManager.PlaySFX(49, true, 0);
		
		// Disable GameObject input
		ic.canInput = false;
		
		// Raised after input has been disabled, so listeners see the shovel as active.
		if (OnShovelActivated != null) {
			OnShovelActivated();
		}
	}
	
	// Update is called once per frame
	void Update () {
		// When we mouse down, check to see if we're using the shovel particle
		if(Input.GetMouseButtonDown(0) && gc.canInput) {
				// Layer 9 holds the shovel halves; a press anywhere else drops the current
				// selection.
				RaycastHit2D hit;
				Vector3 ray = gameCamera.ScreenToWorldPoint(Input.mousePosition);
				hit = Physics2D.Raycast(ray, Vector2.zero, 99f, (1<<9));
				if(hit.collider != null) {
					if(hit.collider.gameObject == shovelL || hit.collider.gameObject == shovelR) {
						moveObj = hit.collider.gameObject;
					}
					else {
						moveObj = null;
					}
				}
				else {
					moveObj = null;
				}
		}
			
		// If we're moving with the mouse, check for hit events
		if(gc.canInput && moveObj != null) {
			RaycastHit2D hit;
			Vector3 ray = gameCamera.ScreenToWorldPoint(Input.mousePosition);
			// The dragged half snaps to the centre of the tile under the cursor; with no tile hit,
			// it stays where it was.
			hit = Physics2D.Raycast(ray, Vector2.zero, 99f, (1<<8));
			if(hit.collider != null) {
				moveObj.transform.position = hit.collider.transform.position;
			}
		}
			
		// When we release, stop moving
		if(Input.GetMouseButtonUp(0)) {
			moveObj = null;
		}
	}

	public bool SwapTiles()
	{
		audioManager.PlaySFX(51, true, 0);
		int numActive = 0;
		// The child count is taken from shovelL only, so shovelR needs at least as many children.
		int numChildren = shovelL.transform.childCount;
		for(int i=0; i<numChildren; i++) {
			if(shovelL.transform.GetChild(i).GetComponent<ShovelParticle>().canUse) {
				numActive++;
			}
			if(shovelR.transform.GetChild(i).GetComponent<ShovelParticle>().canUse) {
				numActive++;
			}
		}

		// If we have less than 8 active, just return
		if(isPlutonium && numActive < 8) {
			return false;
		}

		// If we have less than 2 active, just return
		if(!isPlutonium && numActive < 2) {
			return false;
		}
	
		int xPos1 = 0;
		int xPos2 = 0;
		int yPos1 = 0;
		int yPos2 = 0;
		GameObject currentObj1 = null;
		GameObject currentObj2 = null;
		for(int i=0; i<numChildren; i++) {
			// Get the positions, convert them to ints
			xPos1 = (int)shovelL.transform.GetChild(i).transform.position.x;
			yPos1 = (int)shovelL.transform.GetChild(i).transform.position.y;
			currentObj1 = gc._tiles[xPos1, yPos1];
			xPos2 = (int)shovelR.transform.GetChild(i).transform.position.x;
			yPos2 = (int)shovelR.transform.GetChild(i).transform.position.y;
			currentObj2 = gc._tiles[xPos2, yPos2];

			// Move both tiles up, then over and down to each other's position
			currentObj1.GetComponent<Tile>().SetMovement(new Vector3(xPos1, 15, 0), 30, false);
			currentObj1.GetComponent<Tile>().SetSecond(new Vector3(xPos2, 15, 0), new Vector3(xPos2, yPos2, 0), 20, false);
			currentObj2.GetComponent<Tile>().SetMovement(new Vector3(xPos2, 15, 0), 30, false);
			currentObj2.GetComponent<Tile>().SetSecond(new Vector3(xPos1, 15, 0), new Vector3(xPos1, yPos1, 0), 20, false);
			// Let the manager loop check for moving tiles
		}
		// Runs only after all moves are queued. A false return leaves the shovel in place and
		// input disabled.
		gc.UsedShovel();
		// Re-enable GameObject input
		ic.canInput = true;

		// Destroy the shovels
		Destroy(gameObject);
		return true;
	}
}
