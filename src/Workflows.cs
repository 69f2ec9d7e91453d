using System;
using System.ComponentModel;

using Nolics.ORMapper.Base;
using Nolics.ORMapper.Base.Designer;

namespace Telerik.Workflow
{
    /// <summary>
    /// Namespace class for loading Workflows 
    /// </summary>
    [ToolboxItem(false)]
    [QueryProcedure("LoadWorkflows", ProcedureName = "sf_LoadWorkflows")]
    public class LoadWorkflows : QueryProcedure<WorkflowInstance>
    {
        /// <summary>
        /// These fields become the procedure's parameters.
        /// </summary>
        private WorkflowStatus _fld__Status;
        private string _fld__Type;

        public LoadWorkflows()
        {
        }

        /// <summary>
        /// The status the loaded workflows must have.
        /// </summary>
        [EnumValue]
        [QueryCondition(QueryCondition.Equal, ConditionField = "Status")]
        public virtual WorkflowStatus Status
        {
            get
            {
                return _fld__Status;
            }
            set
            {
                _fld__Status = value;
            }
        }

        /// <summary>
        /// The type the loaded workflows must have.
        /// </summary>
        [StringValue(Length = 250)]
        [QueryCondition(QueryCondition.Equal, ConditionField = "Type")]
        public virtual string Type
        {
            get
            {
                return _fld__Type;
            }
            set
            {
                _fld__Type = value;
            }
        }

        /// <summary>
        /// Sends the status as an int and the type as a string to sf_LoadWorkflows.
        /// </summary>
        protected override void nn_SaveQueryData(OdbQuerySerialization serInfo)
        {
            base.nn_SaveQueryData(serInfo);
            serInfo.SetValue("Status", this, (int)_fld__Status, (int)_fld__Status, typeof(int));
            serInfo.SetValue("Type", this, _fld__Type, _fld__Type, typeof(string));
        }

        /// <summary>
        /// Loads all workflows with the given status and type.
        /// </summary>
        public static LoadWorkflows GetResults(WorkflowStatus p__Status, string p__Type)
        {
            // Both conditions are equality tests, so only instances with exactly this status and
            // this type are returned.
            LoadWorkflows results = new LoadWorkflows();
            results.Status = p__Status;
            results.Type = p__Type;
            // Runs the procedure immediately; the returned object already holds the loaded
            // instances.
            results.LoadAll();
            return results;
        }
    }

    /// <summary>
    /// Designer toolbox item for <see cref="T:Telerik.Workflow.LoadWorkflows"/>.
    /// </summary>
    [ToolboxItem(typeof(QueryToolBoxItem))]
    public class LoadWorkflows_TB : Query
    {
        /// <summary>
        /// Tells the designer which query class this toolbox item stands for.
        /// </summary>
        public override System.Type ActualType()
        {
            return typeof(LoadWorkflows);
        }

        public LoadWorkflows_TB()
        {
        }
    }

    /// <summary>
    /// Namespace class for loading Workflows 
    /// </summary>
    [ToolboxItem(false)]
    [QueryProcedure("AllWorkflows", ProcedureName = "sf_AllWorkflows")]
    public class AllWorkflows : QueryProcedure<WorkflowInstance>
    {
        /// <summary>
        /// This query filters on status alone, so instances of every type are returned.
        /// </summary>
        private WorkflowStatus _fld__Status;

        public AllWorkflows()
        {
        }

        /// <summary>
        /// The status the loaded workflows must have.
        /// </summary>
        [EnumValue]
        [QueryCondition(QueryCondition.Equal, ConditionField = "Status")]
        public virtual WorkflowStatus Status
        {
            get
            {
                return _fld__Status;
            }
            set
            {
                _fld__Status = value;
            }
        }

        protected override void nn_SaveQueryData(OdbQuerySerialization serInfo)
        {
            base.nn_SaveQueryData(serInfo);
            serInfo.SetValue("Status", this, (int)_fld__Status, (int)_fld__Status, typeof(int));
        }

        /// <summary>
        /// Loads all workflows with the given status.
        /// </summary>
        public static AllWorkflows GetResults(WorkflowStatus p__Status)
        {
            // Runs sf_AllWorkflows immediately with the given status as its only parameter.
            AllWorkflows results = new AllWorkflows();
            results.Status = p__Status;
            results.LoadAll();
            return results;
        }
    }

    /// <summary>
    /// Designer toolbox item for <see cref="T:Telerik.Workflow.AllWorkflows"/>.
    /// </summary>
    [ToolboxItem(typeof(QueryToolBoxItem))]
    public class AllWorkflows_TB : Query
    {
        public override System.Type ActualType()
        {
            return typeof(AllWorkflows);
        }

        public AllWorkflows_TB()
        {
        }
    }
}
