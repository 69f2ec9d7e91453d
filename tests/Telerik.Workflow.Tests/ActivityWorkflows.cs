using System;
using System.IO;

namespace Telerik.Workflow.Tests
{
    /// <summary>
    /// Builds a tree in a new workflow; a restored one reads its tree from the store.
    /// </summary>
    public abstract class BuiltWorkflow : Activity
    {
        public override void InitializeComponent()
        {
            base.InitializeComponent();
            if (Activities.Count == 0)
                Build();
        }

        protected abstract void Build();

        protected T Add<T>(Activity parent, string name) where T : Activity
        {
            T child = Load<T>(Transaction);
            parent.AddActivity(child, name);
            return child;
        }

        protected CallExternalMethodActivity AddCall(Activity parent, string name, int value)
        {
            CallExternalMethodActivity call = Add<CallExternalMethodActivity>(parent, name);
            call.InterfaceType = typeof(ICounter);
            call.MethodName = "Add";
            call.Parameters = new object[] { value };
            return call;
        }
    }

    /// <summary>Adds 3, then adds 1 when the total is odd and 100 when it is even.</summary>
    public class CountingWorkflow : BuiltWorkflow
    {
        protected override void Build()
        {
            AddCall(this, "add", 3);
            IfElseActivity check = Add<IfElseActivity>(this, "check");
            check.InterfaceType = typeof(ICounter);
            check.MethodName = "IsOdd";
            ConditionActivity odd = Add<ConditionActivity>(check, "odd");
            odd.Condition = true;
            AddCall(odd, "addOne", 1);
            AddCall(Add<ConditionActivity>(check, "even"), "addHundred", 100);
        }
    }

    /// <summary>Two listens in a row; both have an event "approve".</summary>
    public class TwoListensWorkflow : BuiltWorkflow
    {
        protected override void Build()
        {
            ListenActivity first = Add<ListenActivity>(this, "first");
            Add<EventActivity>(first, "approve").Caption = "Approve";
            EventActivity reject = Add<EventActivity>(first, "reject");
            reject.Caption = "Reject";
            reject.CommandName = "no";
            Add<EventActivity>(Add<ListenActivity>(this, "second"), "approve").Caption = "Approve";
        }
    }

    /// <summary>Draft -> Review -> Done, with decline back to Draft; close completes it.</summary>
    public class MachineWorkflow : BuiltWorkflow
    {
        protected override void Build()
        {
            StateMachineActivity machine = Add<StateMachineActivity>(this, "machine");
            Add<SetStateActivity>(Add<EventActivity>(Add<ListenActivity>(machine, "Draft"), "submit"), "toReview").StateName = "Review";
            ListenActivity review = Add<ListenActivity>(machine, "Review");
            Add<SetStateActivity>(Add<EventActivity>(review, "approve"), "toDone").StateName = "Done";
            Add<SetStateActivity>(Add<EventActivity>(review, "decline"), "toDraft").StateName = "Draft";
            Add<CompleteStateActivity>(Add<EventActivity>(Add<ListenActivity>(machine, "Done"), "close"), "complete");
        }
    }

    /// <summary>Waits in a delay for 1 s after it is made, then in a timer of the schedule service until 2 s.</summary>
    public class TimedWorkflow : BuiltWorkflow
    {
        protected override void Build()
        {
            Add<DelayActivity>(this, "delay").ExpiresAt = DateTime.Now.AddSeconds(1);
            Add<TimeActivity>(this, "timer").ExpiresAt = DateTime.Now.AddSeconds(2);
        }
    }

    /// <summary>A timer due when it starts, then one due 0.5 s after the workflow is made.</summary>
    public class DueTimerWorkflow : BuiltWorkflow
    {
        protected override void Build()
        {
            Add<TimeActivity>(this, "due").ExpiresAt = DateTime.Now;
            Add<TimeActivity>(this, "timer").ExpiresAt = DateTime.Now.AddSeconds(0.5);
        }
    }

    /// <summary>Waits in a timer due 2 s after it is made.</summary>
    public class LongTimerWorkflow : BuiltWorkflow
    {
        protected override void Build()
        {
            Add<TimeActivity>(this, "timer").ExpiresAt = DateTime.Now.AddSeconds(2);
        }
    }

    /// <summary>Waits in a delay for 2 s after it is made, then adds its <see cref="Value"/>.</summary>
    public class DelayedCallWorkflow : BuiltWorkflow
    {
        protected virtual int Value
        {
            get { return 1; }
        }

        protected override void Build()
        {
            Add<DelayActivity>(this, "delay").ExpiresAt = DateTime.Now.AddSeconds(2);
            AddCall(this, "add", Value);
        }
    }

    /// <summary>The same under another type, adding 10.</summary>
    public class OtherDelayedCallWorkflow : DelayedCallWorkflow
    {
        protected override int Value
        {
            get { return 10; }
        }
    }

    /// <summary>Goes for approval, and is published on "publish".</summary>
    public class ReviewWorkflow : ApprovalWorkflow
    {
        protected override void LoadActivities()
        {
            SetApprovalStatusActivity toApproval = Load<SetApprovalStatusActivity>(Transaction);
            AddActivity(toApproval, "toApproval");
            toApproval.ApprovalStatus = ApprovalStatus.ForApproval;
            ListenActivity decision = Load<ListenActivity>(Transaction);
            AddActivity(decision, "decision");
            EventActivity publish = Load<EventActivity>(Transaction);
            decision.AddActivity(publish, "publish");
            SetApprovalStatusActivity published = Load<SetApprovalStatusActivity>(Transaction);
            publish.AddActivity(published, "published");
            published.ApprovalStatus = ApprovalStatus.Published;
            ListenActivity archive = Load<ListenActivity>(Transaction);
            AddActivity(archive, "archive");
            archive.AddActivity(Load<EventActivity>(Transaction), "close");
        }
    }

    /// <summary>Reads its activities from review.xml.</summary>
    public class FileReviewWorkflow : ApprovalWorkflow
    {
        public const string File = "review.xml";

        protected override string FilePath
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, File); }
        }

        protected override void LoadActivities()
        {
            throw new NotSupportedException();
        }
    }
}
