/*
 * Reads a configuration section holding a default provider name, a collection of provider settings
 * and a deleteOnCompletion flag, each through the base ConfigurationSection indexer.
 */
using System;
using System.Configuration;

namespace Telerik.Workflow
{
    public class WorkflowSectionHandler : ConfigurationSection
    {
        public WorkflowSectionHandler() { }

        [ConfigurationProperty("defaultProvider")]
        [StringValidator]
        public String DefaultProvider
        {
            // The indexer key must match the name given in the ConfigurationProperty attribute,
            // because the base class looks values up by that name.
            get { return (String)base["defaultProvider"]; }
            set { base["defaultProvider"] = value; }
        }

        [ConfigurationProperty("providers")]
        public ProviderSettingsCollection Providers
        {
            get { return (ProviderSettingsCollection)base["providers"]; }
        }

        [ConfigurationProperty("deleteOnCompletion")]
        public bool DeleteOnCompletion
        {
            get { return (bool)base["deleteOnCompletion"]; }
            set { base["deleteOnCompletion"] = value; }
        }
    }
}
