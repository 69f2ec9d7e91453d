using Telerik.Workflow.Resources;


namespace Telerik.Workflow
{
    /// <summary>
    /// Workflow activity based on external events
    /// </summary>
    public class EventActivity : Activity
    {
        private const string captionField = "Caption";
        private const string commandField = "Command";

        /// <summary>
        /// initializes a new instance of <see cref="EventActivity"/> class,
        /// </summary>
        public EventActivity()
            : base()
        {
        }

        /// <summary>
        /// Gets or sets the caption for user interfaces
        /// </summary>
        public string Caption
        {
            // A non-string stored value reads as null.
            get { return GetValue(captionField) as string; }
            set { SetValue(captionField, value); }
        }

        /// <summary>
        /// Gets or sets the command name associated with this activity. 
        /// A command name is a way to provide different names for this activity
        /// so the external user interface and process code can remain independant.
        /// If this is not set, the command name is the same as the activity name.
        /// </summary>
        public string CommandName
        {
            get 
            {
                object commandName = this.GetValue(commandField);
                // Falls back to Name when nothing is stored or the stored value is null, so
                // assigning null restores the default.
                if (commandName == null)
                {
                    return this.Name;
                }
                else
                {
                    return commandName as string; 
                }
            }
            set { SetValue(commandField, value); }
        }

        /// <summary>
        /// Gets or sets the activity's parent. A value that is 
        /// not a ListenActivity instance will cause an exception to be
        /// thrown.
        /// </summary>
        public override Activity Parent
        {
            get { return base.Parent; }
            set
            {
                // Null is also rejected. The check runs before the base setter, so a failed
                // assignment leaves both links unchanged. Children loaded from storage bypass this
                // check.
                if (!(value is ListenActivity))
                    throw new System.InvalidOperationException(Messages.E0013);

                base.Parent = value;
            }
        }

        /// <summary>
        /// Executes the current <see cref="EventActivity"/>
        /// </summary>
        /// <param name="runtime"><see cref="WorkflowRuntime"/> instance</param>
        /// <returns> <see cref="ActivityExecutionStatus"/></returns>
        public override ActivityExecutionStatus Execute(WorkflowRuntime runtime)
        {
            // execute if listen activity is executing.
            if (this.Parent.Status == ActivityExecutionStatus.Executing)
            {
                // Closing this branch completes the parent ListenActivity, which closes and
                // advances its own parent. Sibling event branches then no longer run, since the
                // listener is no longer Executing.
                if (base.Execute(runtime) == ActivityExecutionStatus.Closed)
                {
                    ((ListenActivity)base.Parent).Complete(runtime);
                }
            }

            return this.Status;
        }
    }
}
