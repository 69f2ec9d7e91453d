using System;
using System.Collections.Generic;

using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Telerik.Workflow.WebControls {
	/// <summary>
	/// Hosts a collection of WorkflowActionCommand web server controls. 
	/// Renders each command as li element.
	/// </summary>
	[
		ToolboxData("<{0}:WorkflowMenu runat=server></{0}:WorkflowMenu>"),
	]
	public class WorkflowMenu : CompositeDataBoundControl {

		#region  Private fields
		private CommandEventHandler onCommand;

		private int count;
		/// <summary>
		/// Not kept in control state; it is valid only after a data-binding pass.
		/// </summary>
		private int visible;

		private Guid workflowInstanceId;
		private WorkflowInstance workflow;
		private List<EventActivity> commands;
        #endregion

		public WorkflowInstance GetWorkflow() {
			return workflow;
		}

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
				workflowInstanceId = (Guid) states[0];
				// count must match the number of buttons made when binding, so that the rebuilt
				// buttons keep their indexes.
				count = (int)states[1];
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

        protected override int CreateChildControls(System.Collections.IEnumerable dataSource, bool dataBinding) {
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
                // The command is found again by position, so the order of commands must not change
                // between requests.
                button.CommandArgument = i.ToString(); // store index
                button.Attributes.Add("class", "CmsButLeft dark");

                button.Command += new CommandEventHandler(Button_Command);
                Controls.Add(button);
                HtmlGenericControl span = new HtmlGenericControl("strong");
                span.Attributes.Add("class", "CmsButRight dark");
                button.Controls.Add(span);

                // If binding, store text and c. argument to button
                if(dataBinding) {
                    EventActivity ea = commands[i];
                    span.InnerText = ea.Caption;
                    // Buttons for commands whose parent is not executing stay in place, hidden, so
                    // later indexes do not shift.
                    button.Visible = ea.Parent.Status == ActivityExecutionStatus.Executing;
                    if(button.Visible) {
                        visible++;
                    }
                }
            }
            return count;
        }

		void Button_Command(object sender, CommandEventArgs e){

            // The command list is rebuilt from the workflow store, since only the ID and count
            // survive the postback.
            LoadWorkflow();
            int index = int.Parse((String) e.CommandArgument);
            // An index beyond the current list is ignored, for example when the workflow now has
            // fewer commands.
            if(commands.Count > index) {
                commands[index].Execute(WorkflowRuntime.Instance);
            }

            // ReBind of control children will raise exception, due to bad component lifecycle
            RequiresDataBinding = true; 
			if(onCommand != null){
				onCommand(this, e);
			}
		}

        #endregion
        private void LoadWorkflow() {
            workflow = WorkflowRuntime.Instance.GetWorkflow(workflowInstanceId);
            commands = new List<EventActivity>();
            if(workflow != null) {
                LoadCommands(workflow.Activity.Activities);
            }
            count = commands.Count;
        }

        private void LoadCommands(IList<Activity> activities) {
            foreach(Activity a in activities) {
                if(a is EventActivity) {
                    commands.Add((EventActivity) a);
                }
                LoadCommands(a.Activities);
            }
        }

        #region  Command event

		public event CommandEventHandler Command {
			add {
				onCommand += value;
			}
			remove {
				onCommand -= value;
			}
        }

	#endregion
	}
}
