/*
 * Runs the menu screens placed under the "Anchor - Center" child: one current menu and at most one
 * secondary menu over it, each created from a prefab and renamed to the requested menu name so
 * later branches can test that name. Menu components call ShowMenu to tween their dropdown in, and
 * HideMenu or HideMenuGotoLevelSelect to tween it out, wait about a second of real time, then swap
 * or open menus by name. SwapMenu records the menu being left so that closing Marketplace,
 * Challenges or Tutorial can return to it. OrientationChanged runs from Awake and on each
 * PlayerData orientation event while enabled; it moves the anchor and cameras and swaps in-game
 * "UI" screens to the variant for the current orientation and mode.
 */
using UnityEngine;
using System.Collections;

public class MenuManager : MonoBehaviour {

	//Variables
	//prefabs
	public GameObject mainMenuBackground;
	/// <summary>
	/// Set in Start and replaced by SwapMenu; its name decides the branches taken in HideMenu and
	/// OrientationChanged.
	/// </summary>
	public GameObject currentMenu;
	/// <summary>
	/// Overlay opened over the current menu by OpenSecondaryMenu, such as Level Info, Challenges or
	/// Marketplace over Level Select; SwapMenu destroys it together with the current menu.
	/// </summary>
	public GameObject secondaryMenu;
	public GameObject levelSelect;
	[HideInInspector]
	public GameObject anchorCenter;

	//others
	public string previousMenu;
	public string previousSecondaryMenu;
	AudioManager audioManager;
	PlayerData playerData;



	//Awake
	void OnEnable()
	{
		// Removing the handler in OnDisable stops the static event from calling into a disabled or
		// destroyed manager.
		PlayerData.OnOrientationChange += OrientationChanged;
	}
	void OnDisable()
	{
		PlayerData.OnOrientationChange -= OrientationChanged;
	}
	void Awake()
	{
		audioManager = GameObject.FindGameObjectWithTag("AudioManager").GetComponent<AudioManager>();
		playerData = GameObject.FindGameObjectWithTag("GameManager").GetComponent<PlayerData>();
		anchorCenter = transform.FindChild("Anchor - Center").gameObject;
		// currentMenu may still be unset here, which the null checks in OrientationChanged allow
		// for; in that case only the cameras are set.
		OrientationChanged();
	}
	void Start()
	{
		// Start runs after every Awake in the scene, so the menu already placed as the anchor's
		// first child becomes the current one.
		currentMenu = anchorCenter.transform.GetChild(0).gameObject;
	}



	//Functions
	public void ShowMenu(Transform gears, Transform dropdown, Transform closeIcon, float dropdownPosY, bool bShowClose)
	{
		audioManager.PlaySFX(3, false, 6);
		// The dropdown goes to the caller's world y with a bounce, and the close icon rises to
		// local y 100; every tween ignores time scale, so menus still move while the game is
		// paused.
		iTween.MoveTo(dropdown.gameObject, iTween.Hash("y", dropdownPosY, "time",1f, "easetype", iTween.EaseType.easeOutBounce, "onupdatetarget", dropdown.gameObject, "ignoretimescale",true));
		if(bShowClose)
			iTween.MoveTo(closeIcon.gameObject, iTween.Hash("y", 100, "time",1f, "islocal",true, "easetype", iTween.EaseType.easeOutExpo, "onupdatetarget", closeIcon.gameObject, "ignoretimescale",true));

		foreach(Transform gear in gears)
		{
			if(gear.name == "Header Gear")
				gear.GetComponent<Menu_GearRotation>().RotateGear(true);
			if(gear.name == "Close Gear" && bShowClose)
				gear.GetComponent<Menu_GearRotation>().RotateGear(false);
		}
	}
	public void ShowMainMenuBackground(bool result)
	{
		mainMenuBackground.SetActive(result);
	}

