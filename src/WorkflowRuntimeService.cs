namespace Telerik.Workflow
{
    /// <summary>
    /// base class for all WF services
    /// </summary>
    public abstract class WorkflowRuntimeService
    {
        private WorkflowRuntime runtime;

        /// <summary>
        /// Gets the <see cref="WorkflowRuntime"/>
        /// </summary>
        public WorkflowRuntime Runtime
        {
            get { return this.runtime; }
            // Assigned only from within this assembly. It is null until then, which
            // ExternalDataExchangeService.AddService checks.
            internal set { this.runtime = value; }
        }
    }
}
