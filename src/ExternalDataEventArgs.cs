using System;
namespace Telerik.Workflow
{

    /// <summary>
    /// Event arguments for the EventHandler delegate.
    /// </summary>
    public class ExternalDataEventArgs : EventArgs
    {
        Guid instanceId;
        string name;
        /// <summary>
        /// Stays false with the two-argument constructor, so only the first activity with the name
        /// runs.
        /// </summary>
        bool callAllEvents;

        /// <summary>
        /// initializes a new instance of <see cref="ExternalDataEventArgs"/> class,
        /// </summary>
        /// <param name="instanceId">The instace id.</param>
        /// <param name="activityName">Name of the activity.</param>
        public ExternalDataEventArgs(Guid instanceId,string activityName)
        {
            // Neither value is checked here.
            this.instanceId = instanceId;
            this.name = activityName;
        }

        /// <summary>
        /// initializes a new instance of <see cref="ExternalDataEventArgs"/> class,
        /// </summary>
        /// <param name="instanceId">The instace id.</param>
        /// <param name="eventName">Name of the activity.</param>
        /// <param name="callAllEvents">TRUE is all events are executed</param>
        public ExternalDataEventArgs(Guid instanceId, string eventName, bool callAllEvents)
            : this(instanceId, eventName)
        {
            // When true, every activity with the name in the tree is executed, whatever its type.
            this.callAllEvents = callAllEvents;
        }

        /// <summary>
        /// Gets the instace id.
        /// </summary>
        public Guid InstanceId
        {
            get { return this.instanceId; }
        }

        /// <summary>
        /// Gets the name of the activity.
        /// </summary>
        public string ActivityName
        {
            get { return this.name; }
        }

        /// <summary>
        /// Gets <b>TRUE</b> if all the events with the same name are executed
        /// </summary>
        public bool CallAllEvents
        {
            get { return callAllEvents; }
        }
    }
}
