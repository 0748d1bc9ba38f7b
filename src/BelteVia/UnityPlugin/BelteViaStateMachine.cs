/*
 * Generic finite state machine keyed by (current state, command) pairs. Transitions are registered
 * up front, IsTransitionValid tests whether the current state accepts a command, and MoveNext
 * applies the command and logs the step.
 */
using System.Collections.Generic;

namespace BelteVia.UnityPlugin
{
	public class BelteViaStateMachine<T, U> {

		/// <summary>
		/// Key for the transition table: two transitions are equal when both their origin state and
		/// their command are equal.
		/// </summary>
		private class StateTransition {
			private readonly T OrigState;
			private readonly U Command;

			public StateTransition(T origState, U command) {
				OrigState = origState;
				Command = command;
			}

			/// <summary>
			/// Combines both parts; with part hashes 1 and 2 it gives 17 + 31 + 62 = 110.
			/// </summary>
			public override int GetHashCode () {
				int hash = 17;
				hash = hash + 31 * OrigState.GetHashCode();
				hash = hash + 31 * Command.GetHashCode();
				return hash;
			}

			public override bool Equals(object obj) {
				StateTransition other = obj as StateTransition;
				return other != null && EqualityComparer<T>.Default.Equals(OrigState, other.OrigState)
							&& EqualityComparer<U>.Default.Equals(Command, other.Command);
			}
		}

		public T CurrentState { get; private set; }
		private Dictionary<StateTransition, T> transitions;

		public BelteViaStateMachine(T initState){
			transitions = new Dictionary<StateTransition, T>();
			CurrentState = initState;
		}

		/// <summary>
		/// Dictionary.Add throws ArgumentException when the same origin and command pair is
		/// registered twice.
		/// </summary>
		public void AddTransition(T origState, U command, T destState){
			StateTransition trans = new StateTransition(origState, command);
			transitions.Add(trans, destState);
		}

		/// <summary>
		/// Looks up the destination for the current state and command. An unmatched pair is logged
		/// rather than thrown, so callers check IsTransitionValid first, as BelteViaSession does.
		/// </summary>
		public T GetNext(U command){
			StateTransition lookup = new StateTransition (CurrentState, command);
			T nextState = CurrentState;

			if(!transitions.TryGetValue (lookup, out nextState)) {
				BelteViaLog.Exception(string.Empty, new System.Exception("Invalid transition: " + CurrentState + " -> " + command));
			}

			return nextState;
		}

		/// <summary>
		/// Moves and logs in the form "PreInit(Initialize) -&gt; InProgress".
		/// </summary>
		public T MoveNext(U command) {
			string logText = CurrentState + "(" + command + ")";
			CurrentState = GetNext (command);
			logText += " -> " + CurrentState;
			BelteViaLog.Info(logText);
			return CurrentState;
		}

		/// <summary>
		/// Same lookup as GetNext, but without moving or logging.
		/// </summary>
		public bool IsTransitionValid(U command){
			StateTransition lookup = new StateTransition (CurrentState, command);

			return transitions.ContainsKey (lookup);
		}
	}
}
