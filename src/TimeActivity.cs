using System;

namespace Telerik.Workflow {
	/// <summary>
	/// Remains executed until time expires and bit them continue execution of 
	/// parent's next activity.
	/// </summary>
	public sealed class TimeActivity : Activity {
		const string expiresField = @"ExpiresAt";

		public TimeActivity() {
		}

		/// <summary>
		/// Returns or sets the expire time.
		/// </summary>
		public DateTime ExpiresAt {
			get {
				// With no stored value the current time is saved, which makes the activity due at
				// once.
				object o = GetValue(expiresField);
				if(o is DateTime) {
					return (DateTime) o;
				} else {
					DateTime dt = DateTime.Now;
					SetValue(expiresField, dt);
					return dt;
				}
			}
			set {
				SetValue(expiresField, value);
				// Changing the time of a running activity reschedules it; before execution,
				// Execute submits it.
				if(Status == ActivityExecutionStatus.Executing) {
					// Resubmit
					ScheduleService.Get().Submit(this);
				}
			}
		}

		public override ActivityExecutionStatus Execute(WorkflowRuntime runtime) {
			// Only the first call schedules; later calls just report the status.
			if(Status == ActivityExecutionStatus.Initialized) {
				Status = ActivityExecutionStatus.Executing;
				ScheduleService.Get().Submit(this);
			}
			return Status;
		}

		/// <summary>
		/// Called by ScheduleService when the time is due; it continues through the base activity.
		/// </summary>
		public ActivityExecutionStatus TimerExecute(WorkflowRuntime runtime) {
			return base.Execute(runtime);
		}
	}
}
