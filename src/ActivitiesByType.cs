using System;
using System.ComponentModel;
using System.Data.SqlTypes;
using Nolics.ORMapper.Base;
using Nolics.ORMapper.Base.Designer;

namespace Telerik.Workflow
{
	/// <summary>
	/// The query class is hidden from the toolbox. ActivitiesByType_TB is the entry shown there,
	/// and it reports this type as its actual type.
	/// </summary>
	[ToolboxItem(false)]
	[QueryProcedureAttribute("ActivitiesByType", ProcedureName="sf_ActivitiesByType")]
	public class ActivitiesByType: QueryProcedure<PersistedActivity> {
		ActivityExecutionStatus _fld__Status;
		string _fld__Type;
		public ActivitiesByType() {
		}
		[EnumValueAttribute, QueryConditionAttribute(QueryCondition.Equal, ConditionField="Status")]
		virtual public ActivityExecutionStatus Status {
			get {
				return _fld__Status;
			}
			set {
				_fld__Status = value;
			}
		}
		[StringValueAttribute(Length=250), QueryConditionAttribute(QueryCondition.Equal, ConditionField="Type")]
		virtual public string Type {
			get {
				return _fld__Type;
			}
			set {
				_fld__Type = value;
			}
		}
		/// <summary>
		/// This method is called before query data load to serialize additional parameters.
		/// </summary>
		/// <param name="serInfo">Serialization information</param>
		protected override void nn_SaveQueryData(OdbQuerySerialization serInfo) {
			base.nn_SaveQueryData(serInfo);
			// Status is passed as an int. Both the new and the original value
			// are the same, because a query has no earlier state.
			serInfo.SetValue("Status", this, (int)_fld__Status, (int)_fld__Status, typeof(int));
			serInfo.SetValue("Type", this, _fld__Type, _fld__Type, typeof(string));
		}
		/// <summary>
		/// Queries the results.
		/// </summary>
		/// <param name="p__Status">Query parameter: Status</param>
		/// <param name="p__Type">Query parameter: Type</param>
		/// <returns>A query object with the query results</returns>
		public static ActivitiesByType GetResults(ActivityExecutionStatus p__Status, System.String p__Type) {
			ActivitiesByType q = new ActivitiesByType();
			q.Status = p__Status;
			q.Type = p__Type;
			// Loads every match at once through the stored procedure before the query is returned.
			q.LoadAll();
			return q;
		}
	}
	[ToolboxItem(typeof(Nolics.ORMapper.Base.Designer.QueryToolBoxItem))]
	public class ActivitiesByType_TB : Query {
		public override System.Type ActualType() {
			return typeof(ActivitiesByType);
		}
	}
}
