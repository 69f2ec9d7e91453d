using System;
namespace Telerik.Workflow
{
    /// <summary>
    /// Represents a workflow that manages approval of an item.
    /// </summary>
    public abstract class ApprovalWorkflow : Activity
    {
        /// <summary>
        /// Gets the approval status
        /// </summary>
        public ApprovalStatus ApprovalStatus
        {
            get
            {
                // Nothing stored yet reads as Draft.
                object value = this.GetValue("ApprovalStatus");
                if (value is null)
                    return ApprovalStatus.Draft;

                // The stored value must unbox to ApprovalStatus, or this throws
                // InvalidCastException.
                return (ApprovalStatus)value;
            }
            internal set { this.SetValue("ApprovalStatus", value); }
        }

        /// <summary>
        /// Gets or sets the id of the item bound to this workflow instance.
        /// </summary>
        public Guid ItemId
        {
            get
            {
                object value = this.GetValue("ItemId");
                // Nothing stored reads as Guid.Empty.
                if (value is null)
                    return Guid.Empty;

                return (Guid)value;
            }
            set { this.SetValue("ItemId", value); }
        }

        /// <summary>
        /// Gets the workflow file path.
        /// </summary>
        protected virtual string FilePath { get { return null; } }
      
        /// <summary>
        /// Override the base method to load activities and to set some default property values.
        /// </summary>
        public override void InitializeComponent()
        {
            base.InitializeComponent();
            if (this.Activities.Count == 0)
            {
                if (string.IsNullOrEmpty(FilePath))
                {
                    this.LoadActivities();
                }
                else
                {
                    this.LoadActivities(FilePath);
                }
            }
        }

        /// <summary>
        /// Loads all the sub activities of this workflow from a file.
        /// </summary>
        /// <param name="filePath">The path to the file.</param>
        protected virtual void LoadActivities(string filePath)
        {
            // The whole loaded hierarchy becomes one child of this workflow, created in the
            // current Transaction, so that must be set first.
            this.AddActivity(new XamlReader().LoadActivityHierarchy(filePath, this.Transaction));
        }

        /// <summary>
        /// Loads all the sub activities of this workflow.
        /// </summary>
        protected abstract void LoadActivities();

    }
}