	/// <summary>
	/// Reverses ShowMenu: the dropdown tweens to a local hidden y, the close icon drops to local y
	/// 35 and the header gear turns back, then the menu change below runs after the wait.
	/// </summary>
	public IEnumerator HideMenu(Transform gears, Transform dropdown, Transform closeIcon, float dropdownPosY, bool bShowClose, bool bSwapMenu, string menu)
	{
		audioManager.PlaySFX(4, false, 6);
		iTween.MoveTo(dropdown.gameObject, iTween.Hash("y", dropdownPosY,"islocal",true, "time",1f, "easetype", iTween.EaseType.easeOutExpo, "onupdatetarget", dropdown.gameObject, "ignoretimescale",true));
		if(bShowClose)
			iTween.MoveTo(closeIcon.gameObject, iTween.Hash("y", 35, "time",1f, "islocal",true,"easetype", iTween.EaseType.easeOutExpo, "onupdatetarget", closeIcon.gameObject, "ignoretimescale",true));

		foreach(Transform gear in gears)
		{
			if(gear.name == "Header Gear")
				gear.GetComponent<Menu_GearRotation>().RotateGear(false);
			if(gear.name == "Close Gear" && bShowClose)
				gear.GetComponent<Menu_GearRotation>().RotateGear(false);
		}
		// Slightly longer than the tween time so the dropdown is fully hidden before it is
		// removed; on real time, as the tweens, so that a paused game still closes its menu.
		float hideEnd = Time.realtimeSinceStartup + 1.1f;
		while(Time.realtimeSinceStartup < hideEnd)
			yield return null;

		if(bSwapMenu)
		{
			// Outside Level Select: from Marketplace or Challenges, asking for the other one opens
			// it and any other request returns to previousMenu; Tutorial always returns to
			// previousMenu; any other menu swaps to the requested one.
			if(currentMenu.name != "Level Select")
			{
				if(currentMenu.name == "Marketplace")
				{
					if(menu == "Challenges")
						StartCoroutine("SwapMenu", menu);
					else
						StartCoroutine("SwapMenu", previousMenu);
				}
				else if(currentMenu.name == "Challenges")
				{
					if(menu == "Marketplace")
						StartCoroutine("SwapMenu", menu);
					else
						StartCoroutine("SwapMenu", previousMenu);
				}
				else if(currentMenu.name == "Tutorial")
				{
					StartCoroutine("SwapMenu",previousMenu);
				}
				else
				{
					StartCoroutine("SwapMenu", menu);
				}
			}
			else
			{
				if(currentMenu.name == "Tutorial")
				{
					StartCoroutine("SwapMenu", previousMenu);
				}
				else if(secondaryMenu != null && (secondaryMenu.name == "Challenges" || secondaryMenu.name == "Marketplace"))
				{
					// With Challenges or Marketplace open over Level Select, asking for the other
					// one replaces the overlay; any other request closes it and brings the level
					// icons back.
					if(currentMenu.name == "Level Select")
					{
						if(menu == "Challenges" && secondaryMenu.name == "Marketplace" || menu == "Marketplace" && secondaryMenu.name == "Challenges")
						{
							Destroy(secondaryMenu);
							OpenSecondaryMenu(menu);
						}
						else
						{
							currentMenu.GetComponent<Menu_LevelSelect>().ShowIcons();
							Destroy(secondaryMenu);
						}
					}
				}
				else if(secondaryMenu != null && secondaryMenu.name == "Level Info" && currentMenu.name == "Level Select" && !menu.Contains("UI"))
				{
					// A Level Info overlay is replaced by the requested overlay, while a name
					// containing "UI" marks an in-game screen and swaps the whole menu instead.
					Destroy(secondaryMenu);
					OpenSecondaryMenu(menu);
				}
				else if(secondaryMenu != null && secondaryMenu.name == "Level Info" && currentMenu.name == "Level Select" && menu.Contains("UI"))
				{
					StartCoroutine(SwapMenu(menu));
				}
				else if(secondaryMenu == null && currentMenu.name == "Level Select")
				{
					// With nothing open over Level Select, the requested menu opens as an overlay
					// and the level icons are hidden.
					OpenSecondaryMenu(menu);
					currentMenu.GetComponent<Menu_LevelSelect>().HideIcons();
				}
			}
		}
		else
		{
			// Without a swap, only the overlay is removed and the current menu stays.
			Destroy(secondaryMenu);
		}
	}
	public void HideMenuGotoLevelSelect(Transform gears, Transform dropdown, Transform closeIcon, float dropdownPosY, bool bShowClose, bool levelRetry)
	{
		// Wrapper so a caller that cannot start a coroutine itself, such as a button handler, can
		// run the hide-then-swap sequence.
		StartCoroutine(HideMenuGotoLevelSelectCR(gears, dropdown, closeIcon, dropdownPosY, bShowClose, levelRetry));
	}
	public IEnumerator HideMenuGotoLevelSelectCR(Transform gears, Transform dropdown, Transform closeIcon, float dropdownPosY, bool bShowClose, bool levelRetry)
	{
		audioManager.PlaySFX(4, false, 6);
		iTween.MoveTo(dropdown.gameObject, iTween.Hash("y", dropdownPosY, "islocal",true, "time",1f, "easetype", iTween.EaseType.easeOutExpo, "onupdatetarget", dropdown.gameObject, "ignoretimescale",true));
		if(bShowClose)
			iTween.MoveTo(closeIcon.gameObject, iTween.Hash("y", 35, "time",1f, "islocal",true,"easetype", iTween.EaseType.easeOutExpo, "onupdatetarget", closeIcon.gameObject, "ignoretimescale",true));

		foreach(Transform gear in gears)
		{
			if(gear.name == "Header Gear")
				gear.GetComponent<Menu_GearRotation>().RotateGear(false);
			if(gear.name == "Close Gear" && bShowClose)
				gear.GetComponent<Menu_GearRotation>().RotateGear(false);
		}
		float hideEnd = Time.realtimeSinceStartup + 1.1f;
		while(Time.realtimeSinceStartup < hideEnd)
			yield return null;

		// These static flags are set before SwapMenu instantiates the new Level Select, so they
		// are already in place when its components start.
		Menu_LevelSelect.autoOpenInfo = true;
		Menu_LevelSelect.autoOpenInfoLevelReset = levelRetry;
		StartCoroutine(SwapMenu("Level Select"));
	}
	public IEnumerator SwapMenu(string menuName)
	{
		// previousMenu is only overwritten when leaving a menu that is not one of these three.
		if(currentMenu.name == "Challenges" || currentMenu.name == "Marketplace" || currentMenu.name == "Challenge Friend")
		{
			//do nothing
		}
		else
		{
			previousMenu = currentMenu.name;
		}

		GameObject temp;
		if(menuName == "Level Select")
		{
			// Level Select comes from the levelSelect field; any other name must match a prefab
			// under a Resources "Menus" folder.
			temp = Instantiate(levelSelect) as GameObject;
		}
		else
		{
			temp = Instantiate(Resources.Load("Menus/" + menuName)) as GameObject;
		}
		// The new menu stays inactive until the swap, sits at the anchor with unit scale and zero
		// offset, and takes the exact requested name, which later name checks compare against.
		temp.SetActive(false);
		temp.transform.parent = anchorCenter.transform;
		temp.transform.localScale = new Vector3(1,1,1);
		temp.transform.localPosition = new Vector3(0,0,0);
		temp.name = menuName;
		yield return new WaitForEndOfFrame();

		// Destroy takes effect at the end of the frame, so the steps below run even when this
		// coroutine was started from the current menu's own component.
		Destroy(currentMenu);
		Destroy(secondaryMenu);
		currentMenu = temp;
		currentMenu.SetActive(true);

		//audio
		if(menuName == "Level Select")
			audioManager.PlayMusic(1);

		if(menuName == "Main Menu")
			audioManager.PlayMusic(0);
	}
	public void OpenSecondaryMenu(string menuName)
	{
		// Hides the level icons so they do not show through the overlay.
		if(currentMenu.name == "Level Select")
		{
			currentMenu.GetComponent<Menu_LevelSelect>().HideIcons();
		}

		StartCoroutine("OpenSecondaryMenuCR", menuName);
	}
	public IEnumerator OpenSecondaryMenuCR(string menuName)
	{

		GameObject temp = Instantiate(Resources.Load("Menus/" + menuName)) as GameObject;
		temp.SetActive(false);
		temp.transform.parent = anchorCenter.transform;
		temp.transform.localScale = new Vector3(1,1,1);
		temp.transform.localPosition = new Vector3(0,0,0);
		temp.name = menuName;
		yield return new WaitForEndOfFrame();

		// secondaryMenu is assigned only after the wait, so until then HideMenu still sees the
		// previous value.
		secondaryMenu = temp;
		secondaryMenu.SetActive(true);
	}
	public void OrientationChanged()
	{
		Debug.Log("////Game Manager screen orientation change has been triggered!////");

		GameObject cam = GameObject.FindWithTag("GameCamera");
		// In portrait, menus without "UI" in their name lift the anchor to y 400 and the game
		// camera's orthographic size becomes 8.5; multiplayer also places both cameras for
		// portrait.
		if(playerData.isPortrait)
		{
			if(currentMenu != null && !currentMenu.name.Contains("UI"))
			{
				anchorCenter.transform.localPosition = new Vector3(0, 400, 0);
			}
			GameObject.FindWithTag("GameCamera").GetComponent<Camera>().orthographicSize = 8.5f;
			if(GameObject.FindWithTag("GameManager").GetComponent<GameManager>().isMultiplayer)
			{
				cam.transform.position = new Vector3(4, 5.6f,-10);
				cam.GetComponent<CameraShake>().UpdatePosition();
				Camera camMP = GameObject.FindWithTag("mpCamera").GetComponent<Camera>();
				camMP.transform.position = new Vector3(994.5f, -16.6f, -10f);
				camMP.orthographicSize = 25.7f;

				if(currentMenu != null && currentMenu.name.Contains("UI") && currentMenu.name != "UI MP Portrait")
				{
					StartCoroutine(SwapMenu("UI MP Portrait"));
				}
			}
			else
			{
				cam.transform.position = new Vector3(4, 4,-10);
				cam.GetComponent<CameraShake>().UpdatePosition();
				// For example, turning a single-player game to portrait while "UI SP Landscape" is
				// current: the name contains "UI" and differs from "UI SP Portrait", so that
				// screen is swapped in.
				if(currentMenu != null && currentMenu.name.Contains("UI") && currentMenu.name != "UI SP Portrait")
				{
					StartCoroutine(SwapMenu("UI SP Portrait"));
				}
			}
		}
		// In landscape the anchor goes to y 350 and the game camera size to 6.5, with the matching
		// "UI ... Landscape" screen swapped in.
		if(!playerData.isPortrait)
		{
			if(currentMenu != null && !currentMenu.name.Contains ("UI"))
			{
				anchorCenter.transform.localPosition = new Vector3(0, 350, 0);
			}
			if(GameObject.FindWithTag("GameManager").GetComponent<GameManager>().isMultiplayer)
			{
				Camera camMP = GameObject.FindWithTag("mpCamera").GetComponent<Camera>();
				camMP.transform.position = new Vector3(1020.96f, 8.3f, -10);
				camMP.orthographicSize = 16.7f;
				cam.transform.position = new Vector3(4,4,-10);
				cam.GetComponent<CameraShake>().UpdatePosition();
				cam.GetComponent<Camera>().orthographicSize = 6.5f;

				if(currentMenu != null && currentMenu.name.Contains ("UI") && currentMenu.name != "UI MP Landscape")
				{
					StartCoroutine(SwapMenu("UI MP Landscape"));
				}
			}
			else
			{
				GameObject.FindWithTag("GameCamera").GetComponent<Camera>().orthographicSize = 6.5f;
				if(currentMenu != null && currentMenu.name.Contains ("UI") && currentMenu.name != "UI SP Landscape")
				{
					StartCoroutine(SwapMenu("UI SP Landscape"));
				}
			}
		}
	}
}
