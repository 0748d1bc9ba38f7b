/*
 * Runs an in-game shop for balls and hats. Two Scroller components pick a slot: slot 0 of the
 * array is balls and slot 1 is hats. The selected slot sets the shown name and price, and decides
 * which of the Unlock, Equip and Unequip buttons is visible. A scroller slot number (called ID
 * here) is mapped through a lookup table to an index into the name and price arrays. Purchases,
 * equipped items and the open tab are saved through GameDataManager PlayerPrefs keys built from
 * the slot number. Buying spends money through MissionsManager, saves the unlock flag and starts a
 * timed coroutine that plays effects and then equips the item; while it runs,
 * playingUnlockObjectAnim makes the button handlers and Hide return early.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Shop : MonoBehaviour
{
    /// <summary>
    /// Values double as indexes into scrollers, buttonHighlights, dotsForSlider and the first
    /// dimension of scrollersPaddles, so those arrays must stay in this order.
    /// </summary>
    public enum State
    {
        balls = 0, hats = 1
    };

    private State shopState;
    public Transform cameraTrans;
    public Vector3 cameraHidePos;
    /// <summary>
    /// Captured in Start from the camera's placement in the scene, before the camera is moved to
    /// cameraHidePos.
    /// </summary>
    private Vector3 cameraShowPos;
    public float speed = 4f;
    public Scroller[] scrollers;
    public GuiRectAnim[] buttonHighlights;
    public GameObject[] dotsForSlider;
    public PlayerPreviewObject shopPlayerPreview;
    public PlayerPreviewObject menuPlayerPreview;
    public GuiAnim previewParentAnim;
    public GuiImageAnim slidersBg;

    public GuiRectAnim buttonUnlock;
    public GuiRectAnim buttonEquip;
    public GuiRectAnim buttonUnequip;
    public RotateHat hat;
    public Text objectName;
    public Text objectPrice;
    public Transform unlockParticleTransform;
    private GameObject objectPriceGameObject;

    public SpriteColorAnim mainPreviewPaddle;
    public GameObject scrollerPaddle;
    /// <summary>
    /// Indexed [state, slot]. It is sized in Start by the longest scroller, and a cell holds a
    /// paddle only for a slot that was locked at start; every other cell stays null.
    /// </summary>
    public GameObject[,] scrollersPaddles;
    public GameObject invisibleUnlockButton;

    /// <summary>
    /// Maps a scroller slot to an index into ballNames and ballPrices; for example slot 3 maps to
    /// 5, which is "Green Grass" at price 1200.
    /// </summary>
    private int[] ballIndexFromOldToNew = { 0, 1, 2, 5, 7, 9, 10, 15, 17, 19, 20, 21, 23, 3, 4, 6, 8, 12, 14, 16, 18, 24, 26, 27, 28, 29, 11, 13, 22, 25 };
    private string[] ballNames = { "Black Ball", "Stripped Ball", "Basket Ball", "Hypno Ball", "Tennis Ball", "Green Grass", "Billiard Ball", "Star Power", "Polka Dots", "Cyan Ball",
    "Purple & Black", "Bowling Time!", "Beach Ball", "Boooaaaall!", "Alien Ball", "Blue vs. Black", "Clown Ball", "Volley Ball", "Weirdest Dots", "Power Ball", "Plain Ball", "Helping Hand",
    "Fearless Globe", "Blue Stripe", "Mindless Ball", "Watching Eye", "Dot, dot, dot...", "Pika Ball", "Static Ball", "Space Ball" };
    private int[] ballPrices = { 0, 300, 600, 2000, 2000, 1200, 2000, 1200, 2000, 1200, 1200, 3000, 2000, 3000, 2500, 1200, 2500, 1200, 2500, 1200,
    1200, 2000, 3000, 2000, 2500, 3000, 2500, 3000, 3000, 3000 };
    private int equippedBallID;

    /// <summary>
    /// Covers hat slots 1 to 22 only. GetHatIndexFromID reads entry id - 1 and adds one, so that
    /// slot 0 and index 0 stay reserved for "No hat".
    /// </summary>
    private int[] hatIndexFromOldToNew = { 0, 5, 11, 13, 15, 21, 1, 2, 4, 6, 10, 16, 18, 19, 20, 3, 7, 8, 12, 17, 14, 9 };
    private string[] hatNames = { "No hat", "Baseball Cap", "Flying Cap", "Rice Hat", "Like a Sir", "Wizard Hat", "In the Army", "Construction Worker", "King's Attire", "Wild, Wild West", "Don Corleone",
    "Hey, Santa!", "Chef Sense", "War Bonnet", "Stop! Police!", "Working Class Hero", "Syberian Hat", "Irish Surprise", "Mexican Fiesta", "A-Grade Hat", "Bunny Trouble",
    "Pillaging Equipment", "Cute Hat" };
    private int[] hatPrices = { 0, 1500, 4000, 4000, 5000, 4000, 2000, 4000, 8000, 8000, 10000, 4000, 3000, 8000, 3000, 10000, 3000, 4000, 8000, 4500, 4500,
    4500, 3000 };
    private int equippedHatID;

    private bool needToCancelButton;
    /// <summary>
    /// One-shot flag. UnequipHat sets it and the next UpdateBoard reads it and then clears it, so
    /// UpdateBoard must follow UnequipHat.
    /// </summary>
    private bool afterUnequip;

    private string currentObjectName;
    /// <summary>
    /// Set when an unaffordable purchase opens the diamond shop, so that the next Show keeps the
    /// sliders on the item the player was trying to buy instead of snapping them back to the
    /// equipped ones.
    /// </summary>
    private bool dontMoveSlidersOnShow;
    public bool show;

    private bool playingUnlockObjectAnim;

    private int GetBallIndexFromID(int id)
    {
        return ballIndexFromOldToNew[id];
    }

    /// <summary>
    /// Reverse lookup by linear search over the ball table; returns -1 when no slot maps to the
    /// index.
    /// </summary>
    private int GetBallIDFromIndex(int index)
    {
        for (var i = 0; i < ballIndexFromOldToNew.Length; ++i)
            if (ballIndexFromOldToNew[i] == index)
                return i;

        return -1;
    }

    private int GetHatIndexFromID(int id)
    {
        Debug.Log("GetHatIndexFromID: " + id);
        if (id == 0)
            return 0;
        // Example: id 2 reads entry 1, which is 5, and returns 6; that is "In the Army" with price
        // 2000.
        return (hatIndexFromOldToNew[id - 1] + 1);
    }

    private void StartInitPreviews()
    {
        equippedBallID = GameDataManager.PlayerPrefsGetInt("equippedBallID", 0);
        equippedHatID = GameDataManager.PlayerPrefsGetInt("equippedHatID", 0);

        shopPlayerPreview.SetBallPreview(GetBallIndexFromID(equippedBallID), false);
        menuPlayerPreview.SetBallPreview(GetBallIndexFromID(equippedBallID), false);

        // The preview takes the index minus one, so "No hat" (index 0) is passed as -1.
        shopPlayerPreview.SetHatPreview(GetHatIndexFromID(equippedHatID) - 1);
        menuPlayerPreview.SetHatPreview(GetHatIndexFromID(equippedHatID) - 1);
    }

    /// <summary>
    /// Runs as a coroutine so that setup can span two frames.
    /// </summary>
    IEnumerator Start()
    {
        objectPriceGameObject = objectPrice.gameObject;

        for (var i = 0; i < scrollers.Length; ++i)
        {
            var scroller = scrollers[i];
            // Scroll movement and item selection are the two events that drive board updates.
            scroller.OnScrollerMoved += HandleScrollerMoved;
        }

        for (var i = 0; i < scrollers.Length; ++i)
            scrollers[i].OnItemSelected += HandleSelectedItem;

        // The show position must be read before the camera is moved, because ShowCor and Show
        // depend on it.
        cameraShowPos = cameraTrans.localPosition;
        cameraTrans.localPosition = cameraHidePos;
        SetShopState((State)GameDataManager.PlayerPrefsGetInt("shopState", (int)State.balls));

        // Waits one frame with the shop active before the camera and this object are deactivated.
        yield return null;

        cameraTrans.gameObject.SetActive(false);
        gameObject.SetActive(false);
        StartInitPreviews();


        var maxItems = 0;
        for (var i = 0; i < scrollers.Length; ++i)
            if (maxItems < scrollers[i].itemsCount)
                maxItems = scrollers[i].itemsCount;
        // The grid width is the largest itemsCount, so a shorter scroller leaves trailing cells
        // empty.
        scrollersPaddles = new GameObject[scrollers.Length, maxItems];
        for (var i = 0; i < scrollers.Length; ++i)
            for (var j = 0; j < scrollers[i].itemsCount; ++j)
                if (!IsObjectUnlocked((State)i, j))
                {
                    var newPaddle = Instantiate(scrollerPaddle).transform;
                    newPaddle.parent = scrollers[i].transform;
                    // The paddle sits at the negated slot position from the scroller's pozycje
                    // array, parented to the scroller, so it follows that slot as the scroller
                    // moves.
                    newPaddle.localPosition = new Vector3(-scrollers[i].pozycje[j], 0.04f, -2f);
                    scrollersPaddles[i, j] = newPaddle.gameObject;
                }
        // The paddle template is hidden only after all copies have been made from it.
        scrollerPaddle.SetActive(false);
    }

    private void HandleScrollerMoved()
    {
        needToCancelButton = true;
    }

    /// <summary>
    /// Called when a scroller settles on a slot. Balls get an animated preview, hats an immediate
    /// one, and then the panel is refreshed.
    /// </summary>
    private void HandleSelectedItem(int itemID)
    {
        needToCancelButton = false;
        switch (shopState)
        {
            case State.balls:
                shopPlayerPreview.SetBallPreview(GetBallIndexFromID(itemID), true);
                break;
            case State.hats:
                shopPlayerPreview.SetHatPreview(GetHatIndexFromID(itemID) - 1);
                break;
        }

        UpdateBoard();
    }

    public void ButtonUnequipHat()
    {
        if (playingUnlockObjectAnim)
            return;

        SoundManager.Instance.Play(SoundManager.Sound.buttonDown);
        UnequipHat();
        UpdateBoard();
    }

    /// <summary>
    /// Only hats play a jump. The item under the active scroller is then equipped and the panel
    /// refreshed.
    /// </summary>
    public void ButtonEquip()
    {
        if (playingUnlockObjectAnim)
            return;

        SoundManager.Instance.Play(SoundManager.Sound.buttonDown);
        switch (shopState)
        {
            case State.balls:
                break;
            case State.hats:
                hat.Jump();
                break;
        }
        EquipObject();
        UpdateBoard();
    }

    /// <summary>
    /// Reads the slot under the active scroller and compares its mapped price against the player's
    /// money.
    /// </summary>
    public void ButtonUnlock()
    {
        if (playingUnlockObjectAnim)
            return;

        SoundManager.Instance.Play(SoundManager.Sound.buttonDown);
        var ID = -1;
        switch (shopState)
        {
            case State.balls:
                ID = scrollers[0].GetTargetIndex();
                break;
            case State.hats:
                ID = scrollers[1].GetTargetIndex();
                break;
        }
        var objectPrice = GetObjectPrice(ID);

        if (MissionsManager.Instance.HasMoney(objectPrice))
        {
            MissionsManager.Instance.SpendMoney(objectPrice);
            switch (shopState)
            {
                case State.balls:
                    ExponeaManager.Instance.TrackVirtualPaymentEvent(ballNames[GetBallIndexFromID(ID)],
                        ExponeaManager.CauseOfResourcesSpend.ball_store, objectPrice,
                        ExponeaManager.TypeOfResourcesSpend.diamonds);
                    break;
                case State.hats:
                    ExponeaManager.Instance.TrackVirtualPaymentEvent(hatNames[GetHatIndexFromID(ID)],
                        ExponeaManager.CauseOfResourcesSpend.hat_store, objectPrice,
                        ExponeaManager.TypeOfResourcesSpend.diamonds);
                    break;
            }
            // The unlock flag is saved right after the animation starts. The equip itself happens
            // inside the coroutine about 1.5 seconds later.
            StartCoroutine("UnlockObjectAnimationCor");
            UnlockObject(ID);
        }
        else
        {
            // Not enough money: opens the diamond shop and leaves the purchase state unchanged.
            GameManager.Instance.ShowDiamondShop();
            dontMoveSlidersOnShow = true;
        }
    }

    /// <summary>
    /// Saves the slot number, not the mapped index, as the equipped ID, and updates the menu
    /// preview for the active tab.
    /// </summary>
    private void EquipObject()
    {
        switch (shopState)
        {
            case State.balls:
                var ballID = scrollers[0].GetTargetIndex();
                equippedBallID = ballID;
                menuPlayerPreview.SetBallPreview(GetBallIndexFromID(equippedBallID), false);
                GameDataManager.PlayerPrefsSetInt("equippedBallID", equippedBallID);
                break;
            case State.hats:
                var hatID = scrollers[1].GetTargetIndex();
                equippedHatID = hatID;
                menuPlayerPreview.SetHatPreview(GetHatIndexFromID(hatID) - 1);
                GameDataManager.PlayerPrefsSetInt("equippedHatID", equippedHatID);
                break;
        }
        // Runs for both tabs, so equipping a ball also resets the shop preview's hat to the
        // equipped hat, dropping any hat the player was only browsing.
        shopPlayerPreview.SetHatPreview(GetHatIndexFromID(equippedHatID) - 1);
    }

    /// <summary>
    /// Resets to hat slot 0 and saves it. The flag lets the following UpdateBoard show "no hat"
    /// although the scroller still points at the old hat.
    /// </summary>
    private void UnequipHat()
    {
        equippedHatID = 0;
        menuPlayerPreview.SetHatPreview(GetHatIndexFromID(equippedHatID) - 1);
        GameDataManager.PlayerPrefsSetInt("equippedHatID", equippedHatID);
        afterUnequip = true;
    }

    private bool IsObjectEquipped(int ID)
    {
        switch (shopState)
        {
            case State.balls:
                return equippedBallID == ID;
            case State.hats:
                return equippedHatID == ID;
        }
        return false;
    }

    /// <summary>
    /// Refreshes the name, price, buttons and lock paddle for the slot under the active scroller,
    /// in one of three branches: equipped, unlocked, or locked.
    /// </summary>
    private void UpdateBoard()
    {
        var ID = -1;
        switch (shopState)
        {
            case State.balls:
                ID = scrollers[0].GetTargetIndex();
                currentObjectName = ballNames[GetBallIndexFromID(ID)];
                break;
            case State.hats:
                ID = scrollers[1].GetTargetIndex();
                currentObjectName = hatNames[GetHatIndexFromID(ID)];
                break;
        }
        // Overrides the name of the still-selected hat for the first refresh after unequipping.
        if (afterUnequip)
            currentObjectName = "no hat";

        // Restarting by string name is needed because StopCoroutine with a string only stops
        // coroutines that were started with that same string.
        StopCoroutine("ShowTxt");
        StartCoroutine("ShowTxt");

        var objectPrice = GetObjectPrice(ID);
        // N0 adds group separators and no decimals, for example 10000 as "10,000" under an English
        // culture.
        this.objectPrice.text = objectPrice.ToString("N0");

        if (IsObjectEquipped(ID))
        {
            invisibleUnlockButton.SetActive(false);
            buttonUnlock.Hide();
            buttonEquip.Hide();
            // Balls can never be unequipped, and neither can hat slot 0; any other equipped hat
            // shows Unequip.
            if ((shopState == State.balls) || ((shopState == State.hats) && (ID == 0)))
                buttonUnequip.Hide();
            else
                buttonUnequip.Show();
            objectPriceGameObject.SetActive(false);
            mainPreviewPaddle.Hide();
        }
        else if (IsObjectUnlocked(ID))
        {
            invisibleUnlockButton.SetActive(false);
            buttonUnlock.Hide();
            // Hat slot 0 is always unlocked but has no Equip button; the player reaches it through
            // Unequip instead.
            if ((shopState == State.hats) && (ID == 0))
                buttonEquip.Hide();
            else
                buttonEquip.Show();
            buttonUnequip.Hide();
            objectPriceGameObject.SetActive(false);
            mainPreviewPaddle.Hide();
        }
        else
        {
            invisibleUnlockButton.SetActive(true);
            buttonUnlock.Show();
            buttonEquip.Hide();
            buttonUnequip.Hide();
            // The price label is hidden when the price is zero.
            objectPriceGameObject.SetActive(objectPrice > 0);
            mainPreviewPaddle.Show();
        }

        // Hides the price and resets the shop preview to the saved hat, then clears the flag so
        // that it affects only one refresh.
        if (afterUnequip)
        {
            objectPriceGameObject.SetActive(false);
            shopPlayerPreview.SetHatPreview(GetHatIndexFromID(equippedHatID) - 1);
            afterUnequip = false;
        }
    }

    private int GetObjectPrice(int ID)
    {
        switch (shopState)
        {
            case State.balls:
                return ballPrices[GetBallIndexFromID(ID)];
            case State.hats:
                return hatPrices[GetHatIndexFromID(ID)];
        }
        return 0;
    }

    /// <summary>
    /// Overload for the active tab.
    /// </summary>
    private bool IsObjectUnlocked(int ID)
    {
        if (ID == 0)
            return true;
        return IsObjectUnlocked(shopState, ID);
    }

    /// <summary>
    /// Slot 0 of either tab is always unlocked. Any other slot needs a saved value of exactly 1
    /// under a key such as "ballUnlocked3" or "hatUnlocked3", built from the slot number.
    /// </summary>
    private bool IsObjectUnlocked(State objectType, int ID)
    {
        if (ID == 0)
            return true;
        var isUnlocked = 0;
        switch (objectType)
        {
            case State.balls:
                isUnlocked = GameDataManager.PlayerPrefsGetInt("ballUnlocked" + ID, 0);
                break;
            case State.hats:
                isUnlocked = GameDataManager.PlayerPrefsGetInt("hatUnlocked" + ID, 0);
                break;
        }
        return isUnlocked == 1;
    }

    private void UnlockObject(int ID)
    {
        switch (shopState)
        {
            case State.balls:
                GameDataManager.PlayerPrefsSetInt("ballUnlocked" + ID, 1);
                GameDataManager.PlayerPrefsSetString("LastUnlockedBallName", ballNames[GetBallIndexFromID(ID)]);
                GameManager.Instance.shopTutorialController.DontShowNeverBallsTutorial();
                break;
            case State.hats:
                GameDataManager.PlayerPrefsSetInt("hatUnlocked" + ID, 1);
                GameDataManager.PlayerPrefsSetString("LastUnlockedHatName", hatNames[GetHatIndexFromID(ID)]);
                GameManager.Instance.shopTutorialController.DontShowNeverHatsTutorial();
                break;
        }
        // The paddle cell is null for slots that were unlocked at start; exceptions from the
        // lookup or from SetActive are ignored and the unlock stands.
        try
        {
            scrollersPaddles[(int)shopState, ID].SetActive(false);
        }
        catch (Exception)
        {

        }
    }

    /// <summary>
    /// Erases the shown name one character per frame, then types the new name at 0.05 s per
    /// character in real time. It exits at once when the text already matches.
    /// </summary>
    IEnumerator ShowTxt()
    {
        if (currentObjectName == objectName.text)
            yield break;

        var tmp = objectName.text;
        while (tmp.Length > 0)
        {
            tmp = tmp.Substring(0, (tmp.Length - 1));
            objectName.text = tmp;
            yield return null;
        }

        // Shows prefixes up to one character short; for "Cap" it shows "", "C" and "Ca", and the
        // line after the loop writes "Cap".
        for (var i = 0; i < currentObjectName.Length; ++i)
        {
            objectName.text = currentObjectName.Substring(0, i);
            yield return new WaitForSecondsRealtime(0.05f);
        }

        objectName.text = currentObjectName;
    }

    public void ShopMainButtonPressed()
    {
    }

    public void ScrollLeftButton()
    {
        if (playingUnlockObjectAnim)
            return;

        SoundManager.Instance.Play(SoundManager.Sound.buttonDown);
        scrollers[(int)shopState].ScrollLeft();
    }

    public void ScrollRightButton()
    {
        if (playingUnlockObjectAnim)
            return;

        SoundManager.Instance.Play(SoundManager.Sound.buttonDown);
        scrollers[(int)shopState].ScrollRight();
    }

    /// <summary>
    /// Saves the state only when it changes. It then activates the scroller, highlight and dots at
    /// the state's index and deactivates the others, which relies on the three arrays being
    /// parallel.
    /// </summary>
    private void SetShopState(State state)
    {
        if (shopState != state)
        {
            shopState = state;
            GameDataManager.PlayerPrefsSetInt("shopState", (int)shopState);
        }
        for (var i = 0; i < scrollers.Length; ++i)
            if (i == (int)shopState)
            {
                scrollers[i].gameObject.SetActive(true);
                buttonHighlights[i].Show();
                dotsForSlider[i].gameObject.SetActive(true);
            }
            else
            {
                scrollers[i].gameObject.SetActive(false);
                buttonHighlights[i].Hide();
                dotsForSlider[i].gameObject.SetActive(false);
            }
    }

    /// <summary>
    /// Starts from the hidden camera position on every call, so the camera always glides in from
    /// the same place.
    /// </summary>
    public void Show()
    {
        cameraTrans.localPosition = cameraHidePos;
        cameraTrans.gameObject.SetActive(true);
        show = true;
        gameObject.SetActive(true);
        // Cancels any running HideCor, which would otherwise deactivate this object when it
        // finishes.
        StopAllCoroutines();
        StartCoroutine(ShowCor());
        slidersBg.Show();
        previewParentAnim.Show();
        UpdateBoard();
        // Normally the sliders jump to the equipped ball and hat. After a trip to the diamond shop
        // they stay where they were, and the flag is consumed.
        if (dontMoveSlidersOnShow)
            dontMoveSlidersOnShow = false;
        else
        {
            scrollers[0].SetSliderPosImmediately(equippedBallID);
            scrollers[1].SetSliderPosImmediately(equippedHatID);
            shopPlayerPreview.SetBallPreview(GetBallIndexFromID(equippedBallID), true);
            shopPlayerPreview.SetHatPreview(GetHatIndexFromID(equippedHatID) - 1);
        }
        if (PluginManager.IsPluginManagerReady)
            PluginManager.SetGameState(PMGameState.store);
    }

    /// <summary>
    /// Ignored while unlocking or when already hidden. The object stays active during the glide
    /// out, and HideCor deactivates it at the end.
    /// </summary>
    public void Hide()
    {
        if (playingUnlockObjectAnim)
            return;

        if (!show)
            return;
        show = false;
        gameObject.SetActive(true);
        StopAllCoroutines();
        StartCoroutine(HideCor());
        slidersBg.Hide();
        previewParentAnim.Hide();
        if (PluginManager.IsPluginManagerReady)
            PluginManager.SetGameState(PMGameState.main_menu);
    }

    /// <summary>
    /// Hides every action button and the paddle while the tab changes; SwitchToBalls refreshes them
    /// with UpdateBoard at the end.
    /// </summary>
    public void ShowBallsShop()
    {
        if (playingUnlockObjectAnim)
            return;

        if (shopState == State.balls)
            return;

        SoundManager.Instance.Play(SoundManager.Sound.buttonDown);
        slidersBg.Hide();
        StopAllCoroutines();
        StartCoroutine(SwitchToBalls());

        invisibleUnlockButton.SetActive(false);
        buttonUnlock.Hide();
        buttonEquip.Hide();
        buttonUnequip.Hide();
        mainPreviewPaddle.Hide();
    }

    public void ShowHatsShop()
    {
        if (playingUnlockObjectAnim)
            return;

        if (shopState == State.hats)
            return;

        SoundManager.Instance.Play(SoundManager.Sound.buttonDown);
        slidersBg.Hide();
        StopAllCoroutines();
        StartCoroutine(SwitchToHats());
        
        invisibleUnlockButton.SetActive(false);
        buttonUnlock.Hide();
        buttonEquip.Hide();
        buttonUnequip.Hide();
        mainPreviewPaddle.Hide();
    }

    /// <summary>
    /// Waits for the partial camera retreat, then switches tab and glides back in.
    /// </summary>
    IEnumerator SwitchToBalls()
    {
        yield return StartCoroutine(HideForSwitchCor());
        SoundManager.Instance.Play(SoundManager.Sound.switchShopState);
        // If the hats scroller was left on a locked hat, it is snapped back to the equipped hat
        // before that tab is hidden.
        if (!IsObjectUnlocked(State.hats, scrollers[1].GetTargetIndex()))
            scrollers[1].SetSliderPosImmediately(equippedHatID);
        SetShopState(State.balls);
        StartCoroutine(ShowCor());
        slidersBg.Show();
        UpdateBoard();
    }

    IEnumerator SwitchToHats()
    {
        yield return StartCoroutine(HideForSwitchCor());
        SoundManager.Instance.Play(SoundManager.Sound.switchShopState);
        if (!IsObjectUnlocked(State.balls, scrollers[0].GetTargetIndex()))
            scrollers[0].SetSliderPosImmediately(equippedBallID);
        SetShopState(State.hats);
        StartCoroutine(ShowCor());
        slidersBg.Show();
        UpdateBoard();
    }

    /// <summary>
    /// Each frame covers a fixed fraction of the remaining distance: at 60 fps with speed 4 that is
    /// about 6.7 percent. The loop stops once the camera is within 0.1 units of the target.
    /// </summary>
    IEnumerator ShowCor()
    {
        var anim = true;
        do
        {
            cameraTrans.localPosition = Vector3.Lerp(cameraTrans.localPosition, cameraShowPos, Time.deltaTime * speed);
            if (Vector3.Distance(cameraTrans.localPosition, cameraShowPos) < 0.1f)
                anim = false;

            yield return null;
        } while (anim);
    }

    IEnumerator HideCor()
    {
        var anim = true;
        do
        {
            cameraTrans.localPosition = Vector3.Lerp(cameraTrans.localPosition, cameraHidePos, Time.deltaTime * speed);
            if (Vector3.Distance(cameraTrans.localPosition, cameraHidePos) < 0.1f)
                anim = false;

            yield return null;
        } while (anim);

        gameObject.SetActive(false);
        cameraTrans.gameObject.SetActive(false);
    }

    /// <summary>
    /// A slower, partial retreat used between tabs: it moves at a tenth of the speed and stops once
    /// within 7.5 units of the hidden position, without deactivating anything.
    /// </summary>
    IEnumerator HideForSwitchCor()
    {
        var anim = true;
        do
        {
            cameraTrans.localPosition = Vector3.Lerp(cameraTrans.localPosition, cameraHidePos, Time.deltaTime * speed * 0.1f);
            if (Vector3.Distance(cameraTrans.localPosition, cameraHidePos) < 7.5f)
                anim = false;

            yield return null;
        } while (anim);
    }

    public int GetCurrentBall()
    {
        return GetBallIndexFromID(equippedBallID);
    }

    public int GetCurrentEquippedHat()
    {
        // Uses the same minus-one convention as SetHatPreview, so no hat returns -1.
        return (GetHatIndexFromID(equippedHatID) - 1);
    }

    /// <summary>
    /// Blocks input by setting the flag, hiding the shop controls and disabling both scrollers,
    /// then restores all three after about 2.1 seconds of real time.
    /// </summary>
    IEnumerator UnlockObjectAnimationCor()
    {
        playingUnlockObjectAnim = true;

        BoardManager.Instance.boards[(int)BoardManager.Board.shop].HideControls();
        invisibleUnlockButton.SetActive(false);
        buttonUnlock.Hide();
        for (var i = 0; i < scrollers.Length; ++i)
            scrollers[i].enabled = false;

        ParticlesManager.Instance.ShowDiamondsAnim(ParticlesManager.Instance.diamondsAnimTarget.position, objectPrice.transform.position, 100, false);
        // Real-time waits keep the sequence running at the same pace regardless of Time.timeScale.
        yield return new WaitForSecondsRealtime(0.1f);
        SoundManager.Instance.Play(SoundManager.Sound.spendCoins);

        yield return new WaitForSecondsRealtime(1.4f);
        // Equips only after the diamond animation, so the board still shows the price while the
        // diamonds fly.
        EquipObject();
        UpdateBoard();

        ParticlesManager.Instance.ShowParticles(Color.white, unlockParticleTransform.position, 100);
        yield return new WaitForSecondsRealtime(0.1f);
        SoundManager.Instance.Play(SoundManager.Sound.shopUnlock);

        yield return new WaitForSecondsRealtime(0.5f);
        BoardManager.Instance.boards[(int)BoardManager.Board.shop].Show();

        for (var i = 0; i < scrollers.Length; ++i)
            scrollers[i].enabled = true;

        playingUnlockObjectAnim = false;
    }

    /// <summary>
    /// Counts every ball slot, including the always-unlocked slot 0, and then subtracts one. With
    /// two balls bought the count is 3 and the result is 2.
    /// </summary>
    public int GetUnlockedBallsCount()
    {
        var count = 0;

        for (int i = 0; i < ballNames.Length; i++)
        {
            if (IsObjectUnlocked(State.balls, i))
                count++;
        }
        return (count - 1);
    }

    public int GetUnlockedHatsCount()
    {
        var count = 0;

        for (int i = 0; i < hatNames.Length; i++)
        {
            if (IsObjectUnlocked(State.hats, i))
                count++;
        }
        return (count - 1);
    }

    public string LastUnlockedBallName()
    {
        return GameDataManager.PlayerPrefsGetString("LastUnlockedBallName", string.Empty);
    }

    public string LastUnlockedHatName()
    {
        return GameDataManager.PlayerPrefsGetString("LastUnlockedHatName", string.Empty);
    }

    /// <summary>
    /// Sums the mapped prices of unlocked slots. Slot 0 is always counted but costs 0.
    /// </summary>
    public int TotalSpendForBalls()
    {
        var totalSpend = 0;
        for (int i = 0; i < ballNames.Length; i++)
        {
            if (IsObjectUnlocked(State.balls, i))
                totalSpend += ballPrices[GetBallIndexFromID(i)];
        }
        return totalSpend;
    }

    public int TotalSpendForHats()
    {
        var totalSpend = 0;
        for (int i = 0; i < hatNames.Length; i++)
        {
            if (IsObjectUnlocked(State.hats, i))
                totalSpend += hatPrices[GetHatIndexFromID(i)];
        }
        return totalSpend;
    }

    public string CurrentBallName()
    {
        return ballNames[GetBallIndexFromID(equippedBallID)];
    }

    public string CurrentHatName()
    {
        return hatNames[GetHatIndexFromID(equippedHatID)];
    }

    /// <summary>
    /// Counts every item that is owned or priced within the current diamonds, including the free
    /// ball, then subtracts owned items and the free one. With 700 diamonds and nothing bought,
    /// prices 0, 300 and 600 qualify, giving 3 - 0 - 1 = 2.
    /// </summary>
    public int GetAvailableBallsCount()
    {
        var availableCount = 0;
        var currentDiamondsCount = MissionsManager.Instance.missionBoardController.Diamonds;
        for (int i = 0; i < ballPrices.Length; i++)
        {
            if (ballPrices[GetBallIndexFromID(i)] <= currentDiamondsCount || IsObjectUnlocked(State.balls, i))
                availableCount++;
        }
        return (availableCount - GetUnlockedBallsCount() - 1);
    }

    /// <summary>
    /// Uses the same rule as the ball count. With 1500 diamonds and no hats bought, only prices 0
    /// and 1500 qualify, giving 2 - 0 - 1 = 1.
    /// </summary>
    public int GetAvailableHatsCount()
    {
        var availableCount = 0;
        var currentDiamondsCount = MissionsManager.Instance.missionBoardController.Diamonds;
        for (int i = 0; i < hatPrices.Length; i++)
        {
            if (hatPrices[GetHatIndexFromID(i)] <= currentDiamondsCount || IsObjectUnlocked(State.hats, i))
                availableCount++;
        }
        return (availableCount - GetUnlockedHatsCount() - 1);
    }
}
