namespace ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models
{

    /// <summary>
    /// There are no comments for LocalizationSingle in the schema.
    /// </summary>
    [Microsoft.OData.Client.OriginalNameAttribute("LocalizationSingle")]
    public class LocalizationSingle : Microsoft.OData.Client.DataServiceQuerySingle<Localization>
    {
        /// <summary>
        /// Initialize a new LocalizationSingle object.
        /// </summary>
        public LocalizationSingle(Microsoft.OData.Client.DataServiceContext context, string path)
            : base(context, path)
        {
        }
        /// <summary>
        /// Initialize a new LocalizationSingle object.
        /// </summary>
        public LocalizationSingle(Microsoft.OData.Client.DataServiceContext context, string path, bool isComposable)
            : base(context, path, isComposable)
        {
        }
        /// <summary>
        /// Initialize a new LocalizationSingle object.
        /// </summary>
        public LocalizationSingle(Microsoft.OData.Client.DataServiceQuerySingle<Localization> query)
            : base(query)
        {
        }
    }

    /// <summary>
    /// There are no comments for Localization in the schema.
    /// </summary>
    /// <KeyProperties>
    /// Id
    /// </KeyProperties>
    [Microsoft.OData.Client.KeyAttribute("Id")]
    [Microsoft.OData.Client.OriginalNameAttribute("Localization")]
    public class Localization : Microsoft.OData.Client.BaseEntityType, System.ComponentModel.INotifyPropertyChanged
    {
        #region Factory Method
        /// <summary>
        /// Create a new Localization object.
        /// </summary>
        /// <param name="id">Initial value of {@link Id}.</param>
        /// <param name="isDeleted">Initial value of {@link IsDeleted}.</param>
        public static Localization CreateLocalization(long ID, bool isDeleted)
        {
            // Only the key and the non-nullable value properties are taken here. Key, Value,
            // Culture, Description, the dates, the creator and modifier ids and Guid all stay null
            // until they are set.
            Localization localization = new Localization();
            // Each assignment runs the property setter. The object is brand new with no
            // subscribers, though, so no PropertyChanged event is raised during construction.
            localization.Id = ID;
            localization.IsDeleted = isDeleted;
            return localization;
        }
        #endregion
        #region Properties
        /// <summary>
        /// There are no comments for Property Key in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("Key")]
        public string Key
        {
            get
            {
                return this._Key;
            }
            set
            {
                // The field is assigned before the event is raised, so handlers that read Key
                // already see the new value. No equality check is made, which means assigning the
                // same value again still raises the event.
                this._Key = value;
                this.OnPropertyChanged("Key");
            }
        }
        private string _Key;
    
        /// <summary>
        /// There are no comments for Property Value in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("Value")]
        public string Value
        {
            get
            {
                return this._Value;
            }
            set
            {
                // Value is stored as given, with no check against Culture or Key. Null is allowed.
                this._Value = value;
                this.OnPropertyChanged("Value");
            }
        }
        private string _Value;
    
        /// <summary>
        /// There are no comments for Property Culture in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("Culture")]
        public string Culture
        {
            get
            {
                return this._Culture;
            }
            set
            {
                // Culture is a free string and is not validated as a culture name here.
                this._Culture = value;
                this.OnPropertyChanged("Culture");
            }
        }
        private string _Culture;
    
        /// <summary>
        /// There are no comments for Property Description in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("Description")]
        public string Description
        {
            get
            {
                return this._Description;
            }
            set
            {
                this._Description = value;
                this.OnPropertyChanged("Description");
            }
        }
        private string _Description;
    
        /// <summary>
        /// There are no comments for Property Id in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("Id")]
        public long Id
        {
            get
            {
                return this._Id;
            }
            set
            {
                // Id is the key named in KeyAttribute, so the client identifies this entity by it.
                // Changing it raises the event like any other property.
                this._Id = value;
                this.OnPropertyChanged("Id");
            }
        }
        private long _Id;
    
        /// <summary>
        /// There are no comments for Property ModifiedDate in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("ModifiedDate")]
        public System.Nullable<System.DateTimeOffset> ModifiedDate
        {
            get
            {
                return this._ModifiedDate;
            }
            set
            {
                // A null value means no modification date has been set on the client.
                // DateTimeOffset keeps the offset together with the time.
                this._ModifiedDate = value;
                this.OnPropertyChanged("ModifiedDate");
            }
        }
        private System.Nullable<System.DateTimeOffset> _ModifiedDate;
    
