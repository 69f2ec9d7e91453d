/*
 * Gives typed access to the configured WorkflowProvider. Each public method forwards to Provider,
 * and the methods that create records pass the manager's Transaction. The default provider name
 * and the provider settings come from the workflow section of the configuration. A static
 * constructor registers this assembly with TypeResolutionService before any manager is used.
 */
using Nolics.ORMapper.Base;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Reflection;

using Telerik.Utilities;



namespace Telerik.Workflow {
	/// <summary>
	/// A manager class to access the functionality of WorkflowProvider
	/// </summary>
	public class WorkflowManager : ObjectManager<WorkflowProvider> {
		private static WorkflowManager _instance;

		static WorkflowManager() {
			TypeResolutionService.RegisterAssembly(typeof(WorkflowManager).Assembly.GetName());
		}

		#region  Constructors
		public WorkflowManager() {
		}

		public WorkflowManager(Transaction transaction) {
			Transaction = transaction;
		}

		/// <summary>
		/// With true, the base class is set to create its own transaction.
		/// </summary>
		public WorkflowManager(bool createTransaction) {
			AutoCreateTransaction = createTransaction;
		}
		#endregion


		public WorkflowInstance GetWorkflow(Guid id){
			return Provider.GetWorkflow(id);
		}

		public LoadWorkflows GetRunningWorkflows(Type type) {
			return Provider.GetRunningWorkflows(type);
		}

		public WorkflowInstance CreateWorkflow(Guid id, Activity activity) {
			return Provider.CreateWorkflow(this.Transaction, id, activity);
		}

		public PersistedActivity CreateActivity() {
			return Provider.CreateActivity(this.Transaction);
		}

		public IList<PersistedActivity> GetActivities(Type type, ActivityExecutionStatus status) {
			return Provider.GetActivities(type, status);
		}

		protected override string DefaultProvider {
			get {
				return ConfigHelper.WorkflowHandler.DefaultProvider;
			}
		}

		protected override ProviderSettingsCollection ProvidersSettings {
			get {
				return ConfigHelper.WorkflowHandler.Providers;
			}
		}

		/// <summary>
		/// Shared manager, created on first use without a transaction. The second null check inside
		/// the lock stops two threads from both creating one.
		/// </summary>
		public static WorkflowManager Default {
			get {
				if(_instance == null) {
					lock(Lock) {
						if(_instance == null)
							_instance = new WorkflowManager();
					}
				}
				return _instance;
			}
		}
	}
}
