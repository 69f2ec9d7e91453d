using System;
using System.Collections.Generic;
using System.Threading;

namespace Telerik.Workflow {
	/// <summary>
	/// Executes TimeActivity according to their ExpireAt property.
	/// </summary>
	public class ScheduleService : WorkflowRuntimeService {

		/// <summary>
		/// One timer serves the whole schedule; it is re-armed for whichever activity is due first.
		/// </summary>
		private Timer timer;
	 	private TimerCallback callback;
	  	private WorkflowManager manager;
		private List<TimeActivity> remove;
		private List<TimeActivity> scheduled;

		internal ScheduleService() {
			callback = new TimerCallback(OnTimerCallback);
			manager = new WorkflowManager(true);
			remove = new List<TimeActivity>();
			scheduled = new List<TimeActivity>();
			// On startup, time activities that were still executing are reloaded so that persisted
			// waits survive a restart.
			IList<PersistedActivity> list = 
				manager.GetActivities(typeof(TimeActivity), ActivityExecutionStatus.Executing);
			foreach (PersistedActivity pa in list) {
				TimeActivity ta = (TimeActivity) Activity.Load(pa);
				// MinValue and MaxValue mean no expiry was set, so such activities are never
				// scheduled.
				if (ta.ExpiresAt > DateTime.MinValue && ta.ExpiresAt < DateTime.MaxValue) {
					scheduled.Add(ta);
				}
			}
			// Execute relies on the list being ordered by ExpiresAt, earliest first.
			Sort();
			Start();
		}

		public void Start() {
			if(timer == null) {
				timer = new Timer(callback);
				Execute();
			}
		}

		public void Stop() {
			lock(scheduled) {
				if(timer != null){
					timer.Dispose();
					timer = null;
				}
			}
		}

		/// <summary>
		/// Adds an activity to the schedule unless one with the same persisted ID is already there,
		/// then runs whatever is due. Re-sorting happens even when it is found, so a changed
		/// ExpiresAt takes effect. The schedule is locked, since the timer runs it on another thread.
		/// </summary>
		public void Submit(TimeActivity activity) {
			if (activity == null) {
				throw new System.ArgumentNullException("activity");
			}
			if (activity.ExpiresAt > DateTime.MinValue && activity.ExpiresAt < DateTime.MaxValue) {
				lock(scheduled) {
					System.Guid activityId = activity.GetPersisted().ID;
					TimeActivity a = scheduled.Find(
						delegate(TimeActivity ent) { 
							return ent.GetPersisted().ID.Equals(activityId); } 
					);
					// Not found
					if(a == null) {
						scheduled.Add(activity);
					}
					Sort();
					Execute();
				}
			}
		}

		private void Sort() {
			scheduled.Sort(
				delegate(TimeActivity ent1, TimeActivity ent2) {
					return ent1.ExpiresAt.CompareTo(ent2.ExpiresAt);
				}
			);
		}

		private void Execute() {
			lock(scheduled) {
				if(timer == null) {
					return;
				}
				// Because the list is sorted, the first activity that is not yet due ends the scan.
				// The scan walks a copy, since a workflow that goes on to another time activity
				// submits it to the list from inside the loop.
				foreach(TimeActivity ta in scheduled.ToArray()) {
					if(ta.ExpiresAt > System.DateTime.Now) {
						break;
					}
					ta.TimerExecute(Runtime);
					remove.Add(ta);
				}
				// Removal happens after the loop, from the list itself.
				foreach(TimeActivity ta in remove) {
					scheduled.Remove(ta);
				}
				remove.Clear();
				if(scheduled.Count > 0) {
					// We only keep a single next timer in memory so that 
					// there is no need to stuff a very big list to the memory
					TimeActivity ta = scheduled[0];
					// An activity can become due while the others run; it is handled now rather than
					// by a zero-length timer.
					if(ta.ExpiresAt <= System.DateTime.Now) {
						Execute();
					} else {
						// A zero period makes the timer fire once.
						timer.Change(ta.ExpiresAt - System.DateTime.Now, System.TimeSpan.Zero);
					}
				}
			}
		}

		private void OnTimerCallback(object ignored) {
		   Execute();
		}

		public static ScheduleService Get() {
			return WorkflowRuntime.Instance.GetService<ScheduleService>();
		}



	}
}
