// Replaces the Nolics object mapper, which can't be had: queries, and the value bags that carry
// an object's columns or a query's parameters.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Reflection;

namespace Nolics.ORMapper.Base
{
	/// <summary>Values by name, each converted to its type; the last value given for a name wins.</summary>
	public abstract class OdbSerialization
	{
		internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();
		internal readonly Dictionary<string, Type> Types = new Dictionary<string, Type>();
		/// <summary>The names whose last value was given as null.</summary>
		internal readonly HashSet<string> Nulls = new HashSet<string>();

		public void SetValue(string name, object owner, object value, object original, Type type)
		{
			Values[name] = Convert(value, type);
			Types[name] = type;
			if (value == null)
				Nulls.Add(name);
			else
				Nulls.Remove(name);
		}

		/// <summary>Converts a value to a column's type; null becomes DBNull.</summary>
		internal static object Convert(object value, Type type)
		{
			if (value == null || value is DBNull)
				return DBNull.Value;
			if (type.IsInstanceOfType(value))
				return value;
			if (type == typeof(Guid))
				return new Guid(value.ToString());
			return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		}
	}

	/// <summary>The columns an object writes.</summary>
	public class OdbSerializationSave : OdbSerialization
	{
	}

	/// <summary>The parameters a query sends.</summary>
	public class OdbQuerySerialization : OdbSerialization
	{
	}

	/// <summary>A stored row handed to the object that loads it.</summary>
	public class OdbSerializationLoad
	{
		private readonly DataRow row;

		internal OdbSerializationLoad(DataRow row, OdbDataProvider provider, ObDataCache cache)
		{
			this.row = row;
			Provider = provider;
			Cache = cache;
		}

		internal OdbDataProvider Provider { get; private set; }

		internal ObDataCache Cache { get; private set; }

		/// <summary>The stored value, null for DBNull; a loaded row's original is its stored value.</summary>
		public object GetValue(string name, bool original)
		{
			object value = row.Table.Columns.Contains(name) ? row[name] : null;
			return value is DBNull ? null : value;
		}
	}

	/// <summary>
	/// A list of the T rows where, for each property marked <see cref="QueryConditionAttribute"/>,
	/// its column equals the parameter of that property's name. A condition whose parameter is
	/// null is not applied, as a procedure's "@P IS NULL OR C = @P" would.
	/// </summary>
	public class QueryProcedure<T> : List<T> where T : class, IOdbClass
	{
		public OdbDataProvider Provider { get; set; }

		protected virtual void nn_SaveQueryData(OdbQuerySerialization serInfo)
		{
		}

		public void LoadAll()
		{
			OdbQuerySerialization parameters = new OdbQuerySerialization();
			nn_SaveQueryData(parameters);
			List<string> columns = new List<string>();
			List<object> values = new List<object>();
			foreach (PropertyInfo property in GetType().GetProperties(Mapping.Flags))
			{
				QueryConditionAttribute condition = (QueryConditionAttribute)Attribute.GetCustomAttribute(property, typeof(QueryConditionAttribute));
				if (condition == null || parameters.Nulls.Contains(property.Name))
					continue;
				object value;
				parameters.Values.TryGetValue(property.Name, out value);
				columns.Add(condition.ConditionField);
				values.Add(value);
			}
			Clear();
			AddRange(Provider.Select<T>(columns, values, ObDataCache.Current));
		}
	}
}
