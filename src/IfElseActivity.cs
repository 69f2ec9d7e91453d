using System;
using System.Reflection;

using Telerik.Workflow.Resources;

namespace Telerik.Workflow
{
    /// <summary>
    /// Represents a workflow activity that conditionally determines which of its ConditionedActivityGroup activities to execute
    /// </summary>
    public class IfElseActivity : Activity
    {

        /// <summary>
        /// Gets or sets the interface type
        /// </summary>
        public virtual Type InterfaceType
        {
            get { return this.GetValue("InterfaceType") as Type; }
            set { this.SetValue("InterfaceType", value); }
        }

        /// <summary>
        /// Gets or sets the method name
        /// </summary>
        public virtual string MethodName
        {
            get { return this.GetValue("MethodName") as string; }
            set { this.SetValue("MethodName", value); }
        }

        /// <summary>
        /// Gets or sets the method parameters
        /// </summary>
        public virtual object[] Parameters
        {
            get { return this.GetValue("Parameters") as object[]; }
            set { this.SetValue("Parameters", value); }
        }

        /// <summary>
        /// initializes a new instance of <see cref="IfElseActivity"/> class,
        /// </summary>
        public IfElseActivity()
            : base()
        {
        }

        /// <summary>
        /// Executes the current <see cref="IfElseActivity"/>
        /// </summary>
        /// <param name="runtime">The <see cref="WorkflowRuntime"/> instance</param>
        /// <exception cref="System.ArgumentNullException">If <paramref name="runtime"/> is null.</exception>
        /// <exception cref="System.ArgumentException">If InterfaceType is not declared or implemented by the current runtime.</exception>
        /// <exception cref="System.InvalidOperationException">If the named method doesn not exsist.</exception>
        /// <returns>a <see cref="ActivityExecutionStatus"/></returns>
        public override ActivityExecutionStatus Execute(WorkflowRuntime runtime)
        {
            // Uses its own executing field, not the base one, and resumes an Executing activity
            // only when it was restored from storage. The runtime check comes after this, so a
            // finished activity returns its status even with a null runtime.
            if (this.Status == ActivityExecutionStatus.Initialized || (this.Restored && this.Status == ActivityExecutionStatus.Executing && !this.executing))
            {
                if (runtime == null)
                    throw new ArgumentNullException("runtime");

                Type type = this.InterfaceType;
                if (type == null)
                    throw new ArgumentException(Messages.E0003);

                // Set before Status so a resumed run is not entered twice.
                this.executing = true;
                this.Status = ActivityExecutionStatus.Executing;

                // Throws when no service of InterfaceType is registered with the runtime.
                object service = runtime.GetService(type);
                if (service == null)
                    throw new InvalidOperationException(string.Format(Messages.E0004, type.Name));

                bool isTrue = false;
                bool found = false;
                string methodName = this.MethodName;

                // The first public method with the name wins. Overloads are not told apart, and
                // GetMethods gives no fixed order.
                MethodInfo[] methods = service.GetType().GetMethods();
                foreach (MethodInfo method in methods)
                {
                    if (method.Name == methodName)
                    {
                    	// A null Parameters means no arguments. A non-bool return throws
                    	// InvalidCastException.
                    	isTrue = (bool) method.Invoke(service,this.Parameters);
                        found = true;
                        break;
                    }
                }

                if (found == false)
                    throw new InvalidOperationException(string.Format(Messages.E0005, 
                        methodName, service.GetType().Name));

                // Every ConditionActivity child whose Condition equals the result runs, so none,
                // one or several branches may run. Other children are skipped.
                foreach (Activity activity in this.Activities)
                {
                    if (activity is ConditionActivity &&
                        ((ConditionActivity) activity).Condition == isTrue)
                    {
                        activity.Execute(runtime);
                    }
                }
                
                
                // Closes once the branches have been started, whatever status they reached.
                this.Status = ActivityExecutionStatus.Closed;
                if (this.Parent != null)
                {
                    this.Parent.ExecuteNext(runtime);
                }
        	    return this.Status;
            }

            return this.Status;
        }

        /// <summary>
        /// Not persisted, so it is false in every newly loaded object.
        /// </summary>
        private bool executing;
    }
}
