using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Telerik.Workflow.Resources;
using System.Threading;
using System.Transactions;

namespace Telerik.Workflow
{
    /// <summary>
    /// Represent the Host of the Runtime Engine . The countpart of WorkflowRuntime from .NET WF
    /// It is used to host (instances)Workflows and execution services (Schedule and Persitance services)
    /// </summary>
    public class WorkflowRuntime : IServiceProvider
    {
        /// <summary>
        /// Set to 1 by the first construction and never reset, so only one WorkflowRuntime can be
        /// built in the process. Any later constructor throws E0000.
        /// </summary>
        private static int _instanceCount;
        /// <summary>
        /// Assigned only after Initialize returns, so Instance never hands out a runtime whose
        /// services are not yet set up.
        /// </summary>
        private static WorkflowRuntime _instance;
        /// <summary>
        /// Held while Instance makes the default runtime.
        /// </summary>
        private static readonly object _instanceLock = new object();

        private string _name;
        private object _servicesLock;
        /// <summary>
        /// Each service is filed under its concrete type, every base type up to Object, and every
        /// interface it implements, so one service sits under many keys.
        /// </summary>
        private Dictionary<Type, List<Object>> _services;
        private WorkflowManager manager;

        /// <summary>
        /// Initializes a new instance of WorkflowRuntime class
        /// </summary>
        public WorkflowRuntime()
            : this("WorkflowRuntime")
        {

        }

        /// <summary>
        /// Initializes a new instnace of WorkflowRuntime class with specified name
        /// </summary>
        /// <param name="name">
        /// The name of the WorkflowRuntime which became the name of the default WorkflowScheduleService
        /// </param>
        public WorkflowRuntime(string name)
        {
            this._name = name;
            Initialize();
            // Set after Initialize, so the default ScheduleService is already registered when the
            // runtime becomes visible through Instance.
            _instance = this;
        }

        /// <summary>
        /// Gets the name of WorkflowRuntime
        /// </summary>
        public String Name
        {
            get { return this._name; }
        }

        /// <summary>
        /// Gets the current instance of WorkflowRuntime
        /// </summary>
        public static WorkflowRuntime Instance
        {
            get
            {
                // Checked again under a lock, so a thread that reads Instance while another is
                // making the runtime waits for it instead of making a second one.
                if (_instance == null)
                    lock (_instanceLock)
                        if (_instance == null)
                            new WorkflowRuntime();//Creates the default instance of WorkflowRuntime 

                return _instance;
            }
        }
        /// <summary>
        /// Gets a workflow by id
        /// </summary>
        /// <param name="id">The Id of the workflow</param>
        /// <returns>A WorkflowInstance instance </returns>
        public WorkflowInstance GetWorkflow(Guid id)
        {
            WorkflowInstance instance = GetWorkflowInstance(id);
            // Attached like the instances that CreateWorkflow and LoadWorkflows hand out, so that
            // Start executes the tree with this runtime.
            if (instance != null)
                instance.WorkflowRuntime = this;
            return instance;
        }

        /// <summary>
        /// Stops a previously started workflow
        /// </summary>
        /// <param name="instanceId">The id of the workflow</param>
        public void TerminateWorkflow(Guid instanceId)
        {
            WorkflowInstance instance = GetWorkflowInstance(instanceId);
            // An unknown id is ignored and nothing is thrown.
            if (instance != null)
                instance.Delete(true);
        }

        /// <summary>
        /// Creates a workflow without any arguments
        /// </summary>
        /// <param name="workflowType">The Type of workflow</param>
        /// <returns>A WorkflowInstance instance</returns>
        public WorkflowInstance CreateWorkflow(Type workflowType)
        {
            return this.CreateWorkflow(workflowType, null);
        }

        /// <summary>
        /// Creates a new workflow with specified type and arguments
        /// </summary>
        /// <param name="workflowType">The type of the workflow</param>
        /// <param name="namedArgumentValues">The arguments</param>
        /// <returns>The newly created workflow instance</returns>
        public WorkflowInstance CreateWorkflow(Type workflowType, Dictionary<string, object> namedArgumentValues)
        {
            return this.CreateWorkflow(workflowType, namedArgumentValues, Guid.NewGuid());
        }


        /// <summary>
        /// Creates a new workflow with specified Type,Id and Arguments
        /// </summary>
        /// <param name="workflowType">The type of the workflow to create</param>
        /// <param name="namedArgumentValues">The arguments of the workflow</param>
        /// <param name="instanceId">The id of the new workflow</param>
        /// <returns>The workflow instance that has just been created</returns>
        public WorkflowInstance CreateWorkflow(Type workflowType, Dictionary<string, object> namedArgumentValues, Guid instanceId)
        {
            return this.CreateWorkflowImpl(workflowType, namedArgumentValues, instanceId);
        }

        /// <summary>
        /// Loads all running workflow instances from database. All this workflows are started.
        /// Usually this method is used when establishing workflow persistance service.
        /// </summary>
        /// <param name="type">May be a null. But is used to specify the Activity's type which first Activity
        /// in the workflow hierarchy 
        /// </param>
        public void LoadWorkflows(Type type)
        {
            foreach (WorkflowInstance instance in manager.GetRunningWorkflows(type))
            {
                // The instance is attached to this runtime before Start is called.
                instance.WorkflowRuntime = this;
                instance.Start();
            }
        }

        /// <summary>
        /// Adds a service to WorkflowRuntime object
        /// </summary>
        /// <param name="service">Service to be added</param>
        public void AddService(object service)
        {
            if (service == null)
                throw new ArgumentNullException("service");

            AddServiceImpl(service);
        }

