namespace Telerik.Workflow
{
	/// <summary>
	/// Enumerates the values that represent statuses of Activity
	/// </summary>
	public enum ActivityExecutionStatus : byte
	{
		/// <summary>
		/// Indicates that the activity is in initialized state
		/// </summary>
        Initialized = 0,
		/// <summary>
		/// Indicates that the activity is executing
		/// </summary>
        Executing = 1,
		/// <summary>
		/// Indicates that the executing activity has been requested to cancel it`s execution
		/// </summary>
        Canceling = 2,
		/// <summary>
		/// Indicates that the activity has closed.
		/// </summary>
        Closed = 3,
		/// <summary>
		/// Indicates that the activity is compensating another closed activity
		/// </summary>
        Compensating = 4,
		/// <summary>
		/// Indicates that an unhandled exception has been thrown durring the execution of the activity process.
		/// </summary>
        Faulting = 5
	}
}
