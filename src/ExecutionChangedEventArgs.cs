namespace Telerik.Workflow
{
    /// <summary>
    /// Eventarguments for the <see cref="Activity.ExecutionStatusChanged"/> event /
    /// </summary>
    public class ExecutionChangedEventArgs : System.EventArgs
    {
        private ActivityExecutionStatus _status;
        private WorkflowRuntime _runtime;

        /// <summary>
        /// initializes a new instance of <see cref="ExecutionChangedEventArgs"/> class,
        /// </summary>
        /// <param name="status">The current <see cref="ActivityExecutionStatus"/>.</param>
        /// <param name="runtime">The current run time.</param>
        public ExecutionChangedEventArgs(ActivityExecutionStatus status, WorkflowRuntime runtime)
            : base()
        {
            // The status just assigned, captured when the event is raised.
            _status = status;
            // The runtime last given to Execute. It is null if the status changes before the
            // activity was ever executed in this object.
            _runtime = runtime;
        }

        /// <summary>
        /// Execution status
        /// </summary>
        public ActivityExecutionStatus Status
        {
            get { return _status; }
        }

        /// <summary>
        /// Current executing <see cref="WorkflowRuntime"/>
        /// </summary>
        public WorkflowRuntime WorkflowRuntime
        {
            get { return _runtime; }
        }
    }
}
