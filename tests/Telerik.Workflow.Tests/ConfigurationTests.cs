/*
 * Checks the configured default workflow provider: its type, name, application, resource-based
 * description and stored schema version. It also checks that the store file holds the three
 * workflow tables and that two managers built at once in a fresh process both get the provider. A
 * second test covers application and global variables.
 */
using System;
using System.Data;
using System.IO;
using System.Resources;
using Xunit;

namespace Telerik.Workflow.Tests
{
    [Collection("Workflow")]
    public class ConfigurationTests
    {
        private readonly WorkflowFixture fixture;

        public ConfigurationTests(WorkflowFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void ConfiguredProviderUpgradesANewStore()
        {
            WorkflowProvider provider = WorkflowManager.Default.Provider;

            Assert.IsType<NolicsWorkflowProvider>(provider);
            Assert.Equal("Nolics", provider.Name);
            Assert.Equal("/", provider.Application);
            ResourceManager messages = new ResourceManager("Telerik.Workflow.Resources.Messages", typeof(Activity).Assembly);
            Assert.Equal(messages.GetString("M0000"), provider.Description);
            Assert.Equal(typeof(Activity).Assembly.GetName().Version.Build.ToString(), provider.GetVariable("SchemaVersion", true));

            DataSet stored = new DataSet();
            // ReadSchema takes the schema written into the file, so the tables are found even if
            // they hold no rows.
            stored.ReadXml(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, WorkflowFixture.StoreFile), XmlReadMode.ReadSchema);
            Assert.True(stored.Tables.Contains("sf_Activity"));
            Assert.True(stored.Tables.Contains("sf_WorkflowInstance"));
            Assert.True(stored.Tables.Contains("sf_Variable"));

            WorkflowFixture.InNewProcess("managers.xml", MakeTwoManagersAtOnce);
        }

        /// <summary>Managers made on two threads at once, as a process begins, both find the provider.</summary>
        private static void MakeTwoManagersAtOnce()
        {
            WorkflowFixture.TwiceAtOnce(() => Assert.IsType<NolicsWorkflowProvider>(new WorkflowManager().Provider));
        }

        [Fact]
        public void VariablesArePerApplicationAndGlobal()
        {
            WorkflowProvider provider = WorkflowManager.Default.Provider;

            // The same name holds one value per application and a separate global one; true
            // selects the global value.
            provider.SetVariable("color", "red");
            provider.SetVariable("color", "blue", true);
            Assert.Equal("red", provider.GetVariable("color"));
            Assert.Equal("blue", provider.GetVariable("color", true));

            // Setting again replaces the value. Passing false reads the same value as the
            // one-argument call.
            provider.SetVariable("color", "green");
            Assert.Equal("green", provider.GetVariable("color", false));
            // A name never set reads as an empty string, not null.
            Assert.Equal(string.Empty, provider.GetVariable("unknown"));
        }
    }
}
