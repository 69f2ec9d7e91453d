using System.Collections.Generic;
using System.Configuration;
using Nolics.ORMapper.Base;

namespace Telerik.DataAccess
{
    /// <summary>
    /// Hands out the Nolics data provider of a named connection string.
    /// </summary>
    public static class NolicsHelper
    {
        private static readonly Dictionary<string, OdbDataProvider> providers = new Dictionary<string, OdbDataProvider>();

        /// <summary>
        /// Gets the data provider for the connection string of that name; the same provider for
        /// the same connection string within a process.
        /// </summary>
        /// <param name="connectionStringName">The name in the connectionStrings section.</param>
        /// <returns>The data provider.</returns>
        public static OdbDataProvider SetConnection(string connectionStringName)
        {
            ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings[connectionStringName];
            if (settings == null)
                throw new ConfigurationErrorsException(string.Format("The connection string '{0}' is not configured.", connectionStringName));

            lock (providers)
            {
                OdbDataProvider provider;
                if (!providers.TryGetValue(settings.ConnectionString, out provider))
                {
                    provider = new OdbDataProvider(settings.ConnectionString);
                    providers.Add(settings.ConnectionString, provider);
                }
                return provider;
            }
        }
    }
}
