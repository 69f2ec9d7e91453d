/*
 * Each test runs inside the shared "Workflow" collection fixture. It starts one of the test
 * workflows, drives it with the fixture's counter service or document events, and checks the
 * result. Results are read back by ID through the runtime, not from the instance in hand, so every
 * assertion sees the activity tree the runtime holds after each step. Because all tests share the
 * fixture's counter and event service, a test that reads the counter sets its total first.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Threading;
using Nolics.ORMapper.Base;
using Xunit;

namespace Telerik.Workflow.Tests
{
    /// <summary>
    /// Has no members; used as an interface type for which the external method call is expected to
    /// fail with InvalidOperationException.
    /// </summary>
    public interface IMissing
    {
    }

    [Collection("Workflow")]
    public class ActivityTests
    {
        private readonly WorkflowFixture fixture;

        public ActivityTests(WorkflowFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Creates and starts in one call; leaving arguments out passes null to CreateWorkflow.
        /// </summary>
        private WorkflowInstance Started(Type type, Dictionary<string, object> arguments = null)
        {
            WorkflowInstance instance = fixture.Runtime.CreateWorkflow(type, arguments);
            instance.Start();
            return instance;
        }

        /// <summary>
        /// Finds the named activity in the runtime's copy of the workflow; the cast throws
        /// InvalidCastException if that activity is not a T.
        /// </summary>
        private T Stored<T>(WorkflowInstance instance, string name) where T : Activity
        {
            return (T)fixture.Runtime.GetWorkflow(instance.ID).Find(name);
        }

        [Fact]
        public void SequenceCallsMethodsAndTakesTheMatchingBranch()
        {
            // Starting at 0, "add" gives 3, which is odd, so the "odd" branch adds 1: 4. Starting
            // at 1, "add" gives 4, which is even, so "even" adds 100: 104.
            fixture.Counter.Total = 0;
            Started(typeof(CountingWorkflow));
            Assert.Equal(4, fixture.Counter.Total);

            fixture.Counter.Total = 1;
            Started(typeof(CountingWorkflow));
            Assert.Equal(104, fixture.Counter.Total);
        }

        [Fact]
        public void ExternalMethodCallsCheckTypeServiceAndMethod()
        {
            // Three failures in turn: a method name with no interface type, an interface with no
            // service behind it, and a method ICounter lacks, whose name must appear in the
            // message.
            CallExternalMethodActivity call = Activity.Load<CallExternalMethodActivity>(new Transaction());
            call.MethodName = "Add";
            Assert.Throws<ArgumentException>(() => call.Execute(fixture.Runtime));

            call = Activity.Load<CallExternalMethodActivity>(new Transaction());
            call.InterfaceType = typeof(IMissing);
            Assert.Throws<InvalidOperationException>(() => call.Execute(fixture.Runtime));

            call = Activity.Load<CallExternalMethodActivity>(new Transaction());
            call.InterfaceType = typeof(ICounter);
            call.MethodName = "Subtract";
            fixture.Counter.Total = 0;
            InvalidOperationException error = Assert.Throws<InvalidOperationException>(() => call.Execute(fixture.Runtime));
            Assert.Contains("Subtract", error.Message);
        }

        [Fact]
        public void EventsMoveListensOn()
        {
            // The first listen holds "approve" and "reject"; the second holds another "approve".
            DocumentEvents events = fixture.Events;
            WorkflowInstance instance = Started(typeof(TwoListensWorkflow));

            events.Raise(instance.ID, "reject");
            // "reject" closes the first listen and leaves the second waiting.
            Assert.Equal(ActivityExecutionStatus.Closed, Stored<Activity>(instance, "first").Status);
            Assert.Equal(ActivityExecutionStatus.Executing, Stored<Activity>(instance, "second").Status);

            // One name finds the first "approve" only, whose listen is over.
            events.Raise(instance.ID, "approve");
            Assert.NotNull(fixture.Runtime.GetWorkflow(instance.ID));
            // Only the call with true ends the workflow, after which GetWorkflow returns null.
            events.Raise(instance.ID, "approve", true);
            Assert.Null(fixture.Runtime.GetWorkflow(instance.ID));
        }

        [Fact]
        public void EventErrors()
        {
            WorkflowInstance instance = Started(typeof(TwoListensWorkflow));
            // An event name no listen holds is refused, and so is adding a DocumentEvents to a new
            // exchange service.
            Assert.Throws<InvalidOperationException>(() => fixture.Events.Raise(instance.ID, "unknown"));
            Assert.Throws<InvalidOperationException>(() => new ExternalDataExchangeService().AddService(new DocumentEvents()));

            Transaction tran = new Transaction();
            Activity sequence = Activity.Load<Activity>(tran);
            // An EventActivity may not be added straight under a plain Activity.
            Assert.Throws<InvalidOperationException>(() => sequence.AddActivity(Activity.Load<EventActivity>(tran)));
        }

        [Fact]
        public void StateMachineMovesBetweenStatesAndCompletes()
        {
            DocumentEvents events = fixture.Events;
            WorkflowInstance instance = Started(typeof(MachineWorkflow));
            Func<string> state = () => Stored<StateMachineActivity>(instance, "machine").GetCurrentState();
            Assert.Equal("Draft", state());

            // Draft, then "submit" to Review, "decline" back to Draft, "submit" and "approve" to
            // Done; the last step covers both the move forward and the move back.
            events.Raise(instance.ID, "submit");
            Assert.Equal("Review", state());
            events.Raise(instance.ID, "decline");
            Assert.Equal("Draft", state());
            events.Raise(instance.ID, "submit");
            events.Raise(instance.ID, "approve");
            Assert.Equal("Done", state());

            // A state name with no matching listen is refused; the machine stays in Done, where
            // "close" completes and removes the workflow.
            Assert.Throws<InvalidOperationException>(() => Stored<StateMachineActivity>(instance, "machine").SetState("Nowhere", fixture.Runtime));
            events.Raise(instance.ID, "close");
            Assert.Null(fixture.Runtime.GetWorkflow(instance.ID));
        }

        [Fact]
        public void DelayAndTimerContinueAfterTheirTime()
        {
            // The timer already due runs in Start, and its workflow goes on to the next timer.
            WorkflowInstance due = Started(typeof(DueTimerWorkflow));
            // The "due" timer expires at build time, so it has already closed when Start returns.
            Assert.Equal(ActivityExecutionStatus.Closed, Stored<Activity>(due, "due").Status);
            WorkflowInstance instance = Started(typeof(TimedWorkflow));
            // The delay expires 1 s after build, so right after Start the delay is still running.
            Assert.Equal(ActivityExecutionStatus.Executing, Stored<Activity>(instance, "delay").Status);

            // Polls up to 100 × 50 ms = 5 s for the timer to leave Initialized, which it does only
            // once the delay has closed.
            for (int i = 0; i < 100 && Stored<Activity>(instance, "timer").Status == ActivityExecutionStatus.Initialized; i++)
                Thread.Sleep(50);
            Assert.Equal(ActivityExecutionStatus.Closed, Stored<Activity>(instance, "delay").Status);
            Assert.Equal(ActivityExecutionStatus.Executing, Stored<Activity>(instance, "timer").Status);
            // The timer thread deletes the workflow, and its commit is over once the instance is dead.
            for (int i = 0; i < 100 && ((IOdbClass)instance).CurrentState != OdbObjectStates.Dead; i++)
                Thread.Sleep(50);
            Assert.Null(fixture.Runtime.GetWorkflow(instance.ID));
            // By now the 0.5 s timer of the first workflow has long expired too, so that workflow
            // is gone as well.
            Assert.Null(fixture.Runtime.GetWorkflow(due.ID));
        }

        [Fact]
        public void ApprovalStepsSetAndSaveTheStatus()
        {
            Guid item = Guid.NewGuid();
            // The "ItemId" argument appears as the stored workflow's ItemId property. The first
            // step sets ForApproval before the listen waits.
            WorkflowInstance instance = Started(typeof(ReviewWorkflow), new Dictionary<string, object> { { "ItemId", item } });
            ApprovalWorkflow stored = (ApprovalWorkflow)fixture.Runtime.GetWorkflow(instance.ID).Activity;
            Assert.Equal(ApprovalStatus.ForApproval, stored.ApprovalStatus);
            Assert.Equal(item, stored.ItemId);

            // "publish" runs the "published" step, which stores Published on the workflow.
            fixture.Events.Raise(instance.ID, "publish");
            Assert.Equal(ApprovalStatus.Published, ((ApprovalWorkflow)fixture.Runtime.GetWorkflow(instance.ID).Activity).ApprovalStatus);
        }

        [Fact]
        public void ApprovalWorkflowReadsItsActivitiesFromAFile()
        {
            // The XML must exist before Start. FileReviewWorkflow's LoadActivities throws, so
            // passing shows the tree was read from FilePath. The Caption attribute sets the
            // event's Caption.
            File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FileReviewWorkflow.File),
                "<Activity><ListenActivity Name=\"decision\"><EventActivity Name=\"redraft\" Caption=\"Back to draft\">" +
                "<SetApprovalStatusActivity Name=\"draft\"/></EventActivity></ListenActivity>" +
                "<ListenActivity Name=\"archive\"><EventActivity Name=\"close\"/></ListenActivity></Activity>");
            // The XML has no step before the first listen, so the Declined status passed in is
            // still there while "decision" waits.
            WorkflowInstance instance = Started(typeof(FileReviewWorkflow), new Dictionary<string, object> { { "ApprovalStatus", ApprovalStatus.Declined } });
            Assert.Equal("Back to draft", Stored<EventActivity>(instance, "redraft").Caption);
            Assert.Equal(ActivityExecutionStatus.Executing, Stored<Activity>(instance, "decision").Status);
            Assert.Equal(ApprovalStatus.Declined, ((ApprovalWorkflow)fixture.Runtime.GetWorkflow(instance.ID).Activity).ApprovalStatus);

            // "redraft" runs the "draft" step, after which the status is Draft and the workflow
            // moves on to the "archive" listen.
            fixture.Events.Raise(instance.ID, "redraft");
            Assert.Equal(ApprovalStatus.Draft, ((ApprovalWorkflow)fixture.Runtime.GetWorkflow(instance.ID).Activity).ApprovalStatus);
            Assert.Equal(ActivityExecutionStatus.Executing, Stored<Activity>(instance, "archive").Status);
        }

        [Fact]
        public void XamlReaderRefusesUnknownTypesNonActivitiesAndUnknownProperties()
        {
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "bad.xml");
            // Writes each XML to bad.xml and returns the thrown exception, or null if loading
            // succeeds.
            Func<string, Exception> read = xml =>
            {
                File.WriteAllText(file, xml);
                return Record.Exception(() => new XamlReader().LoadActivityHierarchy(file, new Transaction()));
            };

            // In order: an element naming no type, a type that is not an activity, and an
            // attribute naming no property.
            Assert.Contains("Could not find type Nothing", read("<Activity><Nothing/></Activity>").Message);
            Assert.IsType<TypeLoadException>(read("<Activity><WorkflowHelper/></Activity>"));
            Assert.Contains("Could not find property Colour", read("<Activity><EventActivity Colour=\"red\"/></Activity>").Message);
        }

        [Fact]
        public void HelperListsCommandsAndStatuses()
        {
            WorkflowInstance instance = Started(typeof(TwoListensWorkflow));
            // The command name is the event's CommandName when it has one ("no"), else the event
            // name ("approve"); the captions come from Caption.
            IList<CommandItem> commands = WorkflowHelper.GetCommands(instance.ID);
            Assert.Equal(new[] { "approve", "no" }, new[] { commands[0].CommandName, commands[1].CommandName });
            Assert.Equal(new[] { "Approve", "Reject" }, new[] { commands[0].Caption, commands[1].Caption });
            Assert.True(commands[0].Active && commands[1].Active);

            fixture.Events.Raise(instance.ID, "reject");
            // After "reject" the list still has two entries, but only the first is active.
            commands = WorkflowHelper.GetCommands(instance.ID);
            Assert.Equal(2, commands.Count);
            Assert.True(commands[0].Active);
            Assert.False(commands[1].Active);
            // An unknown workflow ID gives an empty list, not an error.
            Assert.Empty(WorkflowHelper.GetCommands(Guid.NewGuid()));

            // Maps each of the seven status names to its ApprovalStatus value.
            ListDictionary statuses = WorkflowHelper.GetAllStatuses();
            Assert.Equal(7, statuses.Count);
            Assert.Equal(ApprovalStatus.Published, statuses["Published"]);
        }
    }
}