        /// <summary>
        /// There are no comments for Property ModifiedById in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("ModifiedById")]
        public System.Nullable<long> ModifiedById
        {
            get
            {
                return this._ModifiedById;
            }
            set
            {
                // A null value means no modifier id is held. Zero is a distinct stored value, not
                // the same as null.
                this._ModifiedById = value;
                this.OnPropertyChanged("ModifiedById");
            }
        }
        private System.Nullable<long> _ModifiedById;
    
        /// <summary>
        /// There are no comments for Property CreatedDate in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("CreatedDate")]
        public System.Nullable<System.DateTimeOffset> CreatedDate
        {
            get
            {
                return this._CreatedDate;
            }
            set
            {
                this._CreatedDate = value;
                this.OnPropertyChanged("CreatedDate");
            }
        }
        private System.Nullable<System.DateTimeOffset> _CreatedDate;
    
        /// <summary>
        /// There are no comments for Property CreatedById in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("CreatedById")]
        public System.Nullable<long> CreatedById
        {
            get
            {
                return this._CreatedById;
            }
            set
            {
                this._CreatedById = value;
                this.OnPropertyChanged("CreatedById");
            }
        }
        private System.Nullable<long> _CreatedById;
    
        /// <summary>
        /// There are no comments for Property Guid in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("Guid")]
        public System.Nullable<System.Guid> Guid
        {
            get
            {
                return this._Guid;
            }
            set
            {
                // Guid is nullable and separate from the long key Id. It is not part of the entity
                // key.
                this._Guid = value;
                this.OnPropertyChanged("Guid");
            }
        }
        private System.Nullable<System.Guid> _Guid;
    
