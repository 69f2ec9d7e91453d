/*
 * A workflow step that moves the nearest enclosing state machine to the state named in StateName,
 * which is stored under the State key. Execute runs the base execution first and then calls
 * SetState on the host that GetHost finds.
 */
using System;

namespace Telerik.Workflow
{
    public class SetStateActivity : Activity
    {
        private const string stateField = "State";

        public SetStateActivity()
            : base()
        {
        }

        public string StateName
        {
            get
            {
                return GetValue(SetStateActivity.stateField) as string;
            }
            set
            {
                SetValue(SetStateActivity.stateField, value);
            }
        }

        public override void AddActivity(Activity activity, string name)
        {
            throw new NotSupportedException();
        }

        public override ActivityExecutionStatus Execute(WorkflowRuntime runtime)
        {
            base.Execute(runtime);

            StateMachineActivity sm = (StateMachineActivity)GetHost(this);
            sm.SetState(StateName, runtime);

            // Returns the status as the base Execute and SetState left it, not a fixed value.
            return this.Status;
        }

        static object syncRoot = new object();

        /// <summary>
        /// Climbs one parent per call. A chain that runs out of parents before reaching a
        /// StateMachineActivity throws InvalidOperationException. For the chain step → sequence →
        /// state machine, the first call recurses on the sequence, which returns the state machine.
        /// </summary>
        private static Activity GetHost(Activity activity)
        {
            if (activity == null)
            {
                throw new ArgumentNullException("activity");
            }

            if (activity.Parent == null)
            {
                throw new InvalidOperationException();
            }

            Activity result;
            // The static lock is shared by all instances. The recursive calls re-enter it on the
            // same thread, which Monitor permits.
            lock (syncRoot)
            {
                if (activity.Parent is StateMachineActivity)
                {
                    result = activity.Parent;
                }
                else
                {
                    result = GetHost(activity.Parent);
                }
            }
            return result;
        }
    }
}
