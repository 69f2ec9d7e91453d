/*
 * Tests the one process-wide runtime from WorkflowFixture and what it does with the store. It
 * checks how the runtime registers services and looks them up by assignable type. It checks that a
 * created workflow stays stored until it completes, and that a stored workflow can be found,
 * terminated or restarted by type. It also checks that a stored workflow whose type no longer
 * resolves is dropped.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Nolics.ORMapper.Base;
using Xunit;

namespace Telerik.Workflow.Tests
{
    /// <summary>
    /// Test services whose interface, base class and subclass let lookups by each kind of type be
    /// checked.
    /// </summary>
    public interface IGreeter
    {
        string Greet();
    }

    public class Greeter : IGreeter
    {
        public string Greet() { return "hello"; }
    }

    public class LoudGreeter : Greeter
    {
    }

    [Collection("Workflow")]
    public class RuntimeTests
    {
        private readonly WorkflowFixture fixture;

        public RuntimeTests(WorkflowFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void OneRuntimeWithItsServices()
        {
            WorkflowRuntime runtime = fixture.Runtime;
            Assert.Same(runtime, WorkflowRuntime.Instance);
            // The fixture's runtime already exists, so a second one in the same process is
            // refused.
            Assert.Throws<InvalidOperationException>(() => new WorkflowRuntime("second"));

            ScheduleService schedule = runtime.GetService<ScheduleService>();
            Assert.NotNull(schedule);
            Assert.Same(runtime, schedule.Runtime);

            LoudGreeter loud = new LoudGreeter();
            runtime.AddService(loud);
            // The same object can't be added twice.
            Assert.Throws<InvalidOperationException>(() => runtime.AddService(loud));
            Assert.Same(loud, runtime.GetService<LoudGreeter>());
            // With one service added, lookup by a base class or an interface it implements returns
            // that service.
            Assert.Same(loud, runtime.GetService(typeof(Greeter)));
            Assert.Same(loud, runtime.GetService<IGreeter>());

            Greeter plain = new Greeter();
            runtime.AddService(plain);
            Assert.Same(loud, runtime.GetService<LoudGreeter>());
            // Two services now match IGreeter, so a single lookup by it throws, while lookup by
            // LoudGreeter still finds exactly one; GetAllServices returns both in the order they
            // were added.
            Assert.Throws<InvalidOperationException>(() => runtime.GetService<IGreeter>());
            Assert.Equal(new object[] { loud, plain }, runtime.GetAllServices(typeof(Greeter)));
            Assert.Empty(runtime.GetAllServices(typeof(IDisposable)));

            // A domain of its own starts with no runtime, so both threads there read Instance
            // before it has been created.
            WorkflowFixture.InNewProcess("instance.xml", ReadInstanceTwiceAtOnce);
        }

        /// <summary>Two threads that read Instance at once, as a process begins, get one runtime.</summary>
        private static void ReadInstanceTwiceAtOnce()
        {
            WorkflowRuntime[] runtimes = new WorkflowRuntime[2];
            // next starts at -1 so Interlocked.Increment gives the two threads slots 0 and 1 and
            // they never write the same slot.
            int next = -1;
            WorkflowFixture.TwiceAtOnce(() => runtimes[Interlocked.Increment(ref next)] = WorkflowRuntime.Instance);
            Assert.Same(runtimes[0], runtimes[1]);
        }

        [Fact]
        public void CreatedWorkflowRunsToCompletionAndLeavesTheStore()
        {
            WorkflowRuntime runtime = fixture.Runtime;
            Guid id = Guid.NewGuid();
            Dictionary<string, object> arguments = new Dictionary<string, object> { { "Title", "report" } };

            // The explicit id lets the test read the stored copy before starting; it holds the
            // Title argument and the two children that InitializeComponent added.
            WorkflowInstance instance = runtime.CreateWorkflow(typeof(SequenceWorkflow), arguments, id);

            Assert.Equal(WorkflowStatus.Created, instance.Status);
            SequenceWorkflow stored = (SequenceWorkflow)runtime.GetWorkflow(id).Activity;
            Assert.Equal("report", stored.Title);
            Assert.Equal(new[] { "first", "second" }, new[] { stored.Activities[0].Name, stored.Activities[1].Name });

            // Status is checked right after Start with no wait, so the children, which never wait,
            // run to completion within this call.
            instance.Start();

            Assert.Equal(WorkflowStatus.Completed, instance.Status);
            Assert.Null(runtime.GetWorkflow(id));
            // Completion removes the workflow's rows and leaves no stored root of this type,
            // closed or initialized.
            Assert.Empty(fixture.StoredWorkflow(id));
            Assert.Empty(fixture.StoredActivities(typeof(SequenceWorkflow), ActivityExecutionStatus.Closed));
            Assert.Empty(fixture.StoredActivities(typeof(SequenceWorkflow), ActivityExecutionStatus.Initialized));
        }

        [Fact]
        public void StoredWorkflowsAreFoundTerminatedAndResumed()
        {
            WorkflowRuntime runtime = fixture.Runtime;
            WorkflowInstance waiting = runtime.CreateWorkflow(typeof(WaitingWorkflow));
            waiting.Start();

            WorkflowInstance found = runtime.GetWorkflow(waiting.ID);
            Assert.Equal(WorkflowStatus.Running, found.Status);
            Assert.Equal(ActivityExecutionStatus.Executing, found.Find("listen").Status);
            Assert.Equal("Go", ((EventActivity)found.Find("go")).Caption);

            // Terminating removes the workflow, so it can no longer be found.
            runtime.TerminateWorkflow(waiting.ID);
            Assert.Null(runtime.GetWorkflow(waiting.ID));

            // A workflow stored as running, as a process that stopped would leave it, runs on.
            WorkflowInstance interrupted = runtime.CreateWorkflow(typeof(SequenceWorkflow));
            // Setting Running without Start stores the workflow as an unfinished run;
            // LoadWorkflows for its type runs it on to completion, which removes it.
            interrupted.Status = WorkflowStatus.Running;
            Assert.Equal(WorkflowStatus.Running, runtime.GetWorkflow(interrupted.ID).Status);
            runtime.LoadWorkflows(typeof(SequenceWorkflow));
            Assert.Null(runtime.GetWorkflow(interrupted.ID));
        }

        [Fact]
        public void WorkflowWhoseTypeNoLongerResolvesIsDropped()
        {
            WorkflowRuntime runtime = fixture.Runtime;
            WorkflowInstance instance = runtime.CreateWorkflow(typeof(OrphanWorkflow));
            // Assert.Single requires exactly one initialized root of this type, the one just
            // created; its stored type is then rewritten in a transaction to a name that
            // GetWorkflow can't resolve.
            PersistedActivity root = Assert.Single(fixture.StoredActivities(typeof(OrphanWorkflow), ActivityExecutionStatus.Initialized));
            Transaction tran = new Transaction();
            tran.Join(root);
            root.Type = "Telerik.Workflow.Tests.RemovedWorkflow, Telerik.Workflow.Tests";
            tran.Commit();

            // Failing to resolve the type, GetWorkflow returns null and deletes the stored
            // workflow; the null from LoadByPrimaryKey shows the root row itself is gone.
            Assert.Null(runtime.GetWorkflow(instance.ID));
            Assert.Empty(fixture.StoredWorkflow(instance.ID));
            Assert.Null(OdbClass.LoadByPrimaryKey(root, fixture.Store, ObDataCache.Current));
        }
    }
}
