/*
 * Holds the text, command name, command argument and enabled flag of one command, as plain
 * settable properties with no further logic.
 */
using System;

namespace Telerik.Workflow.WebControls
{
    public class CommandInfo
    {
        private String text;
        private String commandName;
        private String commandArgument;
        /// <summary>
        /// Defaults to true, so an object made with the parameterless constructor starts enabled.
        /// </summary>
        private bool enabled = true;

        public CommandInfo()
        {

        }

        /// <summary>
        /// Leaves CommandArgument null; it can only be set through its property.
        /// </summary>
        public CommandInfo(String text, String commandName, bool enabled)
        {
            this.text = text;
            this.commandName = commandName;
            this.enabled = enabled;
        }

        public bool Enabled
        {
            get
            {
                return enabled;
            }
            set
            {
                enabled = value;
            }
        }

        public string Text
        {
            get
            {
                return text;
            }
            set
            {
                text = value;
            }
        }

        public string CommandName
        {
            get
            {
                return commandName;
            }
            set
            {
                commandName = value;
            }
        }

        public string CommandArgument
        {
            get
            {
                return commandArgument;
            }
            set
            {
                commandArgument = value;
            }
        }
    }
}
