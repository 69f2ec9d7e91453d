using System.Configuration;

namespace Telerik.Workflow
{
    /// <summary>
    /// Helper class for managing workflow configuration.
    /// </summary>
    internal static class ConfigHelper
    {
        /// <summary>
        /// Read once when the class is first used. It is null when the "telerik/workflow" section
        /// is absent.
        /// </summary>
        private static WorkflowSectionHandler _handler = (WorkflowSectionHandler)ConfigurationManager.GetSection("telerik/workflow");

        /// <summary>
        /// Gets the <see cref="WorkflowSectionHandler"/>.
        /// </summary>
        public static WorkflowSectionHandler WorkflowHandler
        {
            get { return _handler; }
        }
    }
}
