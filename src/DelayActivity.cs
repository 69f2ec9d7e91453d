using System;
using System.Threading;

namespace Telerik.Workflow {
    /// <summary>
    /// Executes early delayed number of workflow time units and then 
    /// proceeds to execute parent activity.
    /// </summary>
	public class DelayActivity : Activity  {

        private Timer _timer;

		public DelayActivity() {
		}

		/// <summary>
		/// Return execution time instance.
		/// </summary>
		public DateTime ExpiresAt {
			get {
				// When no value is stored, the current time is saved and returned, so the delay
				// expires at once.
				object o = GetValue(@"ExpiresAt");
				if(o is DateTime) {
					return (DateTime) o;
				} else {
					DateTime dt = DateTime.Now;
					SetValue(@"ExpiresAt", dt);
					return dt;
				}
			}
			set {
				SetValue(@"ExpiresAt", value);
			}
		}

		public override ActivityExecutionStatus Execute(WorkflowRuntime runtime) {
			// A restored activity is Executing without a timer and must arm it again.
			if(Status == ActivityExecutionStatus.Initialized || 
			  (Status == ActivityExecutionStatus.Executing && _timer == null)) {
                Status = ActivityExecutionStatus.Executing;
                TimeSpan ts = ExpiresAt - DateTime.Now;
                // A time already past runs the continuation at once on the calling thread.
                if(ts.Ticks > 0) {
                    TimerCallback tcb = new TimerCallback(OnTimeCallback);
                    // An infinite period makes the timer fire only once.
                    _timer = new Timer(tcb, runtime, ts, Timeout.InfiniteTimeSpan);
                } else {
                    OnTimeCallback(runtime);
                }
			}
            return Status;
		}

        private void OnTimeCallback(object state) {
            base.Execute( (WorkflowRuntime) state );
            // The timer fires once: it is released here, but stays set so that Execute does not
            // arm it again.
            if(_timer != null) {
                _timer.Dispose();
            }
        }


	}
}
