// Replaces the Nolics object mapper, which can't be had: the mapping attributes and the value
// conversions that the mapped classes call.
using System;

namespace Nolics.ORMapper.Base
{
	/// <summary>How a link's rows are guarded when the linked object is deleted.</summary>
	public enum ConstraintModes { None, Ignore }

	/// <summary>The role of a mapped property.</summary>
	public enum NControlPropertyTypes { PrimaryKey }

	/// <summary>How a query parameter is compared with its column.</summary>
	public enum QueryCondition { Equal, Equals }

	/// <summary>Marks a persisted class and names its table.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class NObjectAttribute : Attribute
	{
		public string TableName { get; set; }
	}

	/// <summary>Marks a class that designers may bind to.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class DataSourceAttribute : Attribute
	{
	}

	/// <summary>Marks a primary key property; <see cref="Ordinal"/> orders the key's parts.</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class NControlPropertyAttribute : Attribute
	{
		public NControlPropertyAttribute(NControlPropertyTypes type) { Type = type; }
		public NControlPropertyTypes Type { get; private set; }
		public int Ordinal { get; set; }
	}

	/// <summary>Base of the value attributes: the column is <see cref="FieldName"/>, else the property's name.</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class ValueAttribute : Attribute
	{
		public string FieldName { get; set; }
	}

	public class StringValueAttribute : ValueAttribute
	{
		public int Length { get; set; }
	}

	public class BinaryValueAttribute : ValueAttribute
	{
	}

	public class GuidValueAttribute : ValueAttribute
	{
		public bool AutoGenGUID { get; set; }

		/// <summary>Guid.Empty is stored as DBNull.</summary>
		public static object ValueToDS(Guid value)
		{
			return value == Guid.Empty ? (object)DBNull.Value : value;
		}

		public static Guid ValueFromDS(object value)
		{
			return value is Guid ? (Guid)value : Guid.Empty;
		}
	}

	public class ShortValueAttribute : ValueAttribute
	{
		public static object ValueToDS(short value)
		{
			return value;
		}

		public static short ValueFromDS(object value)
		{
			return value == null || value is DBNull ? (short)0 : Convert.ToInt16(value);
		}
	}

	public class EnumValueAttribute : ValueAttribute
	{
		/// <summary>The stored number as a boxed byte.</summary>
		public static object ValueFromDS(object value)
		{
			return value == null || value is DBNull ? (byte)0 : Convert.ToByte(value);
		}
	}

	/// <summary>A property holding the object that the columns in <see cref="LinkFields"/> point at.</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class LinkToAttribute : Attribute
	{
		public string LinkFields { get; set; }
		public bool Indexed { get; set; }
		public ConstraintModes Constraint { get; set; }

		/// <summary>This mapper never loads in groups.</summary>
		public static bool LoadedInGroup(GroupLoader loader, string name)
		{
			return false;
		}

		public static void PreloadLink(IOdbView link)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Property)]
	public class RelationToAttribute : Attribute
	{
		public bool Transient { get; set; }
		public string ChildLinkProperty { get; set; }
	}

	[AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
	public class IndexAttribute : Attribute
	{
		public IndexAttribute(string name) { Name = name; }
		public string Name { get; private set; }
	}

	/// <summary>Marks a query; a database would run <see cref="ProcedureName"/>, this mapper evaluates the conditions itself.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class QueryProcedureAttribute : Attribute
	{
		public QueryProcedureAttribute(string name) { Name = name; }
		public string Name { get; private set; }
		public string ProcedureName { get; set; }
	}

	/// <summary>A query parameter compared with the column <see cref="ConditionField"/>.</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class QueryConditionAttribute : Attribute
	{
		public QueryConditionAttribute(QueryCondition condition) { Condition = condition; }
		public QueryCondition Condition { get; private set; }
		public string ConditionField { get; set; }
	}
}
