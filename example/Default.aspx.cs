/*
 * Starts a document workflow, sends it commands and shows where it stands. The instance id lives
 * in view state, so each postback finds the same instance. Commands go through one static event
 * source, which is registered with the runtime once per application domain. OnPreRender fills the
 * labels and command controls after the request's click handlers have run, so they show the result
 * of the click.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Workflow;
using Telerik.Workflow.WebControls;

namespace Example
{
    /// <summary>
    /// Shows a document's approval status, state and commands.
    /// </summary>
    public class DefaultPage : Page
    {
        private static readonly DocumentEvents events = AddEvents();

        protected Label StatusLabel;
        protected Label StateLabel;
        protected WorkflowMenu CommandMenu;
        protected WorkflowActionCommnads ActionCommands;

        private static DocumentEvents AddEvents()
        {
            ExternalDataExchangeService exchange = new ExternalDataExchangeService();
            WorkflowRuntime.Instance.AddService(exchange);
            DocumentEvents result = new DocumentEvents();
            exchange.AddService(result);
            return result;
        }

        private Guid DocumentId
        {
            get
            {
                object id = ViewState["DocumentId"];
                // Absent on a first request, so Guid.Empty stands for no document.
                return id == null ? Guid.Empty : (Guid)id;
            }
            set { ViewState["DocumentId"] = value; }
        }

        protected void NewDocument_Click(object sender, EventArgs e)
        {
            WorkflowInstance document = WorkflowRuntime.Instance.CreateWorkflow(typeof(DocumentWorkflow));
            document.Start();
            DocumentId = document.ID;
        }

        protected void ActionCommands_Command(object sender, CommandEventArgs e)
        {
            // The control's command argument becomes the command name sent to the stored instance.
            events.Raise(DocumentId, (string)e.CommandArgument);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // An empty id skips the runtime lookup, and an id the runtime no longer finds is shown
            // the same way.
            WorkflowInstance document = DocumentId == Guid.Empty ? null : WorkflowRuntime.Instance.GetWorkflow(DocumentId);
            if (document == null)
            {
                StatusLabel.Text = StateLabel.Text = "no document";
                return;
            }
            StatusLabel.Text = ((DocumentWorkflow)document.Activity).ApprovalStatus.ToString();
            // Document is the name that DocumentWorkflow.LoadActivities gives the state machine.
            StateLabel.Text = ((StateMachineActivity)document.Find("Document")).GetCurrentState();
            CommandMenu.DataSource = ActionCommands.DataSource = new Guid[] { DocumentId };
            CommandMenu.DataBind();
            ActionCommands.DataBind();
        }
    }
}
