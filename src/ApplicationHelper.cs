using System.Collections.Specialized;

namespace Telerik.Workflow
{
    /// <summary>
    /// Reads the application a provider serves from its configuration.
    /// </summary>
    internal static class ApplicationHelper
    {
        /// <summary>
        /// Gets the <c>applicationName</c> attribute, or <c>/</c> when it is absent.
        /// </summary>
        /// <param name="config">The provider's attributes.</param>
        /// <returns>The application name.</returns>
        public static string GetApplication(NameValueCollection config)
        {
            string name = config["applicationName"];
            return string.IsNullOrEmpty(name) ? "/" : name;
        }
    }
}
