/*
 * Builds one command item per distinct command name among a workflow's EventActivity nodes, and
 * maps ApprovalStatus names to their values.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;

namespace Telerik.Workflow {
	public struct CommandItem{
		private string caption;
		private string name;
		private bool active;

		public CommandItem(string caption, string name, bool active) {
			this.caption = caption;
			this.name = name;
			this.active = active;
		}

		public string Caption {
			get {
				return caption;
			}
		}

		public string CommandName {
			get {
				return name;
			}
		}

		public bool Active {
			get {
				return active;
			}
		}
	}


	public class WorkflowHelper {

        public static IList<CommandItem> GetCommands(Guid workflowId) {
			List<CommandItem> list = new List<CommandItem>();
			WorkflowInstance wi = WorkflowRuntime.Instance.GetWorkflow(workflowId);
			if(wi != null){
				GetCommands(list, wi.Activity);
		    }
			return list;
		}

        /// <summary>
        /// Visits the activity first, then its children depth-first. The first EventActivity with a
        /// given command name fixes the caption; a later one with the same name can only turn
        /// Active on, and only when its parent is Executing.
        /// </summary>
        private static void GetCommands(List<CommandItem> list, Activity activity)
        {
			if(activity is EventActivity){
				EventActivity ea = (EventActivity) activity;
				CommandItem ci = list.Find(delegate(CommandItem itm) { 
					return itm.CommandName.Equals(ea.CommandName); 
				});
				// Find returns default(CommandItem) when nothing matches, so a default value means
				// the name is new.
				if(ci.Equals(default(CommandItem))){
					list.Add(new CommandItem(ea.Caption, ea.CommandName, ea.Parent != null && ea.Parent.Status == ActivityExecutionStatus.Executing));
				} else{
					if(ci.Active == false && ea.Parent != null && ea.Parent.Status == ActivityExecutionStatus.Executing) {
						// IndexOf finds the stored item by struct value equality. A new item
						// replaces it because CommandItem has no setters.
						int i = list.IndexOf(ci);
						list[i] = new CommandItem(ci.Caption, ci.CommandName, true);
					}
				}
			}

			foreach(Activity child in activity.Activities){
				GetCommands(list, child);
			}
		}

		/// <summary>
		/// Pairs each ApprovalStatus name with the value at the same index, e.g. the name at 0 with
		/// the value at 0.
		/// </summary>
		public static ListDictionary GetAllStatuses(){
			string[] names = Enum.GetNames(typeof(ApprovalStatus));
			Array values = Enum.GetValues(typeof(ApprovalStatus));
			ListDictionary d = new ListDictionary();
			for(int i = 0; i < names.Length; i++){
				d.Add(names[i], values.GetValue(i));
			}
			return d;
		}
	}
}
