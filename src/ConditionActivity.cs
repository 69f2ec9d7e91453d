namespace Telerik.Workflow
{
    /// <summary>
    /// <see cref="IfElseActivity"/> condition
    /// </summary>
    public class ConditionActivity : Activity
    {
        /// <summary>
        /// Gets or sets the condition
        /// </summary>
        public bool Condition
        {
            get
            {
                object value = GetValue("Condition");

                // Unset or null reads as false.
                return value != null && (bool)value;
            }
            set { SetValue("Condition", value);}
        }
    }
}
