/*
 * Tracks one ad placement through fetch and show by means of a state machine whose table of
 * allowed transitions is built in the constructor. Publisher calls (Fetch, Show) and SDK
 * notifications (the On... methods) first check that their command is valid from the current
 * state. If it is not, they log a warning and refuse; if it is, they move the state and fire
 * FetchCallback or ShowCallback with the new state. A fetch completion that arrives while an ad is
 * on screen only sets a flag. shouldFastForwardToFetchState later uses that flag to ask the core
 * layer whether an ad is ready, and FastForwardForSecondaryAd moves the state without issuing a
 * new request.
 */
namespace BelteVia.UnityPlugin
{
    public class BelteViaAd
    {

        /// <summary>
        /// Called by FireFetchCallback with the placement name and the state just entered, after a
        /// fetch completes, finds no ad or fails; left null, nothing is called.
        /// </summary>
        public BelteViaPlugin.AdCallbackDelegate FetchCallback;
        /// <summary>
        /// Called the same way for show-side events: display, dismissal, expiry, redirect and show
        /// failure.
        /// </summary>
        public BelteViaPlugin.AdCallbackDelegate ShowCallback;
        /// <summary>
        /// Cleared by OnNoAd and by OnAdError when it ends in Fetch_Failed.
        /// </summary>
        public bool AutoShow;
        /// <summary>
        /// Every state change goes through this machine, which starts in Init; MoveNext is always
        /// called with a command that IsTransitionValid accepts, except in
        /// FastForwardForSecondaryAd.
        /// </summary>
        private BelteViaStateMachine<BelteViaAdInfo.AdInfoState, AdCommand> _adState;
        /// <summary>
        /// Set by OnAdWillPlayAudio, cleared on each Fetch and reported through GetAdInfo.
        /// </summary>
        private bool _willPlayAudio = false;
        /// <summary>
        /// Set by OnAdFetched when a fetch result arrives while Showing or Showing_User_Redirected;
        /// no shown code clears it.
        /// </summary>
        private bool _checkSecondaryAdState = false;

