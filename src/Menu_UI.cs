/*
 * In-game HUD. Start finds the managers and the level, fills in the target and limit display,
 * draws the boost slots and, in multiplayer, copies the challenger's name and score. Update
 * refreshes score, limit and target from GameManager every frame. Tapping a slot goes through
 * ToggleBoost, which arms, cancels or, for an armed shovel, fires a boost. A used boost arrives
 * through InputController.OnBoostUsed, empties its entry in gameManager.activeBoosts and saves.
 * activeBoostSlot, shovelActive and sluiceActive together decide which taps are allowed.
 */
using UnityEngine;

public class Menu_UI : MonoBehaviour
{
    public Menu_SluiceTimer sluiceTimer;
    public UILabel limitHeading;
    public UILabel limit;
    public UILabel target;
    public GameObject targetTypeIcon;
    public UILabel targetScore;
    public UILabel score;
    public GameObject activeBoosts;
    public GameObject mpHeader;

    public TextMesh limitRef;
    public TextMesh targetRef;
    public TextMesh scoreRef;

    MenuManager menuManager;
    AudioManager audioManager;
    LevelData levelData;
    GameManager gameManager;
    PlayerData playerData;
    bool boostActivated;
    /// <summary>
    /// Index of the armed boost slot, or -1 when none is armed. BoostUsed and ShovelActive index
    /// with it, so they rely on a slot being armed.
    /// </summary>
    int activeBoostSlot = -1;
    /// <summary>
    /// Set by ShovelController.OnShovelActivated and cleared when the shovel boost is used. While
    /// it is set, tapping the shovel's slot swaps tiles instead of cancelling.
    /// </summary>
    bool shovelActive;
    /// <summary>
    /// Set when a "multi" boost is used and cleared by Menu_SluiceTimer when its countdown ends.
    /// While it is set, another multi can't be armed.
    /// </summary>
    public bool sluiceActive;

    private void OnEnable()
    {
        InputController.OnBoostUsed += BoostUsed;

        ShovelController.OnShovelActivated += ShovelActive;
    }

    void OnDisable()
    {
        InputController.OnBoostUsed -= BoostUsed;

        ShovelController.OnShovelActivated -= ShovelActive;

        // A HUD that goes away (a turn swaps it) disarms a boost still armed, so the input and the
        // next HUD agree.
        if (activeBoostSlot >= 0)
        {
            DeactivateBoost();
        }
    }

    // Use this for initialization
    void Start()
    {
        activeBoostSlot = -1;

        audioManager = GameObject.FindGameObjectWithTag("AudioManager").GetComponent<AudioManager>();
        menuManager = GameObject.FindGameObjectWithTag("MenuManager").GetComponent<MenuManager>();
        menuManager.anchorCenter.transform.localPosition = new Vector3(0, 400, 0);

        playerData = GameObject.FindGameObjectWithTag("GameManager").GetComponent<PlayerData>();
        levelData = GameObject.FindGameObjectWithTag("Level").GetComponent<LevelData>();
        gameManager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();

        menuManager.OrientationChanged();

        sluiceTimer.HideSluiceTimer();
        SetTargetInfo();

        if (gameManager.isMultiplayer && mpHeader != null)
        {
            // The challenger's name and score are read from labels under
            // GameManager.challengerInfo, so that object must exist in multiplayer.
            mpHeader.transform.FindChild("Name").GetComponent<UILabel>().text = GameManager.challengerInfo.transform.FindChild("Name").GetComponent<UILabel>().text;
            mpHeader.transform.FindChild("Score").GetComponent<UILabel>().text = GameManager.challengerInfo.transform.FindChild("Score").GetComponent<UILabel>().text;
        }
    }

    void SetTargetInfo()
    {
        limit.text = levelData.limit.ToString();
        target.text = levelData.targetLimit.ToString();
        targetScore.text = levelData.targetLimit.ToString();

        score.text = "0";

        // Score targets show only targetScore. Every other target type hides it and shows a count
        // with an icon set for blocking, drop or tile targets.
        if (levelData.targetType == LevelData.TargetType.Score)
        {
            target.gameObject.SetActive(false);
            targetTypeIcon.gameObject.SetActive(false);
        }
        else if (levelData.targetType != LevelData.TargetType.Score)
        {
            targetScore.gameObject.SetActive(false);

            if(levelData.targetType == LevelData.TargetType.Blocking)
            {
                targetTypeIcon.GetComponent<TargetTypeIcon>().SetBlocking();
            }
            else if (levelData.targetType == LevelData.TargetType.Drop)
            {
                targetTypeIcon.GetComponent<TargetTypeIcon>().SetDrop();
            }
            else if (levelData.targetType == LevelData.TargetType.Tile)
            {
                // The tile type is assigned before SetTile, which draws from it.
                targetTypeIcon.GetComponent<TargetTypeIcon>().targetTileType = levelData.targetTile;
                targetTypeIcon.GetComponent<TargetTypeIcon>().SetTile();
            }
        }

        if (levelData.limitType == LevelData.LimitType.Moves)
        {
            limitHeading.text = "MOVES LEFT";
        }
        else
        {
            limitHeading.text = "TIME LEFT";
        }

        SetBoostSlots();
    }

