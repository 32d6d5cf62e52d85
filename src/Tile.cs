/*
 * Drives one grid tile: its kind, upgrade state, sprite and animated moves. When enabled, OnEnable
 * turns the Random kinds into concrete kinds and then picks a sprite through SpriteManager.
 * Methods that change tileType call SetSprite afterwards so the visuals match. SetMovement starts
 * a move and SetSecond can queue a second leg. Update interpolates each leg, and when the move
 * ends it plays a landing sound and hides tiles that finish below row 0. Tiles whose name contains
 * "MP" count as multiplayer tiles: they skip plutonium particles and miner-case checks.
 */
using UnityEngine;
using System.Collections;
using System;

public class Tile : MonoBehaviour {
	/// <summary>
	/// The integer order matters: Random.Range(1, 7) maps to Gold through Topaz, and ToggleSprite
	/// steps through the values in this order.
	/// </summary>
	public enum TileType {
		Random = 0,
		Gold,
		Silver,
		Copper,
		Diamond,
		Sapphire,
		Topaz,
		Opal,
		Iron,
		TNT,
		Survey,
		Dirt,
		Coal,
		Plutonium,
		Miner,
		Invisible,
		RandomOre,
		RandomGem
	}
	
	public enum UpgradeType {
		Regular = 0,
		Advanced
	}
	
	public enum AdvanceDirection {
		None = 0,
		Horizontal,
		Vertical
	}

	public enum MinerLetter {
		None = 0,
		M,
		I,
		N,
		E,
		R,
		S
	}

	public TileType tileType;						// The type of tile this tile is
	public UpgradeType upgradeType;					// Whether the tile has been upgraded
	public AdvanceDirection advanceDirection;		// The preferred direction to advance
	public MinerLetter minerLetter;					// The letter type if this is a miner letter
	/// <summary>
	/// Refreshed only when UpdatePosition is called, not by movement.
	/// </summary>
	public Vector2 position;						// The (x, y) position in the game

	/// <summary>
	/// Start, end, start time, speed and distance together let Update compute how far along the
	/// current leg the tile is.
	/// </summary>
	private Vector3 _startPos;
	public Vector3 _endPos;
	private float timer;
	private float distance;
	private float startTime;
	private float mySpeed;
	public bool canMove = false;
	public bool isMoving = false;
	private bool canAnimate = false;
	private bool toggledCollider = false;
	/// <summary>
	/// Set in Awake from the object name; it is true when the name contains "MP".
	/// </summary>
	private bool isMulti = false;
	private GridController gridController;			// Reference to the gridController component
	private SpriteManager spriteManager;
	private AudioManager audioManager;

	private int counter;

	/// <summary>
	/// A queued second leg, consumed when the first leg reaches _endPos.
	/// </summary>
	private bool secondMove = false;
	private float secondSpeed;
	private Vector3 secondPos;
	private Vector3 secondStart;

	public RuntimeAnimatorController truckAnimation;
	public RuntimeAnimatorController opalAnimation;

	public bool canDie = true;
	Animator myAnimator;

	public int minerHealth = 2;

	public ParticleSystem plutoniumParticles;

	void Awake()
	{
		audioManager = GameObject.FindGameObjectWithTag ("AudioManager").GetComponent<AudioManager>();

		if (name.Contains ("MP")) {
			isMulti = true;
		}
	}

	/// <summary>
	/// Runs on every enable, resetting isMoving and re-rolling Random kinds. It adds an Animator if
	/// one is missing and caches the GridController and SpriteManager on the GameCamera.
	/// </summary>
	void OnEnable()
	{
		isMoving = false;

		if (myAnimator == null) {
			if (!GetComponent<Animator> ()) {
				gameObject.AddComponent<Animator> ();
			}
			myAnimator = GetComponent<Animator> ();
		}
		if (gridController == null) {
			gridController = GameObject.FindGameObjectWithTag("GameCamera").GetComponent<GridController>();
		}
		if (spriteManager == null) {
			spriteManager = GameObject.FindGameObjectWithTag("GameCamera").GetComponent<SpriteManager>();
		}

		// Multiplayer tiles skip the plutoniumParticles child lookup, and SetSprite and
		// EnableParticles skip the particles for them too.
		if(!name.Contains ("MP") && plutoniumParticles == null) {
			plutoniumParticles = transform.FindChild("plutoniumParticles").GetComponent<ParticleSystem>();
		}

		// Make sure that the animator is shut off for default animation
		myAnimator.enabled = false;

		// CheckRandom runs before SetSprite so the sprite matches the concrete kind.
		CheckRandom();
		SetSprite();
	}

