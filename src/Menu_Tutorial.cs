/*
 * Opens the tutorial dropdown over the game. ShowMenu blocks input, hides the score pop-up, fades
 * in a shadow, slides the dropdown in, centres a page and pauses time. HideMenu undoes each of
 * these and hands the next menu's name to MenuManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Menu_Tutorial : MonoBehaviour
{
    [HideInInspector]
    public bool bShowClose;
    [HideInInspector]
    public float dropdownHidePosY;
    public GameObject shadow;
    public GameObject tutorialGrid;
    /// <summary>
    /// Page to centre on at the next opening. Other code can set it before the menu opens, and
    /// Center resets it to 0 after use.
    /// </summary>
    public static int centerChild = 0;
    
    MenuManager menuManager;
    Transform gears;
    Transform dropdown;
    float dropdownPosY;
    Transform closeIcon;
    AudioManager audioManager;
    GameObject scorePopUp;

    // Use this for initialization
    void Start()
    {
        audioManager = GameObject.FindGameObjectWithTag("AudioManager").GetComponent<AudioManager>();
        menuManager = GameObject.FindGameObjectWithTag("MenuManager").GetComponent<MenuManager>();
        gears = transform.FindChild("Gears");
        closeIcon = transform.FindChild("Close");
        dropdown = transform.FindChild("Dropdown Selections").FindChild("Grid").transform;
        dropdownPosY = dropdown.position.y;
        dropdown.localPosition = new Vector3(0, dropdownHidePosY, 0);
        ShowMenu();
    }

    void ShowMenu()
    {
        GameObject.FindWithTag("GameCamera").GetComponent<InputController>().canInput = false;

        scorePopUp = GameObject.FindWithTag("ScorePopUp");

        if(scorePopUp != null)
            scorePopUp.SetActive(false);

        TweenAlpha.Begin(shadow, 1f, 1f);
        menuManager.ShowMenu(gears, dropdown, closeIcon, dropdownPosY, bShowClose);
        StartCoroutine(Center());

        // Time stays frozen while the tutorial is open; HideMenu sets it back to 1.
        Time.timeScale = 0f;
    }

    IEnumerator Center()
    {
        // yield return null still resumes while Time.timeScale is 0, so the page is centred one
        // frame after ShowMenu.
        yield return null;

        tutorialGrid.GetComponent<UICenterOnChild>().CenterOn(tutorialGrid.transform.GetChild(centerChild));
        centerChild = 0;
    }

    public void HideMenu(string menu)
    {
        // The pop-up reference saved in ShowMenu is reused, because FindWithTag does not find
        // inactive objects.
        if (scorePopUp != null)
            scorePopUp.SetActive(true);

        Time.timeScale = 1f;

        TweenAlpha.Begin(shadow, 1f, 0f);
        StartCoroutine(menuManager.HideMenu(gears, dropdown, closeIcon, dropdownHidePosY, bShowClose, true, menu));
        GameObject.FindWithTag("GameCamera").GetComponent<InputController>().canInput = true;
    }

    public void ButtonSound()
    {
        audioManager.PlaySFX(0, false);
    }

    public void CloseButtonSound()
    {
        audioManager.PlaySFX(2, false);
    }
}
