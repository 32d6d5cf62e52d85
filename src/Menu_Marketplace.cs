/*
 * Runs the in-game shop menu with three tabbed screens (lives, boosts, coins) whose pack entries
 * are built at runtime from NGUI prefabs. A tab click animates the tabs and starts the ShowScreen
 * coroutine, which fills the chosen grid once and waits for MyIAP where store data is needed.
 * UICenterOnChild centering calls ChildCentered, which records the centered pack and enables the
 * purchase button. Purchase then spends coins locally, or hands real-money packs to MyIAP, whose
 * static purchased and error events reopen the last tab or show the error screen. SetupDailyDeals
 * picks one daily pack per category and keeps it in PlayerPrefs.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Expects objects tagged AudioManager, MenuManager and GameManager in the scene, and child objects
/// named Gears, Close and Dropdown Selections/Container under this object; Start stops with an
/// exception if any is missing.
/// </summary>
public class Menu_Marketplace : MonoBehaviour
{
	public bool bShowClose;
	/// <summary>
	/// Local Y the dropdown container is moved to when hidden; Start places it there at once, and
	/// HideMenu passes it as the target height.
	/// </summary>
	public float dropdownHidePosY;

	/// <summary>
	/// Daily deals priced in coins, set in the inspector; SetupDailyDeals draws from them, and
	/// ShowScreen matches their ID against the drawn deal ID to build the daily pack.
	/// </summary>
	public LocalDailyPacks[] localDailyPacks;

	public GameObject tabs;
	public GameObject loadingScreen;
	public GameObject errorScreen;

	public GameObject defaultTab;

	public GameObject screenLives;
	public GameObject screenBoosts;
	public GameObject screenCoins;

	public UIButton purchaseButton;
	/// <summary>
	/// Pack last reported centered by ChildCentered; Purchase reads its name, cost label and
	/// packServerID child.
	/// </summary>
	public GameObject itemSelected;
	public UILabel purchaseLabel;

	public UILabel currentCoins;
	public UILabel currentLives;

	/// <summary>
	/// Prebuilt entry in the lives grid for the store-bought infinite lives pack; its packServerID
	/// child's first child is named with the store ID to look up in MyIAP.
	/// </summary>
	public GameObject infiniteLivesPack;

	MenuManager menuManager;
	PlayerData playerData;
	AudioManager audioManager;

	MyIAP myIap;

	UICenterOnChild centerOnChildBoost;
	UICenterOnChild centerOnChildCoins;
	UICenterOnChild centerOnChildLives;
	Transform gears;
	Transform dropdown;
	Transform closeIcon;
	/// <summary>
	/// World-space Y of the dropdown taken before Start moves it, passed to MenuManager.ShowMenu as
	/// the shown position.
	/// </summary>
	float dropdownPosY;

	/// <summary>
	/// Handle of the running ShowScreen, so a new tab click can stop a half-built screen before
	/// starting another.
	/// </summary>
	Coroutine showScreenCoroutine;

	/// <summary>
	/// Tab to reopen after a store purchase succeeds; set by Purchase just before handing a pack to
	/// MyIAP.
	/// </summary>
	GameObject lastScreen;

	public GameObject centerSelectIn;
	public GameObject centerSelectOut;

	/// <summary>
	/// These flags make each grid's packs be instantiated only once per menu instance; later visits
	/// only reorder and re-center the existing children.
	/// </summary>
	bool alreadyLoadedCoins;
	bool alreadyLoadedLives;
	bool alreadyLoadedBoosts;

	/// <summary>
	/// Once set, Update rewrites the infinite pack's cost label every frame from MyIAP's pack at
	/// infinitePackIndex.
	/// </summary>
	bool updateInfiniteLabel;
	int infinitePackIndex;

	/// <summary>
	/// MyIAP's events are static, so the handlers are removed in OnDisable to stop callbacks
	/// reaching a disabled or destroyed menu.
	/// </summary>
	void OnEnable()
	{
		MyIAP.OnIAPPurchased += PackPurchased;
		MyIAP.OnIAPError += PackPurchasedFailed;
	}

	void OnDisable()
	{
		MyIAP.OnIAPPurchased -= PackPurchased;
		MyIAP.OnIAPError -= PackPurchasedFailed;
	}

	void Update()
	{
		// Keeps the outer center-select object on top of the inner one every frame, because
		// ShowCenterSelectPanel and HideMenu swap which of the two is visible.
		centerSelectOut.transform.position = centerSelectIn.transform.position;

		if (updateInfiniteLabel)
		{
			infiniteLivesPack.transform.FindChild("Cost").FindChild("Label").GetComponent<UILabel>().text = myIap.packs[infinitePackIndex]._cost;
		}
	}

	/// <summary>
	/// Order matters: references and onCenter callbacks must be set before TabClick(defaultTab)
	/// starts ShowScreen, which uses all of them.
	/// </summary>
	void Start()
	{
		audioManager = GameObject.FindGameObjectWithTag("AudioManager").GetComponent<AudioManager>();

		menuManager = GameObject.FindGameObjectWithTag("MenuManager").GetComponent<MenuManager>();

		playerData = GameObject.FindGameObjectWithTag("GameManager").GetComponent<PlayerData>();

		myIap = GameObject.FindGameObjectWithTag("GameManager").GetComponent<MyIAP>();

		centerOnChildBoost = screenBoosts.GetComponent<UICenterOnChild>();
		centerOnChildCoins = screenCoins.GetComponent<UICenterOnChild>();
		centerOnChildLives = screenLives.GetComponent<UICenterOnChild>();

		centerOnChildBoost.onCenter = ChildCentered;
		centerOnChildCoins.onCenter = ChildCentered;
		centerOnChildLives.onCenter = ChildCentered;

		gears = transform.FindChild("Gears");
		closeIcon = transform.FindChild("Close");
		// The resting height is recorded before the container is moved to the hidden height;
		// reading it afterwards would hand ShowMenu the hidden position.
		dropdown = transform.FindChild("Dropdown Selections").FindChild("Container").transform;
		dropdownPosY = dropdown.position.y;
		dropdown.localPosition = new Vector3(0f, dropdownHidePosY, 0f);

		// Nothing is selected yet, so purchasing stays off until ChildCentered reports a pack.
		purchaseButton.isEnabled = false;

		UpdateCurrentCoinsLives();
		ShowMenu();

		StartCoroutine(ShowCenterSelectPanel());

		TabClick(defaultTab);
	}

	/// <summary>
	/// After a one-second delay, swaps the inner center-select object for the outer one; HideMenu
	/// swaps them back.
	/// </summary>
	IEnumerator ShowCenterSelectPanel()
	{
		yield return new WaitForSeconds(1f);
		centerSelectOut.SetActive(true);
		centerSelectIn.SetActive(false);
	}

	void EnableTabs()
	{
		foreach (Transform tab in tabs.transform)
		{
			tab.FindChild("Button").GetComponent<UIButton>().isEnabled = true;
		}
	}

	void DisableTabs()
	{
		foreach (Transform tab in tabs.transform)
		{
			tab.FindChild("Button").GetComponent<UIButton>().isEnabled = false;
		}
	}

	/// <summary>
	/// Tab objects must share names with the branches in ShowScreen ("Boosts", "Coins", "Lives"),
	/// since the clicked tab's name picks the screen to show.
	/// </summary>
	public void TabClick(GameObject tab)
	{
		if (showScreenCoroutine != null)
			StopCoroutine(showScreenCoroutine);

		// Re-enables the button component on every tab first, so the tab that was selected before
		// becomes clickable again.
		foreach (Transform _tab in tabs.transform)
		{
			_tab.FindChild("Button").GetComponent<UIButton>().enabled = true;
		}

		foreach (Transform _tab in tabs.transform)
		{
			// Every tab except the clicked one slides to local Y 30 over half a second; the
			// clicked one goes to 40 below, so it stands out.
			if (_tab.name != tab.name)
			{
				iTween.MoveTo
				(
					_tab.gameObject,
					iTween.Hash
					(
						"y", 					30,
						"time", 				0.5f,
						"easetype",				iTween.EaseType.easeInOutQuad,
						"onupdatetarget", 		_tab.gameObject,
						"islocal", 				true
					)
				);
			}
		}

		// Disables the chosen tab's button component so clicking the open tab again does nothing.
		tab.transform.FindChild("Button").GetComponent<UIButton>().enabled = false;

		iTween.MoveTo
		(
			tab,
			iTween.Hash
			(
				"y", 					40,
				"time", 				0.5f,
				"easetype",				iTween.EaseType.easeInOutQuad,
				"onupdatetarget", 		tab,
				"islocal", 				true
			)
		);

		// The handle is kept so that the StopCoroutine above can stop it.
		showScreenCoroutine = StartCoroutine("ShowScreen", tab);
	}

	/// <summary>
	/// Hides all screens first, so a stopped earlier call or an error cannot leave two screens
	/// showing. A tab whose name matches no branch leaves every screen hidden.
	/// </summary>
	IEnumerator ShowScreen(GameObject tab)
	{
		loadingScreen.SetActive(false);
		errorScreen.SetActive(false);

		screenLives.SetActive(false);
		screenBoosts.SetActive(false);
		screenCoins.SetActive(false);

		if (tab.transform.name == "Boosts")
		{
			// Runs on every visit to the Boosts tab, so the day stamp is refreshed each time even
			// when the pack is already built.
			int boostsDailyID = SetupDailyDeals(LocalDailyPacks.RewardType.Shovel);

			if (!alreadyLoadedBoosts)
			{
				//	ADD BOOST DAILY DEALS SO THEY DISPLAY FIRST
				for (int i = 0; i < localDailyPacks.Length; i++)
				{
					// A returned ID of 0, or one matching no local pack, adds no daily boost pack.
					if (boostsDailyID == localDailyPacks[i].ID)
					{
						Transform tempPack = NGUITools.AddChild(screenBoosts, Resources.Load("Menus/Pack Daily Boost Template") as GameObject).transform;

						tempPack.name = localDailyPacks[i].packTitle;

						tempPack.FindChild("Amount").FindChild("Label").GetComponent<UILabel>().text = "+" + localDailyPacks[i].rewardAmount.ToString();
						tempPack.FindChild("Cost").GetChild(0).GetComponent<UILabel>().text = localDailyPacks[i].cost + " COINS";
						tempPack.FindChild("packServerID").GetChild(0).name = localDailyPacks[i].ID.ToString();

						if (localDailyPacks[i].rewardType == LocalDailyPacks.RewardType.HardHat)
						{
							tempPack.FindChild("Amount").GetComponent<UISprite>().spriteName = "t_Boost_Hardhat";
						}

						if (localDailyPacks[i].rewardType == LocalDailyPacks.RewardType.Pickaxe)
						{
							tempPack.FindChild("Amount").GetComponent<UISprite>().spriteName = "t_Boost_Pick";
						}

						if (localDailyPacks[i].rewardType == LocalDailyPacks.RewardType.Shovel)
						{
							tempPack.FindChild("Amount").GetComponent<UISprite>().spriteName = "t_Boost_Shovel";
						}

						if (localDailyPacks[i].rewardType == LocalDailyPacks.RewardType.Sluice)
						{
							tempPack.FindChild("Amount").GetComponent<UISprite>().spriteName = "t_Boost_Sluice";
						}

						if (localDailyPacks[i].rewardType == LocalDailyPacks.RewardType.TNT)
						{
							tempPack.FindChild("Amount").GetComponent<UISprite>().spriteName = "t_Boost_Dymanite";
						}

						// Placed first, then Header is moved in front of it below, so the daily
						// pack ends up at index 1, the child centered first.
						tempPack.SetSiblingIndex(0);
						 
						break;
					}
				}

				alreadyLoadedBoosts = true;
			}

			screenBoosts.transform.FindChild("Header").SetAsFirstSibling();

			// UIGrid positions its children later, so the coroutine waits one frame before
			// centering; centering before the reposition would use stale positions.
			screenBoosts.GetComponent<UIGrid>().repositionNow = true;

			yield return null;

			UpdateBoostData();

			// Index 0 is Header, so index 1 is the first real pack.
			centerOnChildBoost.CenterOn(screenBoosts.transform.GetChild(1));

			loadingScreen.SetActive(false);

			yield return null;

			screenBoosts.SetActive(true);
		}
		else if (tab.transform.name == "Coins")
		{
			loadingScreen.SetActive(true);

			// Polls once per frame with no time limit; the loading screen stays up until MyIAP
			// reports the store loaded, whether or not it loaded successfully.
			while (!myIap.IsStoreLoaded())
			{
				yield return null;
			}

			if (myIap.StoreLoadedSuccessfully())
			{
				if(!alreadyLoadedCoins)
				{
					// WAIT TILL LOCAL SIDE IS SETUP READ STUFF
					while (!myIap.PackInfoSetup())
					{
						yield return null;
					}

					// ADD DAILY DEAL PACKS SO THEY DISPLAY FIRST
					for (int i = 0; i < myIap.packs.Length; i++)
					{
						// Only the first pack whose server ID equals MyIAP's chosen daily deal is
						// added, and its Daily marker is left visible; every other coin pack hides
						// that marker.
						if (myIap.packs[i].packServerID == myIap.dailyDealToUse_NonConsumable)
						{
							Transform tempPack = NGUITools.AddChild(screenCoins, Resources.Load("Menus/Pack Template") as GameObject).transform;

							tempPack.FindChild("Amount").GetComponent<UISprite>().spriteName = "t_CoinBuyBase";

							tempPack.name = myIap.packs[i]._packTitle;

							tempPack.FindChild("Amount").FindChild("Label").GetComponent<UILabel>().text = "+" + myIap.packs[i].rewardAmount.ToString();
							tempPack.FindChild("Cost").GetChild(0).GetComponent<UILabel>().text = myIap.packs[i]._cost;
							tempPack.FindChild("packServerID").GetChild(0).name = myIap.packs[i].packServerID;

							break;
						}
					}

					for (int i = 0; i < myIap.packs.Length; i++)
					{
						// Consumable packs are added in MyIAP's array order; only coin rewards get
						// an amount label, so other reward types keep the template's text.
						if (myIap.packs[i].bundleType == IapPacks.BundleType.Consumable)
						{
							Transform tempPack = NGUITools.AddChild(screenCoins, Resources.Load("Menus/Pack Template") as GameObject).transform;

							tempPack.FindChild("Amount").GetComponent<UISprite>().spriteName = "t_CoinBuyBase";

							tempPack.name = myIap.packs[i]._packTitle;

							if (myIap.packs[i].rewardType == IapPacks.RewardType.Coins)
							{
								tempPack.FindChild("Amount").FindChild("Label").GetComponent<UILabel>().text = "+" + myIap.packs[i].rewardAmount.ToString();
							}

							tempPack.FindChild("Cost").GetChild(0).GetComponent<UILabel>().text = myIap.packs[i]._cost;
							tempPack.FindChild("packServerID").GetChild(0).name = myIap.packs[i].packServerID;

							tempPack.FindChild("Daily").gameObject.SetActive(false);
						}
						else if (myIap.packs[i].bundleType == IapPacks.BundleType.NonConsumable && myIap.packs[i].rewardType == IapPacks.RewardType.Coins)
						{
							Transform tempPack = NGUITools.AddChild(screenCoins, Resources.Load("Menus/Pack Template") as GameObject).transform;

							tempPack.FindChild("Amount").GetComponent<UISprite>().spriteName = "t_RemoveAdsBuyBase";

							tempPack.name = "No Ads";

							if (myIap.packs[i].rewardType == IapPacks.RewardType.Coins)
							{
								tempPack.FindChild("Amount").FindChild("Label").GetComponent<UILabel>().text = string.Empty;
							}

							tempPack.FindChild("Cost").GetChild(0).GetComponent<UILabel>().text = myIap.packs[i]._cost;
							tempPack.FindChild("packServerID").GetChild(0).name = myIap.packs[i].packServerID;

							tempPack.FindChild("Daily").gameObject.SetActive(false);
							tempPack.SetAsFirstSibling();
						}
					}

					alreadyLoadedCoins = true;
				}

				// After this reorder Header is first and Footer last; ChildCentered relies on that
				// layout to bounce off them.
				screenCoins.transform.FindChild("Header").SetAsFirstSibling();
				screenCoins.transform.FindChild("Footer").SetAsLastSibling();

				screenCoins.GetComponent<UIGrid>().repositionNow = true;

				yield return null;

				centerOnChildCoins.CenterOn(screenCoins.transform.GetChild(1));

				loadingScreen.SetActive(false);
				screenCoins.SetActive(true);
			}
			else
			{
				loadingScreen.SetActive(false);
				errorScreen.SetActive(true);
			}
		}
		else if (tab.transform.name == "Lives")
		{
			// The daily lives pack is coin-priced and built from local data, so it is added before
			// waiting on the store.
			loadingScreen.SetActive(true);

			if(!alreadyLoadedLives)
			{
				int livesDailyID = SetupDailyDeals(LocalDailyPacks.RewardType.Lives);

				for (int i = 0; i < localDailyPacks.Length; i++)
				{
					if (livesDailyID == localDailyPacks[i].ID)
					{
						// Uses the boost daily template and then removes the Amount sprite and the
						// Current counter, which a lives pack does not show.
						Transform tempPack = NGUITools.AddChild(screenLives, Resources.Load("Menus/Pack Daily Boost Template") as GameObject).transform;

						tempPack.name = localDailyPacks[i].packTitle;

						tempPack.FindChild("Amount").FindChild("Label").GetComponent<UILabel>().text = "+" + localDailyPacks[i].rewardAmount.ToString();
						tempPack.FindChild("Cost").GetChild(0).GetComponent<UILabel>().text = localDailyPacks[i].cost + " COINS";
						tempPack.FindChild("packServerID").GetChild(0).name = localDailyPacks[i].ID.ToString();

						tempPack.FindChild("Amount").GetComponent<UISprite>().spriteName = "t_LivesBuyBase";
						tempPack.FindChild("Amount").GetComponent<UISprite>().SetDimensions(100, 100);

						NGUITools.Destroy(tempPack.FindChild("Amount").FindChild("Sprite").gameObject);
						NGUITools.Destroy(tempPack.FindChild("Current").gameObject);

						// Index 2 puts it after Header and the infinite lives pack.
						tempPack.SetSiblingIndex(2);

						break;
					}
				}

				// Set as soon as the daily lives pack is added, so a tab switch while the store loads
				// cannot add it again; a failed store load also counts as loaded.
				alreadyLoadedLives = true;
			}

			while (!myIap.IsStoreLoaded())
			{
				yield return null;
			}

			if (myIap.StoreLoadedSuccessfully())
			{
				// The loop has no break, so if several MyIAP packs share the infinite pack's ID,
				// the last match sets the label and infinitePackIndex.
				for (int i = 0; i < myIap.packs.Length; i++)
				{
					if (myIap.packs[i].packServerID == infiniteLivesPack.transform.FindChild("packServerID").GetChild(0).name)
					{
						infiniteLivesPack.transform.FindChild("Cost").FindChild("Label").GetComponent<UILabel>().text = myIap.packs[i]._cost;
						updateInfiniteLabel = true;
						infinitePackIndex = i;
					}
				}

				screenLives.transform.FindChild("Header").SetAsFirstSibling();
				screenLives.transform.FindChild("Footer").SetAsLastSibling();

				screenLives.GetComponent<UIGrid>().repositionNow = true;

				yield return null;

				centerOnChildLives.CenterOn(screenLives.transform.GetChild(1));

				loadingScreen.SetActive(false);
				screenLives.SetActive(true);
			}
			else
			{
				// With no store, the infinite pack is hidden but the lives screen still opens,
				// since its coin-priced packs work without the store.
				NGUITools.SetActive(infiniteLivesPack, false);

				screenLives.GetComponent<UIGrid>().repositionNow = true;

				yield return null;

				// The infinite pack at index 1 is hidden, so the first visible pack is at index 2.
				centerOnChildLives.CenterOn(screenLives.transform.GetChild(2));

				loadingScreen.SetActive(false);
				screenLives.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Matches each grid child by name and writes the player's matching boost count into that
	/// child's Current label; the plain and "Daily Deal" names of a boost share one counter.
	/// Children with other names are left as they are.
	/// </summary>
	void UpdateBoostData()
	{
		for (int i = 0; i < screenBoosts.transform.childCount; i++)
		{
			if (screenBoosts.transform.GetChild(i).name == "tnt" || screenBoosts.transform.GetChild(i).name == "TNT Daily Deal")
			{
				screenBoosts.transform.GetChild(i).FindChild("Current").GetChild(0).GetComponent<UILabel>().text = playerData.boostTNT.ToString();
			}

			if (screenBoosts.transform.GetChild(i).name == "pickaxe" || screenBoosts.transform.GetChild(i).name == "Pickaxe Daily Deal")
			{
				screenBoosts.transform.GetChild(i).FindChild("Current").GetChild(0).GetComponent<UILabel>().text = playerData.boostPickaxe.ToString();
			}

			if (screenBoosts.transform.GetChild(i).name == "shovel" || screenBoosts.transform.GetChild(i).name == "Shovel Daily Deal")
			{
				screenBoosts.transform.GetChild(i).FindChild("Current").GetChild(0).GetComponent<UILabel>().text = playerData.boostShovel.ToString();
			}

			if (screenBoosts.transform.GetChild(i).name == "hardhat" || screenBoosts.transform.GetChild(i).name == "HardHat Daily Deal")
			{
				screenBoosts.transform.GetChild(i).FindChild("Current").GetChild(0).GetComponent<UILabel>().text = playerData.boostHardHat.ToString();
			}

			if (screenBoosts.transform.GetChild(i).name == "jig")
			{
				screenBoosts.transform.GetChild(i).FindChild("Current").GetChild(0).GetComponent<UILabel>().text = playerData.boostJig.ToString();
			}

			if (screenBoosts.transform.GetChild(i).name == "sluice")
			{
				screenBoosts.transform.GetChild(i).FindChild("Current").GetChild(0).GetComponent<UILabel>().text = playerData.boostSluice.ToString();
			}

			if (screenBoosts.transform.GetChild(i).name == "multi" || screenBoosts.transform.GetChild(i).name == "Multi Daily Deal")
			{
				screenBoosts.transform.GetChild(i).FindChild("Current").GetChild(0).GetComponent<UILabel>().text = playerData.boostMulti.ToString();
			}
		}
	}

	/// <summary>
	/// Also called after every purchase, so both header labels show the balance after the change.
	/// </summary>
	void UpdateCurrentCoinsLives()
	{
		currentCoins.text = "CURRENT COINS: " + playerData.coins.ToString();

		if (playerData.infiniteLives)
		{
			currentLives.text = "CURRENT LIVES: INFINITE";
		}
		else
		{
			currentLives.text = "CURRENT LIVES: " + playerData.lives.ToString();
		}

		// Five or more lives turns purchasing off while the lives screen is open; the infinite
		// pack can turn it back on when it is centered again.
		if (screenLives.activeSelf && playerData.lives >= 5)
		{
			purchaseButton.isEnabled = false;
		}
	}

	/// <summary>
	/// Called by all three UICenterOnChild components whenever a child is centered; it sets the
	/// button state for the centered pack and the open screen.
	/// </summary>
	void ChildCentered(GameObject centeredObject)
	{
		// Reset on each call; only the No Ads and infinite lives cases below change it to
		// "PURCHASE / RESTORE".
		purchaseLabel.text = "PURCHASE";

		if (centeredObject != null)
		{
			// Header and Footer are not packs: centering one redirects to the nearest pack (first
			// after Header, or the one before the last child), which calls this method again with
			// a real pack.
			if (centeredObject.name == "Header" || centeredObject.name == "Footer")
			{
				if (centeredObject.name == "Header")
				{
					if (screenBoosts.activeSelf)		centerOnChildBoost.CenterOn(screenBoosts.transform.GetChild(1));
					if (screenCoins.activeSelf)			centerOnChildCoins.CenterOn(screenCoins.transform.GetChild(1));
					if (screenLives.activeSelf)
					{
						// When the infinite pack is hidden after a failed store load, index 1 is
						// an inactive object, so the first visible pack at index 2 is used
						// instead.
						if (infiniteLivesPack.activeSelf)
							centerOnChildLives.CenterOn(screenLives.transform.GetChild(1));
						else
							centerOnChildLives.CenterOn(screenLives.transform.GetChild(2));
					}
				}
				else
				{
					if (screenBoosts.activeSelf)		centerOnChildBoost.CenterOn(screenBoosts.transform.GetChild(screenBoosts.transform.childCount - 2));
					if (screenCoins.activeSelf)			centerOnChildCoins.CenterOn(screenCoins.transform.GetChild(screenCoins.transform.childCount - 2));
					if (screenLives.activeSelf)			centerOnChildLives.CenterOn(screenLives.transform.GetChild(screenLives.transform.childCount - 2));
				}

				return;
			}
		}

		if (centeredObject != null)
		{
			// Both branches end with itemSelected equal to the centered object.
			if (itemSelected != null)
			{
				if (centeredObject != itemSelected)
				{
					itemSelected = centeredObject;
				}
			}
			else
			{
				itemSelected = centeredObject;
			}

			if (screenBoosts.activeSelf)
			{
				// Cost is read back from the label text, so the label must hold digits followed by
				// " COINS" or nothing; any other text makes int.Parse throw. The button is enabled
				// when the cost is at most the coin count.
				if (int.Parse(itemSelected.transform.FindChild("Cost").FindChild("Label").GetComponent<UILabel>().text.Replace(" COINS", string.Empty)) > playerData.coins)
				{
					purchaseButton.isEnabled = false;
				}
				else
				{
					purchaseButton.isEnabled = true;
				}
			}
			else if (screenCoins.activeSelf)
			{
				// No Ads can be bought or restored only while ads are still shown; other coin
				// packs are paid in real money, so the button is always on for them.
				if (itemSelected.name == "No Ads" && itemSelected.activeSelf && playerData.showAds)
				{
					purchaseButton.isEnabled = true;
					purchaseLabel.text = "PURCHASE / RESTORE";
				}
				else if (itemSelected.name == "No Ads" && itemSelected.activeSelf && !playerData.showAds)
				{
					purchaseButton.isEnabled = false;
					purchaseLabel.text = "PURCHASE / RESTORE";
				}
				else
				{
					purchaseButton.isEnabled = true;
				}
			}
			else if (screenLives.activeSelf)
			{
				// Example: with 3 lives and 50 coins, a cost label of "40 COINS" becomes 40; 3 < 5
				// and 40 <= 50, so Pack 1 is enabled. Pack 2 stays disabled because it needs
				// exactly 0 lives.
				if (itemSelected.name == "Pack 1" || itemSelected.name == "Lives1 Daily Deal")
				{
					if ((playerData.lives < 5) && int.Parse(itemSelected.transform.FindChild("Cost").FindChild("Label").GetComponent<UILabel>().text.Replace(" COINS", string.Empty)) <= playerData.coins)
					{
						purchaseButton.isEnabled = true;
					}
					else
					{
						purchaseButton.isEnabled = false;
					}
				}
				else if (itemSelected.name == "Pack 2" || itemSelected.name == "Lives2 Daily Deal")
				{
					if ((playerData.lives == 0) && int.Parse(itemSelected.transform.FindChild("Cost").FindChild("Label").GetComponent<UILabel>().text.Replace(" COINS", string.Empty)) <= playerData.coins)
					{
						purchaseButton.isEnabled = true;
					}
					else
					{
						purchaseButton.isEnabled = false;
					}
				}
				else
				{
					purchaseButton.isEnabled = false;
				}

				// Checked after the lives-pack branches and overrides their result, which had
				// disabled the infinite pack as an unknown name.
				if (itemSelected.name == "Pack Infinite" && itemSelected.activeSelf && !playerData.infiniteLives)
				{
					purchaseButton.isEnabled = true;
					purchaseLabel.text = "PURCHASE / RESTORE";
				}
				else if (itemSelected.name == "Pack Infinite" && itemSelected.activeSelf && playerData.infiniteLives)
				{
					purchaseButton.isEnabled = false;
					purchaseLabel.text = "PURCHASE / RESTORE";
				}
			}
		}
	}

	/// <summary>
	/// Does no affordability or lives check of its own; it relies on ChildCentered having enabled
	/// the button only for allowed packs. Boost and lives costs are parsed from the centered pack's
	/// cost label, once to deduct and again for the GameAnalytics sink event.
	/// </summary>
	public void Purchase()
	{
		if (screenBoosts.activeSelf)
		{
			if (itemSelected.name == "tnt")
			{
				playerData.boostTNT++;
				playerData.coins -= int.Parse(itemSelected.transform.FindChild("Cost").GetChild(0).GetComponent<UILabel>().text.Replace(" COINS", string.Empty));

				GameAnalyticsSDK.GameAnalytics.NewResourceEvent(GameAnalyticsSDK.GA_Resource.GAResourceFlowType.GAResourceFlowTypeSink, "Coins", int.Parse(itemSelected.transform.FindChild("Cost").GetChild(0).GetComponent<UILabel>().text.Replace(" COINS", string.Empty)), "boostPurchase", "TNT Boost Purchased");
			}

			if (itemSelected.name == "pickaxe")
			{
				playerData.boostPickaxe++;
				playerData.coins -= int.Parse(itemSelected.transform.FindChild("Cost").GetChild(0).GetComponent<UILabel>().text.Replace(" COINS", string.Empty));

				GameAnalyticsSDK.GameAnalytics.NewResourceEvent(GameAnalyticsSDK.GA_Resource.GAResourceFlowType.GAResourceFlowTypeSink, "Coins", int.Parse(itemSelected.transform.FindChild("Cost").GetChild(0).GetComponent<UILabel>().text.Replace(" COINS", string.Empty)), "boostPurchase", "Pickaxe Boost Purchased");
			}

			if (itemSelected.name == "shovel")
			{
				playerData.boostShovel++;
				playerData.coins -= int.Parse(itemSelected.transform.FindChild("Cost").GetChild(0).GetComponent<UILabel>().text.Replace(" COINS", string.Empty));

				GameAnalyticsSDK.GameAnalytics.NewResourceEvent(GameAnalyticsSDK.GA_Resource.GAResourceFlowType.GAResourceFlowTypeSink, "Coins", int.Parse(itemSelected.transform.FindChild("Cost").GetChild(0).GetComponent<UILabel>().text.Replace(" COINS", string.Empty)), "boostPurchase", "Shovel Boost Purchased");
			}

			if (itemSelected.name == "hardhat")
			{
				playerData.boostHardHat++;
				playerData.coins -= int.Parse(itemSelected.transform.FindChild("Cost").GetChild(0).GetComponent<UILabel>().text.Replace(" COINS", string.Empty));

				GameAnalyticsSDK.GameAnalytics.NewResourceEvent(GameAnalyticsSDK.GA_Resource.GAResourceFlowType.GAResourceFlowTypeSink, "Coins", int.Parse(itemSelected.transform.FindChild("Cost").GetChild(0).GetComponent<UILabel>().text.Replace(" COINS", string.Empty)), "boostPurchase", "HardHat Boost Purchased");
			}

			if (itemSelected.name == "jig")
			{
				playerData.boostJig++;
				playerData.coins -= int.Parse(itemSelected.transform.FindChild("Cost").GetChild(0).GetComponent<UILabel>().text.Replace(" COINS", string.Empty));

				GameAnalyticsSDK.GameAnalytics.NewResourceEvent(GameAnalyticsSDK.GA_Resource.GAResourceFlowType.GAResourceFlowTypeSink, "Coins", int.Parse(itemSelected.transform.FindChild("Cost").GetChild(0).GetComponent<UILabel>().text.Replace(" COINS", string.Empty)), "boostPurchase", "Jig Boost Purchased");
			}

			if (itemSelected.name == "sluice")
			{
				playerData.boostSluice += 1;
				playerData.coins -= int.Parse(itemSelected.transform.FindChild("Cost").GetChild(0).GetComponent<UILabel>().text.Replace(" COINS", string.Empty));

				GameAnalyticsSDK.GameAnalytics.NewResourceEvent(GameAnalyticsSDK.GA_Resource.GAResourceFlowType.GAResourceFlowTypeSink, "Coins", int.Parse(itemSelected.transform.FindChild("Cost").GetChild(0).GetComponent<UILabel>().text.Replace(" COINS", string.Empty)), "boostPurchase", "Sluice Boost Purchased");
			}

			if (itemSelected.name == "multi")
			{
				playerData.boostMulti += 1;
				playerData.coins -= int.Parse(itemSelected.transform.FindChild("Cost").GetChild(0).GetComponent<UILabel>().text.Replace(" COINS", string.Empty));

				GameAnalyticsSDK.GameAnalytics.NewResourceEvent(GameAnalyticsSDK.GA_Resource.GAResourceFlowType.GAResourceFlowTypeSink, "Coins", int.Parse(itemSelected.transform.FindChild("Cost").GetChild(0).GetComponent<UILabel>().text.Replace(" COINS", string.Empty)), "boostPurchase", "Multi Boost Purchased");
			}

			// Daily boost deals give two of the boost for their price; the plain boost packs above
			// give one.
			if (itemSelected.name == "TNT Daily Deal")
			{
				playerData.boostTNT += 2;
				playerData.coins -= int.Parse(itemSelected.transform.FindChild("Cost").GetChild(0).GetComponent<UILabel>().text.Replace(" COINS", string.Empty));

				GameAnalyticsSDK.GameAnalytics.NewResourceEvent(GameAnalyticsSDK.GA_Resource.GAResourceFlowType.GAResourceFlowTypeSink, "Coins", int.Parse(itemSelected.transform.FindChild("Cost").GetChild(0).GetComponent<UILabel>().text.Replace(" COINS", string.Empty)), "boostPurchase", "TNT Boost Purchased");
			}

			if (itemSelected.name == "Pickaxe Daily Deal")
			{
				playerData.boostPickaxe += 2;
				playerData.coins -= int.Parse(itemSelected.transform.FindChild("Cost").GetChild(0).GetComponent<UILabel>().text.Replace(" COINS", string.Empty));

				GameAnalyticsSDK.GameAnalytics.NewResourceEvent(GameAnalyticsSDK.GA_Resource.GAResourceFlowType.GAResourceFlowTypeSink, "Coins", int.Parse(itemSelected.transform.FindChild("Cost").GetChild(0).GetComponent<UILabel>().text.Replace(" COINS", string.Empty)), "boostPurchase", "Pickaxe Boost Purchased");
			}


			if (itemSelected.name == "Shovel Daily Deal")
			{
				playerData.boostShovel += 2;
				playerData.coins -= int.Parse(itemSelected.transform.FindChild("Cost").GetChild(0).GetComponent<UILabel>().text.Replace(" COINS", string.Empty));

				GameAnalyticsSDK.GameAnalytics.NewResourceEvent(GameAnalyticsSDK.GA_Resource.GAResourceFlowType.GAResourceFlowTypeSink, "Coins", int.Parse(itemSelected.transform.FindChild("Cost").GetChild(0).GetComponent<UILabel>().text.Replace(" COINS", string.Empty)), "boostPurchase", "Shovel Boost Purchased");
			}


			if (itemSelected.name == "HardHat Daily Deal")
			{
				playerData.boostHardHat += 2;
				playerData.coins -= int.Parse(itemSelected.transform.FindChild("Cost").GetChild(0).GetComponent<UILabel>().text.Replace(" COINS", string.Empty));

				GameAnalyticsSDK.GameAnalytics.NewResourceEvent(GameAnalyticsSDK.GA_Resource.GAResourceFlowType.GAResourceFlowTypeSink, "Coins", int.Parse(itemSelected.transform.FindChild("Cost").GetChild(0).GetComponent<UILabel>().text.Replace(" COINS", string.Empty)), "boostPurchase", "HardHat Boost Purchased");
			}


			if (itemSelected.name == "Multi Daily Deal")
			{
				playerData.boostMulti += 2;
				playerData.coins -= int.Parse(itemSelected.transform.FindChild("Cost").GetChild(0).GetComponent<UILabel>().text.Replace(" COINS", string.Empty));

				GameAnalyticsSDK.GameAnalytics.NewResourceEvent(GameAnalyticsSDK.GA_Resource.GAResourceFlowType.GAResourceFlowTypeSink, "Coins", int.Parse(itemSelected.transform.FindChild("Cost").GetChild(0).GetComponent<UILabel>().text.Replace(" COINS", string.Empty)), "boostPurchase", "Multi Boost Purchased");
			}

			// Shared by every boost branch, so the sound, save and refresh run even if the item
			// name matches none of them.
			audioManager.PlaySFX(6);

			playerData.Save();

			UpdateBoostData();

			UpdateCurrentCoinsLives();

			// Re-centering on the same child calls onCenter again, so ChildCentered re-checks the
			// button against the reduced coin count.
			centerOnChildBoost.CenterOn(centerOnChildBoost.centeredObject.transform);
		}
		else if (screenCoins.activeSelf)
		{
			// The store ID is stored as the name of the packServerID child's first child; the
			// result arrives later through PackPurchased or PackPurchasedFailed.
			myIap.Purchase(itemSelected.transform.FindChild("packServerID").GetChild(0).name);

			purchaseButton.isEnabled = false;

			// Tabs stay locked until one of the MyIAP event handlers runs, so no other screen can
			// open during the store purchase.
			DisableTabs();

			screenCoins.SetActive(false);
			screenLives.SetActive(false);
			loadingScreen.SetActive(true);

			lastScreen = tabs.transform.FindChild("Coins").gameObject;
		}
		else if (screenLives.activeSelf)
		{
			if (itemSelected.name == "Pack 1")
			{
				// LifeSystem is looked up on each purchase instead of being cached in Start.
				GameObject.FindWithTag("GameManager").GetComponent<LifeSystem>().AddLife(false);

				playerData.coins -= int.Parse(itemSelected.transform.FindChild("Cost").GetChild(0).GetComponent<UILabel>().text.Replace(" COINS", string.Empty));

				UpdateCurrentCoinsLives();

				GameAnalyticsSDK.GameAnalytics.NewResourceEvent(GameAnalyticsSDK.GA_Resource.GAResourceFlowType.GAResourceFlowTypeSink, "Coins", int.Parse(itemSelected.transform.FindChild("Cost").GetChild(0).GetComponent<UILabel>().text.Replace(" COINS", string.Empty)), "purchase", "Life Purchased");

				audioManager.PlaySFX(6);

				centerOnChildLives.CenterOn(centerOnChildLives.centeredObject.transform);
			}

			if (itemSelected.name == "Pack 2")
			{
				// Pack 2 and the second daily lives deal add five lives through five separate
				// AddLife calls.
				for (int i = 0; i < 5; i++)
				{
					GameObject.FindWithTag("GameManager").GetComponent<LifeSystem>().AddLife(false);
				}

				playerData.coins -= int.Parse(itemSelected.transform.FindChild("Cost").GetChild(0).GetComponent<UILabel>().text.Replace(" COINS", string.Empty));

				UpdateCurrentCoinsLives();

				GameAnalyticsSDK.GameAnalytics.NewResourceEvent(GameAnalyticsSDK.GA_Resource.GAResourceFlowType.GAResourceFlowTypeSink, "Coins", int.Parse(itemSelected.transform.FindChild("Cost").GetChild(0).GetComponent<UILabel>().text.Replace(" COINS", string.Empty)), "purchase", "Life Purchased");

				audioManager.PlaySFX(6);

				centerOnChildLives.CenterOn(centerOnChildLives.centeredObject.transform);
			}


			if (itemSelected.name == "Lives1 Daily Deal")
			{
				GameObject.FindWithTag("GameManager").GetComponent<LifeSystem>().AddLife(false);

				playerData.coins -= int.Parse(itemSelected.transform.FindChild("Cost").GetChild(0).GetComponent<UILabel>().text.Replace(" COINS", string.Empty));

				UpdateCurrentCoinsLives();

				GameAnalyticsSDK.GameAnalytics.NewResourceEvent(GameAnalyticsSDK.GA_Resource.GAResourceFlowType.GAResourceFlowTypeSink, "Coins", int.Parse(itemSelected.transform.FindChild("Cost").GetChild(0).GetComponent<UILabel>().text.Replace(" COINS", string.Empty)), "purchase", "Life Purchased");

				audioManager.PlaySFX(6);

				centerOnChildLives.CenterOn(centerOnChildLives.centeredObject.transform);
			}

			if (itemSelected.name == "Lives2 Daily Deal")
			{
				for (int i = 0; i < 5; i++)
				{
					GameObject.FindWithTag("GameManager").GetComponent<LifeSystem>().AddLife(false);
				}

				playerData.coins -= int.Parse(itemSelected.transform.FindChild("Cost").GetChild(0).GetComponent<UILabel>().text.Replace(" COINS", string.Empty));

				UpdateCurrentCoinsLives();

				GameAnalyticsSDK.GameAnalytics.NewResourceEvent(GameAnalyticsSDK.GA_Resource.GAResourceFlowType.GAResourceFlowTypeSink, "Coins", int.Parse(itemSelected.transform.FindChild("Cost").GetChild(0).GetComponent<UILabel>().text.Replace(" COINS", string.Empty)), "purchase", "Life Purchased");

				audioManager.PlaySFX(6);

				centerOnChildLives.CenterOn(centerOnChildLives.centeredObject.transform);
			}

			// The infinite pack is sold through the store like the coin packs, with the same
			// lock-and-wait flow and the Lives tab remembered for reopening.
			if (itemSelected.name == "Pack Infinite")
			{
				myIap.Purchase(itemSelected.transform.FindChild("packServerID").GetChild(0).name);

				purchaseButton.isEnabled = false;

				DisableTabs();

				screenCoins.SetActive(false);
				screenLives.SetActive(false);
				loadingScreen.SetActive(true);

				lastScreen = tabs.transform.FindChild("Lives").gameObject;
			}
		}
	}

	/// <summary>
	/// Handler for MyIAP.OnIAPPurchased: unlocks the tabs, refreshes the balance labels and reopens
	/// the tab that Purchase recorded.
	/// </summary>
	void PackPurchased()
	{
		EnableTabs();

		audioManager.PlaySFX(7);

		UpdateCurrentCoinsLives();

		// Reopening the tab rebuilds the visible state; coin packs are not duplicated because
		// alreadyLoadedCoins stays set.
		TabClick(lastScreen);
	}

	/// <summary>
	/// Handler for MyIAP.OnIAPError: unlocks the tabs and swaps the loading screen for the error
	/// screen with every pack screen hidden; no tab is reopened, so the player must click one.
	/// </summary>
	void PackPurchasedFailed()
	{
		EnableTabs();

		audioManager.PlaySFX(2);

		loadingScreen.SetActive(false);
		errorScreen.SetActive(true);

		screenLives.SetActive(false);
		screenBoosts.SetActive(false);
		screenCoins.SetActive(false);
	}

	void ShowMenu()
	{
		menuManager.ShowMenu(gears, dropdown, closeIcon, dropdownPosY, bShowClose);
	}

	/// <summary>
	/// Swaps the center-select objects back to their initial state before the dropdown hides,
	/// undoing ShowCenterSelectPanel; HideMenuNoSwap passes false for the same flag and leaves them
	/// alone.
	/// </summary>
	public void HideMenu(string menu)
	{
		centerSelectIn.SetActive(true);
		centerSelectOut.SetActive(false);

		StartCoroutine(menuManager.HideMenu(gears, dropdown, closeIcon, dropdownHidePosY, bShowClose, true, menu));
	}
	public void HideMenuNoSwap(string menu)
	{
		StartCoroutine(menuManager.HideMenu(gears, dropdown, closeIcon, dropdownHidePosY, bShowClose, false, menu));
	}

	public void ButtonSound()
	{
		audioManager.PlaySFX(0, false);
	}

	public void CloseButtonSound()
	{
		audioManager.PlaySFX(2, false);
	}

	/// <summary>
	/// Returns the ID of today's daily deal for the category of rewardType: Coins, Lives, or every
	/// other type grouped as boosts. On a new day it draws a random pack of that category and saves
	/// its ID; otherwise it returns the saved ID.
	/// </summary>
	int SetupDailyDeals(LocalDailyPacks.RewardType rewardType)
	{
		int dailyDealID;

		// Lives and coins keep their own day stamps, so drawing one category's deal does not mark
		// the day as drawn for the others.
		string dayKey = "lastDayPlayed_Marketplace" + (rewardType == LocalDailyPacks.RewardType.Lives || rewardType == LocalDailyPacks.RewardType.Coins ? "_" + rewardType : string.Empty);
		// "Never" is returned when no stamp has been saved, and is passed to CustomTime.NewDay
		// like any stored date.
		string lastDayPlayed = UnityEngine.PlayerPrefs.GetString(dayKey, "Never");

		Debug.Log(lastDayPlayed);

		if (CustomTime.NewDay(lastDayPlayed))
		{
			int livesCount = 0;
			int coinCount = 0;
			int boostCount = 0;

			// Only the counts for the requested category are filled; the arrays of the other
			// categories get length 0 here.
			if (rewardType == LocalDailyPacks.RewardType.Coins || rewardType == LocalDailyPacks.RewardType.Lives)
			{
				for (int i = 0; i < localDailyPacks.Length; i++)
				{
					if (localDailyPacks[i].rewardType == LocalDailyPacks.RewardType.Lives)
					{
						livesCount++;
					}
					else if (localDailyPacks[i].rewardType == LocalDailyPacks.RewardType.Coins)
					{
						coinCount++;
					}
				}
			}
			else
			{
				for (int i = 0; i < localDailyPacks.Length; i++)
				{
					if (localDailyPacks[i].rewardType != LocalDailyPacks.RewardType.Coins && localDailyPacks[i].rewardType != LocalDailyPacks.RewardType.Lives)
					{
						boostCount++;
					}
				}
			}

			// Each array is sized by its count, then the counters are reset and reused as write
			// positions while copying.
			LocalDailyPacks[] livesPacks = new LocalDailyPacks[livesCount];

			LocalDailyPacks[] coinPacks = new LocalDailyPacks[coinCount];

			LocalDailyPacks[] boostPacks = new LocalDailyPacks[boostCount];

			livesCount = 0;
			coinCount = 0;
			boostCount = 0;

			//	SETUP STREAMLINED PACK ARRAYS
			for (int i = 0; i < localDailyPacks.Length; i++)
			{
				// Each copy condition also checks the requested category, so only one array is
				// ever filled, matching the counts above.
				if (localDailyPacks[i].rewardType == LocalDailyPacks.RewardType.Coins && rewardType == LocalDailyPacks.RewardType.Coins)
				{
					coinPacks.SetValue(localDailyPacks[i], coinCount);
					coinCount++;
				}
				else if (localDailyPacks[i].rewardType == LocalDailyPacks.RewardType.Lives && rewardType == LocalDailyPacks.RewardType.Lives)
				{
					livesPacks.SetValue(localDailyPacks[i], livesCount);
					livesCount++;
				}
				else if (localDailyPacks[i].rewardType != LocalDailyPacks.RewardType.Coins && localDailyPacks[i].rewardType != LocalDailyPacks.RewardType.Lives && rewardType != LocalDailyPacks.RewardType.Coins && rewardType != LocalDailyPacks.RewardType.Lives)
				{
					boostPacks.SetValue(localDailyPacks[i], boostCount);
					boostCount++;
				}
			}

			//	PICK A RANDOM PACK FROM EACH ARRAY BASED ON REWARD TYPE
			if (coinPacks.Length > 0 && rewardType == LocalDailyPacks.RewardType.Coins)
			{
				// Random.Range with integer bounds excludes the maximum, so with 4 coin packs it
				// returns an index from 0 to 3.
				int serverID = coinPacks[Random.Range(0, coinPacks.Length)].ID;
				UnityEngine.PlayerPrefs.SetString("dailyDealToUse_Coins", serverID.ToString());
				dailyDealID = serverID;
			}
			else if (livesPacks.Length > 0 && rewardType == LocalDailyPacks.RewardType.Lives)
			{
				int serverID = livesPacks[Random.Range(0, livesPacks.Length)].ID;
				UnityEngine.PlayerPrefs.SetString("dailyDealToUse_Lives", serverID.ToString());
				dailyDealID = serverID;
			}
			else if (boostPacks.Length > 0 && rewardType != LocalDailyPacks.RewardType.Coins && rewardType != LocalDailyPacks.RewardType.Lives)
			{
				int serverID = boostPacks[Random.Range(0, boostPacks.Length)].ID;
				UnityEngine.PlayerPrefs.SetString("dailyDealToUse_Boosts", serverID.ToString());
				dailyDealID = serverID;
			}
			else
			{
				// A category with no local packs yields 0, which ShowScreen treats as no daily
				// deal because it matches no pack ID.
				dailyDealID = 0;
			}
		}
		else
		{
			if (rewardType != LocalDailyPacks.RewardType.Coins && rewardType != LocalDailyPacks.RewardType.Lives)
			{
				// On the same day the saved ID is reused; the default strings apply only when
				// nothing was saved, and int.Parse throws if the stored text is not a whole
				// number.
				dailyDealID = int.Parse(PlayerPrefs.GetString("dailyDealToUse_Boosts", "100"));
			}
			else if (rewardType == LocalDailyPacks.RewardType.Lives)
			{
				dailyDealID = int.Parse(PlayerPrefs.GetString("dailyDealToUse_Lives", "105"));
			}
			else
			{
				// The Coins category has no saved lookup on the same day and always returns 0
				// here.
				dailyDealID = 0;
			}
		}

		// Written on every call, on new days and old, so a second call on the same day takes the
		// saved-ID branch.
		UnityEngine.PlayerPrefs.SetString(dayKey, System.DateTime.Today.ToString());

		return dailyDealID;
	}
}
