/*
 * Maps one row of the sf_Variable table, keyed by Application then Name and holding a string
 * Value. The store reaches it only through IOdbView and IOdbClass. A select creates it by
 * reflection and fills it with LoadDSData, and a commit's Write finds its row through
 * GetPrimaryKey and copies in what SaveDSData hands over. The nn_ fields hold the provider, cache,
 * transaction and state, which OdbClassHelper updates by reference. Setters pass the helper's
 * assign checks before they store the value and raise PropertyChanged.
 */
using System;
using System.ComponentModel;

using Nolics.ORMapper.Base;

namespace Telerik.Workflow
{
    /// <summary>
    /// Persistent named value of an application; the application <c>_</c> holds the global ones.
    /// </summary>
    [NObject(TableName = "sf_Variable")]
    [DataSource]
    public class Variable : IOdbClass, IOdbView, INotifyPropertyChanged
    {
        #region mapped fields

        /// <summary>
        /// Written only by the helper calls that take it by reference: CreateClass, EndLoadClass
        /// and AttachProvider. GetPrimaryKey hands it to the key, and the store's link and relation
        /// code prefers the key's provider over the owner's.
        /// </summary>
        private OdbDataProvider nn_provider;
        private ObDataCache nn_cache;
        private Transaction nn_transaction;
        /// <summary>
        /// Read by the store's Write: New inserts a row and Deleted removes it. Any other state
        /// updates the row found by key, and only when the commit marks it changed.
        /// </summary>
        private OdbObjectStates nn_state;
        private string _fld__Application;
        private string _fld__Name;
        private string _fld__Value;

        #endregion

        /// <summary>
        /// Creates a new variable.
        /// </summary>
        public Variable()
        {
            OdbClassHelper.ContructClass(this);
        }

        /// <summary>
        /// Occurs when a mapped property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #region mapped properties

        /// <summary>
        /// The application the variable belongs to.
        /// </summary>
        [NControlProperty(NControlPropertyTypes.PrimaryKey)]
        [StringValue(Length = 250)]
        public virtual string Application
        {
            get { return _fld__Application; }
            set
            {
                // Application and Name are key parts, so they go through CheckCPAssign, while
                // Value uses CheckAssign.
                OdbClassHelper.CheckCPAssign(this, "Application", _fld__Application, value);
                _fld__Application = value;
                FirePropertyChanged("Application");
            }
        }

        /// <summary>
        /// The name of the variable.
        /// </summary>
        [NControlProperty(NControlPropertyTypes.PrimaryKey, Ordinal = 1)]
        [StringValue(Length = 250)]
        public virtual string Name
        {
            get { return _fld__Name; }
            set
            {
                OdbClassHelper.CheckCPAssign(this, "Name", _fld__Name, value);
                _fld__Name = value;
                FirePropertyChanged("Name");
            }
        }

        /// <summary>
        /// The value of the variable.
        /// </summary>
        [StringValue]
        public virtual string Value
        {
            get { return _fld__Value; }
            set
            {
                OdbClassHelper.CheckAssign(this, "Value", _fld__Value, value);
                _fld__Value = value;
                FirePropertyChanged("Value");
            }
        }

        #endregion

        /// <summary>
        /// Raises the <see cref="E:PropertyChanged"/> event for the given property.
        /// </summary>
        /// <param name="propertyName">Name of the changed property.</param>
        public virtual void FirePropertyChanged(string propertyName)
        {
            OdbClassHelper.PropertyChanged(PropertyChanged, this, propertyName);
        }

        #region object mapping

        OdbDataProvider IOdbView.Provider
        {
            get { return nn_provider; }
        }

        ObDataCache IOdbView.Cache
        {
            get { return nn_cache; }
        }

        OdbObjectStates IOdbClass.CurrentState
        {
            get { return nn_state; }
        }

        Transaction IOdbClass.CurrentTransaction
        {
            get { return nn_transaction; }
        }

        ObKey IOdbClass.GetPrimaryKey()
        {
            return new PrimaryKey(nn_provider, _fld__Application, _fld__Name);
        }

