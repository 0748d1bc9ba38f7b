/*
 * Tracks a limited energy count that regains one unit per configured interval up to
 * GAME_START_ENERGY, or becomes unlimited after a purchase. A private three-value State drives
 * which UI groups are shown and whether Update runs: only the filling state leaves the component
 * enabled, so the once-per-second tick counts down to timeOfNextEnergyIncrease and calls
 * IncreaseEnergy. Setting CurrentEnergy reports the balance to ExponeaManager and rewrites the
 * counter labels. Init restores the count, due time and infinite flag from GameDataManager, and
 * OnApplicationPause(false) credits units for time spent away. Purchase and video callbacks add
 * energy, persist it through SaveDataToPrefs and switch to full once the cap is reached.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.Events;
using CodeStage.AntiCheat.ObscuredTypes;

public class EnergyManager : MonoBehaviour {
	public bool debug = false;
	public bool bypassEnergyManager = false;

	/// <summary>
	/// Epoch for GetNowSeconds; every stored timestamp is whole seconds since this moment in UTC.
	/// </summary>
	private System.DateTime janFirst1970 = new DateTime(1970, 1, 1);

	/// <summary>
	/// Cached by Instance after the first successful lookup.
	/// </summary>
	private static EnergyManager instance;
	private ObscuredInt currentEnergy;
	/// <summary>
	/// Because ++, -- and += all go through this setter, each step reports the balance, refreshes
	/// every label as "current/GAME_START_ENERGY" and can fire the run-out event.
	/// </summary>
	public int CurrentEnergy {
		get {
			return currentEnergy;
		} set {
			currentEnergy = value;

			// The balance is reported as -1 while energy is unlimited.
			if(currentState == State.infinite)
			{
				ExponeaManager.Instance.UpdateGameState (ExponeaManager.GameStateParameters.life_balance, -1);
			} else {
				ExponeaManager.Instance.UpdateGameState (ExponeaManager.GameStateParameters.life_balance, currentEnergy);
			}

			// Bypass skips the labels and the run-out event, but the balance report above still
			// runs.
			if (bypassEnergyManager == true) {
				return;
			}
			for (int i = 0; i < energyCountTxt.Length; i++) {
				energyCountTxt [i].text = currentEnergy + "/" + ParametersFromConfig.GAME_START_ENERGY;
			}
			// Strict equality, so a count that goes below zero does not fire this event again.
			if (currentEnergy == 0) {
				ExponeaManager.Instance.TrackEvent (ExponeaManager.Event.run_out_of_lives);
			}
		}
	}

	/// <summary>
	/// Lazy lookup through FindObjectOfType; yields null when none is found, so callers must cope
	/// with null.
	/// </summary>
	public static EnergyManager Instance{
		get{ 
			if(instance == null){
				instance = FindObjectOfType(typeof(EnergyManager)) as EnergyManager;
				if (instance == null) {
					return null;
				}
			}
			return instance;
		}
	}

	public Text[] energyCountTxt;
	public Text[] timeToNextEnergyIncreaseTxt;
	public GameObject infiniteEnergyButtonObject;
	public GameObject buyXEnergyButtonObject;
	public GameObject buyXEnergyForDiamondsButtonObject;
	public GameObject buyXEnergyForVideoButtonObject;

	private string tmpTimeString = string.Empty;

	private  State currentState;

	/// <summary>
	/// The three arrays are toggled by ChangeState so that only the group matching the current
	/// state is active.
	/// </summary>
	public GameObject[] objectsEnabledOnlyIfFullEnergy;
	public GameObject[] objectsEnabledOnlyIfFilling;
	public GameObject[] objectsEnabledOnlyIfInfinite;
	/// <summary>
	/// Unix seconds when the next unit is due; only read while filling, and persisted by
	/// SaveDataToPrefs.
	/// </summary>
	private int timeOfNextEnergyIncrease;

	/// <summary>
	/// Lets Awake and OnApplicationPause share Init so prefs are restored only once.
	/// </summary>
	private bool initialized = false;

	void Awake()
	{
		// Bypass mode forces the infinite state without touching UI or prefs, so HasEnergy returns
		// true and the public actions return early.
		if (bypassEnergyManager == true) {
			currentState = State.infinite;
			return;
		}
		if (initialized == false) {
			// Disabled first so Update runs only if Init ends in the filling state, which
			// re-enables it.
			this.enabled = false;
			if (debug == true) {
				Debug.LogError ("this.enabled = " + this.enabled);
			}
			Init ();
		}
		// Reuses the resume logic so units earned while the app was closed are credited at
		// startup.
		OnApplicationPause (false);
	}

	/// <summary>
	/// realtimeSinceStartup mark for the next tick; limits Update to about one check per second.
	/// </summary>
	private float nextStepTime = 0;

	private enum State
	{
		fullEnergy,
		filling,
		infinite
	}

	/// <summary>
	/// Activates only the object group for the target state and sets enabled so Update runs only
	/// while filling. Full and filling recheck the video and diamond offers; infinite hides all
	/// four buy buttons. Every referenced array and button must be assigned.
	/// </summary>
	private void ChangeState(State toState)
	{
		if (debug == true) {
			Debug.LogError ("ChangeState " + toState);
		}

		currentState = toState;
		switch(currentState)
		{
		case State.fullEnergy:
			{
				for (int i = 0; i < objectsEnabledOnlyIfFilling.Length; i++) {
					objectsEnabledOnlyIfFilling [i].SetActive (false);
				}

				for (int i = 0; i < objectsEnabledOnlyIfInfinite.Length; i++) {
					objectsEnabledOnlyIfInfinite [i].SetActive (false);
				}

				for (int i = 0; i < objectsEnabledOnlyIfFullEnergy.Length; i++) {
					objectsEnabledOnlyIfFullEnergy [i].SetActive (true);
				}

				buyXEnergyForVideoButtonObject.SetActive (CanShowBuyForVideoButton());
				buyXEnergyForDiamondsButtonObject.SetActive (CanShowBuyForDiamondsButton());
				// Nothing to count down at the cap.
				this.enabled = false;

				break;
			}

		case State.filling:
			{
				for (int i = 0; i < objectsEnabledOnlyIfFullEnergy.Length; i++) {
					objectsEnabledOnlyIfFullEnergy [i].SetActive (false);
				}

				for (int i = 0; i < objectsEnabledOnlyIfInfinite.Length; i++) {
					objectsEnabledOnlyIfInfinite [i].SetActive (false);
				}

				for (int i = 0; i < objectsEnabledOnlyIfFilling.Length; i++) {
					objectsEnabledOnlyIfFilling [i].SetActive (true);
				}

				if (debug == true) {
					Debug.LogError("in ChangeState timeOfNextEnergyIncrease " + timeOfNextEnergyIncrease + ", za tyle: " + (timeOfNextEnergyIncrease - GetNowSeconds()));
				}

				buyXEnergyForVideoButtonObject.SetActive (CanShowBuyForVideoButton());
				buyXEnergyForDiamondsButtonObject.SetActive (CanShowBuyForDiamondsButton());

				// Turns on the Update countdown.
				this.enabled = true;

				break;
			}

		case State.infinite:
			{
				for (int i = 0; i < objectsEnabledOnlyIfFullEnergy.Length; i++) {
					objectsEnabledOnlyIfFullEnergy [i].SetActive (false);
				}

				for (int i = 0; i < objectsEnabledOnlyIfFilling.Length; i++) {
					objectsEnabledOnlyIfFilling [i].SetActive (false);
				}

				for (int i = 0; i < objectsEnabledOnlyIfInfinite.Length; i++) {
					objectsEnabledOnlyIfInfinite [i].SetActive (true);
				}

				infiniteEnergyButtonObject.SetActive (false);
				buyXEnergyButtonObject.SetActive (false);
				buyXEnergyForDiamondsButtonObject.SetActive (false);
				buyXEnergyForVideoButtonObject.SetActive (false);

				this.enabled = false;
				// Reported here because the infinite path does not go through the CurrentEnergy
				// setter.
				ExponeaManager.Instance.UpdateGameState (ExponeaManager.GameStateParameters.life_balance, -1);
				break;
			}
		}
	}

	/// <summary>
	/// Refreshes offer visibility and the price and amount labels; does nothing in the infinite
	/// state. The Update helpers skip values that have not changed.
	/// </summary>
	public void UpdateBoard()
	{
		switch (currentState) {
		case State.fullEnergy:
		case State.filling:
			{
				buyXEnergyForVideoButtonObject.SetActive (CanShowBuyForVideoButton());
				buyXEnergyForDiamondsButtonObject.SetActive (CanShowBuyForDiamondsButton());

				UpdatePriceForRefillWithDiamonds (ParametersFromConfig.PRIZE_FOR_REFILL_WITH_DIAMONDS);
				UpdateNumberOfBallsRefillByDiamonds (ParametersFromConfig.NUMBER_OF_BALLS_REFILL_BY_DIAMONDS);
				UpdateNumberOfBallsRefillByVideo (ParametersFromConfig.NUMBER_OF_BALLS_REFILL_BY_VIDEO);
				break;
			}
		}
	}

	/// <summary>
	/// Hidden in review; otherwise it needs the config switch, an available video and room for the
	/// whole reward. E.g. cap 5, current 3: a reward of 2 shows the button (5-3=2 &gt;= 2), a
	/// reward of 3 hides it.
	/// </summary>
	private bool CanShowBuyForVideoButton()
	{
		if (PluginsBinding.Instance.IsInReview ()) {
			return false;
		}
		return ParametersFromConfig.SHOW_REFILL_BY_VIDEO && PluginsBinding.Instance.IsVideoAvailable (PluginsBinding.BonusType.refillEnergy) && (ParametersFromConfig.GAME_START_ENERGY - CurrentEnergy) >= ParametersFromConfig.NUMBER_OF_BALLS_REFILL_BY_VIDEO;
	}

	/// <summary>
	/// Same room rule as the video offer, plus a money check against a fixed 100.
	/// </summary>
	private bool CanShowBuyForDiamondsButton()
	{
		return ParametersFromConfig.SHOW_REFILL_BY_DIAMONDS && MissionsManager.Instance.HasMoney(100) && (ParametersFromConfig.GAME_START_ENERGY - CurrentEnergy) >= ParametersFromConfig.NUMBER_OF_BALLS_REFILL_BY_DIAMONDS;
	}

	/// <summary>
	/// Three branches: infinite flag 1 restores the infinite state; a missing count (default -1)
	/// means a first run at the cap; otherwise the saved count is restored and, below the cap, the
	/// saved due time, which defaults to now so the next tick grants a unit.
	/// </summary>
	private void Init()
	{
		if (debug == true) {
			Debug.LogError ("Init");
		}
		initialized = true;
		if (GameDataManager.GetInt (GameDataManager.PrefsType.energyInfinite, 0) == 1) {
			ChangeState (State.infinite);
		} else if (GameDataManager.GetInt (GameDataManager.PrefsType.currentEnergy, -1) == -1) {
			CurrentEnergy = ParametersFromConfig.GAME_START_ENERGY;
			ChangeState (State.fullEnergy);
		} else {
			CurrentEnergy = GameDataManager.GetInt (GameDataManager.PrefsType.currentEnergy, 0);
			if (CurrentEnergy >= ParametersFromConfig.GAME_START_ENERGY) {
				ChangeState (State.fullEnergy);
			} else {
				timeOfNextEnergyIncrease = GameDataManager.GetInt (GameDataManager.PrefsType.nextEnergyIncreaseTime, GetNowSeconds ());
				ChangeState (State.filling);
			}

			// On a first launch or the first launch after an update, a player below the cap gets a
			// free Refill.
			if (GameDataManager.GetApplicationLaunchType == GameDataManager.ApplicationLaunchType.firstLaunch || GameDataManager.GetApplicationLaunchType == GameDataManager.ApplicationLaunchType.firstLaunchAfterUpdate) {
				if (currentState == State.filling && (CurrentEnergy < ParametersFromConfig.GAME_START_ENERGY)) {
					Refill ();
				}
			}
		}
	}

	/// <summary>
	/// Seconds since the epoch in UTC; Convert.ToInt32 rounds the fractional part to the nearest
	/// whole second.
	/// </summary>
	private int GetNowSeconds()
	{
		return Convert.ToInt32((DateTime.Now.ToUniversalTime() - janFirst1970).TotalSeconds);
	}

	/// <summary>
	/// Splits seconds into parts, e.g. 3725: h=1, m=62-60=2, s=3725-120-3600=5, giving "01:02:05";
	/// 125 gives "02:05" because the hour field is dropped at zero.
	/// </summary>
	private string GetTimeString(int sec)
	{
		int m = sec / 60;
		int h = sec / 3600;
		m = m - (h * 60);
		int s = sec - (m * 60) - (h * 3600);
		if (h > 0) {
			return h.ToString("00") + ":" + m.ToString("00") + ":" + s.ToString("00");
		}
		return m.ToString("00") + ":" + s.ToString("00");
	}

	/// <summary>
	/// Writes the same string to every countdown label.
	/// </summary>
	private void UpdateTxt(int sec)
	{
		if (debug == true) {
			Debug.Log ("UpdateTxt " + sec);
		}
		tmpTimeString = GetTimeString (sec);
		for (int i = 0; i < timeToNextEnergyIncreaseTxt.Length; i++) {
			timeToNextEnergyIncreaseTxt [i].text = tmpTimeString;
		}
	}

	public bool HasEnergy()
	{
		if (currentState == State.infinite) {
			if (debug == true) {
				Debug.LogError ("HasEnergy = true (infinite)");
			}
			return true;
		}
		if (debug == true) {
			Debug.LogError ("HasEnergy = " + (CurrentEnergy > 0));
		}
		return CurrentEnergy > 0;
	}

	/// <summary>
	/// Spends one unit. From full, dropping below the cap schedules the next unit one interval from
	/// now and switches to filling; while already filling, the existing due time is kept so the
	/// countdown is not reset. Infinite spends nothing.
	/// </summary>
	public void DecreaseEnergy()
	{
		if (bypassEnergyManager == true) {
			return;
		}
		if (debug == true) {
			Debug.LogError ("DecreaseEnergy: currentEnergy = " + CurrentEnergy);
		}
		switch (currentState) {
		case State.fullEnergy:
			{
				CurrentEnergy -- ;
				if (CurrentEnergy < ParametersFromConfig.GAME_START_ENERGY) {
					timeOfNextEnergyIncrease = GetNowSeconds () + ParametersFromConfig.GAME_ENERGY_INCREASE_INTERVAL_IN_SEC;
					ChangeState (State.filling);
				}
				SaveDataToPrefs ();
				EventManager.LogResourcessEvent (GACurrencyDef.energy, GAResourceFlowType.Sink, EventManager.ResourceItemType.Gameplay, EventManager.ResourceItemID.Lost_Game, 1);
				break;
			}
		case State.filling:
			{
				CurrentEnergy -- ;
				EventManager.LogResourcessEvent (GACurrencyDef.energy, GAResourceFlowType.Sink, EventManager.ResourceItemType.Gameplay, EventManager.ResourceItemID.Lost_Game, 1);
				break;
			}
		case State.infinite:
			{
				return;
			}
		}

		SaveDataToPrefs();


		// Only logs; the count is left as it is.
		if (CurrentEnergy < 0) {
			Debug.LogError ("[GalmeLor] cos poszlo nie tak");
		}

	}

	/// <summary>
	/// Adds one unit, persists it, switches to full at the cap (which disables Update) and
	/// refreshes the energy board if it is showing. The due time is not moved here; callers
	/// reschedule it.
	/// </summary>
	private void IncreaseEnergy()
	{
		if (debug == true) {
			Debug.LogError ("IncreaseEnergy: from " + CurrentEnergy + " to " +(CurrentEnergy + 1));
		}
		CurrentEnergy ++ ;
		SaveDataToPrefs ();
		if (CurrentEnergy >= ParametersFromConfig.GAME_START_ENERGY) {
			ChangeState (State.fullEnergy);
		}
		if (BoardManager.Instance.currentBoard == BoardManager.Board.energy) {
			UpdateBoard ();
		}
	}

	/// <summary>
	/// Runs only while enabled, i.e. filling. At or past the due time it grants one unit and
	/// schedules the next a full interval from now: interval 600, due 1000, now 1002 gives one unit
	/// and a new due time of 1602, so the 2 seconds of overshoot are not carried over.
	/// </summary>
	void Update () {
		if (Time.realtimeSinceStartup > nextStepTime) {
			nextStepTime = Time.realtimeSinceStartup + 1;
			int timeToNextEnergyIncrease = timeOfNextEnergyIncrease - GetNowSeconds ();
			if (timeToNextEnergyIncrease <= 0) {
				UpdateTxt (timeToNextEnergyIncrease);
				IncreaseEnergy ();
				EventManager.LogResourcessEvent (GACurrencyDef.energy, GAResourceFlowType.Source, EventManager.ResourceItemType.Recorvery, EventManager.ResourceItemID.Wait_Time, 1);
				timeOfNextEnergyIncrease = GetNowSeconds () + ParametersFromConfig.GAME_ENERGY_INCREASE_INTERVAL_IN_SEC;
			} else {
				UpdateTxt (timeToNextEnergyIncrease);
			}
		}
	}

	/// <summary>
	/// On resume while filling, converts time spent away into units. Interval 600, due 1000, now
	/// 2300: elapsed 1300, ceil(1300/600)=3 units (at 1000, 1600 and 2200), and the due time moves
	/// to 2800. Elapsed exactly 0 gives 0 units and leaves that tick to Update.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		if (debug == true) {
			Debug.LogError ("OnApplicationPause " + pause + ", currentState = " + currentState);
		}
		if (initialized == false) {
			Init ();
		}
		if (currentState == State.filling) {
			if (pause == false) {
				int elapsedSecondsOverNextIncrease = (GetNowSeconds() - timeOfNextEnergyIncrease);
				if (debug == true) {
					Debug.LogError ("elapsedSecondsOverNextIncrease = " + elapsedSecondsOverNextIncrease + ", GetNowSeconds() = " + GetNowSeconds() + ", timeOfNextEnergyIncrease = " + timeOfNextEnergyIncrease);
				}
				if (elapsedSecondsOverNextIncrease >= 0) {
					// The cast to float keeps the fraction so CeilToInt rounds up instead of
					// integer division truncating.
					int energyToAdd = Mathf.CeilToInt ((float)elapsedSecondsOverNextIncrease / ParametersFromConfig.GAME_ENERGY_INCREASE_INTERVAL_IN_SEC);
					timeOfNextEnergyIncrease += energyToAdd * ParametersFromConfig.GAME_ENERGY_INCREASE_INTERVAL_IN_SEC;
					if (debug == true) {
						Debug.LogError ("energyToAdd = " + energyToAdd + ", timeOfNextEnergyIncrease = " + timeOfNextEnergyIncrease);
					}
                    int energyAddedInFact = 0;
					for (int i = 0; i < energyToAdd; i++) {
						IncreaseEnergy ();
                        energyAddedInFact++;
						// Stops at the cap because fullEnergy disables Update; only the units
						// actually added are logged below.
						if (currentState == State.fullEnergy) {
							break;
						}
					}
					EventManager.LogResourcessEvent (GACurrencyDef.energy, GAResourceFlowType.Source, EventManager.ResourceItemType.Recorvery, EventManager.ResourceItemID.Wait_Time, energyAddedInFact);
				}
			}
		}

		if (debug == true) {
			Debug.LogError ("this.enabled = " + this.enabled);
		}
	}

	/// <summary>
	/// Both values are saved even at full; Init reads the due time only when the restored count is
	/// below the cap.
	/// </summary>
	private void SaveDataToPrefs()
	{
		GameDataManager.SetInt (GameDataManager.PrefsType.nextEnergyIncreaseTime, timeOfNextEnergyIncrease);
		GameDataManager.SetInt (GameDataManager.PrefsType.currentEnergy, CurrentEnergy);
	}

	/// <summary>
	/// Only requests the video; no energy is added here.
	/// </summary>
	public void ShowVideoToRefillEnergy()
	{
		if (bypassEnergyManager == true) {
			return;
		}
		EventManager.TrackGAEvent (EventManager.GAEventType.ScrEnergy_Video_Tap);
		PluginsBinding.Instance.ShowVideo (PluginsBinding.BonusType.refillEnergy, 0.5f);
	}

	/// <summary>
	/// Fills straight to the cap and logs the missing amount; at or above the cap only the board
	/// navigation below runs.
	/// </summary>
	public void Refill()
	{
		if (bypassEnergyManager == true) {
			return;
		}
		if (CurrentEnergy < ParametersFromConfig.GAME_START_ENERGY) {
			EventManager.LogResourcessEvent (GACurrencyDef.energy, GAResourceFlowType.Source, EventManager.ResourceItemType.ADS, EventManager.ResourceItemID.Watch_Video, ParametersFromConfig.GAME_START_ENERGY - CurrentEnergy);
			CurrentEnergy = ParametersFromConfig.GAME_START_ENERGY;
			ChangeState (State.fullEnergy);
			SaveDataToPrefs ();
		}
        if (LevelManager.Instance.isLevelLoaded) {
			LevelSelectBoardController.Instance.BackToDefaultBoard ();
		}
	}

	/// <summary>
	/// Only starts the purchase; no energy is added here.
	/// </summary>
	public void AddEnergyButton()
	{
		if (bypassEnergyManager == true) {
			return;
		}
		EventManager.TrackGAEvent (EventManager.GAEventType.ScrEnergy_Buy_Tap);
		PluginsBinding.Instance.BuyProduct (PluginsBinding.ProductName.buyEnergy);
	}

	public void InfiniteEnergyButton()
	{
		if (bypassEnergyManager == true) {
			return;
		}
		EventManager.TrackGAEvent (EventManager.GAEventType.ScrEnergy_Infinite_Tap);
		PluginsBinding.Instance.BuyProduct (PluginsBinding.ProductName.infinityEnergy);
	}

	/// <summary>
	/// Adds a fixed 50 without clamping, so the count can exceed GAME_START_ENERGY; if it stays
	/// below the cap, the state and due time are left unchanged.
	/// </summary>
	public void AddEnergyIAppBuy()
	{
		if (bypassEnergyManager == true) {
			return;
		}
		int value = 50;
        CurrentEnergy += value;
		EventManager.LogResourcessEvent (GACurrencyDef.energy, GAResourceFlowType.Source, EventManager.ResourceItemType.IAP, EventManager.ResourceItemID.Energy_Pack, value);
		if (CurrentEnergy >= ParametersFromConfig.GAME_START_ENERGY) {
			ChangeState (State.fullEnergy);
		}
		SaveDataToPrefs ();
        if (LevelManager.Instance.isLevelLoaded) {
			LevelSelectBoardController.Instance.BackToDefaultBoard ();
		}
		UpdateBoard ();
	}

	/// <summary>
	/// Refreshes the reward label first, then adds the configured video amount with the same cap
	/// handling as the other grants.
	/// </summary>
	public void AddEnergyVideoBuy()
	{
		if (bypassEnergyManager == true) {
			return;
		}
		int valueToAdd = ParametersFromConfig.NUMBER_OF_BALLS_REFILL_BY_VIDEO;
		UpdateNumberOfBallsRefillByVideo (valueToAdd);
        CurrentEnergy += valueToAdd;
		EventManager.LogResourcessEvent (GACurrencyDef.energy, GAResourceFlowType.Source, EventManager.ResourceItemType.ADS, EventManager.ResourceItemID.Watch_Video, valueToAdd);
		if (CurrentEnergy >= ParametersFromConfig.GAME_START_ENERGY) {
			ChangeState (State.fullEnergy);
		}
		SaveDataToPrefs ();
		if (LevelManager.Instance.isLevelLoaded) {
				LevelSelectBoardController.Instance.BackToDefaultBoard ();
		}
		UpdateBoard ();
	}

	/// <summary>
	/// Stores the flag that Init checks on the next launch; the saved count and due time stay in
	/// prefs.
	/// </summary>
	public void InfiniteEnergy()
	{
		if (bypassEnergyManager == true) {
			return;
		}
		ChangeState (State.infinite);
		GameDataManager.SetInt (GameDataManager.PrefsType.energyInfinite, 1);
		if (LevelManager.Instance.isLevelLoaded) {
			LevelSelectBoardController.Instance.BackToDefaultBoard ();
		}
		UpdateBoard ();
	}

	/// <summary>
	/// Reads the configured price and refreshes its label, then aborts with no charge if funds are
	/// short. Diamonds are spent only after the energy has been added and saved.
	/// </summary>
	public void AddEnergyBuy5For100Diamonds()
	{
		if (bypassEnergyManager == true) {
			return;
		}
		int price = ParametersFromConfig.PRIZE_FOR_REFILL_WITH_DIAMONDS;
		UpdatePriceForRefillWithDiamonds (price);
		EventManager.TrackGAEvent (EventManager.GAEventType.ScrEnergy_Infinite_Tap);
		if (!MissionsManager.Instance.HasMoney (price)) {
			return;
		}
		int valueToAdd = ParametersFromConfig.NUMBER_OF_BALLS_REFILL_BY_DIAMONDS;
		UpdateNumberOfBallsRefillByDiamonds (valueToAdd);
		CurrentEnergy += valueToAdd;
		EventManager.LogResourcessEvent (GACurrencyDef.energy, GAResourceFlowType.Source, EventManager.ResourceItemType.Diamonds, EventManager.ResourceItemID.Watch_Video, valueToAdd);
		if (CurrentEnergy >= ParametersFromConfig.GAME_START_ENERGY) {
			ChangeState (State.fullEnergy);
		}
		SaveDataToPrefs ();
		if (LevelManager.Instance.isLevelLoaded) {
            LevelSelectBoardController.Instance.BackToDefaultBoard ();
		}
		EventManager.TrackGAEvent (EventManager.GAEventType.ScrEnergy_Diamonds_Purchased);
		EventManager.LogResourcessEvent (GACurrencyDef.diamonds, GAResourceFlowType.Sink, EventManager.ResourceItemType.Energy_Buy, EventManager.ResourceItemID.Energy_Buy, price);
		MissionsManager.Instance.SpendMoney (price);
		ExponeaManager.Instance.TrackVirtualPaymentEvent ("Buy Energy For Diamonds", ExponeaManager.CauseOfResourcesSpend.energy_board, price, ExponeaManager.TypeOfResourcesSpend.diamonds);
		UpdateBoard ();
	}

	public Text priceForRefillWithDiamondsTxt;
	/// <summary>
	/// -1 makes the first call write the label unless newVal is also -1; the same pattern is used
	/// by the two counters below.
	/// </summary>
	private int currentPriceForRefillWithDiamonds = -1;
	private void UpdatePriceForRefillWithDiamonds(int newVal)
	{
		if (currentPriceForRefillWithDiamonds == newVal) {
			return;
		}
		currentPriceForRefillWithDiamonds = newVal;
		priceForRefillWithDiamondsTxt.text = newVal.ToString();
	}

	public Text numberOfBallsRefillByDiamondsDescription;
	public Text numberOfBallsRefillByDiamondsIconTxt;
	private int currentNumberOfBallsRefillByDiamonds = -1;
	private void UpdateNumberOfBallsRefillByDiamonds(int newVal)
	{
		if (currentNumberOfBallsRefillByDiamonds == newVal) {
			return;
		}
		currentNumberOfBallsRefillByDiamonds = newVal;
		// "N0" adds group separators according to the current culture, while the icon label uses
		// the plain number with a "+" prefix.
		numberOfBallsRefillByDiamondsDescription.text = newVal.ToString("N0");
		numberOfBallsRefillByDiamondsIconTxt.text = "+" + newVal;
	}

	public Text numberOfBallsRefillByVideoDescription;
	public Text numberOfBallsRefillByVideoIconTxt;
	private int currentNumberOfBallsRefillByVideo = -1;
	private void UpdateNumberOfBallsRefillByVideo(int newVal)
	{
		if (currentNumberOfBallsRefillByVideo == newVal) {
			return;
		}
		currentNumberOfBallsRefillByVideo = newVal;
		numberOfBallsRefillByVideoDescription.text = newVal.ToString("N0");
		numberOfBallsRefillByVideoIconTxt.text = "+" + newVal;
	}
}
