using System;
using System.Collections.Generic;
using System.Configuration;
using System.Collections.Specialized;
using System.Configuration.Provider;
using Nolics.ORMapper.Base;

namespace Telerik.Workflow
{
	/// <summary>
	/// Provides base class for object managers.
	/// </summary>
	[Obsolete("Use ManagerBase class instead")]
	public abstract class ObjectManager<T> where T : ProviderBase
	{
		#region Instantiate the provider
		private static bool _initialized = false;
		private static Exception _initializeException;
		private static IDictionary<string, T> _providers;
		
		/// <summary>
		/// Provider currently used by the object manager
		/// </summary>
		private T _provider;
		private Transaction _transaction;
		private bool _autoTransaction;
		
		
		/// <summary>
		/// Inherited object managers should provide access to the specific provider settings
		/// </summary>
		protected abstract ProviderSettingsCollection ProvidersSettings{get;}
		/// <summary>
		/// Inherited object managers should provide the name of their manager's default provider
		/// </summary>
		protected abstract string DefaultProvider{get;}

		/// <summary>
		/// Initializes new instance of the ObjectManager
		/// </summary>
		protected ObjectManager():this(string.Empty)
		{
		}
		/// <summary>
		/// Initializes new instance of the ObjectManager with specified provider
		/// </summary>
		/// <param name="provider">Name of the object manager's provider</param>
		protected ObjectManager(string provider)
		{
			// Providers are loaded before a name is resolved, because SetProvider looks the name
			// up in the shared static dictionary that Initialize fills.
			Initialize();
			// A null or empty name falls back to DefaultProvider, so the parameterless and
			// transaction-only constructors both end up on the default provider.
			if (string.IsNullOrEmpty(provider))
				provider = DefaultProvider;
			// Save the located provider
			SetProvider(provider);
		}
		/// <summary>
		/// Initializes new instance of the ObjectManager with specified transaction
		/// </summary>
		/// <param name="transaction">The common transaction for all object manager's operations (Nolics.ORMapper.Base.Transaction)</param>
		protected ObjectManager(Transaction transaction):
			this(string.Empty, transaction)
		{
		}
		/// <summary>
		/// Initializes new instance of the ObjectManager with specified transaction
		/// </summary>
		/// <param name="provider">Name of the object manager's provider</param>
		/// <param name="transaction">The common transaction for all object manager's operations (Nolics.ORMapper.Base.Transaction)</param>
		protected ObjectManager(string provider, Transaction transaction):this(provider)
		{
			// A null transaction is allowed and leaves no commit handlers attached; the
			// Transaction property can still create one later when AutoCreateTransaction is set.
			_transaction = transaction;
			if (_transaction != null)
			{
				_transaction.BeginCommit += new EventHandler(OnBeginCommit);
				_transaction.EndCommit += new EventHandler(OnEndCommit);
			}
		}
		/// <summary>
		/// Gets a value indicating whether the associated transaction contains at least one object of the listed types
		/// </summary>
		/// <param name="types">List of object types to check</param>
		public virtual bool TransactionContains(params Type[] types)
		{
			// Types are compared exactly, so an object whose type derives from one of the listed
			// types does not count as a match.
			if (_transaction != null)
				foreach (Nolics.ORMapper.Base.IOdbClass c in _transaction)
					foreach (Type t in types)
						if (c.GetType().Equals(t))
							return true;
			return false;
		}
		/// <summary>
		/// Fires when the transaction is about to commit.
		/// Inherited generic classes should override this if they need to fire business-layer events.
		/// </summary>
		/// <param name="sender">Represents sender object</param>
		/// <param name="e">Contains event data</param>
		protected virtual void OnBeginCommit(object sender, EventArgs e)
		{
		}
		/// <summary>
		/// Fires when the transaction has been committed.
		/// Inherited generic classes should override this if they need to fire business-layer events.
		/// </summary>
		/// <param name="sender">Represents sender object</param>
		/// <param name="e">Contains event data</param>
		protected virtual void OnEndCommit(object sender, EventArgs e)
		{		
		}