        ObKey IOdbClass.GetForeignKey(int index)
        {
            // Variable has no links, so there is no foreign key for any index or type.
            return null;
        }

        ObKey IOdbClass.GetForeignKey(Type keyType)
        {
            return null;
        }

        IOdbView IOdbView.LoadDSData(OdbSerializationLoad serInfo)
        {
            OdbClassHelper.BeginLoadClass(this, serInfo);
            _fld__Application = (string)serInfo.GetValue("Application", false);
            _fld__Name = (string)serInfo.GetValue("Name", false);
            _fld__Value = (string)serInfo.GetValue("Value", false);
            // The store keeps the view this returns, not necessarily this object.
            return OdbClassHelper.EndLoadClass(this, serInfo, ref nn_state, ref nn_transaction, ref nn_provider, ref nn_cache);
        }

        /// <summary>
        /// There is nothing to preload, since the class has no links or relations.
        /// </summary>
        void IOdbView.LoadedDSData(GroupLoader loader)
        {
        }

        void IOdbView.SaveDSData(OdbSerializationSave serInfo)
        {
            OdbClassHelper.SaveClass(this, serInfo);
            // These names, Application, Name and Value, become the table's columns when Upgrade
            // creates the table from a fresh instance. Write copies only the names the table has.
            serInfo.SetValue("Application", this, _fld__Application, _fld__Application, typeof(string));
            serInfo.SetValue("Name", this, _fld__Name, _fld__Name, typeof(string));
            serInfo.SetValue("Value", this, _fld__Value, _fld__Value, typeof(string));
        }

        void IOdbView.Attach(OdbDataProvider provider, ObDataCache cache)
        {
            OdbClassHelper.AttachProvider(this, provider, cache, ref nn_state, ref nn_provider, ref nn_cache);
        }

        /// <summary>
        /// Creates the object in the given transaction and data provider.
        /// </summary>
        public virtual void Create(Transaction tran, OdbDataProvider provider, ObDataCache cache)
        {
            OdbClassHelper.CreateClass(this, tran, provider, cache, ref nn_state, ref nn_provider, ref nn_cache);
        }

        /// <summary>
        /// Marks the object as deleted.
        /// </summary>
        public virtual void Delete()
        {
            // Only marks the state. The row goes on the next commit's Write, which returns quietly
            // if the row is already gone.
            OdbClassHelper.DeleteClass(this, ref nn_state);
        }

        void IOdbClass.Undelete()
        {
            OdbClassHelper.UndeleteClass(this, ref nn_state);
        }

        void IOdbClass.BeginCommit()
        {
            OdbClassHelper.VerifyClass(this);
        }

        void IOdbClass.Join(Transaction tran)
        {
            OdbClassHelper.JoinTransaction(this, tran, ref nn_transaction, ref nn_state);
        }

        void IOdbClass.Leave(Transaction tran, bool undo)
        {
            OdbClassHelper.LeaveTransaction(this, tran, undo, ref nn_transaction, ref nn_state);
        }

        #endregion

        /// <summary>
        /// Primary key of the variable (Application and Name).
        /// </summary>
        public class PrimaryKey : ObKey
        {
            private string f__Application;
            private string f__Name;

            public PrimaryKey(OdbDataProvider _provider, string p__Application, string p__Name)
                : base(_provider)
            {
                f__Application = p__Application;
                f__Name = p__Name;
            }

            protected override bool KeysEqual(ObKey key)
            {
                // The cast holds because ObKey.Equals calls this only for a non-null key of the
                // same type.
                return f__Application == ((PrimaryKey)key).f__Application && f__Name == ((PrimaryKey)key).f__Name;
            }

            protected override int KeysHash()
            {
                // Computes hash(Application) * 31 + hash(Name), wrapping on overflow.
                return ObKey.AddHash(f__Application.GetHashCode(), f__Name.GetHashCode());
            }

            public override object[] Keys()
            {
                // Values come in key order, Application then Name, matching the mapping's Keys,
                // which sorts key properties by Ordinal (0 for Application, 1 for Name). The
                // store's Find pairs the nth column with the nth value, so reordering either side
                // breaks lookups.
                return new object[] { f__Application, f__Name };
            }
        }
    }
}
