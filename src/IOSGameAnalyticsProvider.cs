/*
 * Forwards analytics calls from the game to the native GameAnalyticsBinding layer. Initialize
 * parents the component, sends the dimension and currency setup, then initializes the binding with
 * the two keys in ids and sets a static flag that IsInitialized reports. The logging and dimension
 * methods are static, so they can be called without an instance. Each one writes a debug line when
 * PMLogger.DEBUG is set, then passes its arguments to the binding. Custom event ids are built by
 * joining the given parts with colons.
 */
using UnityEngine;
using System;
using PM.Utils;

public class IOSGameAnalyticsProvider : MonoBehaviour, IProvider  {	
	bool isProviderEnable;
	static bool initialized;
	IOSGameAnalyticsProvider instance;
	
	
	/// <summary>
	/// ids must hold at least two entries, passed in order as ids[0] then ids[1]; a shorter array
	/// throws before the initialized flag is set.
	/// </summary>
	public void Initialize(Transform parent, string[] ids) {
		if(parent != null) {
			this.transform.parent = parent;
		}

		if(PMLogger.DEBUG) {
			PMLogger.Log("START GAMEANALYTICS INITIALIZE");
		}
		
		instance = this;
		
		// Dimensions and currencies are configured before the binding is initialized, so the
		// binding has them before any event is sent.
		ConfigureDimensions();
		ConfigureCurrency();
		
		GameAnalyticsBinding.GameAnalyticsInitializeWithGameKey(ids[0], ids[1]);
		initialized = true;
	}
	
	public bool IsProviderEnable {	
		get {
			return isProviderEnable;
		}		
		set {
			isProviderEnable = value;
		}		
	}

	public event AdAction FalseBackFromBackgroundEvent;

	/// <summary>
	/// Joins parameters with colons, e.g. {"level","win"} gives "level:win". A colon is added only
	/// once the id is non-empty, so empty leading parts add no colon, and an empty array sends an
	/// empty id.
	/// </summary>
	public static void LogEvent(String[] parameters) {	
		if(PMLogger.DEBUG) {
			PMLogger.Log("GAMEANALYTICS LogEvent");
		}
		String eventid = String.Empty;
		for( int i = 0; i < parameters.Length; i++ ) {
			if(eventid.Length != 0) {
				eventid += ":";
			}
			eventid += parameters[i];
		}
		GameAnalyticsBinding.GameAnalyticsSendCustomEvent(eventid);
	}
	
