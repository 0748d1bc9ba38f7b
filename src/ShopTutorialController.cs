/*
 * Decides whether to show a one-time shop tutorial for balls or hats, using two flags saved
 * through GameDataManager that default to 1. A flag is cleared when its tutorial is shown or,
 * through Shop.UnlockObject, when an item of that kind is bought. A tutorial qualifies only while
 * the shop reports more than one affordable item not yet owned.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopTutorialController : MonoBehaviour
{
    public GameObject ballsObj;
    public GameObject hatsObj;
    public Text shopCounterNotificationTxt;
    private bool CanShowBallsTutorial
    {
        get { return GameDataManager.PlayerPrefsGetInt("canShowBallShopTutorial", 1) == 1; }
        // Only false is written; assigning true does nothing, so a cleared flag stays cleared.
        set
        {
            if (!value)
                GameDataManager.PlayerPrefsSetInt("canShowBallShopTutorial", 0);
        }
    }
    private bool CanShowHatsTutorial
    {
        get { return GameDataManager.PlayerPrefsGetInt("canShowHatsShopTutorial", 1) == 1; }
        set
        {
            if (!value)
                GameDataManager.PlayerPrefsSetInt("canShowHatsShopTutorial", 0);
        }
    }

    public void DontShowNeverBallsTutorial() { CanShowBallsTutorial = false; }
    public void DontShowNeverHatsTutorial() { CanShowHatsTutorial = false; }

    public bool CanShow()
    {
        return (CanShowBallsTutorial || CanShowHatsTutorial) &&
               (((BoardManager.Instance.shop.GetAvailableBallsCount() > 1) && CanShowBallsTutorial) ||
               ((BoardManager.Instance.shop.GetAvailableHatsCount() > 1) && CanShowHatsTutorial));
    }
    /// <summary>
    /// The balls tutorial takes priority. The hats branch checks only its flag, and an error is
    /// logged when neither branch applies.
    /// </summary>
    public void Show()
    {
        if (CanShowBallsTutorial && BoardManager.Instance.shop.GetAvailableBallsCount() > 1)
        {
            CanShowBallsTutorial = false;
            ballsObj.SetActive(true);
            hatsObj.SetActive(false);
        }
        else
            if (CanShowHatsTutorial)
        {
            CanShowHatsTutorial = false;
            ballsObj.SetActive(false);
            hatsObj.SetActive(true);
        }
        else
            Debug.LogError("[GalmeLor] assertion error");

        BoardManager.Instance.SwitchBoard(BoardManager.Board.shopTutorial);
    }

    public void OkButton()
    {
        SoundManager.Instance.Play(SoundManager.Sound.buttonDown);
        // Switches to the level select board first and then to the shop.
        BoardManager.Instance.SwitchBoard(BoardManager.Board.levelSelect);
        BoardManager.Instance.SwitchBoard(BoardManager.Board.shop);
    }
}