        public BelteViaAd(string placementName)
        {
            this.PlacementName = placementName;
            this.AutoFetch = false;
            this.AutoShow = false;

            // From Init the only accepted command is pubFetch, so Show before the first Fetch is
            // refused.
            _adState = new BelteViaStateMachine<BelteViaAdInfo.AdInfoState, AdCommand>(BelteViaAdInfo.AdInfoState.Init);

			/*
			 *  Define a valid transition table. 
			 */

            //  INIT
            _adState.AddTransition(BelteViaAdInfo.AdInfoState.Init, AdCommand.pubFetch, BelteViaAdInfo.AdInfoState.Fetching);

            //  FETCHING
            _adState.AddTransition(BelteViaAdInfo.AdInfoState.Fetching, AdCommand.sdkNoAdAvailable, BelteViaAdInfo.AdInfoState.No_Ad_Available);
            _adState.AddTransition(BelteViaAdInfo.AdInfoState.Fetching, AdCommand.sdkAdFetchFailed, BelteViaAdInfo.AdInfoState.Fetch_Failed);
            _adState.AddTransition(BelteViaAdInfo.AdInfoState.Fetching, AdCommand.sdkFetchComplete, BelteViaAdInfo.AdInfoState.Fetched);

            //  FETCHED
            _adState.AddTransition(BelteViaAdInfo.AdInfoState.Fetched, AdCommand.pubShow, BelteViaAdInfo.AdInfoState.Will_Show);
            _adState.AddTransition(BelteViaAdInfo.AdInfoState.Fetched, AdCommand.sdkExpired, BelteViaAdInfo.AdInfoState.Expired);

			// Fetched also accepts repeated SDK fetch results, so a refreshed or lost ad updates
			// the state instead of being rejected.
			_adState.AddTransition(BelteViaAdInfo.AdInfoState.Fetched, AdCommand.sdkFetchComplete, BelteViaAdInfo.AdInfoState.Fetched);
			_adState.AddTransition(BelteViaAdInfo.AdInfoState.Fetched, AdCommand.sdkNoAdAvailable, BelteViaAdInfo.AdInfoState.No_Ad_Available);
			_adState.AddTransition(BelteViaAdInfo.AdInfoState.Fetched, AdCommand.sdkAdFetchFailed, BelteViaAdInfo.AdInfoState.Fetch_Failed);

			//  FETCH_FAILED
			_adState.AddTransition(BelteViaAdInfo.AdInfoState.Fetch_Failed, AdCommand.pubFetch, BelteViaAdInfo.AdInfoState.Fetching);
			// Failed and no-ad states accept late SDK results too; for example, sdkFetchComplete
			// after a failure moves straight to Fetched.
			_adState.AddTransition(BelteViaAdInfo.AdInfoState.Fetch_Failed, AdCommand.sdkFetchComplete, BelteViaAdInfo.AdInfoState.Fetched);
			_adState.AddTransition(BelteViaAdInfo.AdInfoState.Fetch_Failed, AdCommand.sdkNoAdAvailable, BelteViaAdInfo.AdInfoState.No_Ad_Available);
			_adState.AddTransition(BelteViaAdInfo.AdInfoState.Fetch_Failed, AdCommand.sdkAdFetchFailed, BelteViaAdInfo.AdInfoState.Fetch_Failed);

			//  NO_AD_AVAILABLE
			_adState.AddTransition(BelteViaAdInfo.AdInfoState.No_Ad_Available, AdCommand.pubFetch, BelteViaAdInfo.AdInfoState.Fetching);

			// unexpected results - NoAdAvailable -> FetchComplete
			_adState.AddTransition(BelteViaAdInfo.AdInfoState.No_Ad_Available, AdCommand.sdkFetchComplete, BelteViaAdInfo.AdInfoState.Fetched);

			_adState.AddTransition(BelteViaAdInfo.AdInfoState.No_Ad_Available, AdCommand.sdkNoAdAvailable, BelteViaAdInfo.AdInfoState.No_Ad_Available);
			_adState.AddTransition(BelteViaAdInfo.AdInfoState.No_Ad_Available, AdCommand.sdkAdFetchFailed, BelteViaAdInfo.AdInfoState.Fetch_Failed);

			//  WILL_SHOW
			_adState.AddTransition(BelteViaAdInfo.AdInfoState.Will_Show, AdCommand.sdkShowing, BelteViaAdInfo.AdInfoState.Showing);
            // Will_Show accepts only sdkShowing or sdkShowFailed, so no fetch can start between
            // Show and the SDK's display notice.
            _adState.AddTransition(BelteViaAdInfo.AdInfoState.Will_Show, AdCommand.sdkShowFailed, BelteViaAdInfo.AdInfoState.Show_Failed);

            //  SHOWING
            _adState.AddTransition(BelteViaAdInfo.AdInfoState.Showing, AdCommand.sdkUserRedirected, BelteViaAdInfo.AdInfoState.Showing_User_Redirected);
            // Showing has no sdkFetchComplete entry, which is why OnAdFetched takes its
            // secondary-ad branch in this state.
            _adState.AddTransition(BelteViaAdInfo.AdInfoState.Showing, AdCommand.sdkDismissed, BelteViaAdInfo.AdInfoState.Dismissed);
            _adState.AddTransition(BelteViaAdInfo.AdInfoState.Showing, AdCommand.sdkExpired, BelteViaAdInfo.AdInfoState.Expired);
            _adState.AddTransition(BelteViaAdInfo.AdInfoState.Showing, AdCommand.sdkShowFailed, BelteViaAdInfo.AdInfoState.Show_Failed);

            //  SHOW_FAILED
            _adState.AddTransition(BelteViaAdInfo.AdInfoState.Show_Failed, AdCommand.pubFetch, BelteViaAdInfo.AdInfoState.Fetching);
            // Show_Failed accepts fetch results as well as dismissal and redirect, so the SDK can
            // still finish or restart after a failed show.
            _adState.AddTransition(BelteViaAdInfo.AdInfoState.Show_Failed, AdCommand.sdkFetchComplete, BelteViaAdInfo.AdInfoState.Fetched);
            _adState.AddTransition(BelteViaAdInfo.AdInfoState.Show_Failed, AdCommand.sdkNoAdAvailable, BelteViaAdInfo.AdInfoState.No_Ad_Available);
            _adState.AddTransition(BelteViaAdInfo.AdInfoState.Show_Failed, AdCommand.sdkAdFetchFailed, BelteViaAdInfo.AdInfoState.Fetch_Failed);
            _adState.AddTransition(BelteViaAdInfo.AdInfoState.Show_Failed, AdCommand.sdkDismissed, BelteViaAdInfo.AdInfoState.Dismissed);
            _adState.AddTransition(BelteViaAdInfo.AdInfoState.Show_Failed, AdCommand.sdkUserRedirected, BelteViaAdInfo.AdInfoState.Showing_User_Redirected);

            //  SHOWING_USER_REDIRECTED
            _adState.AddTransition(BelteViaAdInfo.AdInfoState.Showing_User_Redirected, AdCommand.sdkDismissed, BelteViaAdInfo.AdInfoState.Dismissed);
            _adState.AddTransition(BelteViaAdInfo.AdInfoState.Showing_User_Redirected, AdCommand.sdkExpired, BelteViaAdInfo.AdInfoState.Expired);
            _adState.AddTransition(BelteViaAdInfo.AdInfoState.Showing_User_Redirected, AdCommand.sdkShowFailed, BelteViaAdInfo.AdInfoState.Show_Failed);

            //  DISMISSED
            _adState.AddTransition(BelteViaAdInfo.AdInfoState.Dismissed, AdCommand.pubFetch, BelteViaAdInfo.AdInfoState.Fetching);
            _adState.AddTransition(BelteViaAdInfo.AdInfoState.Dismissed, AdCommand.sdkFetchComplete, BelteViaAdInfo.AdInfoState.Fetched);
            _adState.AddTransition(BelteViaAdInfo.AdInfoState.Dismissed, AdCommand.sdkNoAdAvailable, BelteViaAdInfo.AdInfoState.No_Ad_Available);
            _adState.AddTransition(BelteViaAdInfo.AdInfoState.Dismissed, AdCommand.sdkAdFetchFailed, BelteViaAdInfo.AdInfoState.Fetch_Failed);

            //  EXPIRED
            _adState.AddTransition(BelteViaAdInfo.AdInfoState.Expired, AdCommand.pubFetch, BelteViaAdInfo.AdInfoState.Fetching);
			_adState.AddTransition(BelteViaAdInfo.AdInfoState.Expired, AdCommand.sdkFetchComplete, BelteViaAdInfo.AdInfoState.Fetched);
			_adState.AddTransition(BelteViaAdInfo.AdInfoState.Expired, AdCommand.sdkNoAdAvailable, BelteViaAdInfo.AdInfoState.No_Ad_Available);
			_adState.AddTransition(BelteViaAdInfo.AdInfoState.Expired, AdCommand.sdkAdFetchFailed, BelteViaAdInfo.AdInfoState.Fetch_Failed);
		}

