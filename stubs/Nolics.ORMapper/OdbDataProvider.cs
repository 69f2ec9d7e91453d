// Replaces the Nolics object mapper, which can't be had: the store. Its tables are a DataSet kept
// in the XML file that the connection string names, read when the provider is made and written
// back after each commit that changed rows.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;

namespace Nolics.ORMapper.Base
{
	public class OdbDataProvider
	{
		/// <summary>One lock around every store: timers commit from other threads.</summary>
		internal static readonly object Lock = new object();

		private readonly string file;
		private readonly DataSet data = new DataSet("Store");

		/// <param name="connectionString"><c>Data Source=FILE</c>; a relative path is taken from the application's base directory.</param>
		public OdbDataProvider(string connectionString)
		{
			foreach (string part in connectionString.Split(';'))
			{
				string[] pair = part.Split(new char[] { '=' }, 2);
				if (pair.Length == 2 && pair[0].Trim().Equals("Data Source", StringComparison.OrdinalIgnoreCase))
					file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, pair[1].Trim());
			}
			if (file == null)
				throw new ArgumentException("The connection string names no Data Source.", "connectionString");
			lock (Lock)
			{
				if (File.Exists(file))
					data.ReadXml(file, XmlReadMode.ReadSchema);
			}
		}

		/// <summary>Creates each missing table of the classes that <see cref="DataConnection.Initialize"/> registered.</summary>
		public void Upgrade()
		{
			lock (Lock)
			{
				foreach (Type type in DataConnection.Types)
				{
					Mapping mapping = Mapping.Of(type);
					if (data.Tables.Contains(mapping.TableName))
						continue;
					DataTable table = data.Tables.Add(mapping.TableName);
					OdbSerialization columns = mapping.Columns();
					foreach (string name in columns.Values.Keys)
						table.Columns.Add(name, columns.Types[name]);
				}
				data.WriteXml(file, XmlWriteMode.WriteSchema);
			}
		}

		internal IOdbClass LoadByKey(Type type, object[] keys, ObDataCache cache)
		{
			List<IOdbClass> found = Select<IOdbClass>(type, Mapping.Of(type).Keys, keys, cache);
			return found.Count > 0 ? found[0] : null;
		}

		internal List<T> Select<T>(IList<string> columns, IList<object> values, ObDataCache cache) where T : class, IOdbClass
		{
			return Select<T>(typeof(T), columns, values, cache);
		}

		/// <summary>Loads fresh objects of <paramref name="type"/> from the rows whose columns equal the values.</summary>
		private List<T> Select<T>(Type type, IList<string> columns, IList<object> values, ObDataCache cache) where T : class, IOdbClass
		{
			List<T> result = new List<T>();
			lock (Lock)
			{
				DataTable table = Table(type);
				foreach (DataRow row in Find(table, columns, values))
				{
					IOdbView view = (IOdbView)Activator.CreateInstance(type, true);
					view = view.LoadDSData(new OdbSerializationLoad(row, this, cache ?? ObDataCache.Current));
					view.LoadedDSData(new GroupLoader());
					result.Add((T)view);
				}
			}
			return result;
		}

		/// <summary>Inserts, updates or deletes the object's row; called by a commit, inside the lock.</summary>
		/// <returns>Whether a row changed.</returns>
		internal bool Write(IOdbClass obj, bool changed)
		{
			DataTable table = Table(obj.GetType());
			DataRow row = null;
			if (obj.CurrentState != OdbObjectStates.New)
			{
				List<DataRow> rows = Find(table, Mapping.Of(obj.GetType()).Keys, obj.GetPrimaryKey().Keys());
				if (rows.Count == 0 && obj.CurrentState == OdbObjectStates.Deleted)
					return false;
				if (rows.Count == 0)
					throw new NObjectException(string.Format("The {0} row to update is gone.", table.TableName));
				row = rows[0];
			}
			if (obj.CurrentState == OdbObjectStates.Deleted)
			{
				table.Rows.Remove(row);
				return true;
			}
			if (row == null)
				row = table.NewRow();
			else if (!changed)
				return false;
			OdbSerializationSave values = new OdbSerializationSave();
			obj.SaveDSData(values);
			foreach (KeyValuePair<string, object> value in values.Values)
			{
				if (table.Columns.Contains(value.Key))
					row[value.Key] = value.Value;
			}
			if (row.RowState == DataRowState.Detached)
				table.Rows.Add(row);
			return true;
		}

