/*
 * Tests the workflow web controls without a page. Each control is bound to the id of a started
 * MachineWorkflow, its command controls are checked for visibility, and a command is clicked
 * through reflection. A control is then rebuilt from saved control state to act as a postback.
 */
using System;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Workflow.WebControls;
using Xunit;

namespace Telerik.Workflow.Tests
{
    [Collection("Workflow")]
    public class WebControlTests
    {
        private readonly WorkflowFixture fixture;

        public WebControlTests(WorkflowFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Binding to a one-item array of workflow ids builds the control's children for that
        /// workflow, as a first request would.
        /// </summary>
        private static T Bound<T>(Guid id) where T : CompositeDataBoundControl, new()
        {
            T control = new T();
            control.DataSource = new Guid[] { id };
            control.DataBind();
            return control;
        }

        /// <summary>
        /// The control on a postback: its control state back, bound to a data source with no item.
        /// </summary>
        private static T Rebound<T>(T bound) where T : CompositeDataBoundControl, new()
        {
            T control = new T();
            BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
            // SaveControlState and LoadControlState are protected, so reflection reaches them;
            // binding to an empty source afterwards shows the command count comes from the
            // restored state, not from data.
            object state = typeof(T).GetMethod("SaveControlState", flags).Invoke(bound, null);
            typeof(T).GetMethod("LoadControlState", flags).Invoke(control, new object[] { state });
            control.DataSource = new Guid[0];
            control.DataBind();
            return control;
        }

        /// <summary>
        /// Clicks a button as its postback would.
        /// </summary>
        private static void Click(Control button)
        {
            // OnCommand is protected; invoking it with the button's own name and argument raises
            // Command as a postback would, with no page.
            LinkButton link = (LinkButton)button;
            typeof(LinkButton).GetMethod("OnCommand", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(link, new object[] { new CommandEventArgs(link.CommandName, link.CommandArgument) });
        }

        [Fact]
        public void ControlsShowTheWorkflowsCommandsAndRunThem()
        {
            WorkflowInstance instance = fixture.Runtime.CreateWorkflow(typeof(MachineWorkflow));
            instance.Start();

            WorkflowMenu menu = Bound<WorkflowMenu>(instance.ID);
            Assert.Equal(4, menu.Controls.Count);
            Assert.Equal(1, menu.CommandsCount);
            Assert.True(menu.Controls[0].Visible);
            Assert.False(menu.Controls[1].Visible);

            // Running the menu's only command moves the machine to its Review state.
            Click(menu.Controls[0]);
            StateMachineActivity machine = (StateMachineActivity)fixture.Runtime.GetWorkflow(instance.ID).Find("machine");
            Assert.Equal("Review", machine.GetCurrentState());

            WorkflowActionCommnads commands = Bound<WorkflowActionCommnads>(instance.ID);
            Assert.Equal(2, commands.CommandsCount);
            Assert.False(commands.Controls[0].Visible);
            Assert.True(commands.Controls[1].Visible);
            object raised = null;
            commands.Command += (sender, e) => raised = e.CommandArgument;
            // The third child raises the control's Command event with its argument, here the
            // decline command.
            Click(commands.Controls[2]);
            Assert.Equal("decline", raised);

            // State is saved after the click, so the rebuilt menu reports 2 commands though it was
            // first bound with 1.
            Assert.Equal(2, Rebound(menu).CommandsCount);
            Assert.Equal(2, Rebound(commands).CommandsCount);
        }
    }
}
