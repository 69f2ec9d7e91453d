/*
 * Finishes the enclosing state machine: Execute runs the base execution, then walks up the parents
 * to the nearest StateMachineActivity and calls its Complete with the same runtime. Adding
 * children is refused, so this activity is always a leaf.
 */
using System;
namespace Telerik.Workflow
{
    /// <summary>
    /// Exit State Automaton
    /// </summary>
    public class CompleteStateActivity : Activity
    {
        private static object syncRoot = new object();
        /// <summary>
        /// initializes a new instance of <see cref="CompleteStateActivity"/> class,
        /// </summary>
        public CompleteStateActivity()
        {
        }

        /// <summary>
        /// Not supported
        /// </summary>
        /// <param name="activity"></param>
        /// <param name="name"></param>
        public override void AddActivity(Activity activity, string name)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Executes
        /// </summary>
        /// <param name="runtime"></param>
        /// <returns></returns>
        public override ActivityExecutionStatus Execute(WorkflowRuntime runtime)
        {
            // When this activity is Initialized and has no children, the base call closes it and
            // advances the parent before the state machine is completed.
            base.Execute(runtime);

            StateMachineActivity host = (StateMachineActivity)GetHost(this);
            host.Complete(runtime);

            return this.Status;
        }

        /// <summary>
        /// Recurses one parent at a time; if the chain of parents ends before a
        /// StateMachineActivity is found, it throws InvalidOperationException instead of returning
        /// null.
        /// </summary>
        private static Activity GetHost(Activity activity)
        {
            if (activity == null)
                throw new ArgumentNullException("activity");

            if (activity.Parent == null)
                throw new InvalidOperationException();

            lock (syncRoot)
            {
                if (activity.Parent is StateMachineActivity)
                    return activity.Parent;

                return GetHost(activity.Parent);
            }
        }
    }
}