	public void UpdatePosition()
	{
		position = new Vector2(transform.position.x, transform.position.y);
	}

	void Update () {
		if(canMove) {
			if(transform.position != _endPos) {
				// Example: speed 30 and distance 15 give fraction 0.5 after 0.25 s. Vector3.Lerp
				// clamps the fraction at 1, so the tile lands exactly on _endPos and the else
				// branches run.
				float distCovered = (Time.time - startTime) * mySpeed;
				float fracJourney = distCovered / distance;
				transform.position = Vector3.Lerp(_startPos, _endPos, fracJourney);
			}
			else if(secondMove) {
				_startPos = secondStart;
				_endPos = secondPos;
				startTime = Time.time;
				mySpeed = secondSpeed;
				distance = Vector3.Distance(_startPos, _endPos);
				// canMove and isMoving stay true, so the second leg carries on without a pause.
				canMove = true;
				isMoving = true;
				secondMove = false;
			}
			else {
				// Miner tiles get destroyed once they leave the grid
				if(tileType == TileType.Miner) {
					// A Miner tile that lands below row 0 is destroyed; other tiles are only
					// hidden further down.
					if(transform.position.y < 0) {
						Destroy(gameObject);
					}
				}
				canMove = false;
				float yPos = transform.position.y;
				// Only landings between y -1 and 9 play a sound. The int Range(18, 23) picks one
				// of the clips 18 to 22.
				if (yPos > -1 && yPos < 9) {
					int soundRand = UnityEngine.Random.Range(18, 23);
					audioManager.PlaySFX(soundRand, false, 5);
				}
				isMoving = false;
				// Tiles that finish below the grid stay alive but are made invisible; SetSprite
				// turns the renderer back on.
				if(transform.position.y < 0) {
					GetComponent<SpriteRenderer>().enabled = false;
				}
			}
		}
	}

	/// <summary>
	/// Only stores the second leg. It runs when the leg set by SetMovement ends, so SetMovement
	/// must also be called.
	/// </summary>
	public void SetSecond(Vector3 startPos, Vector3 moveTo, float speed, bool playAnimation)
	{
		secondStart = startPos;
		secondMove = true;
		secondPos = moveTo;
		secondSpeed = speed;
		canAnimate = playAnimation;
	}

	/// <summary>
	/// The move starts at once from the current transform position; isMoving tells callers the tile
	/// is still in flight.
	/// </summary>
	public void SetMovement(Vector3 moveToPos, float speed, bool playAnimation)
	{
		canAnimate = playAnimation;
		
		_startPos = transform.position;
		_endPos = moveToPos;		
		startTime = Time.time;
		mySpeed = speed;
		distance = Vector3.Distance(_startPos, _endPos);
		canMove = true;
		isMoving = true;
	}