		internal void Save()
		{
			data.AcceptChanges();
			data.WriteXml(file, XmlWriteMode.WriteSchema);
		}

		/// <summary>The class's table; a table not yet created throws, which tells the caller to upgrade.</summary>
		private DataTable Table(Type type)
		{
			string name = Mapping.Of(type).TableName;
			if (!data.Tables.Contains(name))
				throw new NObjectException(string.Format("The table {0} does not exist.", name));
			return data.Tables[name];
		}

		private static List<DataRow> Find(DataTable table, IList<string> columns, IList<object> values)
		{
			List<DataRow> rows = new List<DataRow>();
			foreach (DataRow row in table.Rows)
			{
				bool match = true;
				for (int i = 0; i < columns.Count && match; i++)
				{
					DataColumn column = table.Columns[columns[i]];
					if (column == null)
						throw new NObjectException(string.Format("The table {0} has no column {1}.", table.TableName, columns[i]));
					match = row[column].Equals(OdbSerialization.Convert(values[i], column.DataType));
				}
				if (match)
					rows.Add(row);
			}
			return rows;
		}
	}

	/// <summary>Registers the persisted classes of an assembly for <see cref="OdbDataProvider.Upgrade"/>.</summary>
	public static class DataConnection
	{
		internal static readonly List<Type> Types = new List<Type>();

		public static void Initialize(bool flag, Assembly assembly)
		{
			lock (Types)
			{
				foreach (Type type in assembly.GetTypes())
				{
					if (Attribute.IsDefined(type, typeof(NObjectAttribute)) && !Types.Contains(type))
						Types.Add(type);
				}
			}
		}
	}

	public static class OdbClass
	{
		/// <summary>The stored object with the template's primary key, or null.</summary>
		public static IOdbClass LoadByPrimaryKey(IOdbClass template, OdbDataProvider provider, ObDataCache cache)
		{
			return provider.LoadByKey(template.GetType(), template.GetPrimaryKey().Keys(), cache);
		}
	}

	/// <summary>What the attributes of a persisted class say: its table, key and links.</summary>
	internal sealed class Mapping
	{
		internal const BindingFlags Flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
		private static readonly Dictionary<Type, Mapping> mappings = new Dictionary<Type, Mapping>();

		private readonly Type type;
		internal readonly string TableName;
		internal readonly string[] Keys;

		private Mapping(Type type)
		{
			NObjectAttribute table = (NObjectAttribute)Attribute.GetCustomAttribute(type, typeof(NObjectAttribute));
			if (table == null)
				throw new NObjectException(type.FullName + " is not a persisted class.");
			this.type = type;
			TableName = table.TableName ?? type.Name;
			SortedList<int, string> keys = new SortedList<int, string>();
			foreach (PropertyInfo property in type.GetProperties(Flags))
			{
				NControlPropertyAttribute control = (NControlPropertyAttribute)Attribute.GetCustomAttribute(property, typeof(NControlPropertyAttribute));
				if (control == null || control.Type != NControlPropertyTypes.PrimaryKey)
					continue;
				ValueAttribute value = (ValueAttribute)Attribute.GetCustomAttribute(property, typeof(ValueAttribute));
				keys.Add(control.Ordinal, value != null && value.FieldName != null ? value.FieldName : property.Name);
			}
			Keys = new string[keys.Count];
			keys.Values.CopyTo(Keys, 0);
		}

		internal static Mapping Of(Type type)
		{
			lock (mappings)
			{
				Mapping mapping;
				if (!mappings.TryGetValue(type, out mapping))
					mappings.Add(type, mapping = new Mapping(type));
				return mapping;
			}
		}

		internal LinkToAttribute Link(string property)
		{
			return (LinkToAttribute)Attribute.GetCustomAttribute(type.GetProperty(property, Flags), typeof(LinkToAttribute));
		}

		/// <summary>The columns that hold the linked key.</summary>
		internal string[] LinkColumns(string property)
		{
			string[] columns = Link(property).LinkFields.Split(',');
			for (int i = 0; i < columns.Length; i++)
				columns[i] = columns[i].Trim();
			return columns;
		}

		/// <summary>The columns and types that a new object of the class writes.</summary>
		internal OdbSerialization Columns()
		{
			OdbSerializationSave columns = new OdbSerializationSave();
			((IOdbView)Activator.CreateInstance(type, true)).SaveDSData(columns);
			return columns;
		}
	}
}