		//  PROPERTIES
        public string PlacementName
        {
            get;
            private set;
        }

        /// <summary>
        /// The getter is private, so outside code can only set this;
        /// IsValidStateAndAutofetchEnabled reads it.
        /// </summary>
        public bool AutoFetch
        {
			private get;
            set;
        }

        /// <summary>
        /// Set by OnAdConverted; cleared by Fetch, by FastForwardForSecondaryAd and when
        /// shouldFastForwardToFetchState finds an ad ready.
        /// </summary>
        public bool Converted
        {
            get;
            private set;
        }

        public BelteViaAdInfo.AdInfoState CurrentState
        {
            get
            {
                return _adState.CurrentState;
            }
        }

        //  Methods

        public BelteViaAdInfo GetAdInfo()
        {
            // Builds a new snapshot on each call, so later state changes do not alter an object
            // already returned.
            return new BelteViaAdInfo(this.PlacementName, _adState.CurrentState, _willPlayAudio, Converted);
        }

		public bool IsReady()
		{
			// Returns the core layer's answer; the local state is only compared with it, and a
			// mismatch is logged.
			bool result = BelteVia.UnityPlugin.BelteViaCore.isAdReady( this.PlacementName );

            if (result != this.IsFetched())
            {
                BelteViaLog.Error("SDK ad ready result != BelteViaAd state of Fetched!!");
            }

			return result;
		}
		
