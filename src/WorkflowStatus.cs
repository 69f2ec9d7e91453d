namespace Telerik.Workflow
{
    /// <summary>
    /// Represents possible values for workflow status.
    /// </summary>
    public enum WorkflowStatus : byte
    {
        /// <summary>
        /// Indicates that the workflow instance is in initial state.
        /// </summary>
        Created = 0,
        /// <summary>
        /// Indicates that the workflow instance is running.
        /// </summary>
        Running = 1,
        /// <summary>
        /// Indicates that the workflow instance has been completed
        /// </summary>
        Completed = 2,
        /// <summary>
        /// Indicates that the workflow instance has been suspended.
        /// </summary>
        Suspended = 3,
        /// <summary>
        /// Indicates that the workflow instance has been terminated.
        /// </summary>
        Terminated = 4
    }
}