	/// <summary>
	/// Builds the same colon-joined id as LogEvent and sends it together with value.
	/// </summary>
	public static void LogEventWithValue(String[] parameters, float value) {
		if(PMLogger.DEBUG) {
			PMLogger.Log("GAMEANALYTICS LogEvent with value");
		}
		
		String eventid = String.Empty;
		for( int i = 0; i < parameters.Length; i++ ) {
			if ( eventid.Length != 0 )  {
				eventid += ":";	
			}
			eventid += parameters[i];
		}
		GameAnalyticsBinding.GameAnalyticsSendCustomEvent(eventid, value);
	}
	public static void LogProgressionEvent(GAProgressionStatus progressionStatus, String progression1, String progression2, String progression3) {		
		if(PMLogger.DEBUG) {
			PMLogger.Log("GAMEANALYTICS LOG PROGRESSION EVENT");
		}

		GameAnalyticsBinding.GameAnalyticsSendProgressEventWithProgressionStatus (progressionStatus, progression1, progression2, progression3);
	}	
	public static void LogProgressionEvent(GAProgressionStatus progressionStatus, String progression1, String progression2, String progression3, int score) {		
		if(PMLogger.DEBUG) {
			PMLogger.Log("GAMEANALYTICS LOG PROGRESSION EVENT WITH VALUE");
		}
		
		GameAnalyticsBinding.GameAnalyticsSendProgressEventWithProgressionStatus (progressionStatus, progression1, progression2, progression3, score);
	}
	/// <summary>
	/// amount is converted to its decimal string before it reaches the binding.
	/// </summary>
	public static void LogResourcessEvent(GAResourceFlowType flowType, String currency, int amount, String itemType, String itemId) {		
		if(PMLogger.DEBUG) {
			PMLogger.Log("GAMEANALYTICS LOG RESOURCESS EVENT");
		}

		GameAnalyticsBinding.GameAnalyticsSendResourcessEvent (flowType, currency, amount.ToString(), itemType, itemId);
	}
	public static void LogBusinessEvent(String currency, int amount, String itemType, String itemId, String cartType, String receipt) {		
		if(PMLogger.DEBUG) {
			PMLogger.Log("GAMEANALYTICS LOG BUSINESS EVENT");
		}

		GameAnalyticsBinding.GameAnalyticsSendBusinessEvent(currency, amount, itemType, itemId, cartType, receipt);
	}
	/// <summary>
	/// Both lists are read as raw strings from the local parameters GA_currencyTypes and
	/// GA_itemTypes and passed on unchanged.
	/// </summary>
	public static void ConfigureCurrency() {
		String currencies = PluginManager.GetLocalParameter("GA_currencyTypes");	
		String items = PluginManager.GetLocalParameter("GA_itemTypes");	
		GameAnalyticsBinding.GameAnalyticsConfigureCurrency(currencies, items);
	}

	
	/// <summary>
	/// Builds one semicolon-separated list of member names per dimension enum, e.g. members A, B, C
	/// give "A;B;C", in the order Enum.GetValues returns, which is by underlying value.
	/// SetDimension1 to 3 later send names from these lists.
	/// </summary>
	public static void ConfigureDimensions() {
		GADimensionDef1[] dimension1 = (GADimensionDef1[])Enum.GetValues(typeof(GADimensionDef1));
		GADimensionDef2[] dimension2 = (GADimensionDef2[])Enum.GetValues(typeof(GADimensionDef2));
		GADimensionDef3[] dimension3 = (GADimensionDef3[])Enum.GetValues(typeof(GADimensionDef3));
		
		String dimentionList1 = String.Empty;		
		String dimentionList2 = String.Empty;	
		String dimentionList3 = String.Empty;
		
		for ( int i = 0; i < dimension1.Length; i++ )  {
			if ( i > 0 )  {
				dimentionList1 += ";";
			}
			dimentionList1 += dimension1[i].ToString();
		}
		
		for ( int i = 0; i < dimension2.Length; i++ )  {
			if ( i > 0 )  {
				dimentionList2 += ";";
			}
			dimentionList2 += dimension2[i].ToString();
		}
		
		for ( int i = 0; i < dimension3.Length; i++ )  {
			if ( i > 0 )  {
				dimentionList3 += ";";
			}
			dimentionList3 += dimension3[i].ToString();
		}				

		if(PMLogger.DEBUG) {
			PMLogger.Log("GameAnalyticsProvider.ConfigureDimensions");
		}

		GameAnalyticsBinding.GameAnalyticsConfigureDimensions (dimentionList1, dimentionList2, dimentionList3);		
	}
	
	/// <summary>
	/// Sends the enum member name, which matches an entry in the list built by ConfigureDimensions.
	/// </summary>
	public static void SetDimension1(GADimensionDef1 value) {
		if(PMLogger.DEBUG) {
			PMLogger.Log("GAMEANALYTICS SET DIMENSION 1");
		}
		
		GameAnalyticsBinding.GameAnalyticsSetDimension1(value.ToString());
	}
	
	public static void SetDimension2(GADimensionDef2 value) {
		if(PMLogger.DEBUG) {
			PMLogger.Log("GAMEANALYTICS SET DIMENSION 2");			
		}
		GameAnalyticsBinding.GameAnalyticsSetDimension2(value.ToString());
	}
	
	public static void SetDimension3(GADimensionDef3 value) {
		if(PMLogger.DEBUG) {
			PMLogger.Log("GAMEANALYTICS SET DIMENSION 3");	
		}	
		GameAnalyticsBinding.GameAnalyticsSetDimension3(value.ToString());
	}
	/// <summary>
	/// True only after Initialize has returned from the binding call; the flag is static and shared
	/// by all instances.
	/// </summary>
	public static bool IsInitialized() {
		return initialized;
	}
}
