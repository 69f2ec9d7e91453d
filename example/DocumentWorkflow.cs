using System;
using Telerik.Workflow;

namespace Example
{
    /// <summary>
    /// A document's approval: Draft, then For approval, then Published, with Decline back to
    /// Draft; Archive completes it.
    /// </summary>
    public class DocumentWorkflow : ApprovalWorkflow
    {
        protected override void LoadActivities()
        {
            StateMachineActivity machine = Add<StateMachineActivity>(this, "Document");
            Step(Add<ListenActivity>(machine, "Draft"), "Submit", "Send for approval", ApprovalStatus.ForApproval, "For approval");
            ListenActivity review = Add<ListenActivity>(machine, "For approval");
            Step(review, "Approve", "Publish", ApprovalStatus.Published, "Published");
            Step(review, "Decline", "Decline", ApprovalStatus.Draft, "Draft");
            EventActivity archive = Step(Add<ListenActivity>(machine, "Published"), "Archive", "Archive", ApprovalStatus.Archived, null);
            Add<CompleteStateActivity>(archive, "Complete");
        }

        /// <summary>
        /// Adds a command to a state: it sets the approval status, then moves to the next state.
        /// </summary>
        private EventActivity Step(ListenActivity state, string command, string caption, ApprovalStatus status, string next)
        {
            EventActivity step = Add<EventActivity>(state, command);
            step.Caption = caption;
            Add<SetApprovalStatusActivity>(step, command + " status").ApprovalStatus = status;
            if (next != null)
                Add<SetStateActivity>(step, "To " + next).StateName = next;
            return step;
        }

        private T Add<T>(Activity parent, string name) where T : Activity
        {
            T child = Load<T>(Transaction);
            parent.AddActivity(child, name);
            return child;
        }
    }

    /// <summary>
    /// Raises a document's commands through the runtime's <see cref="ExternalDataExchangeService"/>.
    /// </summary>
    public class DocumentEvents
    {
        public event EventHandler<ExternalDataEventArgs> Command;

        public void Raise(Guid documentId, string commandName)
        {
            Command(this, new ExternalDataEventArgs(documentId, commandName));
        }
    }
}
