/*
 * Loads the tile sprites from Resources once in Awake and hands them out by string key through
 * GetSprite; GetAnimation does the same for one animator controller. Lookups only read cached
 * fields. They return null if called before Awake has run, for a name with no case, or when
 * Resources.Load found no asset at the path. pTruck and plutoniumTruck are public fields set on
 * the component rather than loaded, so their lookups depend on that assignment.
 */
using UnityEngine;

public class SpriteManager : MonoBehaviour {
	private Sprite goldRough;
	private Sprite goldSmooth;
	private Sprite silverRough;
	private Sprite silverSmooth;
	private Sprite copperRough;
	private Sprite copperSmooth;
	private Sprite diamondRough;
	private Sprite diamondSmooth;
	private Sprite sapphireRough;
	private Sprite sapphireSmooth;
	private Sprite topazRough;
	private Sprite topazSmooth;
	private Sprite coal;
	private Sprite dirt;
	private Sprite tnt;
	private Sprite plutonium;
	private Sprite minerM;
	private Sprite minerI;
	private Sprite minerN;
	private Sprite minerE;
	private Sprite minerR;
	private Sprite truck;
	private Sprite opal;
	public Sprite pTruck;
	public Material spriteMaterial;
	public RuntimeAnimatorController plutoniumTruck;
	void Awake () {
		LoadSprites();
	
	}
	
	/// <summary>
	/// Paths are relative to a Resources folder. All but opal sit under Tiles, while opal is read
	/// from the Resources root as t_Opal. A missing asset leaves its field null instead of
	/// throwing.
	/// </summary>
	void LoadSprites () {
		goldRough = Resources.Load<Sprite>("Tiles/t_Gold_Rough");
		goldSmooth = Resources.Load<Sprite>("Tiles/t_Gold_Smooth");
		silverRough = Resources.Load<Sprite>("Tiles/t_Silver_Rough");
		silverSmooth = Resources.Load<Sprite>("Tiles/t_Silver_Smooth");
		copperRough = Resources.Load<Sprite>("Tiles/t_Copper_Rough");
		copperSmooth = Resources.Load<Sprite>("Tiles/t_Copper_Smooth");
		diamondRough = Resources.Load<Sprite>("Tiles/t_Diamond_Rough");
		diamondSmooth = Resources.Load<Sprite>("Tiles/t_Diamond_Smooth");
		sapphireRough = Resources.Load<Sprite>("Tiles/t_Sapphire_Rough");
		sapphireSmooth = Resources.Load<Sprite>("Tiles/t_Sapphire_Smooth");
		topazRough = Resources.Load<Sprite>("Tiles/t_Topaz_Rough");
		topazSmooth = Resources.Load<Sprite>("Tiles/t_Topaz_Smooth");
		dirt = Resources.Load<Sprite>("Tiles/t_dirt");
		coal = Resources.Load<Sprite>("Tiles/t_coal");
		tnt = Resources.Load<Sprite>("Tiles/t_tnt");
		plutonium = Resources.Load<Sprite>("Tiles/t_plutonium");
		minerM = Resources.Load<Sprite>("Tiles/t_Hazard_M");
		minerI = Resources.Load<Sprite>("Tiles/t_Hazard_I");
		minerN = Resources.Load<Sprite>("Tiles/t_Hazard_N");
		minerE = Resources.Load<Sprite>("Tiles/t_Hazard_E");
		minerR = Resources.Load<Sprite>("Tiles/t_Hazard_R");
		truck = Resources.Load<Sprite>("Tiles/t_truck");
		opal = Resources.Load<Sprite>("t_Opal");

	}

	/// <summary>
	/// Only "plutoniumTruck" is recognised; any other name, including null, falls through the
	/// switch and returns null.
	/// </summary>
	public RuntimeAnimatorController GetAnimation (string animName){
		RuntimeAnimatorController returnAnim = null;
		switch (animName)
		{		
			case "plutoniumTruck":
				returnAnim = plutoniumTruck;
				break;
		}
		return returnAnim;
	}

	/// <summary>
	/// Keys are case-sensitive and differ from the asset paths. For example, "goldRough" gives the
	/// sprite from Tiles/t_Gold_Rough and "minerM" the one from Tiles/t_Hazard_M. A null or unknown
	/// name matches no case and yields null, so callers should check the result before assigning
	/// it.
	/// </summary>
	public Sprite GetSprite (string spriteName) {
		Sprite returnSprite = null;
		
		switch (spriteName)
		{
			case "goldRough":
				returnSprite = goldRough;
				break;
			case "goldSmooth":
				returnSprite = goldSmooth;
				break;
			case "silverRough":
				returnSprite = silverRough;
				break;
			case "silverSmooth":
				returnSprite = silverSmooth;
				break;
			case "copperRough":
				returnSprite = copperRough;
				break;
			case "copperSmooth":
				returnSprite = copperSmooth;
				break;
			case "diamondRough":
				returnSprite = diamondRough;
				break;
			case "diamondSmooth":
				returnSprite = diamondSmooth;
				break;
			case "sapphireRough":
				returnSprite = sapphireRough;
				break;
			case "sapphireSmooth":
				returnSprite = sapphireSmooth;
				break;
			case "topazRough":
				returnSprite = topazRough;
				break;
			case "topazSmooth":
				returnSprite = topazSmooth;
				break;
			case "coal":
				returnSprite = coal;
				break;
			case "dirt":
				returnSprite = dirt;
				break;
			case "tnt":
				returnSprite = tnt;
				break;
			case "plutonium":
				returnSprite = plutonium;
				break;
			case "minerM":
				returnSprite = minerM;
				break;
			case "minerI":
				returnSprite = minerI;
				break;
			case "minerN":
				returnSprite = minerN;
				break;
			case "minerE":
				returnSprite = minerE;
				break;
			case "minerR":
				returnSprite = minerR;
				break;
			case "truck":
				returnSprite = truck;
				break;
			// Unlike the other keys, this returns the public field, which LoadSprites never sets.
			case "pTruck":
				returnSprite = pTruck;
				break;
			case "opal":
				returnSprite = opal;
				break;
		}
		return returnSprite;
	}

}
