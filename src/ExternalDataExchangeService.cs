/*
 * Lets service objects drive workflows through their events. AddService subscribes
 * ExternalDataCall to each of the service's events typed EventHandler<ExternalDataEventArgs> and
 * registers the service with the runtime, which must already be set. When such an event fires, the
 * workflow is looked up by instance id, started, and its named activities are executed.
 */
using System;
using System.Reflection;

using Telerik.Workflow.Resources;


namespace Telerik.Workflow
{
    /// <summary>
    /// External service, that activates local event on some external event.
    /// </summary>
    public class ExternalDataExchangeService : WorkflowRuntimeService
    {
        /// <summary>
        /// initializes a new instance of <see cref="ExternalDataExchangeService"/> class,
        /// </summary>
        public ExternalDataExchangeService()
            : base()
        {
        }

        /// <summary>
        /// Adds new interface <see cref="Type"/> implementation
        /// </summary>
        /// <param name="service"></param>
        public void AddService(object service)
        {
            if (this.Runtime == null)
                throw new InvalidOperationException(Messages.E0007);

            EventInfo[] events = service.GetType().GetEvents();
            foreach (EventInfo info in events)
            {
                // The match is exact delegate type equality, so events with any other handler type
                // are left unsubscribed.
                if (info.EventHandlerType.Equals(typeof(EventHandler<ExternalDataEventArgs>)))
                {
                    info.AddEventHandler(service, new EventHandler<ExternalDataEventArgs>(ExternalDataCall));
                }
            }

            this.Runtime.AddService(service);
        }

        private void ExternalDataCall(object sender, ExternalDataEventArgs e)
        {
            WorkflowInstance workflow = this.Runtime.GetWorkflow(e.InstanceId);
            // An unknown instance id is ignored rather than reported.
            if (workflow == null)
                return;

            workflow.Start();

            // With CallAllEvents, every activity in the tree with that name is executed, whatever
            // its type. Otherwise only the first depth-first match runs, only if it is an
            // EventActivity, and a missing name throws.
            if (e.CallAllEvents)
            {
                foreach (Activity activity in Activity.FindAll(workflow.Activity, e.ActivityName))
                {
                    activity.Execute(this.Runtime);
                }
            }
            else
            {
                Activity activity = Activity.Find(workflow.Activity, e.ActivityName);
                if (activity == null)
                    throw new InvalidOperationException(string.Format(Messages.E0008, e.ActivityName));

                if (activity is EventActivity)
                    activity.Execute(this.Runtime);
            }
        }
    }
}
