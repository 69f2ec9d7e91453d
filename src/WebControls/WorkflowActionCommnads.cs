/*
 * Renders one link button per EventActivity found anywhere beneath a workflow's root activity, and
 * passes button clicks on to subscribers of its Command event. During data binding, the first item
 * of the data source is taken as the workflow instance id, and LoadWorkflow gathers the event
 * activities depth-first. The id and the button count are saved in control state, so a postback
 * can rebuild the same number of buttons before their events fire. The control writes no outer tag
 * of its own.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Telerik.Workflow.WebControls {
    /// <summary>
    /// Hosts a collection of WorkflowActionCommnad web server controls. 
    /// Renders commnads as linkbutton.
    /// </summary>
	[
		ToolboxData("<{0}:WorkflowActionCommnads runat=server></{0}:WorkflowActionCommnads>"),
	]
    public class WorkflowActionCommnads : CompositeDataBoundControl {

		private CommandEventHandler onCommand;

		/// <summary>
		/// Total number of commands found. It is kept in control state so the same number of
		/// buttons can be rebuilt.
		/// </summary>
		private int count;
		/// <summary>
		/// Number of buttons left visible by the last binding; CommandsCount exposes it.
		/// </summary>
		private int visible;

        private Guid workflowInstanceId;
        private WorkflowInstance workflow;
		private List<EventActivity> commands;

		public int CommandsCount {
			get {
				return visible;
			}
		}

		#region  Renderinng editor specific stuff

		public override void RenderBeginTag(HtmlTextWriter writer) {
			// Do not write tag when used in the web page
		}

		public override void RenderEndTag(HtmlTextWriter writer) {
			// Do not write tag when used in the web page
		}

		#endregion

		#region  Control state managememnt

		protected override void OnInit(EventArgs e){
			base.OnInit(e);
			if(this.Page != null) {
				this.Page.RegisterRequiresControlState(this);
			}
		}

		protected override void LoadControlState(object savedState){
			if(savedState != null){
				object[] states = (object[]) savedState;
               // The order must match SaveControlState: the id first, then the count.
               workflowInstanceId = (Guid) states[0];
				count = (int) states[1];
			}
		}

		protected override object SaveControlState(){
			return new object[]{
                workflowInstanceId,
				count
			};
		}

		#endregion

		#region  Template support

		/// <summary>
		/// When binding, the first item of the data source is the workflow instance id; any further
		/// items are ignored.
		/// </summary>
		protected override int CreateChildControls(System.Collections.IEnumerable dataSource, bool dataBinding){
            if(dataBinding && dataSource != null) {
                visible = 0;
                System.Collections.IEnumerator e = dataSource.GetEnumerator();
                if(e.MoveNext()){
                    workflowInstanceId = (Guid) e.Current;
                    LoadWorkflow();
                }
            }
            // A binding whose data source gave no workflow id shows the workflow kept in control
            // state, whose commands this request has not loaded yet.
            if(dataBinding && commands == null) {
                LoadWorkflow();
            }

			// Initialize template
			for(int i = 0; i < count; i++){
                LinkButton button = new LinkButton();
                button.Attributes.Add("class", "CmsButLeft dark");

                button.Command += new CommandEventHandler(Button_Command);
                Controls.Add(button);
                HtmlGenericControl span = new HtmlGenericControl("strong");
                span.Attributes.Add("class", "CmsButRight dark");
                button.Controls.Add(span);

                // If binding, store text and c. argument to button
                if(dataBinding) {
                    // i is in range because LoadWorkflow set count from commands.Count during this
                    // binding.
                    EventActivity ea = commands[i];
                    // The command name becomes the CommandArgument, so a Command handler can tell
                    // which event was clicked.
                    button.CommandArgument = ea.CommandName;
                    span.InnerText = ea.Caption;
                    // A button shows only while its command's parent activity is Executing. For
                    // example, with 3 commands where one parent is Executing, 3 buttons exist and
                    // CommandsCount is 1.
                    if(ea.Parent.Status == ActivityExecutionStatus.Executing) {
                        button.Visible = true;
                        visible++;
                    } else {
                        button.Visible = false;
                    }
                }
			}
			return count;
		}

		/// <summary>
		/// Re-raises each button's Command with this control as the sender, keeping the button's
		/// CommandEventArgs.
		/// </summary>
		void Button_Command(object sender, CommandEventArgs e){
			if(onCommand != null){
				onCommand(this, e);
			}
		}

        #endregion

        /// <summary>
        /// An id with no matching workflow leaves an empty list and a count of zero, so no buttons
        /// are built.
        /// </summary>
        private void LoadWorkflow() {
            workflow = WorkflowRuntime.Instance.GetWorkflow(workflowInstanceId);
            commands = new List<EventActivity>();
            if(workflow != null) {
                LoadCommands(workflow.Activity.Activities);
            }
            count = commands.Count;
        }

        /// <summary>
        /// Adds each node before walking its children; this depth-first order sets the order of the
        /// buttons.
        /// </summary>
        private void LoadCommands(IList<Activity> activities) {
            foreach(Activity a in activities) {
                if(a is EventActivity) {
                    commands.Add((EventActivity) a);
                }
                LoadCommands(a.Activities);
            }
        }

		public event CommandEventHandler Command {
			add {
				onCommand += value;
			}
			remove {
				onCommand -= value;
			}
		}
    }
}
