/*
 * Persists a workflow instance through the Nolics object mapper and runs its activity tree. Each
 * mapped column keeps a current `_fld__` value and an original `_org__` value. Leaving a
 * transaction with undo copies the originals back, and a commit copies the current values into the
 * originals. The root activity is loaded lazily from a `PersistedActivity` reached through the
 * `Activity_ID` foreign key. `Status` writes go through `StatusImpl` and commit their own
 * transaction when the object is not already in one. `Start` subscribes to the whole tree and
 * executes the root; completion, whether returned by `Execute` or raised later by the root, sets
 * `Completed` and may delete the instance and its tree.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Diagnostics;
using System.Runtime.CompilerServices;

using Nolics.ORMapper.Base;


namespace Telerik.Workflow
{
    /// <summary>
    /// Persistent workflow instance holding its type, status and activity tree.
    /// </summary>
    [NObject(TableName = "sf_WorkflowInstance")]
    [DataSource]
    public class WorkflowInstance : IOdbEventDelete, IOdbClass, IOdbView, INotifyPropertyChanged
    {
        /// <summary>
        /// Set by `Start` and never cleared here, so a `Running` instance can be resumed by a given
        /// object only once.
        /// </summary>
        private bool _running = false;
        /// <summary>
        /// Cached live activity tree; it stays null until the first successful load or assignment,
        /// and is reset to null by a cascading `Delete`.
        /// </summary>
        private Activity _activity = null;

        #region properties
        /// <summary>
        /// The Activity tree - will be loaded from the database the first time accessed.
        /// </summary>
        public Activity Activity
        {
            get
            {
                // Loads only when nothing is cached, a persisted root is linked, and `Validate`
                // has not cleared `valid`. After a failed validation the getter returns null
                // instead of retrying the load.
                if (_activity == null && m_activity != null && valid)
                {
                    _activity = Activity.Load(m_activity, new Transaction());
                }
                return _activity;
            }
            set
            {
                // Assigning a tree also relinks `m_activity` to its persisted form. That setter
                // rewrites `Activity_ID`, so assigning null leaves `Activity_ID` at `Guid.Empty`.
                _activity = value;
                if (_activity == null)
                {
                    m_activity = null;
                    return;
                }
                m_activity = _activity.GetPersisted();
            }
        }
        /// <summary>
        /// Gets or sets the current <see cref="T:Telerik.Workflow.WorkflowStatus"/>
        /// </summary>
        public WorkflowStatus Status
        {
            get
            {
                return this.StatusImpl;
            }
            set
            {
                // Outside a transaction the status change is written and committed at once in a
                // fresh transaction. Inside one, it is persisted only when that transaction
                // commits.
                if (((IOdbClass)this).CurrentTransaction == null)
                {
                    Transaction tran = new Transaction();
                    tran.Join(this);
                    this.StatusImpl = value;
                    tran.Commit();
                }
                else
                {
                    this.StatusImpl = value;
                }
            }
        }

        private WorkflowRuntime _runtime;
        /// <summary>
        /// Gets the current <see cref="T:Telerik.Workflow.WorkflowRuntime"/> instance.
        /// </summary>
        public WorkflowRuntime WorkflowRuntime
        {
            get
            {
                return _runtime;
            }
            internal set
            {
                _runtime = value;
            }
        }

        #endregion

        /// <summary>
        /// Cleared only by `Validate` when the tree fails to load; afterwards the `Activity` getter
        /// never loads again.
        /// </summary>
        private bool valid = true;
        /// <summary>
        /// Forces the lazy load by reading `Activity`. A `FileLoadException` deletes this instance
        /// and its persisted tree, then returns false. A successful load, an already cached tree or
        /// a missing link all return true.
        /// </summary>
        internal bool Validate()
        {
            try
            {
                Activity rootActivity = this.Activity;
            }
            catch (FileLoadException)
            {
                valid = false;

                // The transaction must be joined before `DeleteActivitiesRecursive`, because that
                // method joins each persisted activity to this object's `CurrentTransaction`. In
                // `Delete(true)`, `Activity` is now null because `valid` is false, so only this
                // object is marked deleted before the single commit.
                Transaction tran = new Transaction();
                tran.Join(this);
                DeleteActivitiesRecursive(this.m_activity);
                Delete(true);
                tran.Commit();
            }
            return valid;
        }

        /// <summary>
        /// Walks the persisted tree depth first and deletes children before their parent. Every
        /// node is joined to this object's current transaction, which must therefore be non-null.
        /// </summary>
        private void DeleteActivitiesRecursive(PersistedActivity activity)
        {
            if(activity != null)
            {
                ((IOdbClass)this).CurrentTransaction.Join(activity);
                for (int i = 0; i < activity.Activities.Count; i ++)
                {
                    DeleteActivitiesRecursive(activity.Activities_static[i]);
                }
                activity.Delete();
            }
        }

        #region methods
        /// <summary>
        /// Finds the activity corresponding to the specified name, if it exists; otherwise, null. 
        /// </summary>
        /// <param name="name">The <see cref="T:Telerik.Workflow.Activity"/> Name.</param>
        /// <returns></returns>
        public Activity Find(String name)
        {
            // When no tree is linked or loading has been blocked by `Validate`, `Activity` is null
            // and this call throws `NullReferenceException`.
            return this.Activity.Find(name);
        }
        /// <summary>
        /// Starts or restarts the workflow instance.
        /// </summary>
        public void Start()
        {
            // Runs from Created, or from Running when this object has not started it yet. Any other
            // status, or a second call, does nothing.
            if (Status == WorkflowStatus.Created || (Status == WorkflowStatus.Running && !_running)) 
            {
                // Setting `Status` here may commit immediately when the object has no transaction
                // (see the setter).
                _running = true;
                Status = WorkflowStatus.Running;
                // Subscribing before `Execute` lets status changes raised during execution reach
                // `activity_ExecutionStatusChanged`. Because `_running` guards re-entry, handlers
                // are attached once per object.
                SubscribeToActivities(Activity);
                ActivityExecutionStatus retVal = Activity.Execute(this._runtime);
                // The `Dead` check skips the completion steps when the object's state is already
                // `Dead`, as can follow the deletion done by the event handler when the root
                // closes during `Execute`.
                if (retVal == ActivityExecutionStatus.Closed && ((IOdbClass)this).CurrentState != OdbObjectStates.Dead)
                {
                    Status = WorkflowStatus.Completed;
                    if (ConfigHelper.WorkflowHandler.DeleteOnCompletion)
                    {
                        Delete(true);
                    }
                }
            }
        }

        /// <summary>
        /// Attaches the same handler to this activity and, recursively, to every descendant.
        /// </summary>
        private void SubscribeToActivities(Activity activity)
        {
            activity.ExecutionStatusChanged += new ExecutionChangedEventHandler(activity_ExecutionStatusChanged);
            foreach (Activity act in activity.Activities)
            {
                SubscribeToActivities(act);
            }
        }
        #endregion

        #region events
        /// <summary>
        /// The backing delegate is marked `NonSerialized`, so external subscribers are not carried
        /// along when the object is serialized.
        /// </summary>
        [NonSerialized]
        private EventHandler<ExecutionChangedEventArgs> _activitystatuschanged;
        /// <summary>
        /// Attach handler for the ExecutionStatusChangedEvent (auxiliary event for resuming from dead state).
        /// </summary>
        public event EventHandler<ExecutionChangedEventArgs> ExecutionStatusChanged
        {
            // `Synchronized` accessors lock on this instance, so concurrent add/remove calls do
            // not lose handlers.
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add
            {
                this._activitystatuschanged += value;
            }
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove
            {
                this._activitystatuschanged -= value;
            }
        }

        /// <summary>
        /// Every activity's change is first forwarded to external subscribers. Then, only when the
        /// cached root (`_activity`, not the property) reports `Closed`, the workflow is marked
        /// `Completed` and optionally deleted.
        /// </summary>
        void activity_ExecutionStatusChanged(object sender, ExecutionChangedEventArgs e)
        {
            if (_activitystatuschanged != null)
            {
                _activitystatuschanged(sender, e);
            }
            if (sender.Equals(this._activity) && e.Status.Equals(ActivityExecutionStatus.Closed))
            {
                Status = WorkflowStatus.Completed;
                if (ConfigHelper.WorkflowHandler.DeleteOnCompletion)
                {
                    Delete(true);
                }
            }
        }
        #endregion

        /// <summary>
        /// Deletes the Workflow and optionally all its <see cref="T:Telerik.Workflow.Activity"/> tree
        /// </summary>
        /// <param name="cascade">If true, Activity tree will be deleted too.</param>
        public virtual void Delete(bool cascade)
        {
            // Reading `Activity` may trigger the lazy load. The cascade path marks the root
            // activity deleted, joins this object into the activity's transaction, marks itself
            // deleted and commits both together. The non-cascade path only marks this object
            // deleted and does not commit.
            if (cascade && Activity != null)
            {
                this._activity.Delete();
                this._activity.Transaction.Join(this);
                this.Delete();
                this._activity.Transaction.Commit();
                this._activity = null;
            }
            else
            {
                this.Delete();
            }
            // The runtime reference is dropped on both paths.
            this._runtime = null;
        }

        #region Interfaces
        /// <summary>
        /// Must stay in the object. Is used for automation purpose.
        /// </summary>
        public void DeleteObject()
        {
        }
        #endregion

        #region mapped fields

        /// <summary>
        /// Mapper bookkeeping set through `ref` parameters by `OdbClassHelper` on create, attach,
        /// load, join and leave.
        /// </summary>
        private OdbDataProvider nn_provider;
        private ObDataCache nn_cache;
        private Transaction nn_transaction;
        private OdbObjectStates nn_state;
        /// <summary>
        /// Each `_fld__` field holds the current value and its `_org__` twin holds the last loaded
        /// or committed value used by undo and save.
        /// </summary>
        private Guid _fld__ID;
        private Guid _org__ID;
        private string _fld__Type;
        private string _org__Type;
        private WorkflowStatus _fld__StatusImpl;
        private WorkflowStatus _org__StatusImpl;
        private Guid _fld__Activity_ID;
        private Guid _org__Activity_ID;
        /// <summary>
        /// Lazily resolved link to the persisted root activity, keyed by `_fld__Activity_ID`.
        /// </summary>
        private LinkToValue<PersistedActivity> _fld__m_activity;
        private PropertyChangedEventHandler _propertyChanged;

        #endregion

        /// <summary>
        /// Creates a new workflow instance.
        /// </summary>
        public WorkflowInstance()
        {
            // Mapper initialisation is delegated entirely to `OdbClassHelper.ContructClass`.
            OdbClassHelper.ContructClass(this);
        }

        OdbDataProvider IOdbView.Provider
        {
            get
            {
                return nn_provider;
            }
        }

        ObDataCache IOdbView.Cache
        {
            get
            {
                return nn_cache;
            }
        }

        OdbObjectStates IOdbClass.CurrentState
        {
            get
            {
                return nn_state;
            }
        }

        Transaction IOdbClass.CurrentTransaction
        {
            get
            {
                return nn_transaction;
            }
        }

        #region mapped properties

        /// <summary>
        /// The identifier of the workflow instance.
        /// </summary>
        [GuidValue]
        [NControlProperty(NControlPropertyTypes.PrimaryKey)]
        public virtual Guid ID
        {
            get
            {
                return _fld__ID;
            }
            set
            {
                // `ID` and `Type` together form the primary key built in `GetPrimaryKey`.
                OdbClassHelper.CheckCPAssign(this, "ID", _fld__ID, value);
                _fld__ID = value;
                FirePropertyChanged("ID");
            }
        }

        /// <summary>
        /// The type of the workflow instance.
        /// </summary>
        [NControlProperty(NControlPropertyTypes.PrimaryKey, Ordinal = 1)]
        [StringValue(Length = 250)]
        public virtual string Type
        {
            get
            {
                return _fld__Type;
            }
            set
            {
                OdbClassHelper.CheckCPAssign(this, "Type", _fld__Type, value);
                _fld__Type = value;
                FirePropertyChanged("Type");
            }
        }

        [EnumValue(FieldName = "Status")]
        private WorkflowStatus StatusImpl
        {
            get
            {
                return _fld__StatusImpl;
            }
            set
            {
                // Backs the public `Status` and is stored in the `Status` column.
                OdbClassHelper.CheckAssign(this, "StatusImpl", _fld__StatusImpl, value);
                _fld__StatusImpl = value;
                FirePropertyChanged("StatusImpl");
            }
        }

        [GuidValue]
        private Guid Activity_ID
        {
            get
            {
                return _fld__Activity_ID;
            }
            set
            {
                OdbClassHelper.CheckAssign(this, "Activity_ID", _fld__Activity_ID, value);
                _fld__Activity_ID = value;
                FirePropertyChanged("Activity_ID");
                // The cached link is unresolved so the next `m_activity` read resolves against the
                // new ID. The foreign key is then refreshed through `FK__m_activity`.
                _fld__m_activity.Unresolve();
                OdbClassHelper.UpdateFK(this, typeof(FK__m_activity));
            }
        }

        [LinkTo(LinkFields = "Activity_ID", Indexed = true, Constraint = ConstraintModes.None)]
        private PersistedActivity m_activity
        {
            get
            {
                // `Guid.Empty` means no linked activity, so the link resolves to null instead of
                // querying the provider.
                if (_fld__Activity_ID == Guid.Empty)
                {
                    _fld__m_activity.ResolveNull();
                }
                else
                {
                    _fld__m_activity.Resolve(new PersistedActivity.PrimaryKey(((IOdbView)this).Provider, _fld__Activity_ID), this);
                }
                return _fld__m_activity.Value;
            }
            set
            {
                OdbClassHelper.CheckLinkAssign(this, "m_activity", _fld__m_activity, value);
                if (value == null)
                {
                    Activity_ID = Guid.Empty;
                    return;
                }
                // Only the first primary key component of the persisted activity is stored; for
                // example, a key of {g} sets `Activity_ID` to g.
                object[] keys = ((IOdbClass)value).GetPrimaryKey().Keys();
                Activity_ID = (Guid)keys[0];
            }
        }

        #endregion

        #region property change notification

        /// <summary>
        /// Occurs when a mapped property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add
            {
                this._propertyChanged += value;
            }
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove
            {
                this._propertyChanged -= value;
            }
        }

        /// <summary>
        /// Raises the <see cref="E:PropertyChanged"/> event for the given property.
        /// </summary>
        /// <param name="propertyName">Name of the changed property.</param>
        public virtual void FirePropertyChanged(string propertyName)
        {
            // Delegates to `OdbClassHelper.PropertyChanged` with the current handler list, which
            // may be null when nobody subscribed.
            OdbClassHelper.PropertyChanged(_propertyChanged, this, propertyName);
        }

        #endregion

        #region object mapping

        ObKey IOdbClass.GetPrimaryKey()
        {
            // If either key part is unset, a DBNull key is returned instead of a partial one.
            if (_fld__ID == Guid.Empty || _fld__Type == null)
            {
                return new PrimaryKey(nn_provider, DBNull.Value);
            }
            return new PrimaryKey(nn_provider, _fld__ID, _fld__Type);
        }

        IOdbView IOdbView.LoadDSData(OdbSerializationLoad serInfo)
        {
            OdbClassHelper.BeginLoadClass(this, serInfo);
            nn_LoadDSData(serInfo);
            // `EndLoadClass` fills the state, transaction, provider and cache fields through `ref`
            // and returns the view.
            return OdbClassHelper.EndLoadClass(this, serInfo, ref nn_state, ref nn_transaction, ref nn_provider, ref nn_cache);
        }

        protected virtual void nn_LoadDSData(OdbSerializationLoad serInfo)
        {
            // Each column is read twice, with the second `GetValue` argument false for the current
            // value and true for the original value.
            _fld__ID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("ID", false));
            _org__ID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("ID", true));
            _fld__Type = (string)serInfo.GetValue("Type", false);
            _org__Type = (string)serInfo.GetValue("Type", true);
            // Status comes back as a byte that is cast through `byte` to the enum; `nn_SaveDSData`
            // writes it as `int`.
            _fld__StatusImpl = (WorkflowStatus)(byte)EnumValueAttribute.ValueFromDS(serInfo.GetValue("Status", false));
            _org__StatusImpl = (WorkflowStatus)(byte)EnumValueAttribute.ValueFromDS(serInfo.GetValue("Status", true));
            _fld__Activity_ID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("Activity_ID", false));
            _org__Activity_ID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("Activity_ID", true));
            // Unresolving forces the link to be resolved again against the freshly loaded
            // `Activity_ID`.
            _fld__m_activity.Unresolve();
        }

        void IOdbView.LoadedDSData(GroupLoader loader)
        {
            nn_LoadedDSData(loader);
        }

        protected virtual void nn_LoadedDSData(GroupLoader loader)
        {
            // When the load ran as part of a group, the linked root activity is preloaded along
            // with it.
            if (LinkToAttribute.LoadedInGroup(loader, null))
            {
                LinkToAttribute.PreloadLink(m_activity);
            }
        }

        void IOdbView.SaveDSData(OdbSerializationSave serInfo)
        {
            OdbClassHelper.SaveClass(this, serInfo);
            nn_SaveDSData(serInfo);
        }

        protected virtual void nn_SaveDSData(OdbSerializationSave serInfo)
        {
            // Both the current and original values are handed to the serializer for every column.
            serInfo.SetValue("ID", this, GuidValueAttribute.ValueToDS(_fld__ID), GuidValueAttribute.ValueToDS(_org__ID), typeof(Guid));
            serInfo.SetValue("Type", this, _fld__Type, _org__Type, typeof(string));
            serInfo.SetValue("Status", this, (int)_fld__StatusImpl, (int)_org__StatusImpl, typeof(int));
            serInfo.SetValue("Activity_ID", this, GuidValueAttribute.ValueToDS(_fld__Activity_ID), GuidValueAttribute.ValueToDS(_org__Activity_ID), typeof(Guid));
        }

        /// <summary>
        /// Creates the object in the given transaction and data provider.
        /// </summary>
        public virtual void Create(Transaction tran, OdbDataProvider provider, ObDataCache cache)
        {
            // Originals are set equal to the current values before creation, so an undo after
            // creation restores what was set before `Create`.
            nn_committed();
            OdbClassHelper.CreateClass(this, tran, provider, cache, ref nn_state, ref nn_provider, ref nn_cache);
        }

        void IOdbClass.Undelete()
        {
            OdbClassHelper.UndeleteClass(this, ref nn_state);
        }

        void IOdbView.Attach(OdbDataProvider provider, ObDataCache cache)
        {
            OdbClassHelper.AttachProvider(this, provider, cache, ref nn_state, ref nn_provider, ref nn_cache);
        }

        /// <summary>
        /// Marks the object as deleted.
        /// </summary>
        public virtual void Delete()
        {
            nn_DeleteObject();
            // Runs the empty `nn_DeleteObject` hook first, then lets the helper change the
            // object's state.
            OdbClassHelper.DeleteClass(this, ref nn_state);
        }

        protected virtual void nn_DeleteObject()
        {
        }

        void IOdbClass.BeginCommit()
        {
            // Helper verification runs before the column length checks in `nn_verifyData`.
            OdbClassHelper.VerifyClass(this);
            nn_verifyData();
        }

        protected virtual void nn_verifyData()
        {
            // Enforces the 250-character limit declared on `Type` at commit time; a null `Type`
            // passes.
            if (Type != null && Type.Length > 250)
            {
                throw new LengthException("Type", 250);
            }
        }

        void IOdbClass.Join(Transaction tran)
        {
            OdbClassHelper.JoinTransaction(this, tran, ref nn_transaction, ref nn_state);
        }

        void IOdbClass.Leave(Transaction tran, bool undo)
        {
            OdbClassHelper.LeaveTransaction(this, tran, undo, ref nn_transaction, ref nn_state);
            // Undo restores all originals; otherwise the current values become the new originals.
            if (undo)
            {
                nn_undo();
                return;
            }
            nn_committed();
        }

        protected virtual void nn_undo()
        {
            _fld__ID = _org__ID;
            _fld__Type = _org__Type;
            _fld__StatusImpl = _org__StatusImpl;
            _fld__Activity_ID = _org__Activity_ID;
            // The link is unresolved because `Activity_ID` may have reverted. `nn_committed` needs
            // no such step because its values do not change.
            _fld__m_activity.Unresolve();
        }

        protected virtual void nn_committed()
        {
            _org__ID = _fld__ID;
            _org__Type = _fld__Type;
            _org__StatusImpl = _fld__StatusImpl;
            _org__Activity_ID = _fld__Activity_ID;
        }

        ObKey IOdbClass.GetForeignKey(int index)
        {
            return nn_GetForeignKey(index);
        }

        ObKey IOdbClass.GetForeignKey(System.Type keyType)
        {
            return nn_GetForeignKey(keyType);
        }

        protected virtual ObKey nn_GetForeignKey(int index)
        {
            // Index 0 is the only foreign key; any other index returns null.
            if (index == 0)
            {
                if (_fld__Activity_ID == Guid.Empty)
                {
                    return new FK__m_activity(((IOdbView)this).Provider, DBNull.Value);
                }
                return new FK__m_activity(((IOdbView)this).Provider, _fld__Activity_ID);
            }
            return null;
        }

        protected virtual ObKey nn_GetForeignKey(System.Type keyType)
        {
            // Matching is by exact key type; any other type returns null.
            if (keyType == typeof(FK__m_activity))
            {
                if (_fld__Activity_ID == Guid.Empty)
                {
                    return new FK__m_activity(((IOdbView)this).Provider, DBNull.Value);
                }
                return new FK__m_activity(((IOdbView)this).Provider, _fld__Activity_ID);
            }
            return null;
        }

        #endregion

        #region keys

        /// <summary>
        /// Primary key of the workflow instance (ID and Type).
        /// </summary>
        public class PrimaryKey : ObKey
        {
            private Guid f__ID;
            private string f__Type;

            /// <summary>
            /// Key values are stored in the order ID, then Type, and `Keys` returns them in the
            /// same order.
            /// </summary>
            public PrimaryKey(OdbDataProvider _provider, Guid p__ID, string p__Type)
                : base(_provider)
            {
                f__ID = p__ID;
                f__Type = p__Type;
            }

            public PrimaryKey(ObKey key)
                : base(key)
            {
                // Copies a key from another `ObKey` whose first element is the Guid ID and second
                // is the string Type.
                object[] keys = key.Keys();
                f__ID = (Guid)keys[0];
                f__Type = (string)keys[1];
            }

            /// <summary>
            /// Builds the null key used when ID or Type is unset.
            /// </summary>
            public PrimaryKey(OdbDataProvider _provider, DBNull _null)
                : base(_provider, _null)
            {
            }

            protected override bool KeysEqual(ObKey key)
            {
                // Two keys are equal only when both ID and Type match, with Type compared by
                // value.
                return f__ID == ((PrimaryKey)key).f__ID && f__Type == ((PrimaryKey)key).f__Type;
            }

            protected override int KeysHash()
            {
                // Combines the hashes of both parts through `ObKey.AddHash`.
                return ObKey.AddHash(f__ID.GetHashCode(), f__Type.GetHashCode());
            }

            public override object[] Keys()
            {
                return new object[] { f__ID, f__Type };
            }
        }

        /// <summary>
        /// Foreign key to the persisted root activity.
        /// </summary>
        public class FK__m_activity : ObKey
        {
            /// <summary>
            /// Single-column key holding the linked root activity's ID.
            /// </summary>
            private Guid f__Activity_ID;

            public FK__m_activity(OdbDataProvider _provider, Guid p__Activity_ID)
                : base(_provider)
            {
                f__Activity_ID = p__Activity_ID;
            }

            public FK__m_activity(ObKey key)
                : base(key)
            {
                object[] keys = key.Keys();
                // Takes the first element of the other key as the activity ID.
                f__Activity_ID = (Guid)keys[0];
            }

            public FK__m_activity(OdbDataProvider _provider, DBNull _null)
                : base(_provider, _null)
            {
            }

            protected override bool KeysEqual(ObKey key)
            {
                // Equality and hash depend only on the activity ID.
                return f__Activity_ID == ((FK__m_activity)key).f__Activity_ID;
            }

            protected override int KeysHash()
            {
                return f__Activity_ID.GetHashCode();
            }

            public override object[] Keys()
            {
                return new object[] { f__Activity_ID };
            }
        }

        #endregion
    }
}