	public void SetSprite()
	{
		if (myAnimator == null) {
			if (!GetComponent<Animator> ()) {
				gameObject.AddComponent<Animator> ();
			}
			myAnimator = GetComponent<Animator> ();
		}
		// The Animator is turned off so a static sprite shows; only Opal and Survey turn it back
		// on.
		if (myAnimator.enabled) {
			myAnimator.enabled = false;
		}

		// Particles and the opal loop stop on every refresh; only the Plutonium and Opal cases
		// restart them.
		if(!name.Contains("MP") && plutoniumParticles.isPlaying) {
			plutoniumParticles.Stop();
		}
		// Stopped by name, which works only because OpalAnimation is always started by name.
		StopCoroutine("OpalAnimation");

		if (spriteManager == null) {
			spriteManager = GameObject.FindGameObjectWithTag("GameCamera").GetComponent<SpriteManager>();
		}
		Sprite newSprite = null;
		int xPos = (int)transform.position.x;
		int yPos = (int)transform.position.y;
		switch(tileType) {
		case TileType.Gold:
			// Single-player tiles under a miner case show the rough sprite even when Advanced. The
			// case is looked up at the tile's truncated position.
			if(upgradeType == UpgradeType.Regular || (!isMulti && gridController._minerCases[xPos, yPos] != null)) {
				newSprite = spriteManager.GetSprite("goldRough");
			}
			else if(upgradeType == UpgradeType.Advanced) {
				newSprite = spriteManager.GetSprite("goldSmooth");
			}
			break;
		case TileType.Silver:
			if(upgradeType == UpgradeType.Regular || (!isMulti && gridController._minerCases[xPos, yPos] != null)) {
				newSprite = spriteManager.GetSprite("silverRough");
			}
			else if(upgradeType == UpgradeType.Advanced) {
				newSprite = spriteManager.GetSprite("silverSmooth");
			}
			break;
		case TileType.Copper:
			if(upgradeType == UpgradeType.Regular || (!isMulti && gridController._minerCases[xPos, yPos] != null)) {
				newSprite = spriteManager.GetSprite("copperRough");
			}
			else if(upgradeType == UpgradeType.Advanced) {
				newSprite = spriteManager.GetSprite("copperSmooth");
			}
			break;
		case TileType.Diamond:
			if(upgradeType == UpgradeType.Regular || (!isMulti && gridController._minerCases[xPos, yPos] != null)) {
				newSprite = spriteManager.GetSprite("diamondRough");
			}
			else if(upgradeType == UpgradeType.Advanced) {
				newSprite = spriteManager.GetSprite("diamondSmooth");
			}
			break;
		case TileType.Sapphire:
			if(upgradeType == UpgradeType.Regular || (!isMulti && gridController._minerCases[xPos, yPos] != null)) {
				newSprite = spriteManager.GetSprite("sapphireRough");
			}
			else if(upgradeType == UpgradeType.Advanced) {
				newSprite = spriteManager.GetSprite("sapphireSmooth");
			}
			break;
		case TileType.Topaz:
			if(upgradeType == UpgradeType.Regular || (!isMulti && gridController._minerCases[xPos, yPos] != null)) {
				newSprite = spriteManager.GetSprite("topazRough");
			}
			else if(upgradeType == UpgradeType.Advanced) {
				newSprite = spriteManager.GetSprite("topazSmooth");
			}
			break;
		case TileType.Opal:
			newSprite = spriteManager.GetSprite("opal");
			myAnimator.runtimeAnimatorController = opalAnimation;
			myAnimator.enabled = true;
			StartCoroutine("OpalAnimation");
			break;
		// Random kinds get no sprite and lose any upgrade.
		case TileType.Random:
		case TileType.RandomOre:
		case TileType.RandomGem:
			newSprite = null;
			upgradeType = UpgradeType.Regular;
			break;
		case TileType.Dirt:
			newSprite = spriteManager.GetSprite("dirt");
			upgradeType = UpgradeType.Regular;
			break;
		case TileType.Coal:
			newSprite = spriteManager.GetSprite("coal");
			upgradeType = UpgradeType.Regular;
			break;
		case TileType.Survey:
			upgradeType = UpgradeType.Regular;
			newSprite = spriteManager.GetSprite("truck");
			myAnimator.runtimeAnimatorController = truckAnimation;
			myAnimator.enabled = true;
			Debug.Log("Setting truck");
			break;
		case TileType.TNT:
			upgradeType = UpgradeType.Regular;
			newSprite = spriteManager.GetSprite("tnt");
			break;
		case TileType.Plutonium:
			upgradeType = UpgradeType.Regular;
			newSprite = spriteManager.GetSprite("plutonium");
			EnableParticles();
			break;
		// Kinds without a case here, such as Iron, Miner and Invisible, end with a null sprite.
		default:
			break;
		}
		SpriteRenderer tileSprite = GetComponent<SpriteRenderer>();
		tileSprite.enabled = true;
		tileSprite.sprite = newSprite;
		// The renderer is enabled and given the shared material on every call, which undoes the
		// hiding done in Update.
		tileSprite.material = spriteManager.spriteMaterial;
		if(!tileSprite.enabled) {
			tileSprite.enabled = true;
		}
	}

	public void SetOpal()
	{
		tileType = TileType.Opal;
		SetSprite();
	}

	/// <summary>
	/// The three Random kinds are resolved in turn; a concrete kind is left unchanged.
	/// </summary>
	public void CheckRandom()
	{
		if(tileType == TileType.Random) {
			// Grab a random type that isnt Random
			tileType = (TileType)(UnityEngine.Random.Range(1, 7));
		}
		if(tileType == TileType.RandomGem) {
			PickRandom("gem");
		}
		if(tileType == TileType.RandomOre) {
			PickRandom("ore");
		}
	}

