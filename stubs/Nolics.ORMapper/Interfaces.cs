// Replaces the Nolics object mapper, which can't be had: the contracts of a mapped class, its
// states and the mapper's exceptions.
using System;

namespace Nolics.ORMapper.Base
{
	/// <summary>
	/// Nony: made with new, never created or loaded. New: created in a transaction. Loaded: stored.
	/// Changed: stored and assigned in a transaction. Deleted: to be deleted on commit. Dead: deleted.
	/// </summary>
	public enum OdbObjectStates { Nony, New, Loaded, Changed, Deleted, Dead }

	public interface IOdbView
	{
		OdbDataProvider Provider { get; }
		ObDataCache Cache { get; }
		IOdbView LoadDSData(OdbSerializationLoad serInfo);
		void LoadedDSData(GroupLoader loader);
		void SaveDSData(OdbSerializationSave serInfo);
		void Attach(OdbDataProvider provider, ObDataCache cache);
	}

	public interface IOdbClass : IOdbView
	{
		OdbObjectStates CurrentState { get; }
		Transaction CurrentTransaction { get; }
		ObKey GetPrimaryKey();
		ObKey GetForeignKey(int index);
		ObKey GetForeignKey(Type keyType);
		void Create(Transaction tran, OdbDataProvider provider, ObDataCache cache);
		void Delete();
		void Undelete();
		void BeginCommit();
		void Join(Transaction tran);
		void Leave(Transaction tran, bool undo);
	}

	/// <summary>Told when the object is deleted.</summary>
	public interface IOdbEventDelete
	{
		void DeleteObject();
	}

	/// <summary>Handed to <see cref="IOdbView.LoadedDSData"/>; this mapper never loads in groups.</summary>
	public class GroupLoader
	{
	}

	/// <summary>The cache handed to loaded objects: one shared object that caches nothing.</summary>
	public class ObDataCache
	{
		public static readonly ObDataCache Current = new ObDataCache();
	}

	public class NObjectException : Exception
	{
		public NObjectException(string message) : base(message) { }
	}

	/// <summary>A value longer than its column.</summary>
	public class LengthException : NObjectException
	{
		public LengthException(string field, int length)
			: base(string.Format("{0} is longer than {1} characters.", field, length)) { }
	}
}
