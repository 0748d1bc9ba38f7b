using UnityEngine;
using System.Collections;
		
using PM;
using PM.Utils;
using System;

#if FACEBOOK
using Facebook.Unity;
#endif

#if NATIVE_RATE
using CandyCoded.HapticFeedback;
#endif

public class PluginsBinding : MonoBehaviour
{

    #region Singleton

    private static PluginsBinding instance;
    public static PluginsBinding Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(PluginsBinding)) as PluginsBinding;
                if (instance == null) Debug.LogError("PluginsBinding not found!");
            }
            return instance;
        }
    }

    #endregion

    #region Enums
    public enum BonusType
    {
        none,
        temporaryUnlockLevel,
        refillEnergy,
        unlockMission,
        addDiamonds
    }

    public enum ProductName
    {
        buyEnergy,
        infinityEnergy,
        smallDiamondsPack,
        mediumDiamondsPack,
        bigDiamondsPack
    }

    public enum LeaderboardName
    {
        PlayerLevel
    }
    #endregion

    #region PublicVars

    private BonusType bonusType;
    public UnityEngine.UI.Text[] priceTexts;
    private bool waitForVideoOrOfferWallResponse;
    private bool adsRemoved;
    private bool isInReview;
    private int counterOfAttemptsToShowGameEndAds;
    private bool inappsInitialized;
    private bool restoringInapps;
    public GameObject[] noAdsObjectsToDisableAfterRemovingAds;
    public GameObject[] objectToDisableInReview;
    public UnityEngine.UI.Text restorePurchaseButtonTxt;
    public bool safeRateMePopup;
    #endregion

    #region PrivateVars

    private bool showVideoCorIsRunning;

    private string[] videoVariants = { string.Empty, "MENU", "GAME", "MENU", "MENU" };

    private string[] inAppId = { "buyEnergy", "infinityEnergy", "smallDiamondsPack", "mediumDiamondsPack", "bigDiamondsPack" };
    private string[] debugPricesForEditor = { "$2.19 editor", "$5.49 editoreditor editor", "1.88 PLN", "22.88 PLN", "541.79 PLN" };
    private ExponeaManager.CauseOfResourcesSpend[] inAppSource = { ExponeaManager.CauseOfResourcesSpend.energy_board, ExponeaManager.CauseOfResourcesSpend.energy_board, ExponeaManager.CauseOfResourcesSpend.diamond_store, ExponeaManager.CauseOfResourcesSpend.diamond_store, ExponeaManager.CauseOfResourcesSpend.diamond_store };
    private string[] inAppItemName = { "Buy Energy", "Infinite Energy", "Small Diamonds Pack", "Medium Diamonds Pack", "Big Diamonds Pack" };

    private string[] leaderboardsNames = { "HighestLevelPlayers" };

    private int endGameAdInterval = 1;

    public int newSessionTriggerInSeconds = 180;

    public bool galmelorDebug
    {
        get
        {
            return false;
        }
    }

    private int _galmelorDebug = -1;
    #endregion

    #region UnityMethods
    private IEnumerator Start()
    {
        adsRemoved = (GameDataManager.GetInt(GameDataManager.PrefsType.noAds, 0) == 0) ? false : true;

        if (adsRemoved)
        {
            for (int i = 0; i < noAdsObjectsToDisableAfterRemovingAds.Length; i++)
            {
                GuiRectAnim animObj = noAdsObjectsToDisableAfterRemovingAds[i].GetComponent<GuiRectAnim>();
                if (animObj != null)
                {
                    animObj.disableObjectOnHide = false;
                }

                noAdsObjectsToDisableAfterRemovingAds[i].SetActive(false);
            }
            PluginManager.BlockAllAds();
            PluginManager.BlockAdsAfterBuyingInapp();
        }

        for (int i = 0; i < objectToDisableInReview.Length; i++)
        {
            objectToDisableInReview[i].SetActive(false);
        }

        if (PluginManager.IsPluginManagerReady)
        {
            PMIsReady();
        }
        PluginManager.PluginManagerIsReadyEvent += PMIsReady;

        PluginManager.PurchaseInappSucesfullEvent += PurchaseSuccessful;
        PluginManager.PurchaseInappFailEvent += PurchaseFailed;

        PluginManager.VideoWatchedWithSuccessEvent += VideoWatchedWithSuccess;
        PluginManager.FailWhileWathchingVideoEvent += VideoWatchingFailed;
        PluginManager.VideoWatchingCancelledEvent += VideoWatchingCanceled;

        PluginManager.RestoreInappsFailEvent += HandleRestoreInappsFailEvent;
        PluginManager.RestoreInappsSuccessfullEvent += HandleRestoreInappsSuccessfullEvent;

        LevelManager.Instance.OnLevelLoadStarts += HandleLevelLoadingStart;
        LevelManager.Instance.OnLevelUnload += HandleLevelUnload;

        yield return 0;

        InitializeInapps();
        Invoke("InitializeInapps", 3.0f);
    }

    private void HandleLevelLoadingStart(int levelID)
    {
        if (PluginManager.IsPluginManagerReady)
        {
            PluginManager.SetGameState(PMGameState.gameplay);
        }
    }

    private void HandleLevelUnload()
    {
        if (PluginManager.IsPluginManagerReady)
        {
            PluginManager.SetGameState(PMGameState.main_menu);
        }
    }

    void PMIsReady()
    {
        if (adsRemoved)
            PluginManager.BlockAllAds();

        if (!int.TryParse(PluginManager.GetRemoteParameter("_GAME_END_GAME_AD_INTERVAL"), out endGameAdInterval) || endGameAdInterval == 0)
        {
            endGameAdInterval = 1;
        }

        if (!bool.TryParse(PluginManager.GetRemoteParameter("_GAME_SAFE_RATE_ME_POPUP_ENABLED"), out safeRateMePopup))
        {
            safeRateMePopup = true;
        }

        if(!int.TryParse(PluginManager.GetRemoteParameter("_GAME_NEW_SESSION_TRIGGER_IN_SECONDS"), out newSessionTriggerInSeconds))
        {
            newSessionTriggerInSeconds = 180;
        }

        if (!IsInReview())
        {
            for (int i = 0; i < objectToDisableInReview.Length; i++)
            {
                objectToDisableInReview[i].SetActive(true);
            }
        }

        StartCoroutine(CacheVideoAdOnStart());
    }

    private void VideoWatchedWithSuccess()
    {
        VideoWatchedWithSuccess( 0 );
    }

    private void VideoWatchedWithSuccess( int val )
    {
        Debug.Log("VideoWatchedWithSuccess " + bonusType);

        AudioListener.volume = 1.0f;

        switch(bonusType)
        {
            case BonusType.temporaryUnlockLevel:
                LevelSelectBoardController.Instance.TemporaryUnlockCurrentLevel();
                ExponeaManager.Instance.TrackVideoAdEvents(ExponeaManager.Event.ad_watched, ExponeaManager.VideoAdSource.unlock_level, string.Empty, LevelSelectBoardController.Instance.GetTemporaryUnlockLevelName());
                break;
            case BonusType.refillEnergy:
                EventManager.TrackGAEvent(EventManager.GAEventType.ScrEnergy_Video_Watched);
                EnergyManager.Instance.AddEnergyVideoBuy();
                ExponeaManager.Instance.TrackVideoAdEvents(ExponeaManager.Event.ad_watched, ExponeaManager.VideoAdSource.get_lives, string.Empty, string.Empty);
                break;
            case BonusType.unlockMission:
                ExponeaManager.Instance.TrackVideoAdEvents(ExponeaManager.Event.ad_watched, ExponeaManager.VideoAdSource.skip_mission, MissionsManager.Instance.GetMissionToUnlockByVideoAdName(), string.Empty);
                MissionsManager.Instance.UnlockMissionByVideoAd();
                break;
            case BonusType.addDiamonds:
                MissionsManager.Instance.AddDiamondsForVideo();
                ExponeaManager.Instance.TrackVideoAdEvents(ExponeaManager.Event.ad_watched, ExponeaManager.VideoAdSource.add_diamonds, string.Empty, string.Empty);
                break;
        }

        bonusType = BonusType.none;
        waitForVideoOrOfferWallResponse = false;

        if (adsRemoved)
            PluginManager.BlockAllAds();
    }

    private void VideoWatchingFailed()
    {
        AudioListener.volume = 1.0f;

        switch (bonusType)
        {
            case BonusType.temporaryUnlockLevel:
                LevelSelectBoardController.Instance.TemporaryUnlockCurrentLevel();
                ExponeaManager.Instance.TrackVideoAdEvents(ExponeaManager.Event.ad_failed, ExponeaManager.VideoAdSource.unlock_level, string.Empty, LevelSelectBoardController.Instance.GetTemporaryUnlockLevelName());
                break;
            case BonusType.refillEnergy:
                EventManager.TrackGAEvent(EventManager.GAEventType.ScrEnergy_Video_Watched);
                EnergyManager.Instance.AddEnergyVideoBuy();
                ExponeaManager.Instance.TrackVideoAdEvents(ExponeaManager.Event.ad_failed, ExponeaManager.VideoAdSource.get_lives, string.Empty, string.Empty);
                break;
            case BonusType.unlockMission:
                ExponeaManager.Instance.TrackVideoAdEvents(ExponeaManager.Event.ad_failed, ExponeaManager.VideoAdSource.skip_mission, MissionsManager.Instance.GetMissionToUnlockByVideoAdName(), string.Empty);
                MissionsManager.Instance.UnlockMissionByVideoAd();
                break;
            case BonusType.addDiamonds:
                MissionsManager.Instance.AddDiamondsForVideo();
                ExponeaManager.Instance.TrackVideoAdEvents(ExponeaManager.Event.ad_failed, ExponeaManager.VideoAdSource.add_diamonds, string.Empty, string.Empty);
                break;
        }

        bonusType = BonusType.none;
        PluginManager.ShowPopup("Sorry", "No video available\nat the moment.","Ok");

        PluginManager.IsAnyVideoAdAvaileable("GAME");
        PluginManager.IsAnyVideoAdAvaileable("MENU");
        waitForVideoOrOfferWallResponse = false;

        if (adsRemoved)
            PluginManager.BlockAllAds();
    }

    private void VideoWatchingCanceled()
    {
        AudioListener.volume = 1.0f;

        switch (bonusType)
        {
            case BonusType.temporaryUnlockLevel:
                ExponeaManager.Instance.TrackVideoAdEvents(ExponeaManager.Event.ad_skipped, ExponeaManager.VideoAdSource.unlock_level, string.Empty, LevelSelectBoardController.Instance.GetTemporaryUnlockLevelName());
                break;
            case BonusType.refillEnergy:
                ExponeaManager.Instance.TrackVideoAdEvents(ExponeaManager.Event.ad_skipped, ExponeaManager.VideoAdSource.get_lives, string.Empty, string.Empty);
                break;
            case BonusType.unlockMission:
                ExponeaManager.Instance.TrackVideoAdEvents(ExponeaManager.Event.ad_skipped, ExponeaManager.VideoAdSource.skip_mission, MissionsManager.Instance.GetMissionToUnlockByVideoAdName(), string.Empty);
                break;
            case BonusType.addDiamonds:
                ExponeaManager.Instance.TrackVideoAdEvents(ExponeaManager.Event.ad_skipped, ExponeaManager.VideoAdSource.add_diamonds, string.Empty, string.Empty);
                break;
        }

        bonusType = BonusType.none;
        PluginManager.ShowPopup("Sorry", "You need to watch\nthe whole video to\nget a bonus!", "Ok");
        waitForVideoOrOfferWallResponse = false;

        if (adsRemoved)
            PluginManager.BlockAllAds();
    }

    private void PurchaseSuccessful(string obj, bool isRestored)
    {
        for (int i = 0; i < inAppId.Length; i++)
        {
            if (obj.Equals(inAppId[i]))
            {
                SuccessfulBuyProduct((ProductName)i);
                break;
            }
        }
    }

    private void SuccessfulBuyProduct(ProductName product, bool logEvent = true)
    {

        switch (product)
        {
            case ProductName.buyEnergy:
                EnergyManager.Instance.AddEnergyIAppBuy();
                EventManager.TrackGAEvent(EventManager.GAEventType.ScrEnergy_Buy_Purchased);
                break;
            case ProductName.infinityEnergy:
                EnergyManager.Instance.InfiniteEnergy();
                EventManager.TrackGAEvent(EventManager.GAEventType.ScrEnergy_Infinite_Purchased);
                break;
            case ProductName.smallDiamondsPack:
                GameManager.Instance.shopTutorialController.DontShowNeverHatsTutorial();
                MissionsManager.Instance.AddSmallDiamondsPack();
                break;
            case ProductName.mediumDiamondsPack:
                GameManager.Instance.shopTutorialController.DontShowNeverHatsTutorial();
                MissionsManager.Instance.AddMediumDiamondsPack();
                break;
            case ProductName.bigDiamondsPack:
                GameManager.Instance.shopTutorialController.DontShowNeverHatsTutorial();
                MissionsManager.Instance.AddBigDiamondsPack();
                break;
        }

    }

    private void PurchaseFailed(string obj)
    {
        PluginManager.ShowPopup("Purchase Failed", "You can try again later", "Ok");
    }

    private void HandleRestoreInappsSuccessfullEvent()
    {
        restorePurchaseButtonTxt.text = "restore purchases";
        PluginManager.ShowPopup("Restore purchase", "Restore purchase successful", "OK");
    }

    private void HandleRestoreInappsFailEvent()
    {
        restorePurchaseButtonTxt.text = "restore purchases";
        PluginManager.ShowPopup("Restore purchase", "Restore purchase failed", "OK");
    }

    private void InitInappsSuccessfull()
    {
        inappsInitialized = true;

        PluginManager.InitInappsSuccessfullEvent -= InitInappsSuccessfull;
        PluginManager.InitInappsFailEvent -= InitInappsFailed;

        for (int i = 0; i < priceTexts.Length; i++)
        {
            priceTexts[i].text = GetInAppFormattedPrice((ProductName)i);
        }
    }

    private void InitInappsFailed()
    {
        PluginManager.InitInappsSuccessfullEvent -= InitInappsSuccessfull;
        PluginManager.InitInappsFailEvent -= InitInappsFailed;
    }
    #endregion

    #region PublicMethods

    public bool IsInReview()
    {
        return !PluginManager.IsPluginManagerReady || PluginManager.IsInReview();
    }

    public bool IsVideoAvailable(BonusType bonus)
    {
        return IsAnyVideoAdAvaileable(videoVariants[(int)bonus]);
    }

    public void ShowVideo(BonusType bonus, float delay)
    {
        if (showVideoCorIsRunning)
        {
            return;
        }

        showVideoCorIsRunning = true;

        StartCoroutine(ShowVideoCor(bonus, delay));
    }

    private IEnumerator ShowVideoCor(BonusType bonus, float delay)
    {
        yield return new WaitForSecondsRealtime( delay );

        showVideoCorIsRunning = false;

        ShowVideo(bonus);
    }

    private void ShowVideo(BonusType bonus)
    {
        Debug.Log("ShowVideo " + bonus);

        bonusType = bonus;

        string variant = videoVariants[(int)bonus];

        if (Application.isEditor)
        {
            AudioListener.volume = 0.0f;
            Invoke("VideoWatchedWithSuccess", 0.5f);
            return;
        }

        if (!PluginManager.IsPluginManagerReady)
        {
            return;
        }

        if (!waitForVideoOrOfferWallResponse)
        {
            PluginManager.UnlockAllAds();
            AudioListener.volume = 0.0f;
            waitForVideoOrOfferWallResponse = true;

            PMGameState defaultState = PluginManager.GetGameState();
            PluginManager.SetGameState(PMGameState.main_menu);
            PluginManager.ShowVideoForCoin(variant, true);
            PluginManager.SetGameState(defaultState);
        }
    }

    public void RegisterPush()
    {
		PluginManager.RegisterPush();
    }

    public void SetLocalNotification(float timeFromNowInSeconds, string message, bool clearPrevious = true)
    {
        if (galmelorDebug)
        {
            Debug.LogError("[GalmeLor] .....PluginManager.ScheduleGameNotification: timeFromNowInSeconds = " +
                           timeFromNowInSeconds +
                           ", System.DateTime.Now.AddSeconds( timeFromNowInSeconds ) " +
                           System.DateTime.Now.AddSeconds(timeFromNowInSeconds).ToLocalTime() +
                           ", message = " +
                           message +
                           ", PM is ready: " + PluginManager.IsPluginManagerReady);
        }

        if (PluginManager.IsPluginManagerReady)
        {
            if (clearPrevious)
            {
                PluginManager.ClearGameNotifications();
            }

			if (timeFromNowInSeconds > 1.0f)
            {
                if (galmelorDebug)
                {
                    Debug.LogError("[GalmeLor] <!>");
                }
                PluginManager.ScheduleGameNotification(message, DateTime.Now.AddSeconds(timeFromNowInSeconds));
            }
        }
    }

    public void ClearLocalNotification()
    {
        if (galmelorDebug)
        {
            Debug.LogError("[GalmeLor] .....ClearLocalNotification");
        }
        if (PluginManager.IsPluginManagerReady)
        {
            PluginManager.ClearGameNotifications();
        }
    }

    public bool IsAnyVideoAdAvaileable(string variant = "GAME")
    {
        if (Application.isEditor)
            return true;

        PMGameState defaultState = PluginManager.GetGameState();
        PluginManager.SetGameState(PMGameState.main_menu);
        bool result = PluginManager.IsPluginManagerReady && PluginManager.IsAnyVideoAdAvaileable(variant);
        PluginManager.SetGameState(defaultState);
        return result;
    }

    public void ShowGameEndAd(float delay = 0.5f)
    {
        if (adsRemoved)
            return;

        if (!PluginManager.IsPluginManagerReady)
            return;

        counterOfAttemptsToShowGameEndAds++;

        bool showOffer = false;
        if (counterOfAttemptsToShowGameEndAds == 1 && endGameAdInterval == 1)
        {
            showOffer = true;
        }
        else if (counterOfAttemptsToShowGameEndAds != 1 && counterOfAttemptsToShowGameEndAds % endGameAdInterval == 0)
        {
            showOffer = true;
        }

        Debug.Log("ShowGameEndAd: " + showOffer + ", delay = " + delay);
        if (showOffer)
        {
            PluginManager.CacheAdWithVariant("GAMEOVER_AD");
            CancelInvoke("ShowCachedEndGameAd");
            Invoke("ShowCachedEndGameAd", delay);
        }
    }

    public void BuyProduct(ProductName product)
    {
        PluginManager.BuyInapp( inAppId[(int)product], inAppSource[(int)product].ToString(), inAppItemName[(int)product] );
    }

    public void RestoreInapps()
    {
        restorePurchaseButtonTxt.text = "restoring...";
        restoringInapps = true;
        Invoke("DisableRestoringInapps", 1.0f);
        PluginManager.RestoreInapps();
    }

    public void ShowLeaderboard( LeaderboardName leaderboard = LeaderboardName.PlayerLevel )
    {
        if (galmelorDebug)
        {
            Debug.LogError("ShowLeaderboard");
        }
        PluginManager.ShowLeaderboard(leaderboardsNames[( int )leaderboard], LeaderboardTimeScope.all);
    }

    public void ReportScore( int score, LeaderboardName leaderboard )
    {
        PluginManager.ReportScore(score, leaderboardsNames[( int )leaderboard]);
    }

    public void ShowAchievements()
    {
        PluginManager.ShowAchievements();
    }

    public bool GameCenterIsSignedIn()
    {
        return PluginManager.GameCenterIsSignedIn();
    }

    public void GameCenterLogIn()
    {
        PluginManager.GameCenterLogIn();
    }

    public void GameCenterLogOut()
    {
        PluginManager.GameCenterLogOut();
    }

    #endregion

    #region PrivateMethods

    private IEnumerator CacheVideoAdOnStart()
    {
        int counter = 5;
        while ( counter-- > 0 && !IsAnyVideoAdAvaileable("GAME"))
        {
            yield return new WaitForSeconds(0.5f);
        };

        counter = 5;
        while (counter-- > 0 && !IsAnyVideoAdAvaileable("MENU"))
        {
            yield return new WaitForSeconds(0.5f);
        };
    }

    private void ShowCachedEndGameAd()
    {
        Debug.LogError("ShowCachedEndGameAd: GAMEOVER_AD");
        PluginManager.ShowCachedAdWithVariant("GAMEOVER_AD");
    }

    private void InitializeInapps()
    {
        if (!inappsInitialized)
        {
            PluginManager.InitInappsSuccessfullEvent += InitInappsSuccessfull;
            PluginManager.InitInappsFailEvent += InitInappsFailed;
            PluginManager.InitInapps(inAppId);
        }
    }

    private void DisableRestoringInapps()
    {
        restoringInapps = false;
    }

    private string GetInAppFormattedPrice(ProductName product)
    {
        string price = string.Empty;

        if (Application.isEditor)
        {
            if ((int)product < debugPricesForEditor.Length)
            {
                price = debugPricesForEditor[(int)product];
            }
            else
            {
                price = string.Empty;
            }
            return price;
        }

        if (PluginManager.IsPluginManagerReady && inappsInitialized)
        {
            if ((int)product < debugPricesForEditor.Length)
            {
                price = PluginManager.GetInappFormattedPrice(inAppId[(int)product]);
            }
            else
            {
                price = string.Empty;
            }
        }

        Debug.Log("GetInAppFormattedPrice: product = " + product + ", price = " + price + ", inappsInitialized = " + inappsInitialized);
        return price;
    }

    #endregion
}