        /// <summary>
        /// There are no comments for Property IsDeleted in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("IsDeleted")]
        public bool IsDeleted
        {
            get
            {
                return this._IsDeleted;
            }
            set
            {
                // IsDeleted is an ordinary flag. Setting it only stores the value and raises the
                // event; nothing in this class removes the entity.
                this._IsDeleted = value;
                this.OnPropertyChanged("IsDeleted");
            }
        }
        private bool _IsDeleted;
        #endregion
        #region PropertyChanged support
        /// <summary>
        /// There are no comments for global::System.ComponentModel.PropertyChangedEventHandler in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the PropertyChanged event.
        /// </summary>
        /// <param name="property">Property on which the event occurred.</param>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        protected virtual void OnPropertyChanged(string property)
        {
            // When nothing has subscribed, the event field is null. A set on an unobserved entity
            // then only stores the value, and no event arguments are allocated.
            if ((this.PropertyChanged != null))
            {
                // Handlers receive the exact name string passed by the setter. Each setter must
                // pass its own property name spelled the same way, or bound listeners will miss
                // the change.
                this.PropertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(property));
            }
        }
        #endregion
    }

    /// <summary>
    /// There are no comments for ResourceOverrideSingle in the schema.
    /// </summary>
    [Microsoft.OData.Client.OriginalNameAttribute("ResourceOverrideSingle")]
    public class ResourceOverrideSingle : Microsoft.OData.Client.DataServiceQuerySingle<ResourceOverride>
    {
        
        /// <summary>
        /// This holds the lazily built navigation query for Resource. It stays null until the
        /// Resource property is first read on a composable query.
        /// </summary>
        private BinaryDataSingle _Resource;
        /// <summary>
        /// Initialize a new ResourceOverrideSingle object.
        /// </summary>
        public ResourceOverrideSingle(Microsoft.OData.Client.DataServiceContext context, string path)
            : base(context, path)
        {
        }
        /// <summary>
        /// Initialize a new ResourceOverrideSingle object.
        /// </summary>
        public ResourceOverrideSingle(Microsoft.OData.Client.DataServiceContext context, string path, bool isComposable)
            : base(context, path, isComposable)
        {
        }
        /// <summary>
        /// Initialize a new ResourceOverrideSingle object.
        /// </summary>
        public ResourceOverrideSingle(Microsoft.OData.Client.DataServiceQuerySingle<ResourceOverride> query)
            : base(query)
        {
        }
        #region Complex type Resource
        /// <summary>
        /// There are no comments for Property Resource in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("Resource")]
        public BinaryDataSingle Resource
        {
            get
            {
                // Navigating to Resource builds a longer path on top of this query, so it only
                // works when the query can be composed further. A query made with isComposable
                // false throws here on every read, before the cache is checked.
                if (!this.IsComposable)
                {
                    throw new global::System.NotSupportedException("The previous function is not composable.");
                }
                // The navigation query is built once and cached. Every later read returns the same
                // BinaryDataSingle, which keeps the context and path captured on the first read.
                if ((this._Resource == null))
                {
                    // The child query shares this query's Context and uses this query's path with
                    // the Resource segment added. It therefore addresses the Resource of whatever
                    // single entity this query points at.
                    this._Resource = new BinaryDataSingle(this.Context, this.GetPath("Resource"));
                }
                return this._Resource;
            }
        }
        #endregion
    }

    /// <summary>
    /// There are no comments for ResourceOverride in the schema.
    /// </summary>
    /// <KeyProperties>
    /// Id
    /// </KeyProperties>
    [Microsoft.OData.Client.KeyAttribute("Id")]
    [Microsoft.OData.Client.OriginalNameAttribute("ResourceOverride")]
    public class ResourceOverride : Microsoft.OData.Client.BaseEntityType, System.ComponentModel.INotifyPropertyChanged
    {
        #region Factory Method
        /// <summary>
        /// Create a new ResourceOverride object.
        /// </summary>
        /// <param name="enabled">Initial value of {@link Enabled}.</param>
        /// <param name="id">Initial value of {@link Id}.</param>
        /// <param name="isDeleted">Initial value of {@link IsDeleted}.</param>
        /// <param name="version">Initial value of {@link Version}.</param>
        public static ResourceOverride CreateResourceOverride(bool enabled, long ID, bool isDeleted, int version)
        {
            // Enabled, Id, IsDeleted and Version are the value-typed properties that cannot be
            // null, and all four are required here. ResourcePath, Directory, CommonName, Resource
            // and the nullable audit fields stay null.
            ResourceOverride resourceOverride = new ResourceOverride();
            resourceOverride.Enabled = enabled;
            // Setting the key through the setter raises no event yet, because no listener can be
            // attached to the new object at this point.
            resourceOverride.Id = ID;
            resourceOverride.IsDeleted = isDeleted;
            // Version is stored exactly as given. No range check is made, so zero or negative
            // values pass through unchanged.
            resourceOverride.Version = version;
            return resourceOverride;
        }
        #endregion
        #region Properties
        /// <summary>
        /// There are no comments for Property ResourcePath in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("ResourcePath")]
        public string ResourcePath
        {
            get
            {
                return this._ResourcePath;
            }
            set
            {
                this._ResourcePath = value;
                this.OnPropertyChanged("ResourcePath");
            }
        }
        private string _ResourcePath;
    
        /// <summary>
        /// There are no comments for Property Directory in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("Directory")]
        public string Directory
        {
            get
            {
                return this._Directory;
            }
            set
            {
                this._Directory = value;
                this.OnPropertyChanged("Directory");
            }
        }
        private string _Directory;
    
        /// <summary>
        /// There are no comments for Property Enabled in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("Enabled")]
        public bool Enabled
        {
            get
            {
                return this._Enabled;
            }
            set
            {
                // Enabled is a plain stored flag. Changing it raises the event and nothing more
                // happens in this class.
                this._Enabled = value;
                this.OnPropertyChanged("Enabled");
            }
        }
        private bool _Enabled;
    
        /// <summary>
        /// There are no comments for Property Id in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("Id")]
        public long Id
        {
            get
            {
                return this._Id;
            }
            set
            {
                // Id is the key declared by KeyAttribute on ResourceOverride.
                this._Id = value;
                this.OnPropertyChanged("Id");
            }
        }
        private long _Id;
    
        /// <summary>
        /// There are no comments for Property ModifiedDate in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("ModifiedDate")]
        public System.Nullable<System.DateTimeOffset> ModifiedDate
        {
            get
            {
                return this._ModifiedDate;
            }
            set
            {
                this._ModifiedDate = value;
                this.OnPropertyChanged("ModifiedDate");
            }
        }
        private System.Nullable<System.DateTimeOffset> _ModifiedDate;
    
        /// <summary>
        /// There are no comments for Property ModifiedById in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("ModifiedById")]
        public System.Nullable<long> ModifiedById
        {
            get
            {
                return this._ModifiedById;
            }
            set
            {
                this._ModifiedById = value;
                this.OnPropertyChanged("ModifiedById");
            }
        }
        private System.Nullable<long> _ModifiedById;
    
        /// <summary>
        /// There are no comments for Property CreatedDate in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("CreatedDate")]
        public System.Nullable<System.DateTimeOffset> CreatedDate
        {
            get
            {
                return this._CreatedDate;
            }
            set
            {
                this._CreatedDate = value;
                this.OnPropertyChanged("CreatedDate");
            }
        }
        private System.Nullable<System.DateTimeOffset> _CreatedDate;
    
        /// <summary>
        /// There are no comments for Property CreatedById in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("CreatedById")]
        public System.Nullable<long> CreatedById
        {
            get
            {
                return this._CreatedById;
            }
            set
            {
                this._CreatedById = value;
                this.OnPropertyChanged("CreatedById");
            }
        }
        private System.Nullable<long> _CreatedById;
    
        /// <summary>
        /// There are no comments for Property Guid in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("Guid")]
        public System.Nullable<System.Guid> Guid
        {
            get
            {
                return this._Guid;
            }
            set
            {
                this._Guid = value;
                this.OnPropertyChanged("Guid");
            }
        }
        private System.Nullable<System.Guid> _Guid;
    
        /// <summary>
        /// There are no comments for Property IsDeleted in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("IsDeleted")]
        public bool IsDeleted
        {
            get
            {
                return this._IsDeleted;
            }
            set
            {
                this._IsDeleted = value;
                this.OnPropertyChanged("IsDeleted");
            }
        }
        private bool _IsDeleted;
    
        /// <summary>
        /// There are no comments for Property CommonName in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("CommonName")]
        public string CommonName
        {
            get
            {
                return this._CommonName;
            }
            set
            {
                this._CommonName = value;
                this.OnPropertyChanged("CommonName");
            }
        }
        private string _CommonName;
    
        /// <summary>
        /// There are no comments for Property Version in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("Version")]
        public int Version
        {
            get
            {
                return this._Version;
            }
            set
            {
                // Version is an int and every set raises the event. Nothing here increments it or
                // checks it against an earlier value.
                this._Version = value;
                this.OnPropertyChanged("Version");
            }
        }
        private int _Version;
    
        /// <summary>
        /// There are no comments for Property Resource in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("Resource")]
        public BinaryData Resource
        {
            get
            {
                return this._Resource;
            }
            set
            {
                // Assigning a new Resource raises the event for Resource only. Nothing here
                // watches changes made inside the assigned object, and a null assignment is stored
                // like any other value.
                this._Resource = value;
                this.OnPropertyChanged("Resource");
            }
        }
        private BinaryData _Resource;
        #endregion
        #region PropertyChanged support
        /// <summary>
        /// There are no comments for global::System.ComponentModel.PropertyChangedEventHandler in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the PropertyChanged event.
        /// </summary>
        /// <param name="property">Property on which the event occurred.</param>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        protected virtual void OnPropertyChanged(string property)
        {
            // With no subscribers the event field is null, so a property set here only stores the
            // value.
            if ((this.PropertyChanged != null))
            {
                // The name string given by each setter is passed through unchanged. It has to
                // match the property name for listeners to react.
                this.PropertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(property));
            }
        }
        #endregion
    }

    /// <summary>
    /// There are no comments for UserLoginSingle in the schema.
    /// </summary>
    [Microsoft.OData.Client.OriginalNameAttribute("UserLoginSingle")]
    public class UserLoginSingle : Microsoft.OData.Client.DataServiceQuerySingle<UserLogin>
    {
        
        /// <summary>
        /// This holds the cached navigation query for User. It is null until User is first read.
        /// </summary>
        private PlatformUserSingle _User;
        /// <summary>
        /// Initialize a new UserLoginSingle object.
        /// </summary>
        public UserLoginSingle(Microsoft.OData.Client.DataServiceContext context, string path)
            : base(context, path)
        {
        }
        /// <summary>
        /// Initialize a new UserLoginSingle object.
        /// </summary>
        public UserLoginSingle(Microsoft.OData.Client.DataServiceContext context, string path, bool isComposable)
            : base(context, path, isComposable)
        {
        }
        /// <summary>
        /// Initialize a new UserLoginSingle object.
        /// </summary>
        public UserLoginSingle(Microsoft.OData.Client.DataServiceQuerySingle<UserLogin> query)
            : base(query)
        {
        }
        #region Complex type User
        /// <summary>
        /// There are no comments for Property User in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("User")]
        public PlatformUserSingle User
        {
            get
            {
                // Navigating to User extends this query's path, so it is only allowed on a
                // composable query. A query made with isComposable false throws on every read,
                // even before any cached value is looked at.
                if (!this.IsComposable)
                {
                    throw new global::System.NotSupportedException("The previous function is not composable.");
                }
                // The query is created on first read and then reused. Repeated reads of User
                // return the same PlatformUserSingle instance.
                if ((this._User == null))
                {
                    // The child query uses the same Context and this query's path followed by the
                    // User segment. It addresses the user linked to the single login this query
                    // selects.
                    this._User = new PlatformUserSingle(this.Context, this.GetPath("User"));
                }
                return this._User;
            }
        }
        #endregion
    }

    /// <summary>
    /// There are no comments for UserLogin in the schema.
    /// </summary>
    /// <KeyProperties>
    /// Id
    /// </KeyProperties>
    [Microsoft.OData.Client.KeyAttribute("Id")]
    [Microsoft.OData.Client.OriginalNameAttribute("UserLogin")]
    public class UserLogin : Microsoft.OData.Client.BaseEntityType, System.ComponentModel.INotifyPropertyChanged
    {
        #region Factory Method
        /// <summary>
        /// Create a new UserLogin object.
        /// </summary>
        /// <param name="id">Initial value of {@link Id}.</param>
        /// <param name="isDeleted">Initial value of {@link IsDeleted}.</param>
        public static UserLogin CreateUserLogin(long ID, bool isDeleted)
        {
            // Only Id and IsDeleted are required. ProviderKey, User, Guid and the audit fields
            // stay null until they are set.
            UserLogin userLogin = new UserLogin();
            // No listener can be attached to a freshly created object yet, so this assignment
            // raises no event.
            userLogin.Id = ID;
            userLogin.IsDeleted = isDeleted;
            return userLogin;
        }
        #endregion
        #region Properties
        /// <summary>
        /// There are no comments for Property ProviderKey in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("ProviderKey")]
        public string ProviderKey
        {
            get
            {
                return this._ProviderKey;
            }
            set
            {
                // ProviderKey is stored as given. Null and empty strings are not rejected here.
                this._ProviderKey = value;
                this.OnPropertyChanged("ProviderKey");
            }
        }
        private string _ProviderKey;
    
        /// <summary>
        /// There are no comments for Property Id in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("Id")]
        public long Id
        {
            get
            {
                return this._Id;
            }
            set
            {
                // Id is the key declared by KeyAttribute on UserLogin.
                this._Id = value;
                this.OnPropertyChanged("Id");
            }
        }
        private long _Id;
    
        /// <summary>
        /// There are no comments for Property ModifiedDate in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("ModifiedDate")]
        public System.Nullable<System.DateTimeOffset> ModifiedDate
        {
            get
            {
                return this._ModifiedDate;
            }
            set
            {
                this._ModifiedDate = value;
                this.OnPropertyChanged("ModifiedDate");
            }
        }
        private System.Nullable<System.DateTimeOffset> _ModifiedDate;
    
        /// <summary>
        /// There are no comments for Property ModifiedById in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("ModifiedById")]
        public System.Nullable<long> ModifiedById
        {
            get
            {
                return this._ModifiedById;
            }
            set
            {
                this._ModifiedById = value;
                this.OnPropertyChanged("ModifiedById");
            }
        }
        private System.Nullable<long> _ModifiedById;
    
        /// <summary>
        /// There are no comments for Property CreatedDate in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("CreatedDate")]
        public System.Nullable<System.DateTimeOffset> CreatedDate
        {
            get
            {
                return this._CreatedDate;
            }
            set
            {
                this._CreatedDate = value;
                this.OnPropertyChanged("CreatedDate");
            }
        }
        private System.Nullable<System.DateTimeOffset> _CreatedDate;
    
        /// <summary>
        /// There are no comments for Property CreatedById in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("CreatedById")]
        public System.Nullable<long> CreatedById
        {
            get
            {
                return this._CreatedById;
            }
            set
            {
                this._CreatedById = value;
                this.OnPropertyChanged("CreatedById");
            }
        }
        private System.Nullable<long> _CreatedById;
    
        /// <summary>
        /// There are no comments for Property Guid in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("Guid")]
        public System.Nullable<System.Guid> Guid
        {
            get
            {
                return this._Guid;
            }
            set
            {
                this._Guid = value;
                this.OnPropertyChanged("Guid");
            }
        }
        private System.Nullable<System.Guid> _Guid;
    
        /// <summary>
        /// There are no comments for Property IsDeleted in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("IsDeleted")]
        public bool IsDeleted
        {
            get
            {
                return this._IsDeleted;
            }
            set
            {
                // IsDeleted only records the flag and raises the event. No other property changes
                // along with it.
                this._IsDeleted = value;
                this.OnPropertyChanged("IsDeleted");
            }
        }
        private bool _IsDeleted;
    
        /// <summary>
        /// There are no comments for Property User in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("User")]
        public PlatformUser User
        {
            get
            {
                return this._User;
            }
            set
            {
                // Assigning User raises only the "User" event. Null is accepted and stored, and
                // changes made inside the assigned PlatformUser raise nothing on this login.
                this._User = value;
                this.OnPropertyChanged("User");
            }
        }
        private PlatformUser _User;
        #endregion
        #region PropertyChanged support
        /// <summary>
        /// There are no comments for global::System.ComponentModel.PropertyChangedEventHandler in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the PropertyChanged event.
        /// </summary>
        /// <param name="property">Property on which the event occurred.</param>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        protected virtual void OnPropertyChanged(string property)
        {
            // When no listener is attached, setters only store their value and raise nothing.
            if ((this.PropertyChanged != null))
            {
                // Listeners receive the name string from the setter, so each setter's string must
                // match its property name exactly.
                this.PropertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(property));
            }
        }
        #endregion
    }

    /// <summary>
    /// There are no comments for UserSettingSingle in the schema.
    /// </summary>
    [Microsoft.OData.Client.OriginalNameAttribute("UserSettingSingle")]
    public class UserSettingSingle : Microsoft.OData.Client.DataServiceQuerySingle<UserSetting>
    {
        
        /// <summary>
        /// This holds the cached navigation query for PlatformUser. It is null until PlatformUser
        /// is first read.
        /// </summary>
        private PlatformUserSingle _PlatformUser;
        /// <summary>
        /// Initialize a new UserSettingSingle object.
        /// </summary>
        public UserSettingSingle(Microsoft.OData.Client.DataServiceContext context, string path)
            : base(context, path)
        {
        }
        /// <summary>
        /// Initialize a new UserSettingSingle object.
        /// </summary>
        public UserSettingSingle(Microsoft.OData.Client.DataServiceContext context, string path, bool isComposable)
            : base(context, path, isComposable)
        {
        }
        /// <summary>
        /// Initialize a new UserSettingSingle object.
        /// </summary>
        public UserSettingSingle(Microsoft.OData.Client.DataServiceQuerySingle<UserSetting> query)
            : base(query)
        {
        }
        #region Complex type PlatformUser
        /// <summary>
        /// There are no comments for Property PlatformUser in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("PlatformUser")]
        public PlatformUserSingle PlatformUser
        {
            get
            {
                // Navigating to PlatformUser appends a segment to this query's path. Because of
                // that, it is refused with NotSupportedException whenever the query was made
                // non-composable.
                if (!this.IsComposable)
                {
                    throw new global::System.NotSupportedException("The previous function is not composable.");
                }
                // The query is built once and cached, so every read after the first returns the
                // same instance.
                if ((this._PlatformUser == null))
                {
                    // The child query shares this query's Context and extends its path with the
                    // PlatformUser segment. Note that the segment is PlatformUser here, not User
                    // as on UserLoginSingle.
                    this._PlatformUser = new PlatformUserSingle(this.Context, this.GetPath("PlatformUser"));
                }
                return this._PlatformUser;
            }
        }
        #endregion
    }
}
