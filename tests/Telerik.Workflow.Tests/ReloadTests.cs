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
        private static AppDomain NewProcess(string store)
        {
            string config = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, store + ".config");
            File.WriteAllText(config, File.ReadAllText(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile)
                .Replace(WorkflowFixture.StoreFile, store));
            AppDomainSetup setup = new AppDomainSetup();
            setup.ApplicationBase = AppDomain.CurrentDomain.BaseDirectory;
            setup.ConfigurationFile = config;
            return AppDomain.CreateDomain(store, null, setup);
        }

        private static void StartLongTimer()
        {
            WorkflowInstance instance = WorkflowRuntime.Instance.CreateWorkflow(typeof(LongTimerWorkflow));
            instance.Start();
            AppDomain.CurrentDomain.SetData("id", instance.ID);
            AppDomain.CurrentDomain.SetData("due", ((TimeActivity)instance.Find("timer")).ExpiresAt);
        }

        private static void StartAgain()
        {
            Guid id = (Guid)AppDomain.CurrentDomain.GetData("id");
            WorkflowRuntime runtime = WorkflowRuntime.Instance;
            Assert.Equal(ActivityExecutionStatus.Closed, runtime.GetWorkflow(id).Find("timer").Status);
            runtime.LoadWorkflows(typeof(LongTimerWorkflow));
            Assert.Null(runtime.GetWorkflow(id));
        }

        [Fact]
        public void ExecutingTimerIsReloadedWhenTheRuntimeStarts()
        {
            File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "reload.xml"));
            AppDomain first = NewProcess("reload.xml");
            first.DoCallBack(StartLongTimer);
            object id = first.GetData("id");
            DateTime due = (DateTime)first.GetData("due");
            AppDomain.Unload(first);

            TimeSpan wait = due.AddMilliseconds(100) - DateTime.Now;
            if (wait > TimeSpan.Zero)
                Thread.Sleep(wait);
            AppDomain second = NewProcess("reload.xml");
            second.SetData("id", id);
            try
            {
                second.DoCallBack(StartAgain);
            }
            finally
            {
                AppDomain.Unload(second);
            }
        }
    }
}
