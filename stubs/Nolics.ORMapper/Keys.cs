// Replaces the Nolics object mapper, which can't be had: keys, links to one object and relations
// to many.
using System;
using System.Collections.Generic;

namespace Nolics.ORMapper.Base
{
	/// <summary>A primary or foreign key: the values of its columns, or null.</summary>
	public abstract class ObKey
	{
		private readonly OdbDataProvider provider;
		private readonly bool isNull;

		protected ObKey(OdbDataProvider provider)
		{
			this.provider = provider;
		}

		protected ObKey(ObKey key)
		{
			this.provider = key.provider;
		}

		protected ObKey(OdbDataProvider provider, DBNull value)
		{
			this.provider = provider;
			this.isNull = true;
		}

		/// <summary>The store the key comes from; null for an object never created or loaded.</summary>
		public OdbDataProvider Provider
		{
			get { return provider; }
		}

		public bool IsNull
		{
			get { return isNull; }
		}

		protected abstract bool KeysEqual(ObKey key);

		protected abstract int KeysHash();

		public abstract object[] Keys();

		public override bool Equals(object obj)
		{
			ObKey key = obj as ObKey;
			return key != null && key.GetType() == GetType() && key.isNull == isNull && (isNull || KeysEqual(key));
		}

		public override int GetHashCode()
		{
			return isNull ? 0 : KeysHash();
		}

		public static int AddHash(int hash, int next)
		{
			return unchecked(hash * 31 + next);
		}
	}

	/// <summary>The object a link points at, loaded by its primary key once and kept until <see cref="Unresolve"/>.</summary>
	public struct LinkToValue<T> where T : class, IOdbClass
	{
		private T value;
		private bool resolved;

		public T Value
		{
			get { return value; }
		}

		public void Resolve(ObKey key, IOdbClass owner)
		{
			if (resolved)
				return;
			OdbDataProvider provider = key.Provider ?? owner.Provider;
			value = key.IsNull || provider == null ? null : (T)provider.LoadByKey(typeof(T), key.Keys(), owner.Cache ?? ObDataCache.Current);
			resolved = true;
		}

		public void ResolveNull()
		{
			value = null;
			resolved = true;
		}

		public void Unresolve()
		{
			value = null;
			resolved = false;
		}
	}

	/// <summary>The objects whose link property points at the parent.</summary>
	public class Relation<T> : List<T> where T : class, IOdbClass
	{
		private readonly IOdbClass parent;
		private readonly string linkProperty;
		private bool loaded;
		private ObKey key;

		public Relation(IOdbClass parent, string linkProperty, bool fLoaded)
		{
			this.parent = parent;
			this.linkProperty = linkProperty;
			this.loaded = fLoaded;
		}

		/// <summary>Loads the children when not yet loaded or when the parent's key changed.</summary>
		public void DoAutoRefresh(ObKey fk)
		{
			if (loaded && fk.Equals(key))
				return;
			Clear();
			key = fk;
			loaded = true;
			OdbDataProvider provider = fk.Provider ?? parent.Provider;
			if (!fk.IsNull && provider != null)
				AddRange(provider.Select<T>(Mapping.Of(typeof(T)).LinkColumns(linkProperty), fk.Keys(), parent.Cache));
		}

		/// <summary>Leaves the relation to load on its next read.</summary>
		public void LoadRelation2(GroupLoader loader, ObKey fk, string propertyName)
		{
			loaded = false;
		}

		/// <summary>Refuses to delete the parent while children remain, unless the link ignores it.</summary>
		public void CheckDelete(ObKey fk, string link)
		{
			if (Mapping.Of(typeof(T)).Link(link).Constraint == ConstraintModes.Ignore)
				return;
			DoAutoRefresh(fk);
			if (Count > 0)
				throw new NObjectException(string.Format("{0} rows still link to the deleted object through {1}.", typeof(T).Name, link));
		}
	}
}
