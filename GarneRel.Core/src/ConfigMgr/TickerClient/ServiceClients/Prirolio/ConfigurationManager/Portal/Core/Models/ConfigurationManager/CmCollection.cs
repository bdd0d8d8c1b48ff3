namespace ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager {
    #pragma warning disable 1591

    /// <summary>
    /// Id is the entity key. The client context identifies and tracks an instance by this value, so
    /// a tracked object should keep its Id once attached. OriginalName holds the type name matched
    /// against the service, so the class can be renamed only if this attribute keeps the name it
    /// has.
    /// </summary>
    [Microsoft.OData.Client.KeyAttribute("Id")]
    [Microsoft.OData.Client.OriginalNameAttribute("CmCollection")]
    public class CmCollection : Microsoft.OData.Client.BaseEntityType, global::System.ComponentModel.INotifyPropertyChanged {
        /// <summary>
        /// Create a new CmCollection object.
        /// </summary>
        /// <param name="collectionType">Initial value of CollectionType.</param>
        /// <param name="isBuiltin">Initial value of IsBuiltin.</param>
        /// <param name="memberCount">Initial value of MemberCount.</param>
        /// <param name="refreshType">Initial value of RefreshType.</param>
        /// <param name="serviceWindowsCount">Initial value of ServiceWindowsCount.</param>
        /// <param name="lastChangeTime">Initial value of LastChangeTime.</param>
        /// <param name="lastRefreshTime">Initial value of LastRefreshTime.</param>
        /// <param name="lastMemberChangeTime">Initial value of LastMemberChangeTime.</param>
        /// <param name="ID">Initial value of Id.</param>
        /// <param name="isDeleted">Initial value of IsDeleted.</param>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        public static CmCollection CreateCmCollection(int collectionType, bool isBuiltin, int memberCount, int refreshType, int serviceWindowsCount, global::System.DateTimeOffset lastChangeTime, global::System.DateTimeOffset lastRefreshTime, global::System.DateTimeOffset lastMemberChangeTime, long ID, bool isDeleted) {
            // Only the non-nullable properties are parameters. Every string and Nullable property
            // stays null, and Resources keeps the empty collection from its field initializer. No
            // range or consistency check is made, so a negative memberCount, or a refresh time
            // earlier than the change time, is stored as given.
            CmCollection cmCollection = new CmCollection();
            cmCollection.CollectionType = collectionType;
            cmCollection.IsBuiltin = isBuiltin;
            cmCollection.MemberCount = memberCount;
            cmCollection.RefreshType = refreshType;
            cmCollection.ServiceWindowsCount = serviceWindowsCount;
            cmCollection.LastChangeTime = lastChangeTime;
            cmCollection.LastRefreshTime = lastRefreshTime;
            cmCollection.LastMemberChangeTime = lastMemberChangeTime;
            // The upper-case parameter ID is stored in Id, the key.
            cmCollection.Id = ID;
            cmCollection.IsDeleted = isDeleted;
            return cmCollection;
        }
        #region Properties
        /// <summary>
        /// There are no comments for Property CollectionId in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("CollectionId")]
        public string CollectionId {
            get {
                return this._CollectionId;
            }
            // The setter raises PropertyChanged on every assignment, even when the new value
            // equals the old one, so listeners must tolerate repeated notifications.
            set {
                this._CollectionId = value;
                // The event is raised after the field is written, so handlers that read
                // CollectionId see the new value. The string must match the property name exactly,
                // or listeners that filter by name will not react to this change.
                this.OnPropertyChanged("CollectionId");
            }
        }
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        private string _CollectionId;

        /// <summary>
        /// There are no comments for Property Name in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("Name")]
        public string Name {
            get {
                return this._Name;
            }
            set {
                this._Name = value;
                this.OnPropertyChanged("Name");
            }
        }
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        private string _Name;

        /// <summary>
        /// There are no comments for Property Comment in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("Comment")]
        public string Comment {
            get {
                return this._Comment;
            }
            set {
                this._Comment = value;
                this.OnPropertyChanged("Comment");
            }
        }
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        private string _Comment;

        /// <summary>
        /// There are no comments for Property CollectionType in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("CollectionType")]
        public int CollectionType {
            get {
                return this._CollectionType;
            }
            set {
                // CollectionType is a plain int. This class gives it no meaning or range and
                // stores any value, zero and negatives included.
                this._CollectionType = value;
                this.OnPropertyChanged("CollectionType");
            }
        }
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        private int _CollectionType;

        /// <summary>
        /// There are no comments for Property IsBuiltin in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("IsBuiltin")]
        public bool IsBuiltin {
            get {
                return this._IsBuiltin;
            }
            set {
                this._IsBuiltin = value;
                this.OnPropertyChanged("IsBuiltin");
            }
        }
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        private bool _IsBuiltin;

        /// <summary>
        /// There are no comments for Property MemberCount in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("MemberCount")]
        public int MemberCount {
            get {
                return this._MemberCount;
            }
            set {
                // MemberCount is stored as sent and is never recomputed from Resources, so the two
                // can differ. For example, MemberCount can be 120 while Resources holds only the
                // 20 members that were loaded.
                this._MemberCount = value;
                this.OnPropertyChanged("MemberCount");
            }
        }
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        private int _MemberCount;

        /// <summary>
        /// There are no comments for Property LimitToCollectionId in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("LimitToCollectionId")]
        public string LimitToCollectionId {
            get {
                return this._LimitToCollectionId;
            }
            set {
                // LimitToCollectionId and LimitToCollectionName are set independently; changing
                // one does not update the other.
                this._LimitToCollectionId = value;
                this.OnPropertyChanged("LimitToCollectionId");
            }
        }
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        private string _LimitToCollectionId;

        /// <summary>
        /// There are no comments for Property LimitToCollectionName in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("LimitToCollectionName")]
        public string LimitToCollectionName {
            get {
                return this._LimitToCollectionName;
            }
            set {
                this._LimitToCollectionName = value;
                this.OnPropertyChanged("LimitToCollectionName");
            }
        }
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        private string _LimitToCollectionName;

        /// <summary>
        /// There are no comments for Property RefreshType in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("RefreshType")]
        public int RefreshType {
            get {
                return this._RefreshType;
            }
            set {
                // RefreshType is likewise a plain int with no range check here.
                this._RefreshType = value;
                this.OnPropertyChanged("RefreshType");
            }
        }
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        private int _RefreshType;

        /// <summary>
        /// There are no comments for Property ServiceWindowsCount in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("ServiceWindowsCount")]
        public int ServiceWindowsCount {
            get {
                return this._ServiceWindowsCount;
            }
            set {
                // ServiceWindowsCount is stored as sent and is not derived from any data held by
                // this object.
                this._ServiceWindowsCount = value;
                this.OnPropertyChanged("ServiceWindowsCount");
            }
        }
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        private int _ServiceWindowsCount;

        /// <summary>
        /// There are no comments for Property LastChangeTime in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("LastChangeTime")]
        public global::System.DateTimeOffset LastChangeTime {
            get {
                return this._LastChangeTime;
            }
            set {
                // LastChangeTime, LastRefreshTime and LastMemberChangeTime are non-nullable. An
                // instance built without them holds default(DateTimeOffset) rather than null, and
                // no ordering among the three is enforced.
                this._LastChangeTime = value;
                this.OnPropertyChanged("LastChangeTime");
            }
        }
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        private global::System.DateTimeOffset _LastChangeTime;

        /// <summary>
        /// There are no comments for Property LastRefreshTime in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("LastRefreshTime")]
        public global::System.DateTimeOffset LastRefreshTime {
            get {
                return this._LastRefreshTime;
            }
            set {
                this._LastRefreshTime = value;
                this.OnPropertyChanged("LastRefreshTime");
            }
        }
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        private global::System.DateTimeOffset _LastRefreshTime;

        /// <summary>
        /// There are no comments for Property LastMemberChangeTime in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("LastMemberChangeTime")]
        public global::System.DateTimeOffset LastMemberChangeTime {
            get {
                return this._LastMemberChangeTime;
            }
            set {
                this._LastMemberChangeTime = value;
                this.OnPropertyChanged("LastMemberChangeTime");
            }
        }
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        private global::System.DateTimeOffset _LastMemberChangeTime;

        /// <summary>
        /// There are no comments for Property Id in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("Id")]
        public long Id {
            get {
                return this._Id;
            }
            set {
                // An Id that is never set is zero. Nothing here rejects zero or negative keys.
                this._Id = value;
                this.OnPropertyChanged("Id");
            }
        }
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        private long _Id;

        /// <summary>
        /// There are no comments for Property ModifiedDate in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("ModifiedDate")]
        public global::System.Nullable<global::System.DateTimeOffset> ModifiedDate {
            get {
                return this._ModifiedDate;
            }
            set {
                // Null is a valid value for this Nullable property and raises the event the same
                // way as any other value.
                this._ModifiedDate = value;
                this.OnPropertyChanged("ModifiedDate");
            }
        }
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        private global::System.Nullable<global::System.DateTimeOffset> _ModifiedDate;

        /// <summary>
        /// There are no comments for Property ModifiedById in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("ModifiedById")]
        public global::System.Nullable<long> ModifiedById {
            get {
                return this._ModifiedById;
            }
            set {
                this._ModifiedById = value;
                this.OnPropertyChanged("ModifiedById");
            }
        }
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        private global::System.Nullable<long> _ModifiedById;

        /// <summary>
        /// There are no comments for Property CreatedDate in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("CreatedDate")]
        public global::System.Nullable<global::System.DateTimeOffset> CreatedDate {
            get {
                return this._CreatedDate;
            }
            set {
                // Created and modified values are stored as given. Nothing here keeps ModifiedDate
                // at or after CreatedDate, or requires an id when a date is present.
                this._CreatedDate = value;
                this.OnPropertyChanged("CreatedDate");
            }
        }
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        private global::System.Nullable<global::System.DateTimeOffset> _CreatedDate;

        /// <summary>
        /// There are no comments for Property CreatedById in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("CreatedById")]
        public global::System.Nullable<long> CreatedById {
            get {
                return this._CreatedById;
            }
            set {
                this._CreatedById = value;
                this.OnPropertyChanged("CreatedById");
            }
        }
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        private global::System.Nullable<long> _CreatedById;

        /// <summary>
        /// There are no comments for Property Guid in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("Guid")]
        public global::System.Nullable<global::System.Guid> Guid {
            get {
                return this._Guid;
            }
            set {
                this._Guid = value;
                this.OnPropertyChanged("Guid");
            }
        }
        /// <summary>
        /// This class has a property named Guid, which hides the System.Guid type inside it. That
        /// is why the type is always written fully qualified with global::.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        private global::System.Nullable<global::System.Guid> _Guid;

        /// <summary>
        /// There are no comments for Property IsDeleted in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("IsDeleted")]
        public bool IsDeleted {
            get {
                return this._IsDeleted;
            }
            set {
                // The flag is stored as given. The object stays usable, and the setter does not
                // remove it from any collection that holds it.
                this._IsDeleted = value;
                this.OnPropertyChanged("IsDeleted");
            }
        }
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        private bool _IsDeleted;

        /// <summary>
        /// There are no comments for Property SourceType in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("SourceType")]
        public string SourceType {
            get {
                return this._SourceType;
            }
            set {
                this._SourceType = value;
                this.OnPropertyChanged("SourceType");
            }
        }
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        private string _SourceType;

        /// <summary>
        /// There are no comments for Property Resources in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("Resources")]
        public Microsoft.OData.Client.DataServiceCollection<CmCollectionResourceRelationship> Resources {
            // A caller that assigned null gets null back here.
            get {
                return this._Resources;
            }
            set {
                // The setter replaces the whole collection object. Handlers attached to the old
                // collection stay on it and miss changes to the new one. Null is accepted.
                this._Resources = value;
                this.OnPropertyChanged("Resources");
            }
        }
        /// <summary>
        /// The collection has no context and uses TrackingMode.None. Adding or removing items
        /// changes only this local list: nothing is sent to the service and nothing is marked for
        /// saving. Each new CmCollection gets its own empty instance, so Resources is not null
        /// unless a caller assigns null.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        private Microsoft.OData.Client.DataServiceCollection<CmCollectionResourceRelationship> _Resources = new Microsoft.OData.Client.DataServiceCollection<CmCollectionResourceRelationship>(null, Microsoft.OData.Client.TrackingMode.None);
        #endregion
        #region INotifyPropertyChanged Members

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the PropertyChanged event.
        /// </summary>
        /// <param name="property">The property that has a new value.</param>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        protected virtual void OnPropertyChanged(string property) {
            // With no subscribers this does nothing. Otherwise every handler runs synchronously,
            // before the setter returns to its caller.
            if ((this.PropertyChanged != null)) {
                // The event arguments carry only the property name, not the old or new value;
                // handlers read the property to get the current one.
                this.PropertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(property));
            }
        }
        #endregion
    }

    /// <summary>
    /// Class to represent the query root of CmCollectionResourceRelationship for single item retrieval
    /// </summary>
    [Microsoft.OData.Client.OriginalNameAttribute("CmCollectionResourceRelationshipSingle")]
    public class CmCollectionResourceRelationshipSingle : Microsoft.OData.Client.DataServiceQuerySingle<CmCollectionResourceRelationship> {
        /// <summary>
        /// Navigation queries are built on first use and cached here, so each read of
        /// RelatedCollection on the same object returns the same instance.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        private CmCollectionSingle _RelatedCollection;

        /// <summary>
        /// Cached the same way as _RelatedCollection.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        private CmResourceSingle _RelatedResource;

        /// <summary>
        /// Initializes a new DataServiceQuerySingle&lt;CmCollectionResourceRelationship&gt; instance.
        /// </summary>
        /// <param name="context">The DataServiceContext to use.</param>
        /// <param name="path">The path for the query.</param>
        public CmCollectionResourceRelationshipSingle(Microsoft.OData.Client.DataServiceContext context, string path) : 
                base(context, path) {
        }

        /// <summary>
        /// Initializes a new DataServiceQuerySingle&lt;CmCollectionResourceRelationship&gt; instance.
        /// </summary>
        /// <param name="context">The DataServiceContext to use.</param>
        /// <param name="path">The path for the query.</param>
        /// <param name="isComposable">Specifies whether the query is composable.</param>
        public CmCollectionResourceRelationshipSingle(Microsoft.OData.Client.DataServiceContext context, string path, bool isComposable) : 
                base(context, path, isComposable) {
        }

        /// <summary>
        /// Initializes a new DataServiceQuerySingle&lt;CmCollectionResourceRelationship&gt; instance.
        /// </summary>
        /// <param name="query">The original query.</param>
        public CmCollectionResourceRelationshipSingle(Microsoft.OData.Client.DataServiceQuerySingle<CmCollectionResourceRelationship> query) : 
                base(query) {
        }

        /// <summary>
        /// There are no comments for Property RelatedCollection in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("RelatedCollection")]
        public CmCollectionSingle RelatedCollection {
            // Reading this property never contacts the service.
            get {
                // A query that ends in a non-composable function cannot take further path
                // segments. Navigation is refused with NotSupportedException before any path is
                // built or cached.
                if ((this.IsComposable == false)) {
                    throw new global::System.NotSupportedException("The previous function is not composable.");
                }
                // The child is built only once. Later reads return it unchanged and do not rebuild
                // it from the current path.
                if ((this._RelatedCollection == null)) {
                    // GetPath adds the segment to this query's path, so a query at path P(5) gives
                    // a child at P(5)/RelatedCollection. Creating the child sends no request; a
                    // request goes out only when the child query runs.
                    this._RelatedCollection = new CmCollectionSingle(this.Context, this.GetPath("RelatedCollection"));
                }
                return this._RelatedCollection;
            }
        }

        /// <summary>
        /// There are no comments for Property RelatedResource in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("RelatedResource")]
        public CmResourceSingle RelatedResource {
            get {
                if ((this.IsComposable == false)) {
                    throw new global::System.NotSupportedException("The previous function is not composable.");
                }
                if ((this._RelatedResource == null)) {
                    // The same rules as RelatedCollection apply: refused when not composable,
                    // built once, and given the path with RelatedResource added.
                    this._RelatedResource = new CmResourceSingle(this.Context, this.GetPath("RelatedResource"));
                }
                return this._RelatedResource;
            }
        }
    }

    /// <summary>
    /// Id is this relationship's own key in the client context. It is separate from the ids of the
    /// collection and resource it links.
    /// </summary>
    [Microsoft.OData.Client.KeyAttribute("Id")]
    [Microsoft.OData.Client.OriginalNameAttribute("CmCollectionResourceRelationship")]
    public class CmCollectionResourceRelationship : Microsoft.OData.Client.BaseEntityType, global::System.ComponentModel.INotifyPropertyChanged {
        /// <summary>
        /// Create a new CmCollectionResourceRelationship object.
        /// </summary>
        /// <param name="resourceId">Initial value of ResourceId.</param>
        /// <param name="isAssigned">Initial value of IsAssigned.</param>
        /// <param name="isClient">Initial value of IsClient.</param>
        /// <param name="isDirect">Initial value of IsDirect.</param>
        /// <param name="resourceType">Initial value of ResourceType.</param>
        /// <param name="lastChangeTime">Initial value of LastChangeTime.</param>
        /// <param name="ID">Initial value of Id.</param>
        /// <param name="isDeleted">Initial value of IsDeleted.</param>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        public static CmCollectionResourceRelationship CreateCmCollectionResourceRelationship(int resourceId, bool isAssigned, bool isClient, bool isDirect, int resourceType, global::System.DateTimeOffset lastChangeTime, long ID, bool isDeleted) {
            // Only the non-nullable values are parameters. RelatedCollectionId, RelatedResourceId,
            // CollectionId, Name, SourceType and both navigation properties start as null.
            CmCollectionResourceRelationship cmCollectionResourceRelationship = new CmCollectionResourceRelationship();
            // ResourceId is an int kept apart from the long RelatedResourceId. The factory sets
            // only ResourceId and never derives one from the other.
            cmCollectionResourceRelationship.ResourceId = resourceId;
            cmCollectionResourceRelationship.IsAssigned = isAssigned;
            cmCollectionResourceRelationship.IsClient = isClient;
            cmCollectionResourceRelationship.IsDirect = isDirect;
            cmCollectionResourceRelationship.ResourceType = resourceType;
            cmCollectionResourceRelationship.LastChangeTime = lastChangeTime;
            cmCollectionResourceRelationship.Id = ID;
            cmCollectionResourceRelationship.IsDeleted = isDeleted;
            return cmCollectionResourceRelationship;
        }
        #region Properties
        /// <summary>
        /// There are no comments for Property RelatedCollectionId in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("RelatedCollectionId")]
        public global::System.Nullable<long> RelatedCollectionId {
            get {
                return this._RelatedCollectionId;
            }
            set {
                // Setting RelatedCollectionId leaves RelatedCollection and CollectionId as they
                // were.
                this._RelatedCollectionId = value;
                this.OnPropertyChanged("RelatedCollectionId");
            }
        }
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        private global::System.Nullable<long> _RelatedCollectionId;

        /// <summary>
        /// There are no comments for Property RelatedResourceId in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("RelatedResourceId")]
        public global::System.Nullable<long> RelatedResourceId {
            get {
                return this._RelatedResourceId;
            }
            set {
                // Setting RelatedResourceId leaves RelatedResource and ResourceId as they were.
                this._RelatedResourceId = value;
                this.OnPropertyChanged("RelatedResourceId");
            }
        }
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        private global::System.Nullable<long> _RelatedResourceId;

        /// <summary>
        /// There are no comments for Property CollectionId in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("CollectionId")]
        public string CollectionId {
            get {
                return this._CollectionId;
            }
            set {
                this._CollectionId = value;
                this.OnPropertyChanged("CollectionId");
            }
        }
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        private string _CollectionId;

        /// <summary>
        /// There are no comments for Property ResourceId in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("ResourceId")]
        public int ResourceId {
            get {
                return this._ResourceId;
            }
            set {
                this._ResourceId = value;
                this.OnPropertyChanged("ResourceId");
            }
        }
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        private int _ResourceId;

        /// <summary>
        /// There are no comments for Property Name in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("Name")]
        public string Name {
            get {
                return this._Name;
            }
            set {
                this._Name = value;
                this.OnPropertyChanged("Name");
            }
        }
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        private string _Name;

        /// <summary>
        /// There are no comments for Property IsAssigned in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("IsAssigned")]
        public bool IsAssigned {
            get {
                return this._IsAssigned;
            }
            set {
                // IsAssigned, IsClient and IsDirect are independent flags; no combination of them
                // is rejected.
                this._IsAssigned = value;
                this.OnPropertyChanged("IsAssigned");
            }
        }
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        private bool _IsAssigned;

        /// <summary>
        /// There are no comments for Property IsClient in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("IsClient")]
        public bool IsClient {
            get {
                return this._IsClient;
            }
            set {
                this._IsClient = value;
                this.OnPropertyChanged("IsClient");
            }
        }
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        private bool _IsClient;

        /// <summary>
        /// There are no comments for Property IsDirect in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("IsDirect")]
        public bool IsDirect {
            get {
                return this._IsDirect;
            }
            set {
                this._IsDirect = value;
                this.OnPropertyChanged("IsDirect");
            }
        }
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        private bool _IsDirect;

        /// <summary>
        /// There are no comments for Property ResourceType in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("ResourceType")]
        public int ResourceType {
            get {
                return this._ResourceType;
            }
            set {
                // ResourceType is a plain int with no range check here.
                this._ResourceType = value;
                this.OnPropertyChanged("ResourceType");
            }
        }
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        private int _ResourceType;

        /// <summary>
        /// There are no comments for Property LastChangeTime in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("LastChangeTime")]
        public global::System.DateTimeOffset LastChangeTime {
            get {
                return this._LastChangeTime;
            }
            set {
                // When left unset, LastChangeTime holds default(DateTimeOffset) rather than null,
                // because the type is not nullable.
                this._LastChangeTime = value;
                this.OnPropertyChanged("LastChangeTime");
            }
        }
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        private global::System.DateTimeOffset _LastChangeTime;

        /// <summary>
        /// There are no comments for Property Id in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("Id")]
        public long Id {
            get {
                return this._Id;
            }
            set {
                // An Id that is never set is zero, and nothing here rejects zero or negative
                // values.
                this._Id = value;
                this.OnPropertyChanged("Id");
            }
        }
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        private long _Id;

        /// <summary>
        /// There are no comments for Property ModifiedDate in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("ModifiedDate")]
        public global::System.Nullable<global::System.DateTimeOffset> ModifiedDate {
            get {
                return this._ModifiedDate;
            }
            set {
                this._ModifiedDate = value;
                this.OnPropertyChanged("ModifiedDate");
            }
        }
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        private global::System.Nullable<global::System.DateTimeOffset> _ModifiedDate;

        /// <summary>
        /// There are no comments for Property ModifiedById in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("ModifiedById")]
        public global::System.Nullable<long> ModifiedById {
            get {
                return this._ModifiedById;
            }
            set {
                this._ModifiedById = value;
                this.OnPropertyChanged("ModifiedById");
            }
        }
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        private global::System.Nullable<long> _ModifiedById;

        /// <summary>
        /// There are no comments for Property CreatedDate in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("CreatedDate")]
        public global::System.Nullable<global::System.DateTimeOffset> CreatedDate {
            get {
                return this._CreatedDate;
            }
            set {
                this._CreatedDate = value;
                this.OnPropertyChanged("CreatedDate");
            }
        }
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        private global::System.Nullable<global::System.DateTimeOffset> _CreatedDate;

        /// <summary>
        /// There are no comments for Property CreatedById in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("CreatedById")]
        public global::System.Nullable<long> CreatedById {
            get {
                return this._CreatedById;
            }
            set {
                this._CreatedById = value;
                this.OnPropertyChanged("CreatedById");
            }
        }
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        private global::System.Nullable<long> _CreatedById;

        /// <summary>
        /// There are no comments for Property Guid in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("Guid")]
        public global::System.Nullable<global::System.Guid> Guid {
            get {
                return this._Guid;
            }
            set {
                this._Guid = value;
                this.OnPropertyChanged("Guid");
            }
        }
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        private global::System.Nullable<global::System.Guid> _Guid;

        /// <summary>
        /// There are no comments for Property IsDeleted in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("IsDeleted")]
        public bool IsDeleted {
            get {
                return this._IsDeleted;
            }
            set {
                this._IsDeleted = value;
                this.OnPropertyChanged("IsDeleted");
            }
        }
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        private bool _IsDeleted;

        /// <summary>
        /// There are no comments for Property SourceType in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("SourceType")]
        public string SourceType {
            get {
                return this._SourceType;
            }
            set {
                this._SourceType = value;
                this.OnPropertyChanged("SourceType");
            }
        }
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        private string _SourceType;

        /// <summary>
        /// There are no comments for Property RelatedCollection in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("RelatedCollection")]
        public CmCollection RelatedCollection {
            // The property holds an entity only when the service returned one with this object or
            // a caller assigned one; otherwise it is null.
            get {
                return this._RelatedCollection;
            }
            set {
                // Assigning a collection here does not change RelatedCollectionId or CollectionId;
                // the key fields and the navigation are kept separately.
                this._RelatedCollection = value;
                this.OnPropertyChanged("RelatedCollection");
            }
        }
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        private CmCollection _RelatedCollection;

        /// <summary>
        /// There are no comments for Property RelatedResource in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("RelatedResource")]
        public CmResource RelatedResource {
            get {
                return this._RelatedResource;
            }
            set {
                // Assigning a resource here does not change RelatedResourceId or ResourceId.
                this._RelatedResource = value;
                this.OnPropertyChanged("RelatedResource");
            }
        }
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        private CmResource _RelatedResource;
        #endregion
        #region INotifyPropertyChanged Members

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the PropertyChanged event.
        /// </summary>
        /// <param name="property">The property that has a new value.</param>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        protected virtual void OnPropertyChanged(string property) {
            if ((this.PropertyChanged != null)) {
                this.PropertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(property));
            }
        }
        #endregion
    }

    #pragma warning restore 1591
}