        /// <summary>
        /// Gets service of specified type
        /// </summary>
        /// <typeparam name="T">Type of the service</typeparam>
        /// <returns>An instance of the requested service</returns>
        public T GetService<T>()
        {
            // For a value-type T, a missing service returns null, and unboxing it throws
            // NullReferenceException.
            return ((T)(this.GetService(typeof(T))));
        }
        /// <summary>
        /// Returns service of declared type
        /// </summary>
        /// <param name="serviceType">Type of the service</param>
        /// <returns>An instance of the requested service</returns>
        public object GetService(Type serviceType)
        {
            if (serviceType == null)
                throw new ArgumentNullException("serviceType");

            lock (_servicesLock)
            {
                object result = null;

                // The lookup is by exact key, but services are also filed under base types and
                // interfaces, so asking for any of those finds them. No match returns null and
                // more than one throws E0006. For example, every service is filed under Object, so
                // GetService(typeof(object)) throws once any service is added besides the default
                // ScheduleService.
                if (_services.ContainsKey(serviceType))
                {
                    List<object> services = _services[serviceType];
                    if (services.Count > 1)
                        throw new InvalidOperationException(string.Format(Messages.E0006, serviceType.Name));
                    else if (services.Count == 1)
                        result = services[0];
                }

                return result;
            }
        }

        /// <summary>
        /// Returns all workflow services from specified type
        /// </summary>
        /// <param name="serviceType">The type of workflow services to be returned</param>
        /// <returns></returns>
        public ReadOnlyCollection<object> GetAllServices(Type serviceType)
        {
            if (serviceType == null)
                throw new ArgumentNullException("serviceType");

            lock (_servicesLock)
            {
                // The result is a copy, so it does not change when services are added later. It is
                // empty for an unregistered type.
                List<object> result = new List<object>();

                if (_services.ContainsKey(serviceType))//Search the specified type if included in the DICTIONARY
                    result.AddRange(_services[serviceType]); //If so it is added into the result 


                return new ReadOnlyCollection<object>(result);
            }

        }

        

        #region Private methods
        /// <summary>
        /// Performs initialization of the WorkflowRuntime
        /// </summary>
        private void Initialize()
        {
            // The atomic swap from 0 to 1 makes a second or concurrent construction fail here,
            // before any state is touched.
            if (Interlocked.CompareExchange(ref _instanceCount, 1, 0) > 0)
                throw new InvalidOperationException(Messages.E0000);

            // Both the lock and the dictionary must exist before AddService below, which uses
            // them.
            _servicesLock = new object();
            _services = new Dictionary<Type, List<object>>();

            manager = new WorkflowManager(true);

            this.AddService(new ScheduleService());

        }

        /// <summary>
        /// Implements adding services to WorkflowRuntime instance
        /// </summary>
        /// <param name="service">Service to be added</param>
        private void AddServiceImpl(object service)
        {
            if (service == null)
                throw new ArgumentNullException("service");
            lock (_servicesLock)
            {
                Type type = service.GetType();

                // Only the same instance counts as a duplicate. A second instance of the same type
                // is accepted, after which GetService for that type throws. GetAllServices takes
                // the lock again, which Monitor allows on the same thread.
                if (GetAllServices(type).Contains(service))//Error handling for duplicated service
                    throw new InvalidOperationException(Messages.E0001);

                // The runtime is assigned before the service becomes reachable through the
                // dictionary.
                if (service is WorkflowRuntimeService)
                    ((WorkflowRuntimeService)service).Runtime = this;

                // GetInterfaces also returns interfaces inherited from base types.
                foreach (Type interfaceType in type.GetInterfaces())
                {
                    List<object> interfaceList = null;

                    if (_services.ContainsKey(interfaceType))
                        interfaceList = _services[interfaceType];
                    else
                    {
                        interfaceList = new List<object>();
                        _services.Add(interfaceType, interfaceList);
                    }

                    interfaceList.Add(service);
                }

                // The loop stops after Object, whose BaseType is null.
                while (type != null)
                {
                    List<object> typeList = null;

                    if (_services.ContainsKey(type))
                        typeList = _services[type];
                    else
                    {
                        typeList = new List<object>();
                        _services.Add(type, typeList);
                    }

                    typeList.Add(service);

                    type = type.BaseType;

                }

            }// unlock
        }



        /// <summary>
        /// Implements creating new workflows with specified arguments and id
        /// </summary>
        /// <param name="workflowType">The type of the workflow to create</param>
        /// <param name="namedArgumentValues">The arguments of the workflow</param>
        /// <param name="instanceId">The id of the new workflow</param>
        /// <returns>The workflow instance that has just been created</returns>
        private WorkflowInstance CreateWorkflowImpl(Type workflowType, Dictionary<string, object> namedArgumentValues, Guid instanceId)
        {
            if (workflowType == null)
                throw new ArgumentNullException("workflowType");

            // Guid.Empty is rejected as though it were null.
            if (instanceId == default(Guid))
                throw new ArgumentNullException("instanceId");

            // Loading, persisting the properties and creating the instance all run in
            // manager.Transaction, and the single Commit below covers them. If any step throws,
            // Commit is not reached.
            Activity act = Activity.Load(workflowType, null, manager.Transaction, namedArgumentValues);
            act.PersistProperties();
            WorkflowInstance result = manager.CreateWorkflow(instanceId, act);
            result.WorkflowRuntime = this;

            manager.Transaction.Commit();


            return result;

        }

        /// <summary>
        /// Gets a WorkflowInstance by id from the dictionary service
        /// </summary>
        /// <param name="id">The id of the WorkflowInstance</param>
        /// <returns>A WorkflowInstance object</returns>
        private WorkflowInstance GetWorkflowInstance(Guid id)
        {
            return manager.GetWorkflow(id);
        }
        #endregion
    }
}
