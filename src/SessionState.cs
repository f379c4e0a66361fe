using System;


namespace Welvitor
{
	internal enum SessionStates
	{
		// No Setup
		Empty,
		// Loading a Setup
		Loading,
		// Saving a Setup
		Saving,
		// Setup loaded
		Idle,
		// Executing all user test
		Playing,
		// Executing and capture display report
		Recording,
		// Temporarily stop the current executing state
		Paused
	};
	
	internal class SessionStateEventArgs : EventArgs
	{
		private SessionStates state;
	
		internal SessionStateEventArgs(SessionStates state)
		{
			this.state = state;
		}

		internal SessionStates State
		{
			get { return state; }
			// Changing this in a handler does not change SessionState.State.
			set { state = value; }
		}
	}

	internal delegate void SessionStateEventHandler(SessionStateEventArgs args);

	internal class SessionState
	{
		/// <summary>
		/// Static, so the whole process shares one session state, starting at Empty.
		/// </summary>
		private static SessionStates currentState = SessionStates.Empty;

		internal static event SessionStateEventHandler SessionStateChanged;

		internal static SessionStates State
		{
			get { return currentState; }
			
			set
			{
				// Assigning the current state again raises no event.
				if (value == currentState)
				{
					return;
				}

				// The field is updated before the event, so handlers reading State see the new
				// value.
				currentState	= value;

				if (SessionStateChanged != null)
				{
					SessionStateChanged(new SessionStateEventArgs(currentState));
				}
			}
		}
	}
}
