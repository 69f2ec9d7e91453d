using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using Nolics.ORMapper.Base;
using System.Runtime.Serialization.Formatters.Binary;
using Telerik.Utilities;

namespace Telerik.Workflow
{
    /// <summary>
    /// Represents a Workflow activity
    /// </summary>
    public class Activity
    {
        /// <summary>
        /// Index of the next child to run. It is a plain field, not kept in the property bag, so a
        /// restored activity starts at 0 and Execute steps over Closed children. With children 0
        /// and 1 Closed and 2 Executing, it moves from 0 to 1 to 2 and then runs child 2.
        /// </summary>
        private int currentChildIndex;

        /// <summary>
        /// TRUE if activity is reconstructed from database 
        /// in stead of instancitated directly.
        /// </summary>
        private bool _restored;

        /// <summary>
        /// TRUE if activiy has begin executing
        /// </summary>
        private bool _executing;

        /// <summary>
        /// Object link only. The Parent setter also keeps the persisted record's parent in step
        /// with it.
        /// </summary>
        private Activity _parent;
        private WorkflowRuntime _runtime;
        /// <summary>
        /// Persisted record behind Status, Name, Parent, Ordinal and the stored property bag. The
        /// constructor leaves it null and Load assigns it, so members that read it need an instance
        /// built through Load.
        /// </summary>
        private PersistedActivity _activity;
        /// <summary>
        /// Null until InitActivities first runs. After that it holds the loaded or added children
        /// in Ordinal order.
        /// </summary>
        private IList<Activity> _activities;
        /// <summary>
        /// Property bag read by GetValue and SetValue. SetProperties serializes it into the record,
        /// and InitializeComponent replaces it with the stored copy.
        /// </summary>
        private Dictionary<string, object> _properties;
        private Transaction _tran;

        /// <summary>
        /// The event wich is raised when workflow status change
        /// </summary>
        public event ExecutionChangedEventHandler ExecutionStatusChanged;

        /// <summary>
        /// initializes a new instance of <see cref="Activity"/> class,
        /// </summary>
        public Activity()
        {
            // Starts empty so GetValue and SetValue work before any stored bag is read.
            this._properties = new Dictionary<string, object>();
        }

        /// <summary>
        /// Gets the exection status of the current <see cref="Activity"/>
        /// </summary>
        public ActivityExecutionStatus Status
        {
            get { return _activity.Status; }

            protected set
            {
                // don't update if already it's the same,
                // since this will result in DataStateException on the server side
                if (value != _activity.Status)
                {
                    this._activity.Status = value;
                    // Raised only on an actual change and after the record holds the new value, so
                    // handlers reading Status see the new value.
                    this.OnExecutionStatusChanged(new ExecutionChangedEventArgs(value, this._runtime));
                }
            }
        }

        /// <summary>
        /// Gets or Sets the name for the current <see cref="Activity"/>.
        /// </summary>
        public string Name
        {
            get { return this._activity.Name; }
            set { this._activity.Name = value;}
        }

        /// <summary>
        /// Gets or sets the <see cref="Activity"/> that contains the current <see cref="Activity"/>
        /// </summary>
        public virtual Activity Parent
        {
            get { return this._parent; }
            set
            {
                // Keeps the record's parent link and the object link in step. Null clears both.
                if (value != null)
                {
                    this._activity.Parent = value._activity;
                }
                else
                {
                    this._activity.Parent = null;
                }
                this._parent = value;
            }
        }

