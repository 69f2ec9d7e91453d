// Replaces the Nolics object mapper, which can't be had: the transaction that gathers objects and
// writes them to their stores on commit, and the helpers that keep each object's state.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace Nolics.ORMapper.Base
{
	/// <summary>Objects created, changed or deleted together; empty and usable again after each commit.</summary>
	public class Transaction : IEnumerable<IOdbClass>
	{
		private readonly List<IOdbClass> objects = new List<IOdbClass>();
		private readonly List<IOdbClass> changed = new List<IOdbClass>();

		public event EventHandler BeginCommit;
		public event EventHandler EndCommit;

		/// <summary>Enlists the object; joining it again does nothing.</summary>
		public void Join(IOdbClass obj)
		{
			if (objects.Contains(obj))
				return;
			if (obj.CurrentTransaction != null && obj.CurrentTransaction != this)
				throw new NObjectException("The object is in another transaction.");
			if (obj.CurrentState == OdbObjectStates.Dead)
				throw new NObjectException("The object is deleted.");
			objects.Add(obj);
			obj.Join(this);
		}

		/// <summary>Creates a new object in this transaction, to be inserted on commit.</summary>
		public void Create(IOdbClass obj, OdbDataProvider provider)
		{
			obj.Create(this, provider, ObDataCache.Current);
		}

		internal void MarkChanged(IOdbClass obj)
		{
			if (!changed.Contains(obj))
				changed.Add(obj);
		}

		/// <summary>Checks each object, writes the inserts, updates and deletes, and saves the stores that changed.</summary>
		public void Commit()
		{
			if (BeginCommit != null)
				BeginCommit(this, EventArgs.Empty);
			IOdbClass[] list = objects.ToArray();
			foreach (IOdbClass obj in list)
				obj.BeginCommit();
			lock (OdbDataProvider.Lock)
			{
				List<OdbDataProvider> stores = new List<OdbDataProvider>();
				foreach (IOdbClass obj in list)
				{
					if (obj.Provider.Write(obj, changed.Contains(obj)) && !stores.Contains(obj.Provider))
						stores.Add(obj.Provider);
				}
				foreach (OdbDataProvider store in stores)
					store.Save();
			}
			objects.Clear();
			changed.Clear();
			foreach (IOdbClass obj in list)
				obj.Leave(this, false);
			if (EndCommit != null)
				EndCommit(this, EventArgs.Empty);
		}

		public IEnumerator<IOdbClass> GetEnumerator()
		{
			return objects.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	/// <summary>The rules that the mapped classes call from their members.</summary>
	public static class OdbClassHelper
	{
		public static void ContructClass(IOdbClass obj)
		{
		}

		/// <summary>
		/// A new object changes in memory only; a stored one must be in a transaction, which then
		/// writes it on commit.
		/// </summary>
		public static void CheckAssign(IOdbClass obj, string name, object old, object value)
		{
			if (obj.CurrentState == OdbObjectStates.Nony)
				return;
			if (obj.CurrentTransaction == null)
				throw new NObjectException(string.Format("{0} of a stored object is assigned outside a transaction.", name));
			obj.CurrentTransaction.MarkChanged(obj);
		}

		/// <summary>Like <see cref="CheckAssign"/>, and a stored object's key can't change.</summary>
		public static void CheckCPAssign(IOdbClass obj, string name, object old, object value)
		{
			if (obj.CurrentState != OdbObjectStates.Nony && obj.CurrentState != OdbObjectStates.New && !Equals(old, value))
				throw new NObjectException(string.Format("{0} is part of the key of a stored object.", name));
			CheckAssign(obj, name, old, value);
		}

		public static void CheckLinkAssign<T>(IOdbClass obj, string name, LinkToValue<T> link, T value) where T : class, IOdbClass
		{
			CheckAssign(obj, name, link.Value, value);
		}

		public static void UpdateFK(IOdbClass obj, Type keyType)
		{
		}

		public static void PropertyChanged(PropertyChangedEventHandler handler, object sender, string propertyName)
		{
			if (handler != null)
				handler(sender, new PropertyChangedEventArgs(propertyName));
		}

		public static void BeginLoadClass(IOdbView obj, OdbSerializationLoad serInfo)
		{
		}

		/// <summary>A loaded object is stored and in no transaction.</summary>
		public static IOdbView EndLoadClass(IOdbView obj, OdbSerializationLoad serInfo, ref OdbObjectStates state, ref Transaction tran, ref OdbDataProvider provider, ref ObDataCache cache)
		{
			state = OdbObjectStates.Loaded;
			tran = null;
			provider = serInfo.Provider;
			cache = serInfo.Cache;
			return obj;
		}

		public static void SaveClass(IOdbView obj, OdbSerializationSave serInfo)
		{
		}

		/// <summary>Makes a new object new in the transaction, bound to the store.</summary>
		public static void CreateClass(IOdbClass obj, Transaction tran, OdbDataProvider provider, ObDataCache cache, ref OdbObjectStates state, ref OdbDataProvider objProvider, ref ObDataCache objCache)
		{
			if (state != OdbObjectStates.Nony)
				throw new NObjectException("The object is already created.");
			state = OdbObjectStates.New;
			objProvider = provider;
			objCache = cache;
			tran.Join(obj);
		}

		public static void UndeleteClass(IOdbClass obj, ref OdbObjectStates state)
		{
			if (state == OdbObjectStates.Deleted)
				state = OdbObjectStates.Loaded;
		}

		public static void AttachProvider(IOdbView obj, OdbDataProvider provider, ObDataCache cache, ref OdbObjectStates state, ref OdbDataProvider objProvider, ref ObDataCache objCache)
		{
			objProvider = provider;
			objCache = cache;
		}

		/// <summary>Marks the object to be deleted on commit; it must be in a transaction.</summary>
		public static void DeleteClass(IOdbClass obj, ref OdbObjectStates state)
		{
			if (obj.CurrentTransaction == null)
				throw new NObjectException("An object is deleted only inside a transaction.");
			IOdbEventDelete events = obj as IOdbEventDelete;
			if (events != null)
				events.DeleteObject();
			state = OdbObjectStates.Deleted;
		}

		public static void VerifyClass(IOdbClass obj)
		{
		}

		public static void JoinTransaction(IOdbClass obj, Transaction tran, ref Transaction objTran, ref OdbObjectStates state)
		{
			objTran = tran;
		}

		/// <summary>After a commit a deleted object is dead and the others stored; an undo returns a new object to Nony.</summary>
		public static void LeaveTransaction(IOdbClass obj, Transaction tran, bool undo, ref Transaction objTran, ref OdbObjectStates state)
		{
			objTran = null;
			if (state == OdbObjectStates.Deleted)
				state = undo ? OdbObjectStates.Loaded : OdbObjectStates.Dead;
			else if (state == OdbObjectStates.New)
				state = undo ? OdbObjectStates.Nony : OdbObjectStates.Loaded;
		}
	}
}
