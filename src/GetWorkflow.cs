/*
 * Looks up workflow instances whose ID equals a given Guid through the sf_GetWorkflow stored
 * procedure. GetResults sets WorkflowID and then calls LoadAll. nn_SaveQueryData writes that field
 * into the query serialization after the base data. GetWorkflow_TB only points the designer
 * toolbox at this query type.
 */
using System;
using Telerik.DataAccess;


using Nolics.ORMapper.Base;
namespace Telerik.Workflow
{
	//Fields=WorkflowID:Guid
	[QueryProcedure("GetWorkflow",ProcedureName="sf_GetWorkflow")]	
	[System.ComponentModel.ToolboxItem(false)]
	public class GetWorkflow:QueryProcedure<WorkflowInstance>
	{
		private  Guid 	        _fld__WorkflowID ;

		public GetWorkflow():base(){}
		
		
        [GuidValue()]
        [QueryCondition(QueryCondition.Equals, ConditionField = @"ID")]
    	public  virtual Guid WorkflowID 
    	{ 
    		get { return _fld__WorkflowID ; } 
    		set  { _fld__WorkflowID  = value ; } 
    	} 

		
    	
    	
		/// <summary>
		/// Adds WorkflowID, converted by GuidValueAttribute.ValueToDS, after the base data; the
		/// converted value fills both value slots, typed as Guid.
		/// </summary>
		protected override void nn_SaveQueryData( OdbQuerySerialization serInfo)
		{
			base.nn_SaveQueryData(serInfo);
				serInfo.SetValue("WorkflowID", this,GuidValueAttribute.ValueToDS(this._fld__WorkflowID),GuidValueAttribute.ValueToDS(this._fld__WorkflowID),typeof(Guid));

			}			
		/// <summary>
		/// Returns the loaded query object itself, not a list, so callers read the WorkflowInstance
		/// results from it.
		/// </summary>
		public static GetWorkflow GetResults( Guid p__WorkflowID )
		{  

			GetWorkflow query=new GetWorkflow();
			// Must be set before LoadAll, because this value feeds the Equals condition on ID.
			query.WorkflowID  = p__WorkflowID ;
			
			query.LoadAll();
			return query;

		}
	}
	


    [System.ComponentModel.ToolboxItem(typeof(Nolics.ORMapper.Base.Designer.QueryToolBoxItem))]
    public class GetWorkflow_TB:Nolics.ORMapper.Base.Designer.Query
    {
        public override Type ActualType()
        {
            return typeof(GetWorkflow);
        }
    }
}
