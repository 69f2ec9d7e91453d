using System;
using System.IO;
using System.Threading;
using Xunit;

namespace Telerik.Workflow.Tests
{
    /// <summary>
    /// What a runtime does when it starts on a store that an earlier process left, run in
    /// application domains of their own, each with its own runtime, on a store of their own.
    /// </summary>
    [Collection("Workflow")]
    public class ReloadTests
    {
        internal static AppDomain NewProcess(string store)
        {
            string config = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, store + ".config");
            File.WriteAllText(config, File.ReadAllText(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile)
                .Replace(WorkflowFixture.StoreFile, store));
            AppDomainSetup setup = new AppDomainSetup();
            setup.ApplicationBase = AppDomain.CurrentDomain.BaseDirectory;
            setup.ConfigurationFile = config;
            return AppDomain.CreateDomain(store, null, setup);
        }

        /// <summary>
        /// Runs <paramref name="start"/> in a process on a new store, which ends then; waits
        /// until a little after the "due" it left, and runs <paramref name="resume"/> in a new
        /// process on that store, handing on the "ids" it left.
        /// </summary>
        private static void RunTwoProcesses(string store, CrossAppDomainDelegate start, CrossAppDomainDelegate resume)
        {
            File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, store));
            AppDomain first = NewProcess(store);
            first.DoCallBack(start);
            object ids = first.GetData("ids");
            DateTime due = (DateTime)first.GetData("due");
            AppDomain.Unload(first);

            TimeSpan wait = due.AddMilliseconds(100) - DateTime.Now;
            if (wait > TimeSpan.Zero)
                Thread.Sleep(wait);
            AppDomain second = NewProcess(store);
            second.SetData("ids", ids);
            try
            {
                second.DoCallBack(resume);
            }
            finally
            {
                AppDomain.Unload(second);
            }
        }

        private static Guid[] Ids
        {
            get { return (Guid[])AppDomain.CurrentDomain.GetData("ids"); }
        }

        private static void StartLongTimer()
        {
            WorkflowInstance instance = WorkflowRuntime.Instance.CreateWorkflow(typeof(LongTimerWorkflow));
            instance.Start();
            AppDomain.CurrentDomain.SetData("ids", new Guid[] { instance.ID });
            AppDomain.CurrentDomain.SetData("due", ((TimeActivity)instance.Find("timer")).ExpiresAt);
        }

        private static void StartAgain()
        {
            Guid id = Ids[0];
            WorkflowRuntime runtime = WorkflowRuntime.Instance;
            Assert.Equal(ActivityExecutionStatus.Closed, runtime.GetWorkflow(id).Find("timer").Status);
            runtime.LoadWorkflows(typeof(LongTimerWorkflow));
            Assert.Null(runtime.GetWorkflow(id));
        }

        /// <summary>Leaves a delayed call of each of two types pending.</summary>
        private static void StartDelayedCalls()
        {
            Type[] types = { typeof(DelayedCallWorkflow), typeof(OtherDelayedCallWorkflow) };
            Guid[] ids = new Guid[types.Length];
            for (int i = 0; i < types.Length; i++)
            {
                WorkflowInstance instance = WorkflowRuntime.Instance.CreateWorkflow(types[i]);
                instance.Start();
                ids[i] = instance.ID;
                AppDomain.CurrentDomain.SetData("due", ((DelayActivity)instance.Find("delay")).ExpiresAt);
            }
            AppDomain.CurrentDomain.SetData("ids", ids);
        }

        /// <summary>The counter that the calls reach, added to a new process's runtime.</summary>
        private static Counter AddCounter()
        {
            Counter counter = new Counter();
            WorkflowRuntime.Instance.AddService(counter);
            return counter;
        }

        private static void StartFoundById()
        {
            Counter counter = AddCounter();
            WorkflowRuntime.Instance.GetWorkflow(Ids[0]).Start();
            Assert.Equal(1, counter.Total);
            Assert.Null(WorkflowRuntime.Instance.GetWorkflow(Ids[0]));
        }

        private static void LoadAllTypes()
        {
            Counter counter = AddCounter();
            WorkflowRuntime.Instance.LoadWorkflows(null);
            Assert.Equal(11, counter.Total);
            foreach (Guid id in Ids)
                Assert.Null(WorkflowRuntime.Instance.GetWorkflow(id));
        }

        [Fact]
        public void ExecutingTimerIsReloadedWhenTheRuntimeStarts()
        {
            RunTwoProcesses("reload.xml", StartLongTimer, StartAgain);
        }

        [Fact]
        public void PendingDelayContinuesInAWorkflowFoundById()
        {
            RunTwoProcesses("found.xml", StartDelayedCalls, StartFoundById);
        }

        [Fact]
        public void LoadingWithNoTypeRestartsRunningWorkflowsOfEveryType()
        {
            RunTwoProcesses("all.xml", StartDelayedCalls, LoadAllTypes);
        }
    }
}
