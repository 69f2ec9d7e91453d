using System;
using System.Collections.Specialized;
using System.Reflection;
using System.Security;
using System.Security.Permissions;

using Nolics.ORMapper.Base;
using Telerik.Workflow.Resources;


namespace Telerik.Workflow
{
    /// <summary>
    /// Nolics based workflow provider.
    /// </summary>
    public class NolicsWorkflowProvider : WorkflowProvider
    {

        /// <summary>
        /// Application name taken from config in Initialize. It scopes variables that are not
        /// global.
        /// </summary>
        private string app;
        private OdbDataProvider odbProvider;

        /// <summary>
        /// initializes a new instance of <see cref="NolicsWorkflowProvider"/> class,
        /// </summary>
        public NolicsWorkflowProvider()
            : base()
        {
        }

        /// <summary>
        /// Gets the provider for the current <see cref="Application"/>.
        /// </summary>
        public override string Application
        {
            get { return app; }
        }

        /// <summary>
        /// Sets a variable.
        /// </summary>
        /// <param name="name">The name of the variable.</param>
        /// <param name="value">The value to set.</param>
        public override void SetVariable(string name, string value)
        {
            this.SetVariable(name, value, false);
        }

        /// <summary>
        /// Sets a variable.
        /// </summary>
        /// <param name="name">The name of the variable.</param>
        /// <param name="value">The value to set.</param>
        /// <param name="global">true if the variable is global, false if it's application only.</param>
        public override void SetVariable(string name, string value, bool global)
        {
            Transaction tran = new Transaction();
            Variable variable = new Variable();
            // "_" is the application key shared by all global variables.
            variable.Application = global ? "_" : app;
            variable.Name = name;

            // Application and Name together identify the variable.
            Variable result = (Variable)OdbClass.LoadByPrimaryKey(variable, this.odbProvider, ObDataCache.Current);

            if (result == null)
            {
                // Creates the row when it is missing, otherwise enlists the loaded one for update.
                tran.Create(result = variable, this.odbProvider);
            }
            else
            {
                tran.Join(result);
            }

            result.Value = value;
            // Each call commits on its own transaction.
            tran.Commit();
        }

        /// <summary>
        /// Gets a variable.
        /// </summary>
        /// <param name="name">The name of the variable.</param>
        /// <returns>The value of the variable.</returns>
        public override string GetVariable(string name)
        {
            return this.GetVariable(name, false);
        }

        /// <summary>
        /// Gets a variable.
        /// </summary>
        /// <param name="name">The name of the variable.</param>
        /// <param name="global">true if the variable is global, false if it's application only.</param>
        /// <returns>The value of the variable.</returns>
        public override string GetVariable(string name, bool global)
        {
            Variable variable = (Variable)OdbClass.LoadByPrimaryKey(
                new Variable { Application = global ? "_" : app, Name = name }, this.odbProvider, ObDataCache.Current);

            if (variable != null)
                return variable.Value;

            // A missing variable reads as an empty string, the same as one stored empty.
            return string.Empty;
        }

        /// <summary>
        /// Gets all activites by type and status
        /// </summary>
        /// <param name="type"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        public override System.Collections.Generic.IList<PersistedActivity> GetActivities(System.Type type, ActivityExecutionStatus status)
        {
            if (type == null)
                throw new ArgumentNullException("type");

            ActivitiesByType query = new ActivitiesByType();
            query.Provider = this.odbProvider;
            // Same assembly-qualified form that Activity.CreatePersisted stores, so stored records
            // match.
            query.Type = type.FullName + ", " + type.Assembly.FullName;
            query.Status = status;
            query.LoadAll();
            return query;
        }

        /// <summary>
        /// Gets a workflow instance.
        /// </summary>
        /// <param name="id">Instance id.</param>
        /// <returns>New WorkflowInstance or null if the workflow can not be restored.</returns>
        public override WorkflowInstance GetWorkflow(Guid id)
        {
            WorkflowInstance workflow = null;

            GetWorkflow getWorkflow = new GetWorkflow();
            getWorkflow.Provider = this.odbProvider;
            getWorkflow.WorkflowID = id;
            getWorkflow.LoadAll();
            // Only the first row is used, and a workflow that fails Validate is reported as not
            // found.
            if (getWorkflow.Count > 0)
            {
                workflow = getWorkflow[0];
                if (!workflow.Validate())
                {
                    workflow = null;
                }
            }

            return workflow;
        }

