namespace Telerik.Workflow
{
    /// <summary>
    /// Enumerates the possible values needed for content management system workflows
    /// </summary>
    public enum ApprovalStatus : byte
    {
        /// <summary>
        /// Indicates that the workflow is in InitialStatus
        /// </summary>
        None = 0,

        /// <summary>
        /// Indicates that the workflow is in draft.
        /// </summary>
        Draft = 1,

        /// <summary>
        /// Indicates that the workflow is waiting for approval
        /// </summary>
        ForApproval = 2,

        /// <summary>
        /// Indicates that the workflow has been declined by the responsible person
        /// </summary>
        Declined = 3,

        /// <summary>
        /// Indicates that the workflow has been approved
        /// </summary>
        Approved = 4,

        /// <summary>
        /// Indicates that the approvel workflow has been published
        /// </summary>
        Published = 5,

        /// <summary>
        /// Indicates that the workflow has been archived
        /// </summary>
        Archived = 6
    }
}
