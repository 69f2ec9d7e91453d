using System;

namespace Telerik.Workflow {
	/// <summary>
	/// When StateMachineActivity's state changes, steps to correcponding 
	/// activity and executes it. When complete parent's ExecuteNext method
	/// will be called.
	/// </summary>
	public class StateMachineActivity : Activity {

	    /// <summary>
	    /// Guards against re-entry while this instance is already running its children.
	    /// </summary>
	    bool executing = false;

		/// <summary>
		/// Executes child activities and actual activity. If state 
		/// machine is at the start then starts with first child.
		/// </summary>
		public override ActivityExecutionStatus Execute(WorkflowRuntime runtime) {
			// A restored machine is Executing with the flag false, so it resumes; a nested call
			// made during the same run is ignored.
			if(Status == ActivityExecutionStatus.Initialized || 
				(Status == ActivityExecutionStatus.Executing && !executing)) {
				// Note: fix for situation when some asyc event
				// has already called Execute method before it
				// does return
				executing = true;
				Status = ActivityExecutionStatus.Executing;
				bool found = false;
				// Check if any children has been paused
				// and if is, then just some children might
				// have been executed...
				foreach(Activity a in Activities) {
					if(a.Status == ActivityExecutionStatus.Executing) {
						a.Execute(runtime);
						found = true;
					}
				}
				// No children running, let's start from
				// beginning
				if(!found && Activities.Count > 0) {
					Activity child = Activities[0]; 
					child.Execute(runtime);
				}
			}
			return Status;
		}

		/// <summary>
		/// Sets the state of this StateMachineActivity to desired 
		/// activity. Activity must be child of this state machine.
		/// </summary>
		/// <param name="name">Name of the activity.</param>
		/// <param name="runtime">Active workflow runtime.</param>
		public void SetState(string name, WorkflowRuntime runtime) {
			if (string.IsNullOrEmpty(name)) {
				throw new ArgumentNullException("name");
			}
			if (runtime == null) {
				throw new ArgumentNullException("runtime");
			}
			// Throws InvalidOperationException when no child has the name, so the named state must
			// exist.
			Activity a = FindActivity(name);
			// Reset comes before Execute so that a state that already ran can be entered again.
			a.Reset();
			a.Execute(runtime);
		}

		/// <summary>
		/// Ends the execution of the workflow. This method is called when desired
		/// sequence of states of the activity is passed and there is nothing more 
		/// to do.
		/// </summary>
		/// <param name="runtime">Active workflow runtime.</param>
		public void Complete(WorkflowRuntime runtime) {
			// Only an executing machine completes; a second call is ignored and the parent is not
			// advanced twice.
			if(Status == ActivityExecutionStatus.Executing) {
				Status = ActivityExecutionStatus.Closed;
				// Nested inner state machines ending - we have to inform parent
			    // to continue to next nested state machine...
				if(Parent != null) {
				    Parent.ExecuteNext(runtime);
				}
			}	
		}

		/// <summary>
		/// Returns the name of the current execution step of the 
		/// state machine.
		/// </summary>
		public string GetCurrentState() {
			foreach(Activity a in Activities) {
				if(a.Status == ActivityExecutionStatus.Executing) {
					return a.Name;
				}
			}
			// Returned when no child is executing, for example before start or after completion.
			return "(Unknown)";
		}

		private Activity FindActivity(string name) {
			foreach(Activity a in Activities) {
				// Names are compared ordinally and case-sensitively.
				if(name.Equals(a.Name)) {
					return a;
				}
			}
			throw new System.InvalidOperationException(Resources.Messages.E0008);
		}

	}
}
