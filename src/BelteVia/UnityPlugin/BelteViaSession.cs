/*
 * Holds one process-wide session lifecycle. InitSession hands the platform objects to the native
 * core and moves PreInit to InProgress, and onSDKInitialized, called when the native layer reports
 * back, records success and moves to Complete. Callers gate fetching, rewards and the session id
 * on IsCompleteAndValid, which needs both the Complete state and a successful report.
 */
using UnityEngine;

namespace BelteVia.UnityPlugin
{
	public static class BelteViaSession {
		/// <summary>
		/// Result of the last native init report. It is kept apart from the state, so a Complete
		/// state can still mean a failed init.
		/// </summary>
		private static bool _valid = false;

		private static BelteViaAndroid _android;
		private static BelteViaiOS _ios;

		// pre-init -> in progress -> complete
		private static BelteViaStateMachine<SessionState, SessionCommand> _stateMachine;
		/// <summary>
		/// Exposed for callers such as the fetch path; nothing in this class takes it.
		/// </summary>
		private static object _sessionLock = new object();
		public static object SessionLock { get { return _sessionLock; } }

		/// <summary>
		/// The static constructor runs before first use, so the machine starts in PreInit with its
		/// four transitions already registered.
		/// </summary>
		static BelteViaSession() {
			_stateMachine = new BelteViaStateMachine<SessionState, SessionCommand>(SessionState.PreInit);
			_stateMachine.AddTransition(SessionState.PreInit, SessionCommand.Initialize, SessionState.InProgress);
			_stateMachine.AddTransition(SessionState.InProgress, SessionCommand.InitComplete, SessionState.Complete);

			// if we're trying to initialize and are currently in Complete state, we consider that a (soft) restart
			_stateMachine.AddTransition(SessionState.Complete, SessionCommand.Initialize, SessionState.InProgress);

			// A repeated completion report in Complete is accepted and stays Complete, so
			// onSDKInitialized updates _valid again instead of rejecting it.
			_stateMachine.AddTransition(SessionState.Complete, SessionCommand.InitComplete, SessionState.Complete);
		}

		public static string SessionId {
			get { return IsCompleteAndValid() ? BelteViaCore.GetSessionId() : string.Empty; }
		}

		/// <summary>
		/// The native initialization call is made before the state check, so it runs even when the
		/// transition is refused; only the state update is skipped.
		/// </summary>
		public static void InitSession(BelteViaAndroid android, BelteViaiOS ios) {
			_android = android;
			_ios = ios;

			BelteViaCore.initialization(_android, _ios);

			// need to wait for native-layer callback to determine SDK init success
			if(!_stateMachine.IsTransitionValid(SessionCommand.Initialize)){
				BelteViaLog.Warning("Cannot init session; session state currently " + _stateMachine.CurrentState);
				return;
			}

			_stateMachine.MoveNext(SessionCommand.Initialize);
		}

		/// <summary>
		/// Returns false and leaves _valid unchanged in PreInit, the only state with no
		/// InitComplete transition.
		/// </summary>
		public static bool onSDKInitialized(bool success) {
			if(!_stateMachine.IsTransitionValid(SessionCommand.InitComplete)){
				BelteViaLog.Warning("Cannot init session; session state currently " + _stateMachine.CurrentState);
				return false;
			}

			// Set before the move, so once the state reads Complete it carries this report's
			// result.
			_valid = success;
			_stateMachine.MoveNext(SessionCommand.InitComplete);

			if (success) {}

			return true;
		}

		public static bool IsInProgress(){
			return _stateMachine.CurrentState == SessionState.InProgress;
		}
		/// <summary>
		/// During a restart the state is InProgress, so this reads false even if the previous init
		/// succeeded.
		/// </summary>
		public static bool IsCompleteAndValid(){
			return _stateMachine.CurrentState == SessionState.Complete && _valid;
		}

		public static bool IsExpired(){
			return false;
		}
	}
}
