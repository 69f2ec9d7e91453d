/*
 * Calls a method by name, through reflection, on the service that the workflow runtime returns for
 * InterfaceType, passing Parameters. It then closes the activity and lets its parent continue. All
 * three properties are kept in the activity's value store through GetValue and SetValue, so a
 * value that is missing or of another type reads as null. The _executing flag stops a second
 * Execute call on the same object from repeating the invocation while the status is Executing.
 */
using System;

namespace Telerik.Workflow
{
    public class CallExternalMethodActivity : Activity
    {

        /// <summary>
        /// Set just before the service lookup. When Restored is set and the status is Executing, it
        /// tells an object that has not yet made the call from one that already has.
        /// </summary>
        bool _executing;

        public virtual Type InterfaceType
        {
            get
            {
                return GetValue("InterfaceType") as Type;
            }
            set
            {
                SetValue("InterfaceType", value);
            }
        }

        public virtual string MethodName
        {
            get
            {
                return GetValue("MethodName") as string;
            }
            set
            {
                SetValue("MethodName", value);
            }
        }

        public virtual object[] Parameters
        {
            get
            {
                return GetValue("Parameters") as object[];
            }
            set
            {
                SetValue("Parameters", value);
            }
        }

        /// <summary>
        /// Does the work only when the status is Initialized, or when Restored is set, the status
        /// is Executing and this object has not started; any other call just returns Status. It
        /// throws on a null runtime, a null InterfaceType (E0003), no service (E0004) and no method
        /// of that name (E0005).
        /// </summary>
        public override ActivityExecutionStatus Execute(WorkflowRuntime runtime)
        {
            if (Status == ActivityExecutionStatus.Initialized ||
                (Restored && Status == ActivityExecutionStatus.Executing && !_executing))
            {
                if (runtime == null)
                {
                    throw new ArgumentNullException("runtime");
                }
                System.Type serviceType = InterfaceType;
                if (serviceType == null)
                {
                    throw new ArgumentException(Resources.Messages.E0003);
                }
                _executing = true;
                Status = ActivityExecutionStatus.Executing;
                object service = runtime.GetService(serviceType);
                if (service == null)
                {
                    throw new InvalidOperationException(string.Format(Resources.Messages.E0004, serviceType.Name));
                }
                string name = this.MethodName;
                // Only names are compared, so with overloads the method invoked is the first match
                // in the order GetMethods returns them.
                System.Reflection.MethodInfo[] methods = service.GetType().GetMethods();
                foreach (System.Reflection.MethodInfo mi in methods)
                {
                    if (mi.Name == name)
                    {
                        mi.Invoke(service, this.Parameters);
                        // Closing before Parent.ExecuteNext means the parent sees this activity as
                        // finished when it moves on. The Status returned is read after the parent
                        // has run.
                        Status = ActivityExecutionStatus.Closed;
                        if (Parent != null)
                        {
                            Parent.ExecuteNext(runtime);
                        }
                        return Status;
                    }
                }
                throw new InvalidOperationException(string.Format(Resources.Messages.E0005, name, service.GetType().Name));
            }
            return Status;
        }
    }
}