    private void ShowUI()
    {

    }

    public void HideUI()
    {
       
    }

    void Update()
    {
        score.text = gameManager.currentScore.ToString();

        if(levelData.limitType == LevelData.LimitType.Timed)
        {
            // Timed limits are formatted through CustomTime; move limits show the raw count.
            limit.text = CustomTime.ConvertSecondsToTime(gameManager.limit);
        }
        else
        {
            limit.text = gameManager.limit.ToString();
        }

        target.text = gameManager.targetProgress.ToString();
        targetScore.text = gameManager.levelTarget.ToString();
    }

    void SetBoostSlots()
    {
        // Each index x needs a child "Slot x" under activeBoosts. The highlight's alpha goes to 0
        // with zero duration, clearing any armed highlight at once.
        for(int x = 0; x < gameManager.activeBoosts.Length; x++)
        {
            TweenAlpha.Begin(activeBoosts.transform.FindChild("Slot " + x.ToString()).FindChild("Highlight").gameObject, 0f, 0f);

            if (gameManager.activeBoosts[x] == "tnt")
            {
                // Each known boost id picks its icon and null gives a blank pixel sprite; an
                // unknown id keeps the previous sprite.
                activeBoosts.transform.FindChild("Slot " + x.ToString()).FindChild("Boost").GetComponent<UISprite>().spriteName = "t_Boost_Dymanite";
            }

            if (gameManager.activeBoosts[x] == "pickaxe")
            {
                activeBoosts.transform.FindChild("Slot " + x.ToString()).FindChild("Boost").GetComponent<UISprite>().spriteName = "t_Boost_Pick";
            }

            if (gameManager.activeBoosts[x] == "shovel")
            {
                activeBoosts.transform.FindChild("Slot " + x.ToString()).FindChild("Boost").GetComponent<UISprite>().spriteName = "t_Boost_Shovel";
            }

            if (gameManager.activeBoosts[x] == "hardhat")
            {
                activeBoosts.transform.FindChild("Slot " + x.ToString()).FindChild("Boost").GetComponent<UISprite>().spriteName = "t_Boost_Hardhat";
            }

            if (gameManager.activeBoosts[x] == "multi")
            {
                activeBoosts.transform.FindChild("Slot " + x.ToString()).FindChild("Boost").GetComponent<UISprite>().spriteName = "t_Boost_Sluice";
            }

            if (gameManager.activeBoosts[x] == null)
            {
                activeBoosts.transform.FindChild("Slot " + x.ToString()).FindChild("Boost").GetComponent<UISprite>().spriteName = "t_pixel";
            }
        }
    }

    public void ToggleBoost(string slotName)
    {
        // The slot number comes from the button's name, so "Slot 2" gives 2.
        int slot = int.Parse(slotName.Replace("Slot ", string.Empty));
        bool hasBoost = false;

        if (gameManager.activeBoosts[slot] != null)
        {
            hasBoost = true;
        }

        // With nothing armed, the slot is armed if it holds a boost, except for a "multi" while
        // the sluice is running.
        if (activeBoostSlot < 0 && hasBoost)
        {
            if (gameManager.activeBoosts[slot] != "multi" ||
                (gameManager.activeBoosts[slot] == "multi" && !sluiceActive))
            {
                ActivateBoost(slot);
            }
        }
        else if(hasBoost && shovelActive && activeBoostSlot == slot)
        {
            // The armed shovel's slot was tapped again after the shovel became active:
            // ShovelController tries the swap, and only a successful swap consumes the boost.
            if(GameObject.FindWithTag("Shovel").GetComponent<ShovelController>().SwapTiles())
            {
                BoostUsed();
            }
        }
        else if(hasBoost && !shovelActive && !sluiceActive)
        {
            // Any other tap on a filled slot cancels the armed boost, even from a different slot,
            // unless the shovel or sluice is active. Tapping an empty slot does nothing.
            DeactivateBoost();
        }
    }