		//////////////////  API  //////////////////
		public void Fetch()
		{
			// Per the table, pubFetch is valid only from Init, Fetch_Failed, No_Ad_Available,
			// Show_Failed, Dismissed and Expired; calling during Fetching or Fetched logs a
			// warning and does nothing.
			if (!CanFetch())
			{
				BelteViaLog.Warning("Cannot fetch ad '" + this.PlacementName + "' while ad is '" + _adState.CurrentState + "'!");
				return;
			}
			
			// The state becomes Fetching before the core request goes out, so any result the core
			// reports already finds Fetching.
			_adState.MoveNext(AdCommand.pubFetch);

			BelteVia.UnityPlugin.BelteViaCore.fetchAd(this.PlacementName);

			_willPlayAudio = false;
			Converted = false;
		}

		public bool CanFetch()
		{
			return _adState.IsTransitionValid(AdCommand.pubFetch);
		}

		public bool IsFetching()
		{
			return _adState.CurrentState == BelteViaAdInfo.AdInfoState.Fetching;
		}

		public bool IsFetched()
		{
			return _adState.CurrentState == BelteViaAdInfo.AdInfoState.Fetched;
		}

		//  show
		public bool IsShowing()
		{
			// Will_Show counts as showing, so this is true from the moment Show succeeds, before
			// the SDK confirms the display.
			return _adState.CurrentState == BelteViaAdInfo.AdInfoState.Will_Show ||
				_adState.CurrentState == BelteViaAdInfo.AdInfoState.Showing ||
				_adState.CurrentState == BelteViaAdInfo.AdInfoState.Showing_User_Redirected;
		}

		public void Show()
		{
			// pubShow exists only from Fetched, so Show works only after a fetch has completed.
			if (!CanShow())
			{
				BelteViaLog.Warning("Cannot show ad '" + this.PlacementName + "' while ad is '" + _adState.CurrentState + "'!");
				return;
			}
			
			_adState.MoveNext(AdCommand.pubShow);
			BelteVia.UnityPlugin.BelteViaCore.showReadyAd(this.PlacementName);
		}

		public bool CanShow()
		{
			return _adState.IsTransitionValid(AdCommand.pubShow);
		}

        public bool IsValidStateAndAutofetchEnabled()
        {
            // Example: Dismissed with AutoFetch set gives true; the same state with AutoFetch
            // unset, or Fetched with either value, gives false.
            return ((_adState.CurrentState == BelteViaAdInfo.AdInfoState.Show_Failed || _adState.CurrentState == BelteViaAdInfo.AdInfoState.Dismissed || _adState.CurrentState == BelteViaAdInfo.AdInfoState.Expired) && this.AutoFetch);
        }

        public bool shouldFastForwardToFetchState()
        {

            // Until OnAdFetched sets the flag during a show, this always returns false without
            // asking the core.
            if (_checkSecondaryAdState)
            {
                // Only reports readiness and clears Converted; the state itself is moved by
                // FastForwardForSecondaryAd.
                bool result = BelteViaCore.isAdReady(this.PlacementName);
                BelteViaLog.Info("checking secondary ad state, isready = " + result.ToString());
                if (result == true)
                {
                    BelteViaLog.Info("ad is ready (likely secondary ad); moving state to fetching state");
                    Converted = false;

                }

                return result;
            }

            return false;
        }

        public void FastForwardForSecondaryAd()
        {
            Converted = false;
            // Moves to Fetching without calling fetchAd and without clearing _willPlayAudio,
            // unlike Fetch.
            _adState.MoveNext(AdCommand.pubFetch);
        }

		//////////////////  Internal handling from SDK  //////////////////
		public bool OnAdFetched()
		{
			// check for secondary ads
			// if user is currently looking at an ad, dont fire a callback - will be fired later after dismiss.
	        if (_adState.IsTransitionValid(AdCommand.sdkFetchComplete))
	        {
		        // Valid from every post-fetch state in the table, including Fetching and Fetched,
		        // and always ends in Fetched.
		        _adState.MoveNext(AdCommand.sdkFetchComplete);
		        FireFetchCallback();
		        return true;
	        } else if (_adState.CurrentState == BelteViaAdInfo.AdInfoState.Showing ||
	                   _adState.CurrentState == BelteViaAdInfo.AdInfoState.Showing_User_Redirected)
	        {
		        BelteViaLog.Info("sdk OnAdFetched while ad is showing.. secondary ads may be enabled; will check ad state and fast-forward on dismiss");
		        // No callback fires now; the flag leaves the ready ad to be found through
		        // shouldFastForwardToFetchState.
		        _checkSecondaryAdState = true;
		        return false;
	        }
			// Reached in Init and Will_Show, where the table has no sdkFetchComplete entry.
			BelteViaLog.Warning("sdk OnAdFetched transition error, currentState: " + _adState.CurrentState);
			return false;
		}
		