        /// <summary>
        /// Gets a collection of <see cref="Activity"/>s 
        /// that are contained by the current <see cref="Activity"/>
        /// </summary>
        public virtual IList<Activity> Activities
        {
            get
            {
                this.InitActivities();
                // The wrapper is read-only but reflects the live list, so children must be added
                // through AddActivity, which sets ordinal, parent and transaction. Reading this
                // loads children from storage on first use.
                return new ReadOnlyCollection<Activity>(this._activities);
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="WorkflowRuntime"/> for the current <see cref="Activity"/>
        /// tree.
        /// </summary>
        public WorkflowRuntime WorkflowRuntime
        {
            get { return this._runtime; }
            protected set { this._runtime = value; }
        }

        /// <summary>
        /// Gets or sets the <b>Nolics</b> <see cref="Transaction"/>.
        /// </summary>
        protected internal Transaction Transaction
        {
            get { return this._tran; }

            set
            {
                // Skips reassigning the same transaction, which also stops the walk down the tree
                // from repeating.
                if (!ReferenceEquals(this._tran, value))
                {
                    this._tran = value;

                    // Assigning null clears only this activity. Children keep the transaction they
                    // had.
                    if (this._tran != null)
                    {
                        foreach (Activity activity in this.Activities)
                        {
                            // Each child's setter recurses, so the whole subtree, loaded on the
                            // way, ends up on one transaction.
                            activity.Transaction = this._tran;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// TRUE if activity is reconstructed from database 
        /// in stead of instancitated directly.
        /// </summary>
        protected bool Restored
        {
            get { return this._restored; }
        }

        /// <summary>
        /// Adds new <see cref="Activity"/> to the current <see cref="Activity"/>
        /// </summary>
        /// <param name="activity"><see cref="Activity"/> to be added</param>
        public virtual void AddActivity(Activity activity)
        {
            this.AddActivity(activity, null);
        }

        /// <summary>
        /// Adds new <see cref="Activity"/> with the specified
        /// name to the current <see cref="Activity"/>
        /// </summary>
        /// <param name="activity"><see cref="Activity"/> to be added</param>
        /// <param name="name"><see cref="Activity"/> name</param>
        public virtual void AddActivity(Activity activity, string name)
        {
            if (activity == null)
                throw new ArgumentNullException("activity");

            // Needed so Count below includes children already stored.
            this.InitActivities();

            // Set before Parent so the child is linked while on the parent's transaction.
            activity.Transaction = this._tran;
            // The one-argument overload passes null here, which overwrites any Name set on the
            // child beforehand.
            activity._activity.Name = name;
            // Ordinal is the position at add time, so the first child gets 0 and the second 1.
            // InitActivities sorts by it on reload.
            activity._activity.Ordinal = (short)this._activities.Count;
            // An override such as EventActivity.Parent may throw here, and the child is then not
            // added to the list.
            activity.Parent = this;
            this._activities.Add(activity);
        }

        /// <summary>
        /// Recursively finds the <see cref="Activity"/> by its name.
        /// </summary>
        /// <typeparam name="T">Type deriving from <see cref="Activity"/></typeparam>
        /// <param name="name"> target <see cref="Activity"/> name</param> 
        /// <returns> activity in the <see cref="Activity"/> tree</returns> 
        protected T FindActivity<T>(string name) where T : Activity
        {
            // Returns null when nothing matches. A match of another type throws
            // InvalidCastException.
            return (T)Find(this, name);
        }

        /// <summary>
        /// Gets the value for the specified property
        /// </summary>
        /// <param name="name">the name of the property</param>
        /// <returns>the value</returns>
        public virtual object GetValue(string name)
        {
            // An empty name is rejected the same way as null.
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            object result;
            // A missing key leaves result null, so an absent property and one stored as null read
            // the same.
            this._properties.TryGetValue(name, out result);
            return result;
        }

        /// <summary>
        /// Sets the value for the specified property
        /// </summary>
        /// <param name="name">the name of the property</param>
        /// <param name="value">the value</param>
        public virtual void SetValue(string name, object value)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            // Adds or overwrites. Null values are stored.
            this._properties[name] = value;
        }

        /// <summary>
        /// Initializes the current <see cref="Activity"/>
        /// </summary>
        public virtual void InitializeComponent()
        {
            if (this._activity != null && this._activity.Properties != null && this._activity.Properties.Length > 0)
            {
                // deserialize the workflow property bag;
                using (Stream stream = new MemoryStream(this._activity.Properties))
                {
                    BinaryFormatter formatter = new BinaryFormatter();
                    this._properties = (Dictionary<string, object>)formatter.Deserialize(stream);
                }

                this._restored = true;
            }
        }

        /// <summary>
        /// Deletes the current <see cref="Activity"/>,
        /// along with all child <see cref="Activity"/>s.
        /// </summary>
        public virtual void Delete()
        {
            // Children are deleted first, depth-first, and this record last.
            foreach (Activity activity in this.Activities)
            {
                activity.Delete();
            }

            // Enlists the record in this activity's transaction only when it is not already in
            // one.
            if (((IOdbClass)this._activity).CurrentTransaction == null)
            {
                this._tran.Join(this._activity);
            }

            this._activity.Delete();
        }

        /// <summary>
        /// Resets the current <see cref="Activity"/>
        /// </summary>
        public void Reset()
        {
            // Only a Closed activity is reset. In any other status, it and its children are left
            // as they are.
            if (this.Status == ActivityExecutionStatus.Closed)
            {
                this.Status = ActivityExecutionStatus.Initialized;
                // The next Execute starts again from the first child.
                this.currentChildIndex = 0;

                foreach (Activity activity in this.Activities)
                {
                    activity.Reset();
                }
            }
        }

        internal virtual void SetProperties()
        {
            // The record must be in a transaction before its Properties field is written.
            IOdbClass nolicsActivity = this._activity;
            if (nolicsActivity.CurrentTransaction == null)
            {
                this._tran.Join(this._activity);
            }

            using (MemoryStream stream = new MemoryStream())
            {
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Serialize(stream, this._properties);
                // These bytes are what InitializeComponent deserializes when the activity is
                // loaded again.
                this._activity.Properties = stream.ToArray();
            }
        }

        internal PersistedActivity GetPersisted()
        {
            return this._activity;
        }

        /// <summary>
        /// Builds the child list once. Later calls return at once.
        /// </summary>
        private void InitActivities()
        {
            if (this._activities == null)
            {
                List<Activity> result = new List<Activity>();

                if (this._activity != null)
                {
                    foreach (PersistedActivity item in this._activity.Activities)
                    {
                        // Each child is loaded with this activity's transaction, which may still
                        // be null at this point.
                        Activity activity = Load(item, this._tran);
                        // Sets the field, not Parent, so the stored parent link is not rewritten
                        // and no Parent override check runs.
                        activity._parent = this;
                        result.Add(activity);
                    }

                    // Restores the order AddActivity gave through Ordinal, whatever order the
                    // record returns.
                    result.Sort((act1, act2) => act1._activity.Ordinal.CompareTo(act2._activity.Ordinal));
                }

                this._activities = result;
            }
        }

        /// <summary>
        /// Executes the current <see cref="Activity"/> in the context 
        /// of a <see cref="WorkflowRuntime"/> instance.
        /// </summary>
        /// <param name="runtime">
        /// a <see cref="WorkflowRuntime"/> instance
        /// </param>
        /// <returns>a <see cref="ActivityExecutionStatus"/></returns>
        public virtual ActivityExecutionStatus Execute(WorkflowRuntime runtime)
        {
            // There are two ways in. One is a fresh Initialized activity. The other is one whose
            // status is Executing but which is not running in this object, as after a restore or
            // after ExecuteNext. A Closed activity only returns its status.
            if (this.Status == ActivityExecutionStatus.Initialized // Executing a new Activity
                || (this.Status == ActivityExecutionStatus.Executing && !this._executing)) // Executing a restored Activity
            {
                this._executing = true;
                this._runtime = runtime;

                // Raises ExecutionStatusChanged only when entering from Initialized, since the
                // setter ignores an unchanged value.
                this.Status = ActivityExecutionStatus.Executing;

                if (this.currentChildIndex < this.Activities.Count)
                {
                    Activity child = this.Activities[this.currentChildIndex];
                    // A Closed child is stepped over. An EventActivity child is never run in
                    // sequence; it runs only when an external event executes it.
                    if (child.Status == ActivityExecutionStatus.Closed || child is EventActivity)
                    {
                        this.ExecuteNext(runtime);
                    }
                    else
                    {
                        child.Execute(runtime);
                    }
                }
                else if (!this.ContainsEvents())
                {
                    this.Status = ActivityExecutionStatus.Closed;
                    if (this.Parent != null)
                    {
                        // Closing hands control back to the parent, which moves to its next child.
                        // That is how a sequence continues up the tree.
                        this.Parent.ExecuteNext(runtime);
                    }
                }

                // Cleared after the nested calls return, so a later Execute on a still Executing
                // activity resumes it.
                this._executing = false;
            }

            return this.Status;
        }

        /// <summary>
        /// Executes the next <see cref="Activity"/> in the 
        /// <see cref="Activity.Activities"/> collection.
        /// </summary>
        /// <param name="runtime">the <see cref="WorkflowRuntime"/></param>
        public virtual void ExecuteNext(WorkflowRuntime runtime)
        {
            // Calls on an activity that is not Executing are ignored.
            if (this.Status == ActivityExecutionStatus.Executing)
            {
                this.currentChildIndex++;
                // Cleared so the recursive Execute passes the resume condition (Executing and not
                // running).
                this._executing = false;
                this.Execute(runtime);
            }
        }

        private void OnExecutionStatusChanged(ExecutionChangedEventArgs e)
        {
            // The event is null when there are no subscribers.
            if (this.ExecutionStatusChanged != null)
            {
                this.ExecutionStatusChanged(this, e);
            }
        }

        /// <summary>
        /// Sets the poperties of the <see cref="Activity"/>
        /// </summary>
        public void PersistProperties()
        {
            // Children are persisted before this activity, and are loaded from storage first if
            // needed.
            this.InitActivities();

            if (this._activities != null)
            {
                foreach (Activity act in this._activities)
                {
                    act.PersistProperties();
                }
            }

            this.SetProperties();
        }

        /// <summary>
        /// Sets activity properties and commits the <see cref="Transaction"/>.
        /// </summary>
        public void Save()
        {
            // Writes only this activity's bag; children need PersistProperties. Commit also
            // commits anything else enlisted in the shared transaction, and _tran must be set.
            this.SetProperties();
            this._tran.Commit();
        }

        /// <summary>
        /// Finds the first child <see cref="Activity"/> instance in the current instance wich
        /// is with the same name as the argument <paramref name="name"/>.
        /// </summary>
        /// <param name="name">Name of the activity to find</param>
        /// <returns><see cref="Activity"/> instance with the same name; null if not found</returns>
        public Activity Find(string name)
        {
            return Find(this, name);
        }

        /// <summary>
        /// Finds the first child <see cref="Activity"/> instance in <paramref name="activity"/>'s tree wich
        /// is with the same name as the argument <paramref name="name"/>.
        /// </summary>
        /// <param name="activity"><see cref="Activity"/> instance to search in</param>
        /// <param name="name">Name of the activity to find</param>
        /// <returns><see cref="Activity"/> instance with the same name; null if not found</returns>
        public static Activity Find(Activity activity, string name)
        {
            if (activity == null)
                throw new ArgumentNullException("activity");

            if (name == null)
                throw new ArgumentNullException("name");

            // One static lock serializes all tree searches. The lock is reentrant, so the
            // recursive calls on the same thread do not block.
            lock (syncRoot)
            {
                Activity result = null;
                // Comparison is case-sensitive and ordinal. The node is checked before its
                // children, so the first match in pre-order wins.
                if (name.Equals(activity.Name))
                    result = activity;
                else
                {
                    foreach (Activity child in activity.Activities)
                    {
                        result = Activity.Find(child, name);
                        if (result != null)
                            break;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Finds all <see cref="Activity"/> instances in <paramref name="activity"/>'s tree wich
        /// are with the same name as the argument <paramref name="name"/>.
        /// </summary>
        /// <param name="activity"><see cref="Activity"/> instance to search in</param>
        /// <param name="name">Name of the activities to find</param>
        /// <returns>list of <see cref="Activity"/> instances with the same name</returns>
        public static List<Activity> FindAll(Activity activity, string name)
        {
            if (activity == null)
                throw new ArgumentNullException("activity");

            if (name == null)
                throw new ArgumentNullException("name");

            // The result includes the start activity itself when its name matches, in pre-order.
            lock (syncRoot)
            {
                List<Activity> result = new List<Activity>();
                FindAll(activity, name, result);
                return result;
            }
        }

        /// <summary>
        /// Looks only at direct children, not deeper descendants.
        /// </summary>
        private bool ContainsEvents()
        {
            foreach (Activity act in this.Activities)
            {
                if (act is EventActivity)
                {
                    return true;
                }
            }
            return false;
        }

        private static void FindAll(Activity activity, string name, List<Activity> list)
        {
            if (name.Equals(activity.Name))
            {
                list.Add(activity);
            }
            // Descending loads each child list from storage as needed.
            foreach (Activity child in activity.Activities)
            {
                FindAll(child, name, list);
            }
        }

        private static Activity Find(Activity activity, Guid id)
        {
            if (activity == null)
                throw new ArgumentNullException("activity");

            // Guid.Empty is rejected as if missing.
            if (id == Guid.Empty)
                throw new ArgumentNullException("id");

            lock (syncRoot)
            {
                Activity result = null;
                if (id.Equals(activity._activity.ID))
                    result = activity;
                else
                {
                    foreach (Activity child in activity.Activities)
                    {
                        result = Activity.Find(child, id);
                        if (result != null)
                            break;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Creates a persisted <see cref="Activity"/> instance from a pesisted
        /// <see cref="PersistedActivity"/> instance.
        /// </summary>
        /// <param name="activity"><see cref="PersistedActivity"/> instance</param>
        /// <param name="tran"><see cref="Transaction"/> object</param>
        /// <returns>
        /// <see cref="Activity"/> persisted instance
        /// </returns>
        internal static Activity Load(PersistedActivity activity, Transaction tran)
        {
            if (activity == null)
                throw new ArgumentNullException("activity");

            // activity.Type holds the assembly-qualified name written by CreatePersisted.
            Type type = TypeResolutionService.ResolveType(activity.Type);
            return Load(type, activity, tran);
        }

        /// <summary>
        /// Creates a <see cref="Activity"/> instance from a pesisted
        /// <see cref="PersistedActivity"/> instance.
        /// </summary>
        /// <param name="activity"><see cref="PersistedActivity"/> instance</param>
        /// <returns><see cref="Activity"/> instance</returns>
        internal static Activity Load(PersistedActivity activity)
        {
            if (activity == null)
                throw new ArgumentNullException("activity");

            Type type = TypeResolutionService.ResolveType(activity.Type);
            // Uses the transaction the record is already enlisted in.
            return Load(type, activity, ((IOdbClass)activity).CurrentTransaction);
        }

        /// <summary>
        /// Loads an instance of a <see cref="Activity"/>-derived type.
        /// </summary>
        /// <typeparam name="T"><see cref="Activity"/>-derived type</typeparam>
        /// <param name="tran"><see cref="Transaction"/> object</param>
        /// <returns>
        /// <see cref="Activity"/> instance
        /// </returns>
        public static T Load<T>(Transaction tran) where T : Activity
        {
            if (tran == null)
                throw new ArgumentNullException("tran");

            // With no record, Load creates a new one in tran.
            return (T)Load(typeof(T), null, tran);
        }
        internal static Activity Load(Type type, PersistedActivity activity, Transaction tran)
        {
            return Load(type, activity, tran, null);
        }
        internal static Activity Load(Type type, PersistedActivity activity, Transaction tran,  Dictionary<string, object> namedArgumentValues)
        {
            // The whole construction runs under the shared lock.
            lock (syncRoot)
            {
                if (activity == null)
                {
                    // A new record is created only when none is given. CreatePersisted then needs
                    // a non-null type and tran.
                    activity = CreatePersisted(type, tran);
                }

                // The type needs a public parameterless constructor, or Activator throws.
                Activity result = (Activity)Activator.CreateInstance(type);
                if (tran != null)
                {
                    // Assigns the field directly, so the Transaction setter does not run. No
                    // children are loaded yet anyway.
                    result._tran = tran;
                }

                if (activity != null)
                {
                    result._activity = activity;
                }

                if (namedArgumentValues != null)
                {
                    // Only public properties are considered.
                    PropertyInfo[] properties = type.GetProperties();

                    foreach (PropertyInfo property in properties)
                    {
                        if (property.CanWrite)
                        {
                            object propValue;
                            // Names match case-sensitively. Missing keys and null values leave the
                            // property untouched.
                            namedArgumentValues.TryGetValue(property.Name, out propValue);
                            if (propValue != null)
                            {
                                property.SetValue(result, propValue, null);
                            }
                        }
                    }
                }

                // Runs last, after the setters above, so the record and transaction are in place.
                // For a record with a stored bag it replaces _properties, so bag-backed values set
                // above give way to the stored ones.
                result.InitializeComponent();

                return result;
            }
        }

        private static PersistedActivity CreatePersisted(Type type, Transaction tran)
        {
            if (type == null)
                throw new ArgumentNullException("type");

            if (tran == null)
                throw new ArgumentNullException("tran");

            PersistedActivity result = WorkflowManager.Default.Provider.CreateActivity(tran);
            // Full type name, a comma and a space, then the assembly's full display name. Load
            // resolves this form back to a type, and the provider's GetActivities queries by it.
            result.Type = type.FullName + ", " + type.Assembly.FullName;

            return result;
        }

        /// <summary>
        /// Gets the root <see cref="Activity"/> for the current <see cref="Activity"/>
        /// </summary>
        public Activity GetRoot()
        {
            return GetRoot(this);
        }

        /// <summary>
        /// Gets the root <see cref="Activity"/> for the specified <see cref="Activity"/>
        /// </summary>
        /// <param name="activity"><see cref="Activity"/> instance</param>
        /// <returns><see cref="Activity"/> instance</returns>
        public static Activity GetRoot(Activity activity)
        {
            if (activity == null)
                throw new ArgumentNullException("activity");

            lock (syncRoot)
            {
                while (true)
                {
                    // Walks up through the virtual Parent getter until an activity has no parent.
                    if (activity.Parent == null)
                        return activity;

                    activity = activity.Parent;
                }
            }
        }

        /// <summary>
        /// Gets the nearest ancestor of the specified <see cref="Activity"/> that is of type <typeparamref name="T"/>
        /// </summary>
        /// <param name="activity"><see cref="Activity"/> instance</param>
        /// <typeparam name="T">type of <see cref="Activity"/></typeparam>
        /// <returns><see cref="Activity"/> instance; null if not found</returns>
        public static T GetHost<T>(Activity activity) where T : Activity
        {
            // Returns null when no ancestor matches.
            return (T)GetHost(activity, typeof(T));
        }

        private static Activity GetHost(Activity activity, Type type)
        {
            if (activity == null)
                throw new ArgumentNullException("activity");

            if (type == null)
                throw new ArgumentNullException("type");

            lock (syncRoot)
            {
                // Starts at the parent, so the activity itself is never returned even if it is of
                // the type. Derived types match through IsAssignableFrom.
                Activity parent = activity.Parent;

                while (parent != null)
                {
                    if (type.IsAssignableFrom(parent.GetType()))
                        break;

                    parent = parent.Parent;
                }

                return parent;
            }
        }
        /// <summary>
        /// Shared by the static Find, FindAll, Load, GetRoot and GetHost helpers across all trees.
        /// </summary>
        private static object syncRoot = new object();
    }
}
