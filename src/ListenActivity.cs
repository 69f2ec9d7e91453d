namespace Telerik.Workflow
{
    /// <summary>
    /// Represents a workflow activity that declares event-driven candidate branches.
    /// </summary>
    public class ListenActivity : Activity
    {
        /// <summary>
        /// initializes a new instance of <see cref="ListenActivity"/> class,
        /// </summary>
        public ListenActivity()
            : base()
        {

        }

        /// <summary>
        /// Completes the <see cref="ListenActivity"/> and executes its parent.
        /// </summary>
        /// <param name="runtime">The workflow runtime.</param>
        public void Complete(WorkflowRuntime runtime)
        {
            // Only the first completing branch closes the listener. Later calls find it Closed and
            // do nothing.
            if (this.Status == ActivityExecutionStatus.Executing)
            {
                this.Status = ActivityExecutionStatus.Closed;
                if (base.Parent != null)
                {
                    // The parent then moves on to its next child.
                    base.Parent.ExecuteNext(runtime);
                }
            }
        }
    }

}
