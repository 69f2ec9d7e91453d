using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlTypes;
using Nolics.ORMapper.Base;
using Nolics.ORMapper.Base.Designer;


namespace Telerik.Workflow
{
	/// <summary>
	/// This class represents the object resident in the database.
	/// </summary>
	[NObjectAttribute(TableName="sf_Activity")]
	[DataSource]
	public class PersistedActivity: Nolics.ORMapper.Base.IOdbClass, Nolics.ORMapper.Base.IOdbView, System.ComponentModel.INotifyPropertyChanged {
		OdbDataProvider nn_provider;
		ObDataCache nn_cache;
		Transaction nn_transaction;
		OdbObjectStates nn_state;
		/// <summary>
		/// Key for a single activity, holding only the ID value. Equality and hashing use that Guid
		/// alone.
		/// </summary>
		public class PrimaryKey : ObKey	{
			System.Guid f__ID;
			public PrimaryKey(OdbDataProvider _provider, System.Guid p__ID): base (_provider) {
				f__ID = p__ID;
			}
			public PrimaryKey(ObKey key): base (key) {
				object[] keys = key.Keys();
				f__ID = (System.Guid)keys[0];
			}
			public PrimaryKey(OdbDataProvider _provider, System.DBNull _null): base (_provider, _null) {
			}
			protected override bool KeysEqual(ObKey key) {
				return f__ID == ((PersistedActivity.PrimaryKey)key).f__ID;
			}
			protected override int KeysHash() {
				return f__ID.GetHashCode();
			}
			public override object[] Keys() {
				return new object[] {
					f__ID};
			}
		}
		/// <summary>
		/// Key for the Parent_ID foreign key. It holds the parent's Guid, so children can be
		/// matched against the parent's primary key values.
		/// </summary>
		public class FK__Parent : ObKey {
			System.Guid f__Parent_ID;
			public FK__Parent(OdbDataProvider _provider, System.Guid p__Parent_ID): base (_provider) {
				f__Parent_ID = p__Parent_ID;
			}
			public FK__Parent(ObKey key): base (key) {
				object[] keys = key.Keys();
				f__Parent_ID = (System.Guid)keys[0];
			}
			public FK__Parent(OdbDataProvider _provider, System.DBNull _null): base (_provider, _null) {
			}
			protected override bool KeysEqual(ObKey key) {
				return f__Parent_ID == ((PersistedActivity.FK__Parent)key).f__Parent_ID;
			}
			protected override int KeysHash() {
				return f__Parent_ID.GetHashCode();
			}
			public override object[] Keys() {
				return new object[] {
					f__Parent_ID};
			}
		}
		public class Relation__Activities : Relation<PersistedActivity> {
			public Relation__Activities(IOdbClass parent, string linkProperty, bool fLoaded): base (parent, linkProperty, fLoaded) {
			}
		}
		/// <summary>
		/// Database identifier
		/// </summary>
		[NControlPropertyAttribute(NControlPropertyTypes.PrimaryKey), GuidValueAttribute(AutoGenGUID=true)]
		virtual public System.Guid ID {
			get {
				return _fld__ID;
			}
			set {
				// CheckCPAssign applies the mapper's check for primary key properties before the
				// ID is changed.
				OdbClassHelper.CheckCPAssign(this, "ID", _fld__ID, value);
				_fld__ID = value;
				FirePropertyChanged("ID");
			}
		}
		System.Guid _fld__ID;
		System.Guid _org__ID;
		/// <summary>
		/// Foreign key property resolving into a value type
		/// </summary>
		[GuidValueAttribute]
		virtual public System.Guid Parent_ID {
			get {
				return _fld__Parent_ID;
			}
			set {
				OdbClassHelper.CheckAssign(this, "Parent_ID", _fld__Parent_ID, value);
				_fld__Parent_ID = value;
				FirePropertyChanged("Parent_ID");
				// Changing the ID drops the cached Parent object, so the next read of Parent loads
				// the new parent rather than returning the old one.
				_fld__Parent.Unresolve();
				OdbClassHelper.UpdateFK(this, typeof(FK__Parent));
			}
		}
		System.Guid _fld__Parent_ID;
		System.Guid _org__Parent_ID;
		/// <summary>
		/// Manages the object referenced by foreign key Parent_ID
		/// </summary>
		[LinkToAttribute(LinkFields="Parent_ID", Indexed=true, Constraint=ConstraintModes.Ignore)]
		virtual public PersistedActivity Parent {
			get {
				// An empty Guid means there is no parent, so the link resolves to null instead of
				// querying for an ID of all zeros.
				if(_fld__Parent_ID == new System.Guid()) {
					_fld__Parent.ResolveNull();
				} else {
					_fld__Parent.Resolve(new PrimaryKey(nn_provider, _fld__Parent_ID), this);
				}
				return _fld__Parent.Value;
			}
			set {
				OdbClassHelper.CheckLinkAssign(this, "Parent", _fld__Parent, value);
				// Setting Parent to null stores an empty Guid, which the getter and the foreign
				// key methods treat as no parent.
				if(value == null) {
					Parent_ID = new System.Guid();
				} else {
					object[] keys = ((Nolics.ORMapper.Base.IOdbClass)value).GetPrimaryKey().Keys();
					Parent_ID =  (System.Guid)keys[0];
				}
			}
		}
		LinkToValue<PersistedActivity> _fld__Parent;
		/// <summary>
		/// Container for parent object of relation Activities
		/// </summary>
		[RelationToAttribute(Transient=true, ChildLinkProperty="Parent")]
		virtual public Relation__Activities Activities {
			get {
				if(_fld__Activities == null) {
					_fld__Activities = new Relation__Activities(this, "Parent", false);
				}
				// Each read refreshes the child list against this activity's current key;
				// Activities_static returns the same container without refreshing it.
				_fld__Activities.DoAutoRefresh(new FK__Parent(((Nolics.ORMapper.Base.IOdbClass)this).GetPrimaryKey()));
				return _fld__Activities;
			}
		}
		/// <summary>
		/// Container for parent object of relation Activities
		/// </summary>
		virtual public Relation__Activities Activities_static {
			get {
				if(_fld__Activities == null) {
					_fld__Activities = new Relation__Activities(this, "Parent", false);
				}
				return _fld__Activities;
			}
		}
		Relation__Activities _fld__Activities;
		/// <summary>
		/// Gets or sets the activity's name
		/// </summary>
		[StringValueAttribute(Length=50)]
		virtual public string Name {
			get {
				return _fld__Name;
			}
			set {
				OdbClassHelper.CheckAssign(this, "Name", _fld__Name, value);
				_fld__Name = value;
				FirePropertyChanged("Name");
			}
		}
		string _fld__Name;
		string _org__Name;
		/// <summary>
		/// Gets or sets the activity's type
		/// </summary>
		[IndexAttribute("Activity_Type_idx"), StringValueAttribute(Length=250)]
		virtual public string Type {
			get {
				return _fld__Type;
			}
			set {
				OdbClassHelper.CheckAssign(this, "Type", _fld__Type, value);
				_fld__Type = value;
				FirePropertyChanged("Type");
			}
		}
		string _fld__Type;
		string _org__Type;
		/// <summary>
		/// Gets or sets the activity's serialized properties
		/// </summary>
		[BinaryValueAttribute]
		virtual public byte[] Properties {
			get {
				return _fld__Properties;
			}
			set {
				OdbClassHelper.CheckAssign(this, "Properties", _fld__Properties, value);
				_fld__Properties = value;
				FirePropertyChanged("Properties");
			}
		}
		byte[] _fld__Properties;
		byte[] _org__Properties;
		/// <summary>
		/// Gets or sets the activity's execution status
		/// </summary>
		public ActivityExecutionStatus Status {
			get {
				return StatusImpl;
			}
			set {
				// An object that is already stored but is in no transaction gets its own short
				// transaction, so a status change is saved at once. New objects, or objects
				// already in a transaction, only change the value in memory.
				if (((Nolics.ORMapper.Base.IOdbClass)this).CurrentTransaction == null && nn_state != Nolics.ORMapper.Base.OdbObjectStates.Nony)
				{
					Transaction t = new Transaction();
					t.Join(this);
					StatusImpl = value;
					t.Commit();
				}
				else
					StatusImpl = value;
			}
		}
		[EnumValueAttribute(FieldName="Status")]
		ActivityExecutionStatus StatusImpl {
			get {
				return _fld__StatusImpl;
			}
			set {
				OdbClassHelper.CheckAssign(this, "StatusImpl", _fld__StatusImpl, value);
				_fld__StatusImpl = value;
				FirePropertyChanged("StatusImpl");
			}
		}
		ActivityExecutionStatus _fld__StatusImpl;
		ActivityExecutionStatus _org__StatusImpl;
		/// <summary>
		/// Gets or sets the activity's siblings number
		/// </summary>
		[ShortValueAttribute]
		virtual public short Ordinal {
			get {
				return _fld__Ordinal;
			}
			set {
				OdbClassHelper.CheckAssign(this, "Ordinal", _fld__Ordinal, value);
				_fld__Ordinal = value;
				FirePropertyChanged("Ordinal");
			}
		}
		short _fld__Ordinal;
		short _org__Ordinal;
		/// <summary>
		/// Constructor. It can be used to create new object and supply all the required parameters.
		/// </summary>
		public PersistedActivity() {
			OdbClassHelper.ContructClass(this);
		}
		OdbDataProvider Nolics.ORMapper.Base.IOdbView.Provider {
			get {
				return nn_provider;
			}
		}
		ObDataCache Nolics.ORMapper.Base.IOdbView.Cache {
			get {
				return nn_cache;
			}
		}
		OdbObjectStates Nolics.ORMapper.Base.IOdbClass.CurrentState {
			get {
				return nn_state;
			}
		}
		Transaction Nolics.ORMapper.Base.IOdbClass.CurrentTransaction {
			get {
				return nn_transaction;
			}
		}
		public event PropertyChangedEventHandler PropertyChanged;
		public virtual void FirePropertyChanged(string propertyName) {
			OdbClassHelper.PropertyChanged(PropertyChanged, this, propertyName);
		}
		ObKey Nolics.ORMapper.Base.IOdbClass.GetPrimaryKey() {
			if(_fld__ID == new System.Guid())
				return new PrimaryKey(nn_provider, DBNull.Value);
			else
				return new PrimaryKey(nn_provider, _fld__ID);
		}
		Nolics.ORMapper.Base.IOdbView Nolics.ORMapper.Base.IOdbView.LoadDSData(Nolics.ORMapper.Base.OdbSerializationLoad serInfo) {
			OdbClassHelper.BeginLoadClass(this, serInfo);
			nn_LoadDSData(serInfo);
			return OdbClassHelper.EndLoadClass(this, serInfo, ref nn_state, ref nn_transaction, ref nn_provider, ref nn_cache);
		}
		protected virtual void nn_LoadDSData(Nolics.ORMapper.Base.OdbSerializationLoad serInfo) {
			_fld__ID = (System.Guid)GuidValueAttribute.ValueFromDS(serInfo.GetValue("ID", false));
			_org__ID = (System.Guid)GuidValueAttribute.ValueFromDS(serInfo.GetValue("ID", true));
			_fld__Parent_ID = (System.Guid)GuidValueAttribute.ValueFromDS(serInfo.GetValue("Parent_ID", false));
			_org__Parent_ID = (System.Guid)GuidValueAttribute.ValueFromDS(serInfo.GetValue("Parent_ID", true));
			_fld__Parent.Unresolve();
			_fld__Activities = new Relation__Activities(this, "Parent", false);
			_fld__Name = (string)serInfo.GetValue("Name", false);
			_org__Name = (string)serInfo.GetValue("Name", true);
			_fld__Type = (string)serInfo.GetValue("Type", false);
			_org__Type = (string)serInfo.GetValue("Type", true);
			_fld__Properties = (byte[])serInfo.GetValue("Properties", false);
			_org__Properties = (byte[])serInfo.GetValue("Properties", true);
			// Status is read through a byte cast, so stored values must fit in a byte for the enum
			// conversion to hold.
			_fld__StatusImpl = (ActivityExecutionStatus)(byte)EnumValueAttribute.ValueFromDS(serInfo.GetValue("Status", false));
			_org__StatusImpl = (ActivityExecutionStatus)(byte)EnumValueAttribute.ValueFromDS(serInfo.GetValue("Status", true));
			_fld__Ordinal = (short)ShortValueAttribute.ValueFromDS(serInfo.GetValue("Ordinal", false));
			_org__Ordinal = (short)ShortValueAttribute.ValueFromDS(serInfo.GetValue("Ordinal", true));
		}
		void Nolics.ORMapper.Base.IOdbView.LoadedDSData(Nolics.ORMapper.Base.GroupLoader loader) {
			nn_LoadedDSData(loader);
		}
		protected virtual void nn_LoadedDSData(Nolics.ORMapper.Base.GroupLoader loader) {
			if (LinkToAttribute.LoadedInGroup(loader, null))
			{
				LinkToAttribute.PreloadLink(Parent);
			}
			Activities_static.LoadRelation2(loader, new FK__Parent(((Nolics.ORMapper.Base.IOdbClass)this).GetPrimaryKey()), null);
		}
		void Nolics.ORMapper.Base.IOdbView.SaveDSData(Nolics.ORMapper.Base.OdbSerializationSave serInfo) {
			OdbClassHelper.SaveClass(this, serInfo);
			nn_SaveDSData(serInfo);
		}
		protected virtual void nn_SaveDSData(Nolics.ORMapper.Base.OdbSerializationSave serInfo) {
			serInfo.SetValue("ID", this, GuidValueAttribute.ValueToDS(_fld__ID), GuidValueAttribute.ValueToDS(_org__ID), typeof(System.Guid));
			serInfo.SetValue("Parent_ID", this, GuidValueAttribute.ValueToDS(_fld__Parent_ID), GuidValueAttribute.ValueToDS(_org__Parent_ID), typeof(System.Guid));
			serInfo.SetValue("Name", this, _fld__Name, _org__Name, typeof(string));
			serInfo.SetValue("Type", this, _fld__Type, _org__Type, typeof(string));
			serInfo.SetValue("Properties", this, _fld__Properties, _org__Properties, typeof(byte[]));
			// Status is written as an int.
			serInfo.SetValue("Status", this, (int)_fld__StatusImpl, (int)_org__StatusImpl, typeof(int));
			serInfo.SetValue("Ordinal", this, ShortValueAttribute.ValueToDS(_fld__Ordinal), ShortValueAttribute.ValueToDS(_org__Ordinal), typeof(short));
		}
		public virtual void Create(Transaction tran, OdbDataProvider provider, ObDataCache cache) {
			// An empty ID is replaced with a new Guid before creation, and nn_committed then
			// records it as the original value so undo keeps it.
			if(_fld__ID == new System.Guid()) {
				_fld__ID = System.Guid.NewGuid();
			}
			nn_committed();
			OdbClassHelper.CreateClass(this, tran, provider, cache, ref nn_state, ref nn_provider, ref nn_cache);
		}
		void Nolics.ORMapper.Base.IOdbClass.Undelete() {
			OdbClassHelper.UndeleteClass(this, ref nn_state);
		}
		void Nolics.ORMapper.Base.IOdbView.Attach(OdbDataProvider provider, ObDataCache cache) {
			OdbClassHelper.AttachProvider(this, provider, cache, ref nn_state, ref nn_provider, ref nn_cache);
		}
		/// <summary>
		/// Only objects that was previously created can be deleted.
		/// As soon as you commit your changes to the database this object's state changes to ObjectState.Nony.
		/// This means you can't delete it anymore.
		/// </summary>
		public virtual void Delete() {
			nn_DeleteObject();
			OdbClassHelper.DeleteClass(this, ref nn_state);
		}
		/// <summary>
		/// The method is called before deleting the object as part of the initial verification process for delete operation. Override this method to prohibit the current delete operation.
		/// </summary>
		protected virtual void nn_DeleteObject() {
			// The child relation is checked before the object is marked deleted; the mapper
			// decides through CheckDelete whether existing child activities block the delete.
			Activities.CheckDelete(new FK__Parent(((Nolics.ORMapper.Base.IOdbClass)this).GetPrimaryKey()), "Parent");
		}
		void Nolics.ORMapper.Base.IOdbClass.BeginCommit() {
			OdbClassHelper.VerifyClass(this);
			nn_verifyData();
		}
		/// <summary>
		/// This method is called when a provider attempts to persist the object's data.
		/// Override this method to verify if the data is valid and throw exception otherwise.
		/// This way you can prohibit the current data modification operation.
		/// You can also use this method to enforce dependencies with other objects.
		/// This method is called prior to database transaction taking place.
		/// </summary>
		/// <exception cref="Nolics.ORMapper.Base.NObjectException">Throw this exception if any object data constraints fail.</exception>
		protected virtual void nn_verifyData() {
			// Lengths are checked before commit to match the column sizes in the attributes: 50
			// characters for Name and 250 for Type. Null values are accepted.
			if (Name != null && Name.Length > 50)
			{
				throw new LengthException("Name", 50);
			}
			if (Type != null && Type.Length > 250)
			{
				throw new LengthException("Type", 250);
			}
		}
		void Nolics.ORMapper.Base.IOdbClass.Join(Transaction tran) {
			OdbClassHelper.JoinTransaction(this, tran, ref nn_transaction, ref nn_state);
		}
		void Nolics.ORMapper.Base.IOdbClass.Leave(Transaction tran, bool undo) {
			OdbClassHelper.LeaveTransaction(this, tran, undo, ref nn_transaction, ref nn_state);
			// On rollback the fields return to their last committed values; on commit the current
			// values become the new baseline for a later undo.
			if(undo) {
				nn_undo();
			} else {
				nn_committed();
			}
		}
		/// <summary>
		/// This method is called whenever transaction is rolled back.
		/// </summary>
		protected virtual void nn_undo() {
			_fld__ID = _org__ID;
			_fld__Parent_ID = _org__Parent_ID;
			// The parent link cache is cleared because Parent_ID may have changed back to a
			// different value.
			_fld__Parent.Unresolve();
			_fld__Name = _org__Name;
			_fld__Type = _org__Type;
			_fld__Properties = _org__Properties;
			_fld__StatusImpl = _org__StatusImpl;
			_fld__Ordinal = _org__Ordinal;
		}
		/// <summary>
		/// Call this method to get the committed object's state as it is in the database
		/// </summary>
		protected virtual void nn_committed() {
			_org__ID = _fld__ID;
			_org__Parent_ID = _fld__Parent_ID;
			_org__Name = _fld__Name;
			_org__Type = _fld__Type;
			_org__Properties = _fld__Properties;
			_org__StatusImpl = _fld__StatusImpl;
			_org__Ordinal = _fld__Ordinal;
		}
		ObKey Nolics.ORMapper.Base.IOdbClass.GetForeignKey(int index) {
			return nn_GetForeignKey(index);
		}
		ObKey Nolics.ORMapper.Base.IOdbClass.GetForeignKey(Type keyType) {
			return nn_GetForeignKey(keyType);
		}
		protected virtual ObKey nn_GetForeignKey(int index) {
			// Index 0 is the only foreign key, the Parent link. Other indexes return null.
			if (index == 0)
			{
				if(_fld__Parent_ID == new System.Guid())
					return new FK__Parent(nn_provider, DBNull.Value);
				else
					return new FK__Parent(nn_provider, _fld__Parent_ID);
			}
			return null;
		}
		protected virtual ObKey nn_GetForeignKey(Type keyType) {
			if (keyType == typeof(FK__Parent))
			{
				if(_fld__Parent_ID == new System.Guid())
					return new FK__Parent(nn_provider, DBNull.Value);
				else
					return new FK__Parent(nn_provider, _fld__Parent_ID);
			}
			return null;
		}
	}
}