	/// <summary>
	/// Rolls repeatedly until the kind falls in the requested category, refreshes the sprite, and
	/// returns the kind as an int. Any other category string keeps the first roll.
	/// </summary>
	public int PickRandom(string type) {
		tileType = (TileType)(UnityEngine.Random.Range(1, 7));
		if(type == "gem") {
			// Rolls only reach 1 to 6, so this loop ends on Diamond, Sapphire or Topaz.
			while(tileType != TileType.Diamond &&
			      tileType != TileType.Opal &&
			      tileType != TileType.Sapphire &&
			      tileType != TileType.Topaz)
			{
				tileType = (TileType)(UnityEngine.Random.Range(1, 7));
			}
		}
		if(type == "ore") {
			// Likewise this ends on Gold, Silver or Copper.
			while(tileType != TileType.Gold &&
			      tileType != TileType.Silver &&
			      tileType != TileType.Copper &&
			      tileType != TileType.Iron)
			{
				tileType = (TileType)(UnityEngine.Random.Range(1, 7));
			}
		}
		SetSprite();
		return (int)tileType;
	}

	/// <summary>
	/// Upgrades a tile only once; an Advanced tile keeps its direction.
	/// </summary>
	public void PickRandomAdvance ()
	{
		if(upgradeType != UpgradeType.Advanced) {
			int randomVal = UnityEngine.Random.Range(0, 2);
			if(randomVal == 0) {
				advanceDirection = AdvanceDirection.Horizontal;
			}
			else {
				advanceDirection = AdvanceDirection.Vertical;
			}
			upgradeType = UpgradeType.Advanced;
			SetSprite();
		}
	}

	/// <summary>
	/// Picks a direction with even odds without changing the sprite.
	/// </summary>
	public void PickRandomDir()
	{
		int randomVal = UnityEngine.Random.Range(0, 2);
		if(randomVal == 0) {
			advanceDirection = AdvanceDirection.Horizontal;
		}
		else {
			advanceDirection = AdvanceDirection.Vertical;
		}
	}

	public void ToggleSprite()
	{
		int val = (int)tileType;
		val++;
		// Wraps past the last value. Example: RandomGem (17) becomes 18, which equals the 18
		// names, so the kind resets to Random (0).
		if(val == Enum.GetNames(typeof(TileType)).Length) {
			val = 0;
		}
		tileType = (TileType)val;
		SetSprite();
	}

	// Sets the tile to random
	public void Moved() {
		// CheckRandom already turns Random into a concrete kind.
		tileType = TileType.Random;
		CheckRandom();
		SetSprite();
	}

	public void EnableParticles()
	{
		if(!name.Contains ("MP")) {
			plutoniumParticles.Play();
		}
	}

	/// <summary>
	/// Waits 3 s, plays the opal clip, waits 0.5 s, returns to Wait, then restarts itself by name
	/// so that SetSprite's StopCoroutine can end the loop.
	/// </summary>
	IEnumerator OpalAnimation() {
		yield return new WaitForSeconds(3);
		myAnimator.Play("OpalAnimation");
		yield return new WaitForSeconds(.5f);
		myAnimator.Play("Wait");
		StartCoroutine("OpalAnimation");
	}

	public void ShowMinerLetter(MinerLetter letter) {
		tileType = TileType.Miner;
		Sprite newSprite = null;
		// Letters without a case here leave newSprite null.
		switch(letter) {
		case MinerLetter.M:
			newSprite = spriteManager.GetSprite("minerM");
			break;
		case MinerLetter.I:
			newSprite = spriteManager.GetSprite("minerI");
			break;
		case MinerLetter.N:
			newSprite = spriteManager.GetSprite("minerN");
			break;
		case MinerLetter.E:
			newSprite = spriteManager.GetSprite("minerE");
			break;
		case MinerLetter.R:
			newSprite = spriteManager.GetSprite("minerR");
			break;
		default:
			break;
		}
		GetComponent<SpriteRenderer>().sprite = newSprite;
	}

	public void SetAnimation(RuntimeAnimatorController newAnim) {
		// Forces the pTruck sprite and swaps the controller, but does not enable the Animator.
		GetComponent<SpriteRenderer>().sprite = spriteManager.GetSprite("pTruck");
		myAnimator.runtimeAnimatorController = newAnim;
		Debug.Log("Setting truck animation to " + newAnim.name);
		Debug.Log("My type is " + tileType);
	}
}