		/// <summary>
		/// Provider currently used by the object manager
		/// </summary>
		public T Provider
		{
			get { return _provider; }
		}
		public bool AutoCreateTransaction
		{
			get { return _autoTransaction; }
			set { _autoTransaction = value; }
		}
		public Transaction Transaction
		{
			get{
				// A transaction is created on first read only when AutoCreateTransaction is true;
				// otherwise null is returned.
				if (_transaction == null)
					if (_autoTransaction)
					{
						_transaction = new Transaction();
						_transaction.BeginCommit+=new EventHandler(OnBeginCommit);
						_transaction.EndCommit+=new EventHandler(OnEndCommit);
					}
				return _transaction;
			}
			// A transaction assigned here gets no BeginCommit or EndCommit handlers, unlike the
			// one passed to the constructor or the one created automatically.
			set { _transaction = value; }
		}
		/// <summary>
		/// Sets the object manager's currently used provider to the provider specified by its name.
		/// </summary>
		/// <param name="provider">Name of the desired provider</param>
		protected void SetProvider(string provider)
		{
			// The manager uses one provider for its whole life, picked by name from the instances
			// shared by every manager of the same T.
			Providers.TryGetValue(provider, out _provider);

			// The message speaks of the default provider even when an explicit name was not found.
			if (_provider == null)
				throw new ConfigurationErrorsException("Default provider not found");
             
		}
		/// <summary>
		/// Initializes the object manager's providers
		/// </summary>
		protected virtual void Initialize()
		{
			// Loading runs once per closed generic type, because the static fields are separate
			// for each T. A failed load is cached and thrown again on every later construction, so
			// a bad configuration is never retried without restarting the process.
			if (!_initialized)
			{
				if (_initializeException != null)
					throw _initializeException;

				// The flag is checked again inside the lock, so a thread that waited there while
				// another loaded the providers does not build a new dictionary.
				lock (Lock)
				{
					if (_initialized)
						return;
					try
					{
						_providers = new Dictionary<string, T>();
						InstantiateProviders(ProvidersSettings, _providers, typeof(T));
					}
					catch (Exception ex)
					{
						_initializeException = ex;
						throw;
					}
					// The flag is set only after loading succeeds, since the catch rethrows before it
					// is reached.
					_initialized = true;
				}
			}
			else if (_initializeException != null)
				throw _initializeException;
		}
		/// <summary>
		/// Provides access to all instances of the object manager's currently used provider type
		/// </summary>
		public static IDictionary<string, T> Providers { get { return _providers; } }
		/// <summary>
		/// Instantiates providers using the specified configuration
		/// </summary>
		/// <param name="configProviders">The provider settings</param>
		/// <param name="providers">The provider dictionary</param>
		/// <param name="providerType">The provider type</param>
		private static void InstantiateProviders(ProviderSettingsCollection configProviders, IDictionary<string, T> providers, Type providerType)
		{
			foreach (ProviderSettings ps in configProviders)
			{
				T p = InstantiateProvider(ps, providerType);
				// The dictionary key is the name given by the provider's own Initialize; two
				// entries with the same name make Add throw, and that fails the whole load.
				providers.Add(p.Name, p);
			}
		}
		/// <summary>
		/// Instantiates provider using the specified configuration
		/// </summary>
		/// <param name="providerSettings">The provider settings</param>
		/// <param name="providerType">The provider type</param>
		private static T InstantiateProvider(ProviderSettings providerSettings, Type providerType)
		{
			T instance = default(T);
			string typeName;
			Type pt = null;

			try
			{
				// The type attribute is trimmed, so padding around the name in the configuration
				// is tolerated.
				typeName = (providerSettings.Type == null)? null : providerSettings.Type.Trim();
				if (string.IsNullOrEmpty(typeName))
					throw new ArgumentException("No Type Name");
				// The type is looked up case-sensitively and must resolve; a name it cannot find
				// throws here rather than returning null.
				pt = Type.GetType(typeName, true, false);
				if (!providerType.IsAssignableFrom(pt))
					throw new ArgumentException(string.Concat("Provider must implement type", " ", providerType.ToString()));
				instance = (T)Activator.CreateInstance(pt);
			}
			catch (Exception e)
			{
				// Configuration exceptions pass through unchanged; all other errors are wrapped
				// with the file and line of the type attribute so the error points at the
				// configuration entry.
				if (e is ConfigurationException)
					throw;
				throw new ConfigurationErrorsException(e.Message, providerSettings.ElementInformation.Properties["type"].Source, providerSettings.ElementInformation.Properties["type"].LineNumber);
			}

			NameValueCollection parameters = providerSettings.Parameters;

			// Parameters are copied into a fresh ordinal collection, so the provider reads keys
			// case-sensitively and anything it removes or changes does not touch the settings
			// object.
			NameValueCollection config = new NameValueCollection(parameters.Count, StringComparer.Ordinal);

			foreach (string param in parameters)
				config[param] = parameters[param];

			// The provider is initialized outside the try, so errors from its own Initialize reach
			// the caller without being wrapped.
			instance.Initialize(providerSettings.Name, config);

			return instance;
		}
		/// <summary>
		/// The lock object is static but is not generic-parameter specific to callers outside; it
		/// is shared by every manager of the same T.
		/// </summary>
		protected static object Lock = new object();
		#endregion
	}
}
