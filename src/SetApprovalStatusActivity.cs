/*
 * A workflow step that copies its configured approval status onto the enclosing ApprovalWorkflow
 * and saves it if the step is not yet closed. The base Execute runs afterwards in both cases.
 */
using Telerik.DataAccess;

namespace Telerik.Workflow
{
    public class SetApprovalStatusActivity : Activity
    {
        public ApprovalStatus ApprovalStatus
        {
            get
            {
                // An unset value reads as Draft.
                object o = GetValue("ApprovalStatus");
                if (o == null)
                    return Workflow.ApprovalStatus.Draft;
                return (ApprovalStatus)o;

            }
            set
            {
                SetValue("ApprovalStatus", value);
            }
        }


        public override ActivityExecutionStatus Execute(WorkflowRuntime runtime)
        {
            // A closed step skips both the write and the Save.
            if (this.Status != ActivityExecutionStatus.Closed)
            {
                ApprovalWorkflow wf = GetHost<ApprovalWorkflow>(this);
                // The status is assigned before Save so that the saved workflow carries it.
                wf.ApprovalStatus = this.ApprovalStatus;
                wf.Save();
            }
            return base.Execute(runtime);
        }

    }
}