    public void ActivateBoost(int slotNumber)
    {
        if(activeBoostSlot < 0)
        {
            // Each recognised id starts the matching boost input on the camera's InputController
            // and records the slot as armed.
            if (gameManager.activeBoosts[slotNumber] == "tnt")
            {
                GameObject.FindWithTag("GameCamera").GetComponent<InputController>().StartBoostInput(gameManager.activeBoosts[slotNumber]);
                boostActivated = true;
                activeBoostSlot = slotNumber;
            }

            if (gameManager.activeBoosts[slotNumber] == "pickaxe")
            {
                GameObject.FindWithTag("GameCamera").GetComponent<InputController>().StartBoostInput(gameManager.activeBoosts[slotNumber]);
                boostActivated = true;
                activeBoostSlot = slotNumber;
            }

            if (gameManager.activeBoosts[slotNumber] == "shovel")
            {
                GameObject.FindWithTag("GameCamera").GetComponent<InputController>().StartBoostInput(gameManager.activeBoosts[slotNumber]);
                boostActivated = true;
                activeBoostSlot = slotNumber;
            }

            if (gameManager.activeBoosts[slotNumber] == "hardhat")
            {
                GameObject.FindWithTag("GameCamera").GetComponent<InputController>().StartBoostInput(gameManager.activeBoosts[slotNumber]);
                boostActivated = true;
                activeBoostSlot = slotNumber;
            }

            if (gameManager.activeBoosts[slotNumber] == "multi" && !sluiceActive)
            {
                GameObject.FindWithTag("GameCamera").GetComponent<InputController>().StartBoostInput(gameManager.activeBoosts[slotNumber]);
                boostActivated = true;
                activeBoostSlot = slotNumber;
            }

            if (gameManager.activeBoosts[slotNumber] == null)
            {
                GameObject.FindWithTag("GameCamera").GetComponent<InputController>().StartBoostInput(gameManager.activeBoosts[slotNumber]);
                boostActivated = true;
                activeBoostSlot = slotNumber;
            }

            // Feedback for arming: the highlight fades in over 0.25 seconds, "BOOST ACTIVE" text
            // pops up, the camera shakes slightly and a sound plays.
            if (boostActivated)
            {
                TweenAlpha.Begin(activeBoosts.transform.FindChild("Slot " + slotNumber.ToString()).FindChild("Highlight").gameObject, 0.25f, 1f);
                Menu_PopUpText.CreateBonusText("BOOST ACTIVE");

                GameObject.FindGameObjectWithTag("GameCamera").GetComponent<CameraShake>().SmallShake();
                audioManager.PlaySFX(1, true);
            }
        }
        else
        {
            // When a boost is already armed, this call cancels it instead of arming another.
            DeactivateBoost();
        }
    }

    public void DeactivateBoost()
    {
        audioManager.PlaySFX(2, true);
        GameObject.FindWithTag("GameCamera").GetComponent<InputController>().StopBoostInput();
        activeBoostSlot = -1;
        // Redrawing the slots also fades every highlight back out.
        SetBoostSlots();
    }

    public void BoostUsed()
    {
        // Reached from InputController.OnBoostUsed or from the shovel swap in ToggleBoost. The
        // armed slot's entry is cleared, so SetBoostSlots below draws it blank.
        if (gameManager.activeBoosts[activeBoostSlot] == "tnt")
        {
            gameManager.activeBoosts[activeBoostSlot] = null;
        }

        if (gameManager.activeBoosts[activeBoostSlot] == "pickaxe")
        {
            gameManager.activeBoosts[activeBoostSlot] = null;
        }

        if (gameManager.activeBoosts[activeBoostSlot] == "shovel")
        {
            gameManager.activeBoosts[activeBoostSlot] = null;
            shovelActive = false;
        }

        if (gameManager.activeBoosts[activeBoostSlot] == "hardhat")
        {
            gameManager.activeBoosts[activeBoostSlot] = null;
        }

        if (gameManager.activeBoosts[activeBoostSlot] == "multi" && !sluiceActive)
        {
            gameManager.activeBoosts[activeBoostSlot] = null;

            // Starting the sluice blocks arming another multi until Menu_SluiceTimer clears the
            // flag.
            sluiceActive = true;
        }

        // The highlight lookup uses activeBoostSlot, so it must run before the index is reset to
        // -1.
        activeBoosts.transform.FindChild("Slot " + activeBoostSlot).FindChild("Highlight").GetComponent<UISprite>().spriteName = "t_ButtonCloseSmall";
        activeBoostSlot = -1;
        SetBoostSlots();

        playerData.Save();
    }

    void ShovelActive()
    {
        // ShovelController raises this once the shovel is active, and the armed slot's highlight
        // switches to the shovel-active sprite.
        shovelActive = true;
        Debug.Log(activeBoostSlot.ToString());
        activeBoosts.transform.FindChild("Slot " + activeBoostSlot).FindChild("Highlight").GetComponent<UISprite>().spriteName = "t_Boost_ShovelActivate";
    }

    public void ButtonSound()
    {
        audioManager.PlaySFX(0, false);
    }
}
