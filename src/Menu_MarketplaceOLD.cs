/*
 * Drives a tabbed shop dropdown. Start finds the shared menu and audio managers, slides the
 * dropdown in through MenuManager and opens the default tab. TabClick raises the chosen tab,
 * lowers the others and restarts the ShowScreen coroutine. ShowScreen shows one screen and snaps
 * its scroll grid to the first pack. That snap and later swipes report through ChildCentered,
 * which keeps purchaseLabel showing the centred pack's name and uses lastCenteredObject to skip
 * repeats.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Menu_MarketplaceOLD : MonoBehaviour
{
    [HideInInspector]
    public bool bShowClose;
    [HideInInspector]
    public float dropdownHidePosY;
    public GameObject tabs;
    public GameObject defaultTab;
    public GameObject loadingScreen;
    public GameObject errorScreen;
    public GameObject screenLives;
    public GameObject screenBoosts;
    public GameObject screenCoins;
    public UILabel purchaseLabel;

    MenuManager menuManager;
    AudioManager audioManager;
    Transform gears;
    Transform dropdown;
    float dropdownPosY;
    Transform closeIcon;
    /// <summary>
    /// The pack whose name purchaseLabel currently shows; when it is null, the next centred pack
    /// always updates the label.
    /// </summary>
    public GameObject lastCenteredObject;

    void Start()
    {
        audioManager = GameObject.FindGameObjectWithTag("AudioManager").GetComponent<AudioManager>();
        menuManager = GameObject.FindGameObjectWithTag("MenuManager").GetComponent<MenuManager>();
        gears = transform.FindChild("Gears");
        closeIcon = transform.FindChild("Close");
        dropdown = transform.FindChild("Dropdown Selections").FindChild("Grid").transform;
        // The grid's starting height is read before the grid is moved to dropdownHidePosY, so
        // ShowMenu has both the shown and the hidden height.
        dropdownPosY = dropdown.position.y;
        dropdown.localPosition = new Vector3(0, dropdownHidePosY, 0);
        ShowMenu();
        // Runs after ShowMenu, so the default tab's screen is picked while the dropdown slides in.
        TabClick(defaultTab);

        // Keeps the loading screen spinning endlessly at a constant rate, whether or not it is
        // currently shown.
        iTween.RotateBy(loadingScreen, iTween.Hash("z", -1f, "speed", 200, "looptype", "loop", "easetype", "linear"));
    }

    public void TabClick(GameObject tab)
    {
        // Cleared so the first pack centred on the new screen always updates the label, even if it
        // has the same name as the last one.
        lastCenteredObject = null;

        foreach (Transform child in tabs.transform)
        {
            // Every tab button is enabled first, so the previously selected tab becomes clickable
            // again.
            child.FindChild("Button").GetComponent<UIButton>().enabled = true;
        }

        foreach(Transform child in tabs.transform)
        {
            if(child.name != tab.name)
            {
                // Unselected tabs ease to local y 30 over half a second. The selected tab rises to
                // 40 and its button is disabled below, so it stands out and can't be picked twice.
                iTween.MoveTo(child.gameObject, iTween.Hash("y", 30, "time", .5f, "easetype", iTween.EaseType.easeOutQuad, "onupdatetarget", child.gameObject, "islocal", true));
            }
        }

        tab.transform.FindChild("Button").GetComponent<UIButton>().enabled = false;
        iTween.MoveTo(tab,
            iTween.Hash(
                "y", 40,
                "time", .5f,
                "easetype", iTween.EaseType.easeOutQuad,
                "onupdatetarget", tab,
                "islocal", true
            )
        );

        // Started by name so it can be stopped by name; switching tabs again while the Coins wait
        // is pending replaces the first coroutine.
        StopCoroutine("ShowScreen");
        StartCoroutine("ShowScreen", tab);
    }

    IEnumerator ShowScreen(GameObject tab)
    {
        // All screens are hidden first, so only the chosen tab's screen, or the loading or error
        // screen for Coins, ends up visible. A tab with any other name leaves everything hidden.
        loadingScreen.SetActive(false);
        errorScreen.SetActive(false);
        screenLives.SetActive(false);
        screenBoosts.SetActive(false);
        screenCoins.SetActive(false);

        if(tab.transform.name == "Lives")
        {
            screenLives.SetActive(true);
            UICenterOnChild centerOnChild = screenLives.transform.FindChild("Grid").GetComponent<UICenterOnChild>();
            // The huge spring strength makes the snap to the first pack practically immediate.
            // Disabling and re-enabling makes the component run its enable handling again before
            // the snap. Afterwards the strength drops to 3 for normal swipes.
            centerOnChild.springStrength = 99999f;
            centerOnChild.enabled = false;
            centerOnChild.enabled = true;
            // The callback is assigned before the snap, so the snap itself updates the label.
            centerOnChild.onCenter = ChildCentered;
            centerOnChild.CenterOn(screenLives.transform.FindChild("Grid").transform.GetChild(0));
            centerOnChild.springStrength = 3f;
        }
        else if (tab.transform.name == "Boosts")
        {
            screenBoosts.SetActive(true);
            UICenterOnChild centerOnChild = screenBoosts.transform.FindChild("Grid").GetComponent<UICenterOnChild>();
            centerOnChild.springStrength = 99999f;
            centerOnChild.enabled = false;
            centerOnChild.enabled = true;
            centerOnChild.onCenter = ChildCentered;
            centerOnChild.CenterOn(screenBoosts.transform.FindChild("Grid").transform.GetChild(0));
            centerOnChild.springStrength = 3f;
        }
        else if (tab.transform.name == "Coins")
        {
            // Coins shows the loading screen for five seconds and then the error screen.
            loadingScreen.SetActive(true);

            yield return new WaitForSeconds(5f);

            loadingScreen.SetActive(false);
            errorScreen.SetActive(true);

            UICenterOnChild centerOnChild = screenCoins.transform.FindChild("Grid").GetComponent<UICenterOnChild>();
            centerOnChild.springStrength = 99999f;
            centerOnChild.enabled = false;
            centerOnChild.enabled = true;
            centerOnChild.CenterOn(screenCoins.transform.FindChild("Grid").transform.GetChild(0));
            centerOnChild.onCenter = ChildCentered;
            centerOnChild.springStrength = 3f;
        }
    }

    /// <summary>
    /// Called by a grid's UICenterOnChild each time a pack is centred; a null argument is ignored.
    /// Each centred object needs a PackDetails component, because its details name becomes the
    /// label text.
    /// </summary>
    void ChildCentered(GameObject centeredObject)
    {
        // Handles the first pack after a tab switch, when there is nothing to compare against.
        if(lastCenteredObject == null && centeredObject != null)
        {
            lastCenteredObject = centeredObject;
            purchaseLabel.text = centeredObject.GetComponent<PackDetails>().details.name;
        }

        // The first block has already set lastCenteredObject whenever centeredObject is non-null,
        // so the name lookup below has a value to compare against.
        if(centeredObject != null)
            if(centeredObject.name != lastCenteredObject.name)
            {
                lastCenteredObject = centeredObject;
                purchaseLabel.text = centeredObject.GetComponent<PackDetails>().details.name;
            }
    }

    public void Purchase()
    {

    }
     
    void ShowMenu()
    {
        // Passes the shown height captured in Start and whether the close icon should appear.
        menuManager.ShowMenu(gears, dropdown, closeIcon, dropdownPosY, bShowClose);
    }

    public void HideMenu(string menu)
    {

        // The menu argument is handed on to MenuManager.HideMenu as the menu to go to.
        // Menu_Options sends names such as "Tutorial", "Challenges" or "Marketplace" here through
        // SendMessage.
        StartCoroutine(menuManager.HideMenu(gears, dropdown, closeIcon, dropdownHidePosY, bShowClose, true, menu));
    }

    public void ButtonSound()
    {
        audioManager.PlaySFX(0, false);
    }
}