		public bool OnNoAd()
		{
			if (!_adState.IsTransitionValid(AdCommand.sdkNoAdAvailable))
			{
				BelteVia.UnityPlugin.BelteViaLog.Warning("sdk OnNoAd transition error, currentState: " + _adState.CurrentState);
				return false;
			}
			
			_adState.MoveNext(AdCommand.sdkNoAdAvailable);
			// A fetch that finds no ad cancels any pending automatic show.
			this.AutoShow = false;
			FireFetchCallback();
			return true;
		}
		
		public bool OnAdWillDisplay()
		{
			if (!_adState.IsTransitionValid(AdCommand.sdkShowing))
			{
				BelteVia.UnityPlugin.BelteViaLog.Warning("sdk OnAdWillDisplay transition error, currentState: " + _adState.CurrentState);
				return false;
			}

			_adState.MoveNext(AdCommand.sdkShowing);
			FireShowCallback();
			return true;
		}
		
		public bool OnAdDismissed()
		{

            if (!_adState.IsTransitionValid(AdCommand.sdkDismissed))
			{
				BelteVia.UnityPlugin.BelteViaLog.Warning("sdk OnAdDismissed transition error, currentState: " + _adState.CurrentState);
				return false;
			}
			
			_adState.MoveNext(AdCommand.sdkDismissed);
			FireShowCallback();
			return true;
		}
		
		public bool OnAdError()
		{
			// The command depends on the phase: an error while Fetching is a fetch failure, and in
			// any other state a show failure. For example, in Showing the error gives Show_Failed,
			// but in Fetched sdkShowFailed has no entry, so the method warns and returns false.
			AdCommand command = AdCommand.sdkShowFailed;
			if (_adState.CurrentState == BelteViaAdInfo.AdInfoState.Fetching)
			{
				command = AdCommand.sdkAdFetchFailed;
			}
			
			if (!_adState.IsTransitionValid(command))
			{
				BelteVia.UnityPlugin.BelteViaLog.Warning("sdk OnAdError transition error, currentState: " + _adState.CurrentState);
				return false;
			}
			
			_adState.MoveNext(command);
			// The resulting state decides which callback fires; only a fetch failure cancels
			// AutoShow.
			if (_adState.CurrentState == BelteViaAdInfo.AdInfoState.Fetch_Failed)
			{
				this.AutoShow = false;
				FireFetchCallback();
			} else if (_adState.CurrentState == BelteViaAdInfo.AdInfoState.Show_Failed)
			{
				FireShowCallback();
			}
			return true;
		}
		
		public bool OnAdExpired()
		{
			// Expiry is valid from Fetched, Showing and Showing_User_Redirected; ShowCallback
			// fires even when the ad expires from Fetched.
			if (!_adState.IsTransitionValid(AdCommand.sdkExpired))
			{
				BelteVia.UnityPlugin.BelteViaLog.Warning("sdk OnAdExpired transition error, currentState: " + _adState.CurrentState);
				return false;
			}
			
			_adState.MoveNext(AdCommand.sdkExpired);
			FireShowCallback();
			return true;
		}
		
		public bool OnAdRedirected()
		{
			if (!_adState.IsTransitionValid(AdCommand.sdkUserRedirected))
			{
				BelteVia.UnityPlugin.BelteViaLog.Warning("sdk OnAdRedirected transition error, currentState: " + _adState.CurrentState);
				return false;
			}
			
			_adState.MoveNext(AdCommand.sdkUserRedirected);
			FireShowCallback();
			return true;
		}
		
		public bool OnAdWillPlayAudio()
		{
			// Recorded in any state, with no transition check.
			this._willPlayAudio = true;
			return true;
		}
		
		public bool OnAdConverted()
		{
			Converted = true;
			return true;
		}

		/////////////////////////////////////////////////////////////////
		private void FireFetchCallback()
		{
			// Callbacks read the state after MoveNext, so they see the state just entered.
			if (this.FetchCallback != null) FetchCallback(PlacementName, _adState.CurrentState);
		}
		
		private void FireShowCallback()
		{
			if (this.ShowCallback != null) ShowCallback(PlacementName, _adState.CurrentState);
		}
    }
}
