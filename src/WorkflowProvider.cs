using System;
using System.Collections.Generic;
using System.Configuration.Provider;
using Nolics.ORMapper.Base;


namespace Telerik.Workflow
{
    /// <summary>
    /// Base class for all workflow providers.
    /// </summary>
    public abstract class WorkflowProvider : ProviderBase
    {
        /// <summary>
        /// Gets the current application.
        /// </summary>
        public abstract string Application { get; }

        /// <summary>
        /// Gets a variable.
        /// </summary>
        /// <param name="name">The name of the variable.</param>
        /// <returns>The value of the variable.</returns>
        public abstract string GetVariable(string name);

        /// <summary>
        /// Gets a variable.
        /// </summary>
        /// <param name="name">The name of the variable.</param>
        /// <param name="global">RUE if variable is global, false otherwise.</param>
        /// <returns>The value of the variable.</returns>
        public abstract string GetVariable(string name,bool global);

        /// <summary>
        /// Sets a variable.
        /// </summary>
        /// <param name="name">The name of the variable.</param>
        /// <param name="value">The value to set.</param>
        public abstract void SetVariable(string name, string value);

        /// <summary>
        /// Sets a variable.
        /// </summary>
        /// <param name="name">The name of the variable.</param>
        /// <param name="value">The value to set.</param>
        /// <param name="global">TRUE if variable is global, false otherwise.</param>
        public abstract void SetVariable(string name, string value, bool global);

        /// <summary>
        /// Gets a workflow instance.
        /// </summary>
        /// <param name="id">Instance id.</param>
        /// <returns>New WorkflowInstance or null if the workflow can not be restored.</returns>
        public abstract WorkflowInstance GetWorkflow(Guid id);

        /// <summary>
        /// Gets all running workflows by workflow type.
        /// </summary>
        /// <param name="type">The workflow type.</param>
        /// <returns>List of running workflows.</returns>
        public abstract LoadWorkflows GetRunningWorkflows(Type type);

        /// <summary>
        /// Creates a Nolics workflow instance with the specified id, type and root activity.
        /// </summary>
        /// <param name="tran">The transaction</param>
        /// <param name="id">The instacne id.</param>
        /// <param name="activity">The root activity.</param>
        /// <returns>new Nolics WorkflowInstance</returns>
        public abstract WorkflowInstance CreateWorkflow(Transaction tran, Guid id, Activity activity);


        /// <summary>
        /// Creates a <see cref="PersistedActivity"/>.
        /// </summary>
        /// <param name="tran">The Nolics transaction.</param>
        /// <returns>A new instance of <see cref="PersistedActivity"/>.</returns>
        public abstract PersistedActivity CreateActivity(Transaction tran);

        /// <summary>
        /// Gests a list of activities.
        /// </summary>
        /// <param name="type">Activity type.</param>
        /// <param name="status">Activity status.</param>
        /// <returns>List of activities.</returns>
        public abstract IList<PersistedActivity> GetActivities(Type type, ActivityExecutionStatus status);
    }
}
