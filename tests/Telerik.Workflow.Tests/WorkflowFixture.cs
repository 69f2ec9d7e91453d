using System;
using System.IO;
using System.Threading;
using Nolics.ORMapper.Base;
using Telerik.DataAccess;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Telerik.Workflow.Tests
{
    /// <summary>
    /// One runtime serves the process, so every test shares it, on a store that starts new.
    /// </summary>
    public class WorkflowFixture
    {
        public const string StoreFile = "workflow-tests.xml";

        public WorkflowFixture()
        {
            File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, StoreFile));
        }

        private Counter counter;
        private DocumentEvents events;

        public WorkflowRuntime Runtime
        {
            get { return WorkflowRuntime.Instance; }
        }

        /// <summary>
        /// The counter that external method calls reach, added to the runtime once.
        /// </summary>
        public Counter Counter
        {
            get
            {
                if (counter == null)
                    Runtime.AddService(counter = new Counter());
                return counter;
            }
        }

        /// <summary>
        /// Raises workflow events through the runtime's <see cref="ExternalDataExchangeService"/>.
        /// </summary>
        public DocumentEvents Events
        {
            get
            {
                if (events == null)
                {
                    ExternalDataExchangeService exchange = new ExternalDataExchangeService();
                    Runtime.AddService(exchange);
                    exchange.AddService(events = new DocumentEvents());
                }
                return events;
            }
        }

        public OdbDataProvider Store
        {
            get { return NolicsHelper.SetConnection("Workflow"); }
        }

        /// <summary>
        /// The stored root activities of a workflow type.
        /// </summary>
        public ActivitiesByType StoredActivities(Type type, ActivityExecutionStatus status)
        {
            ActivitiesByType query = new ActivitiesByType();
            query.Provider = Store;
            query.Type = type.FullName + ", " + type.Assembly.FullName;
            query.Status = status;
            query.LoadAll();
            return query;
        }

        public GetWorkflow StoredWorkflow(Guid id)
        {
            GetWorkflow query = new GetWorkflow();
            query.Provider = Store;
            query.WorkflowID = id;
            query.LoadAll();
            return query;
        }

        /// <summary>
        /// Runs <paramref name="body"/> in a new process on a new store of its own, which ends then.
        /// </summary>
        public static void InNewProcess(string store, CrossAppDomainDelegate body)
        {
            File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, store));
            AppDomain process = ReloadTests.NewProcess(store);
            try
            {
                process.DoCallBack(body);
            }
            finally
            {
                AppDomain.Unload(process);
            }
        }

        /// <summary>
        /// Runs <paramref name="body"/> on two threads that start together; throws what either threw.
        /// </summary>
        public static void TwiceAtOnce(ThreadStart body)
        {
            Barrier start = new Barrier(2);
            Exception error = null;
            Thread[] threads = new Thread[2];
            for (int i = 0; i < threads.Length; i++)
            {
                threads[i] = new Thread(() =>
                {
                    start.SignalAndWait();
                    try { body(); }
                    catch (Exception e) { error = e; }
                });
                threads[i].Start();
            }
            foreach (Thread thread in threads)
                thread.Join();
            if (error != null)
                throw error;
        }
    }

    public interface ICounter
    {
        void Add(int value);
        bool IsOdd();
    }

    public class Counter : ICounter
    {
        public int Total;

        public void Add(int value) { Total += value; }

        public bool IsOdd() { return Total % 2 == 1; }
    }

    public class DocumentEvents
    {
        public event EventHandler<ExternalDataEventArgs> Raised;

        public void Raise(Guid workflowId, string name, bool all = false)
        {
            Raised(this, new ExternalDataEventArgs(workflowId, name, all));
        }
    }

    [CollectionDefinition("Workflow")]
    public class WorkflowCollection : ICollectionFixture<WorkflowFixture>
    {
    }

    /// <summary>
    /// A sequence of plain activities, which completes as soon as it starts.
    /// </summary>
    public class SequenceWorkflow : Activity
    {
        public string Title
        {
            get { return GetValue("Title") as string; }
            set { SetValue("Title", value); }
        }

        public override void InitializeComponent()
        {
            base.InitializeComponent();
            if (Activities.Count == 0)
            {
                AddActivity(Load<Activity>(Transaction), "first");
                AddActivity(Load<Activity>(Transaction), "second");
            }
        }
    }

    /// <summary>
    /// A sequence that waits in a listen for its event "go".
    /// </summary>
    public class WaitingWorkflow : Activity
    {
        public override void InitializeComponent()
        {
            base.InitializeComponent();
            if (Activities.Count == 0)
            {
                ListenActivity listen = Load<ListenActivity>(Transaction);
                AddActivity(listen, "listen");
                EventActivity go = Load<EventActivity>(Transaction);
                listen.AddActivity(go, "go");
                go.Caption = "Go";
            }
        }
    }

    /// <summary>
    /// A workflow whose stored type the tests make unresolvable.
    /// </summary>
    public class OrphanWorkflow : SequenceWorkflow
    {
    }
}
