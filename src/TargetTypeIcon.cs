/*
 * Shows the icon for a level's target tile on the UITexture of the same GameObject. SetTile reads
 * targetTileType and either sets one fixed texture or, for Advanced, Ore and Gem, starts a
 * coroutine that keeps cycling through an array of textures. SetBlocking cycles the blocking
 * textures the same way. Awake must cache the UITexture before any of these run.
 */
using UnityEngine;
using System.Collections;

public class TargetTypeIcon : MonoBehaviour {

	public Texture opalTexture;

	public Texture plutoniumTexture;

	public Texture copperTexture;

	public Texture diamondTexture;

	public Texture goldTexture;

	public Texture silverTexture;

	public Texture sapphireTexture;

	public Texture topazTexture;

	public Texture tntTexture;

	public Texture surveyTexture;

	public Texture[] blockingTextures;

	public Texture[] advancedTextures;

	public Texture[] oreTextures;

	public Texture[] gemTextures;

	[HideInInspector]
	public LevelData.TargetTile targetTileType;

	public GameObject shinyParticle;

	private UITexture uiTexture;

	private void Awake()
	{
		uiTexture = GetComponent<UITexture>();
	}

	public void SetDrop()
	{
		// Drop targets reuse opalTexture.
		uiTexture.mainTexture = opalTexture;
	}

	public void SetBlocking()
	{
		StartCoroutine(SetBlockingCR());
	}

	/// <summary>
	/// Shows each texture for 1.5 seconds, then starts a fresh copy of itself so the cycle repeats
	/// while the object stays active. For example, three textures repeat every 4.5 seconds.
	/// </summary>
	public IEnumerator SetBlockingCR()
	{
		int i = 0;
		
		while (i < blockingTextures.Length)		
		{
			uiTexture.mainTexture = blockingTextures[i];
			yield return new WaitForSeconds(1.5f);
			i += 1;
		}
		
		StartCoroutine(SetBlockingCR());
	}

	/// <summary>
	/// Same endless loop as SetBlockingCR, over advancedTextures.
	/// </summary>
	IEnumerator SetAdvanced()
	{
		int i = 0;

		while (i < advancedTextures.Length)
		{
				uiTexture.mainTexture = advancedTextures[i];
				yield return new WaitForSeconds(1.5f);
				i+= 1;
		}

		StartCoroutine(SetAdvanced());
	}

	IEnumerator SetOre()
	{
		int i = 0;
		
		while (i < oreTextures.Length)
		{
			uiTexture.mainTexture = oreTextures[i];
			yield return new WaitForSeconds(1.5f);
			i+= 1;
		}
		
		StartCoroutine(SetOre());
	}

	IEnumerator SetGem()
	{
		int i = 0;
		
		while (i < gemTextures.Length)
		{
			uiTexture.mainTexture = gemTextures[i];
			yield return new WaitForSeconds(1.5f);
			i+= 1;
		}
		
		StartCoroutine(SetGem());
	}



	public void SetTile()
	{
		// A tile type with no case here leaves the current texture unchanged.
		switch (targetTileType) {

		case LevelData.TargetTile.Advanced:
				StartCoroutine(SetAdvanced());
				// Only the Advanced type also turns on the particle effect.
				shinyParticle.SetActive(true);
			break;

		case LevelData.TargetTile.Copper:
				uiTexture.mainTexture = copperTexture;
			break;

		case LevelData.TargetTile.Diamond:
				uiTexture.mainTexture = diamondTexture;
			break;

		case LevelData.TargetTile.Gem:
				StartCoroutine(SetGem());
			break;

		case LevelData.TargetTile.Gold:
				uiTexture.mainTexture = goldTexture;
			break;

		case LevelData.TargetTile.Ore:
				StartCoroutine(SetOre());
			break;

		case LevelData.TargetTile.Sapphire:
				uiTexture.mainTexture = sapphireTexture;
			break;

		case LevelData.TargetTile.Silver:
				uiTexture.mainTexture = silverTexture;
			break;

		case LevelData.TargetTile.Survey:
				uiTexture.mainTexture = surveyTexture;
			break;

		case LevelData.TargetTile.TNT:
				uiTexture.mainTexture = tntTexture;
			break;

		case LevelData.TargetTile.Topaz:
				uiTexture.mainTexture = topazTexture;
			break;

		case LevelData.TargetTile.Plutonium:
			uiTexture.mainTexture = plutoniumTexture;
			break;
		}

	}
}