        /// <summary>
        /// Gets all running workflows by workflow type.
        /// </summary>
        /// <param name="type">The workflow type, or null for every type.</param>
        /// <returns></returns>
        public override LoadWorkflows GetRunningWorkflows(System.Type type)
        {
            LoadWorkflows result = new LoadWorkflows();
            result.Provider = this.odbProvider;
            result.Status = WorkflowStatus.Running;
            // With no type the query's Type stays null, and workflows of every type are loaded.
            if (type != null)
                result.Type = type.FullName;
            result.LoadAll();
            return result;
        }

        /// <summary>
        /// Creates a Nolics workflow instance with the specified id, type and root activity.
        /// </summary>
        /// <param name="tran">The transaction</param>
        /// <param name="id">The instacne id.</param>
        /// <param name="activity">The root activity.</param>
        /// <returns>new Nolics WorkflowInstance</returns>
        public override WorkflowInstance CreateWorkflow(Transaction tran, Guid id, Activity activity)
        {
            WorkflowInstance workflow = new WorkflowInstance();
            workflow.ID = id;
            // Full name only, without the assembly, matching the Type filter of
            // GetRunningWorkflows.
            workflow.Type = activity.GetType().FullName;
            workflow.Activity = activity;
            tran.Create(workflow, this.odbProvider);
            return workflow;
        }

        /// <summary>
        /// The new record is created in tran. Activity.CreatePersisted then sets its Type.
        /// </summary>
        public override PersistedActivity CreateActivity(Transaction tran)
        {
            PersistedActivity result = new PersistedActivity();
            tran.Create(result, this.odbProvider);
            return result;
        }

        /// <summary>
        /// Initializes the provider.
        /// </summary>
        /// <param name="name">The friendly name of the provider.</param>
        /// <param name="config">A collection of the name/value pairs representing 
        /// the provider-specific attributes specified in the configuration for this provider.</param>
        public override void Initialize(string name, NameValueCollection config)
        {
            // Fallback name passed on to ProviderBase.Initialize.
            if (string.IsNullOrEmpty(name))
                name = "NolicsWorkflowProvider";

            if (string.IsNullOrEmpty(config["description"]))
            {
                // Removed first because NameValueCollection.Add appends to an existing key rather
                // than replacing it.
                config.Remove("description");
                config.Add("description", Messages.M0000);
            }
            SecurityPermission sp = new SecurityPermission(PermissionState.Unrestricted);
            app = ApplicationHelper.GetApplication(config);
            Assembly assembly = typeof(Activity).Assembly;
            // Called before the connection is set and before any query below.
            DataConnection.Initialize(false, assembly);
            this.odbProvider = Telerik.DataAccess.NolicsHelper.SetConnection(config["connectionStringName"]);
            
            bool needsSchemaUpdate = false;

            try
            {
                // The schema version is a global variable holding, as text, the Build part of this
                // assembly's version. Of Major.Minor.Build.Revision, only Build is compared.
                string schemaVersion = this.GetVariable("SchemaVersion", true);
                if (string.IsNullOrEmpty(schemaVersion) || int.Parse(schemaVersion) != assembly.GetName().Version.Build)
                {
                    needsSchemaUpdate = true;
                }
            }           
            catch
            {
                // Any failure reading or parsing the stored value counts as needing an upgrade.
                needsSchemaUpdate = true;
            }

            if (needsSchemaUpdate)
            {
                // The upgrade runs only when unrestricted security permission is granted.
                // Otherwise initialization stops with an exception.
                if (SecurityManager.IsGranted(sp))
                {
                    this.odbProvider.Upgrade();
                    // Recorded after the upgrade so later starts with the same build skip it.
                    this.SetVariable("SchemaVersion", assembly.GetName().Version.Build.ToString(), true);
                }
                else
                {
                    throw new InvalidOperationException("Database needs to be upgraded");
                }
            }

            base.Initialize(name, config);
            // These keys stay in config during base.Initialize and are removed only afterwards.
            config.Remove("name");
            config.Remove("connectionStringName");
        }
    }
}
