/*
 * Exposes an OData service through this DataServiceContext subclass in two ways: read-only
 * properties that hand out query roots for entity sets, and AddTo methods that queue new entities
 * for insertion. Each property builds its query on first read with CreateQuery and the set name,
 * keeps it in a backing field, and returns that object on later reads. No request leaves the
 * client until a query is enumerated or executed. An AddTo method only registers the entity with
 * this instance's change tracker, so the adds and the later SaveChanges must run on the same
 * Container.
 */
namespace ConfigMgr.TickerClient.ServiceClients.Action
{
    #pragma warning disable 1591
    
    public partial class Container : Microsoft.OData.Client.DataServiceContext
    {
        /// <summary>
        /// There are no comments for Prirolio_Core_ApplyEntityAuthorizationFilter in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("Prirolio_Core_ApplyEntityAuthorizationFilter")]
        public Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ApplyEntityAuthorizationFilter> Prirolio_Core_ApplyEntityAuthorizationFilter
        {
            // Reading this property is cheap and makes no network call. The getter only builds or
            // returns the query root for the authorization-filter set, and the service is
            // contacted later, when a query built from it is enumerated or executed.
            get
            {
                // The null check makes creation lazy. The first read builds the query and later
                // reads reuse it, so repeated reads of the property return the same object instead
                // of a new one each time.
                if ((this._Prirolio_Core_ApplyEntityAuthorizationFilter == null))
                {
                    // The string given to CreateQuery is the entity set name placed in the request
                    // URI, so an unfiltered enumeration of this root asks for <service
                    // root>/Prirolio_Core_ApplyEntityAuthorizationFilter. Renaming the C# property
                    // changes nothing on the wire, but changing this string points the query at
                    // another set.
                    this._Prirolio_Core_ApplyEntityAuthorizationFilter = base.CreateQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ApplyEntityAuthorizationFilter>("Prirolio_Core_ApplyEntityAuthorizationFilter");
                }
                // Sharing the cached root works because LINQ operators, Expand and AddQueryOption
                // on a DataServiceQuery each produce a new query object. The stored root stays
                // unfiltered for the next caller.
                return this._Prirolio_Core_ApplyEntityAuthorizationFilter;
            }
        }
        
        /// <summary>
        /// There are no comments for CpexMigrationHistory in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("CpexMigrationHistory")]
        public Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.CpexMigrationHistory> CpexMigrationHistory
        {
            // The getter returns a composable query rather than data. Each enumeration of the
            // returned query, or of anything built on it, sends its own request, so a caller that
            // needs the rows twice should materialize them once, for example with ToList.
            get
            {
                if ((this._CpexMigrationHistory == null))
                {
                    // The element type and the set name agree here. Entries from the
                    // CpexMigrationHistory set are materialized as CpexMigrationHistory objects
                    // and, under the context's default merge option, tracked by this Container.
                    this._CpexMigrationHistory = base.CreateQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.CpexMigrationHistory>("CpexMigrationHistory");
                }
                return this._CpexMigrationHistory;
            }
        }
        
        /// <summary>
        /// There are no comments for EntityAuditPropertyMetaData in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("EntityAuditPropertyMetaData")]
        public Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.EntityAuditPropertyMetaData> EntityAuditPropertyMetaData
        {
            get
            {
                // Once the field is set, this getter never resets it, so the query keeps the set
                // name and element type it was created with for as long as this context lives.
                if ((this._EntityAuditPropertyMetaData == null))
                {
                    // Composition adds to the URI without touching the root. Take(10) on this
                    // property produces a request for /EntityAuditPropertyMetaData with $top=10,
                    // while the property itself still returns the plain set query.
                    this._EntityAuditPropertyMetaData = base.CreateQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.EntityAuditPropertyMetaData>("EntityAuditPropertyMetaData");
                }
                return this._EntityAuditPropertyMetaData;
            }
        }
        
        /// <summary>
        /// There are no comments for EntityAuditTypeMetaData in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("EntityAuditTypeMetaData")]
        public Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.EntityAuditTypeMetaData> EntityAuditTypeMetaData
        {
            // Like the other set properties, this getter returns one shared query root for the
            // context instance, not a snapshot of the data.
            get
            {
                if ((this._EntityAuditTypeMetaData == null))
                {
                    // Paging is expressed on the root. Skip(20).Take(10) is sent as $skip=20 and
                    // $top=10 against EntityAuditTypeMetaData, which returns entries 21 through
                    // 30. Adding OrderBy first keeps the pages stable between requests.
                    this._EntityAuditTypeMetaData = base.CreateQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.EntityAuditTypeMetaData>("EntityAuditTypeMetaData");
                }
                return this._EntityAuditTypeMetaData;
            }
        }
        
        /// <summary>
        /// There are no comments for EntityAuditDetail in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("EntityAuditDetail")]
        public Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.EntityAuditDetail> EntityAuditDetail
        {
            get
            {
                if ((this._EntityAuditDetail == null))
                {
                    // CreateQuery sends nothing. A response whose entries cannot be materialized
                    // as EntityAuditDetail fails while the results are read, not when this line
                    // runs.
                    this._EntityAuditDetail = base.CreateQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.EntityAuditDetail>("EntityAuditDetail");
                }
                return this._EntityAuditDetail;
            }
        }
        
        /// <summary>
        /// There are no comments for EntityAuditItem in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("EntityAuditItem")]
        public Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.EntityAuditItem> EntityAuditItem
        {
            get
            {
                if ((this._EntityAuditItem == null))
                {
                    // Expand on this root returns a new query that asks the service to inline
                    // related entities through $expand. The stored EntityAuditItem root is left
                    // without the expansion.
                    this._EntityAuditItem = base.CreateQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.EntityAuditItem>("EntityAuditItem");
                }
                return this._EntityAuditItem;
            }
        }
        
        /// <summary>
        /// There are no comments for Prirolio_Core_ExtendedEntityAttribute in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("Prirolio_Core_ExtendedEntityAttribute")]
        public Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ExtendedEntityAttribute> Prirolio_Core_ExtendedEntityAttribute
        {
            get
            {
                // The property keeps the Prirolio_Core_ prefix of the service's set name, while
                // the element type ExtendedEntityAttribute drops it.
                if ((this._Prirolio_Core_ExtendedEntityAttribute == null))
                {
                    // Only the prefixed text in this string is matched by the service. The CLR
                    // type name plays no part in the URL, so the type can differ from the set name
                    // as long as its shape fits the payload.
                    this._Prirolio_Core_ExtendedEntityAttribute = base.CreateQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ExtendedEntityAttribute>("Prirolio_Core_ExtendedEntityAttribute");
                }
                return this._Prirolio_Core_ExtendedEntityAttribute;
            }
        }
        
        /// <summary>
        /// There are no comments for Prirolio_Core_ExtendedEntityProperty in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("Prirolio_Core_ExtendedEntityProperty")]
        public Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ExtendedEntityProperty> Prirolio_Core_ExtendedEntityProperty
        {
            get
            {
                if ((this._Prirolio_Core_ExtendedEntityProperty == null))
                {
                    // Results read through this query join the context's identity map. An entity
                    // returned by two queries with the same key is materialized once, and under
                    // the default AppendOnly merge option its local values are not overwritten by
                    // the second response.
                    this._Prirolio_Core_ExtendedEntityProperty = base.CreateQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ExtendedEntityProperty>("Prirolio_Core_ExtendedEntityProperty");
                }
                return this._Prirolio_Core_ExtendedEntityProperty;
            }
        }
        
        /// <summary>
        /// There are no comments for Prirolio_Core_ExtendedEntity in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("Prirolio_Core_ExtendedEntity")]
        public Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ExtendedEntity> Prirolio_Core_ExtendedEntity
        {
            // The cached query belongs to this Container instance. Two instances each hold their
            // own roots and their own tracked entities, so entities read through one are not
            // tracked by the other.
            get
            {
                if ((this._Prirolio_Core_ExtendedEntity == null))
                {
                    // The ExtendedEntity set is addressed by its prefixed service name, so a
                    // request from this root goes to <service root>/Prirolio_Core_ExtendedEntity.
                    this._Prirolio_Core_ExtendedEntity = base.CreateQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ExtendedEntity>("Prirolio_Core_ExtendedEntity");
                }
                return this._Prirolio_Core_ExtendedEntity;
            }
        }
        
        /// <summary>
        /// There are no comments for ExtensionGallery in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("ExtensionGallery")]
        public Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ExtensionGallery> ExtensionGallery
        {
            get
            {
                // The first read after the context is built takes this branch. Every later read
                // skips straight to the return, so the cost of CreateQuery is paid once per set
                // per context.
                if ((this._ExtensionGallery == null))
                {
                    this._ExtensionGallery = base.CreateQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ExtensionGallery>("ExtensionGallery");
                }
                return this._ExtensionGallery;
            }
        }
        
        /// <summary>
        /// There are no comments for FullTextIndexDefinition in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("FullTextIndexDefinition")]
        public Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.FullTextIndexDefinition> FullTextIndexDefinition
        {
            get
            {
                if ((this._FullTextIndexDefinition == null))
                {
                    // AddQueryOption returns a new query that carries the extra option. Custom
                    // options added for one FullTextIndexDefinition request therefore do not leak
                    // into later reads of this property.
                    this._FullTextIndexDefinition = base.CreateQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.FullTextIndexDefinition>("FullTextIndexDefinition");
                }
                return this._FullTextIndexDefinition;
            }
        }
        
        /// <summary>
        /// There are no comments for FullTextPropertyDefinition in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("FullTextPropertyDefinition")]
        public Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.FullTextPropertyDefinition> FullTextPropertyDefinition
        {
            get
            {
                if ((this._FullTextPropertyDefinition == null))
                {
                    // The query can also run asynchronously through its BeginExecute and
                    // EndExecute pair. In either form the request is built from the composed query
                    // at execution time, not when this getter ran.
                    this._FullTextPropertyDefinition = base.CreateQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.FullTextPropertyDefinition>("FullTextPropertyDefinition");
                }
                return this._FullTextPropertyDefinition;
            }
        }
        
        /// <summary>
        /// There are no comments for KnownExtensionGalleryItem in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("KnownExtensionGalleryItem")]
        public Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.KnownExtensionGalleryItem> KnownExtensionGalleryItem
        {
            get
            {
                if ((this._KnownExtensionGalleryItem == null))
                {
                    // When the service rejects a query over this set, for example because of an
                    // unsupported filter, the exception surfaces during enumeration or execution
                    // and never from this line.
                    this._KnownExtensionGalleryItem = base.CreateQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.KnownExtensionGalleryItem>("KnownExtensionGalleryItem");
                }
                return this._KnownExtensionGalleryItem;
            }
        }
        
        /// <summary>
        /// There are no comments for KnownProviderRole in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("KnownProviderRole")]
        public Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.KnownProviderRole> KnownProviderRole
        {
            get
            {
                if ((this._KnownProviderRole == null))
                {
                    // A query that yields no entries enumerates as empty without error. First() on
                    // it throws InvalidOperationException, while FirstOrDefault() returns null,
                    // which matters when looking up a KnownProviderRole that may not exist.
                    this._KnownProviderRole = base.CreateQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.KnownProviderRole>("KnownProviderRole");
                }
                return this._KnownProviderRole;
            }
        }
        
        /// <summary>
        /// There are no comments for PlatformExtension in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("PlatformExtension")]
        public Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.PlatformExtension> PlatformExtension
        {
            get
            {
                if ((this._PlatformExtension == null))
                {
                    // Entities read from PlatformExtension through this root can be changed and
                    // handed to UpdateObject or DeleteObject on this same context. SaveChanges
                    // then sends those changes, because tracking lives in this instance.
                    this._PlatformExtension = base.CreateQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.PlatformExtension>("PlatformExtension");
                }
                return this._PlatformExtension;
            }
        }
        
        /// <summary>
        /// There are no comments for PlatformExtensionDll in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("PlatformExtensionDll")]
        public Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.PlatformExtensionDll> PlatformExtensionDll
        {
            get
            {
                if ((this._PlatformExtensionDll == null))
                {
                    // A service using server-driven paging may return only the first page of
                    // PlatformExtensionDll with a next link. Plain enumeration does not follow
                    // that link, so the remaining pages need the continuation from the
                    // QueryOperationResponse returned by Execute.
                    this._PlatformExtensionDll = base.CreateQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.PlatformExtensionDll>("PlatformExtensionDll");
                }
                return this._PlatformExtensionDll;
            }
        }
        
        /// <summary>
        /// There are no comments for PlatformExtensionResource in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("PlatformExtensionResource")]
        public Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.PlatformExtensionResource> PlatformExtensionResource
        {
            get
            {
                if ((this._PlatformExtensionResource == null))
                {
                    // Reading RequestUri on a query composed from this root shows the URI it would
                    // send, such as /PlatformExtensionResource with a $filter. A filter can be
                    // checked that way without calling the service.
                    this._PlatformExtensionResource = base.CreateQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.PlatformExtensionResource>("PlatformExtensionResource");
                }
                return this._PlatformExtensionResource;
            }
        }
        
        /// <summary>
        /// There are no comments for AuthToken in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("AuthToken")]
        public Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.AuthToken> AuthToken
        {
            get
            {
                // The lazily built root for AuthToken follows the same single-creation rule as the
                // others. Any filter on tokens has to be composed per call onto the returned
                // query.
                if ((this._AuthToken == null))
                {
                    this._AuthToken = base.CreateQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.AuthToken>("AuthToken");
                }
                return this._AuthToken;
            }
        }
        
        /// <summary>
        /// There are no comments for BinaryData in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("BinaryData")]
        public Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.BinaryData> BinaryData
        {
            get
            {
                if ((this._BinaryData == null))
                {
                    // The BinaryData set is queried like any other entity set. This getter adds no
                    // special handling, so the entries are materialized as BinaryData objects from
                    // the response payload.
                    this._BinaryData = base.CreateQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.BinaryData>("BinaryData");
                }
                return this._BinaryData;
            }
        }
        
        /// <summary>
        /// There are no comments for PlatformUserRole in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("PlatformUserRole")]
        public Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.PlatformUserRole> PlatformUserRole
        {
            get
            {
                if ((this._PlatformUserRole == null))
                {
                    // Execute() on the returned query sends the request at once and returns the
                    // materialized PlatformUserRole entities, while foreach over the query does
                    // the same lazily on first MoveNext.
                    this._PlatformUserRole = base.CreateQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.PlatformUserRole>("PlatformUserRole");
                }
                return this._PlatformUserRole;
            }
        }
        
        /// <summary>
        /// There are no comments for ProcessWorkerInstance in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("ProcessWorkerInstance")]
        public Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ProcessWorkerInstance> ProcessWorkerInstance
        {
            get
            {
                if ((this._ProcessWorkerInstance == null))
                {
                    // Entries read here can be refreshed later by setting the context's
                    // MergeOption to OverwriteChanges before re-querying. Under the default
                    // AppendOnly, tracked ProcessWorkerInstance objects keep their first-loaded
                    // values.
                    this._ProcessWorkerInstance = base.CreateQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ProcessWorkerInstance>("ProcessWorkerInstance");
                }
                return this._ProcessWorkerInstance;
            }
        }
        
        /// <summary>
        /// There are no comments for ProviderRoleToApplicationRoleMap in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("ProviderRoleToApplicationRoleMap")]
        public Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ProviderRoleToApplicationRoleMap> ProviderRoleToApplicationRoleMap
        {
            get
            {
                if ((this._ProviderRoleToApplicationRoleMap == null))
                {
                    // Under NoTracking, entities from this ProviderRoleToApplicationRoleMap query
                    // are not added to the identity map. They cannot then be updated through
                    // UpdateObject until attached.
                    this._ProviderRoleToApplicationRoleMap = base.CreateQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ProviderRoleToApplicationRoleMap>("ProviderRoleToApplicationRoleMap");
                }
                return this._ProviderRoleToApplicationRoleMap;
            }
        }
        
        /// <summary>
        /// There are no comments for Prirolio_Core_RegisteredApiConnectionToken in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("Prirolio_Core_RegisteredApiConnectionToken")]
        public Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.RegisteredApiConnectionToken> Prirolio_Core_RegisteredApiConnectionToken
        {
            get
            {
                if ((this._Prirolio_Core_RegisteredApiConnectionToken == null))
                {
                    // Both the property and the set string carry the Prirolio_Core_ prefix, while
                    // the element type is RegisteredApiConnectionToken. Searching by the type name
                    // alone will not find this set's name.
                    this._Prirolio_Core_RegisteredApiConnectionToken = base.CreateQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.RegisteredApiConnectionToken>("Prirolio_Core_RegisteredApiConnectionToken");
                }
                return this._Prirolio_Core_RegisteredApiConnectionToken;
            }
        }
        
        /// <summary>
        /// There are no comments for Prirolio_Core_RemotePlatformConnection in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("Prirolio_Core_RemotePlatformConnection")]
        public Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.RemotePlatformConnection> Prirolio_Core_RemotePlatformConnection
        {
            get
            {
                if ((this._Prirolio_Core_RemotePlatformConnection == null))
                {
                    // The same prefixed-name rule applies: requests from this root target <service
                    // root>/Prirolio_Core_RemotePlatformConnection, and the materialized objects
                    // are RemotePlatformConnection instances.
                    this._Prirolio_Core_RemotePlatformConnection = base.CreateQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.RemotePlatformConnection>("Prirolio_Core_RemotePlatformConnection");
                }
                return this._Prirolio_Core_RemotePlatformConnection;
            }
        }
        
        /// <summary>
        /// There are no comments for SystemSetting in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("SystemSetting")]
        public Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.SystemSetting> SystemSetting
        {
            get
            {
                if ((this._SystemSetting == null))
                {
                    // A SystemSetting read through this query is a client copy. Changing one
                    // locally alters nothing on the service until it is passed to UpdateObject and
                    // SaveChanges runs on this context.
                    this._SystemSetting = base.CreateQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.SystemSetting>("SystemSetting");
                }
                return this._SystemSetting;
            }
        }
        
        /// <summary>
        /// There are no comments for DisabledSecurityDescriptor in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("DisabledSecurityDescriptor")]
        public Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.DisabledSecurityDescriptor> DisabledSecurityDescriptor
        {
            get
            {
                if ((this._DisabledSecurityDescriptor == null))
                {
                    // The getter adds no filtering of its own, so an unmodified enumeration of
                    // DisabledSecurityDescriptor returns whatever the service exposes for that
                    // set, subject to its paging.
                    this._DisabledSecurityDescriptor = base.CreateQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.DisabledSecurityDescriptor>("DisabledSecurityDescriptor");
                }
                return this._DisabledSecurityDescriptor;
            }
        }
        
        /// <summary>
        /// There are no comments for PlatformUserBase in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("PlatformUserBase")]
        public Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.PlatformUser> PlatformUserBase
        {
            // This is the entry point for PlatformUser entities. The set they live in is named
            // PlatformUserBase, so the set name and the element type differ here, unlike most
            // properties in this class.
            get
            {
                if ((this._PlatformUserBase == null))
                {
                    // The set string PlatformUserBase goes into the URL, while PlatformUser drives
                    // materialization. Changing either one independently breaks requests or
                    // deserialization of the returned users.
                    this._PlatformUserBase = base.CreateQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.PlatformUser>("PlatformUserBase");
                }
                return this._PlatformUserBase;
            }
        }
        
        /// <summary>
        /// There are no comments for Localization in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("Localization")]
        public Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.Localization> Localization
        {
            get
            {
                if ((this._Localization == null))
                {
                    // Results from the Localization set are materialized as Localization objects.
                    // Composing per-culture or per-key filters on the returned root leaves the
                    // shared root untouched.
                    this._Localization = base.CreateQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.Localization>("Localization");
                }
                return this._Localization;
            }
        }
        
        /// <summary>
        /// There are no comments for ResourceOverride in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("ResourceOverride")]
        public Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ResourceOverride> ResourceOverride
        {
            get
            {
                if ((this._ResourceOverride == null))
                {
                    // As with the other roots, enumerating ResourceOverride twice issues two
                    // requests. Under the default merge option the second pass returns the already
                    // tracked objects for keys seen before.
                    this._ResourceOverride = base.CreateQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ResourceOverride>("ResourceOverride");
                }
                return this._ResourceOverride;
            }
        }
        
        /// <summary>
        /// There are no comments for UserLogin in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("UserLogin")]
        public Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.UserLogin> UserLogin
        {
            get
            {
                if ((this._UserLogin == null))
                {
                    // The UserLogin query is created once per context. Code that needs current
                    // login data should enumerate again or change the merge option, since cached
                    // roots hold no results themselves.
                    this._UserLogin = base.CreateQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.UserLogin>("UserLogin");
                }
                return this._UserLogin;
            }
        }
        
        /// <summary>
        /// There are no comments for UserSetting in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("UserSetting")]
        public Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.UserSetting> UserSetting
        {
            get
            {
                if ((this._UserSetting == null))
                {
                    // The returned UserSetting query is the shared root. Callers compose their own
                    // filters on it, and those filters never change what later reads of this
                    // property return.
                    this._UserSetting = base.CreateQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.UserSetting>("UserSetting");
                }
                return this._UserSetting;
            }
        }
        
        /// <summary>
        /// Adds CmDevice to the specified container.
        /// </summary>
        /// <param name="cmDevice">The entity to add.</param>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        public void AddToCmDevice(global::ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmDevice cmDevice)
        {
            // AddObject puts the device into the context in the Added state and sends nothing. A
            // later SaveChanges on this same Container sends it as a POST to <service
            // root>/CmDevice. A null argument is rejected by AddObject, and adding an entity the
            // context already tracks raises InvalidOperationException.
            base.AddObject("CmDevice", cmDevice);
        }
        
        /// <summary>
        /// Adds CmUser to the specified container.
        /// </summary>
        /// <param name="cmUser">The entity to add.</param>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        public void AddToCmUser(global::ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmUser cmUser)
        {
            // The "CmUser" string names the target set and ends up in the POST URI at save time,
            // so it must match the service's set name exactly. The CmUser argument is not
            // inspected here.
            base.AddObject("CmUser", cmUser);
        }
        
        /// <summary>
        /// Adds CmLogicalDisks to the specified container.
        /// </summary>
        /// <param name="cmLogicalDisk">The  entity to add.</param>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        public void AddToCmLogicalDisk(global::ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmLogicalDisk cmLogicalDisk)
        {
            // To cancel a queued CmLogicalDisk before saving, the caller can Detach it from this
            // context. Once SaveChanges succeeds, the entity's state becomes Unchanged and it
            // stays tracked.
            base.AddObject("CmLogicalDisk", cmLogicalDisk);
        }
        
        /// <summary>
        /// Adds CmCollections to the specified container.
        /// </summary>
        /// <param name="cmCollection">The  entity to add.</param>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        public void AddToCmCollection(global::ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmCollection cmCollection)
        {
            // Adding a CmCollection only queues the insert. If the save fails, SaveChanges reports
            // it through a DataServiceRequestException, so callers should inspect that exception
            // rather than assume the POST went through.
            base.AddObject("CmCollection", cmCollection);
        }
        
        /// <summary>
        /// Adds Prirolio_ConfigurationManager_Portal_Core_Models_ConfigurationManager_CmCollectionResourceRelationship to the specified container.
        /// </summary>
        /// <param name="cmCollectionResourceRelationship">The  entity to add.</param>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        public void AddToPrirolio_ConfigurationManager_Portal_Core_Models_ConfigurationManager_CmCollectionResourceRelationship(global::ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmCollectionResourceRelationship cmCollectionResourceRelationship)
        {
            // AddObject only registers the relationship entity for insertion. It creates no
            // navigation links between existing objects, so any association the service expects
            // through links needs AddLink or SetLink calls as well. The long prefixed string is
            // the set name the service uses.
            base.AddObject("Prirolio_ConfigurationManager_Portal_Core_Models_ConfigurationManager_CmCollectionResourceRelationship", cmCollectionResourceRelationship);
        }
        
        /// <summary>
        /// Adds CmApplicationLatest to the specified container.
        /// </summary>
        /// <param name="cmApplicationLatest">The entity to add.</param>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        public void AddToCmApplicationLatest(global::ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmApplicationLatest cmApplicationLatest)
        {
            // Several queued adds, such as CmApplicationLatest together with CmDeploymentType, can
            // go to the service in one batch by calling SaveChanges with a batch option. A single
            // changeset makes them succeed or fail together.
            base.AddObject("CmApplicationLatest", cmApplicationLatest);
        }
        
        /// <summary>
        /// Adds CmDeploymentType to the specified container.
        /// </summary>
        /// <param name="cmDeploymentType">The  entity to add.</param>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        public void AddToCmDeploymentType(global::ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmDeploymentType cmDeploymentType)
        {
            // The CmDeploymentType entity joins the same change tracker as every other add on this
            // context. One SaveChanges call sends it along with any other pending inserts, updates
            // and deletes.
            base.AddObject("CmDeploymentType", cmDeploymentType);
        }
        
        /// <summary>
        /// Adds CmEvalResult to the specified container.
        /// </summary>
        /// <param name="cmEvalResult">The  entity to add.</param>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        public void AddToCmEvalResult(global::ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmEvalResult cmEvalResult)
        {
            // This method does not check the CmEvalResult's values. Problems with required or
            // invalid fields appear only when the service answers the POST during SaveChanges.
            base.AddObject("CmEvalResult", cmEvalResult);
        }
        
        /// <summary>
        /// Adds CmOperatingSystems to the specified container.
        /// </summary>
        /// <param name="cmOperatingSystem">The  entity to add.</param>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        public void AddToCmOperatingSystem(global::ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmOperatingSystem cmOperatingSystem)
        {
            // The "CmOperatingSystem" string and the method suffix share the same name. The
            // string, not the method name, determines where the entity is posted.
            base.AddObject("CmOperatingSystem", cmOperatingSystem);
        }
        
        /// <summary>
        /// Adds CmOSDetails to the specified container.
        /// </summary>
        /// <param name="cmOSDetails">The entity to add.</param>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        public void AddToCmOSDetails(global::ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmOSDetails cmOSDetails)
        {
            // Adding the same CmOSDetails object a second time, before or after saving, fails
            // because the context is already tracking it. Updates to a tracked object go through
            // UpdateObject instead.
            base.AddObject("CmOSDetails", cmOSDetails);
        }
        
        /// <summary>
        /// Adds CmPackages to the specified container.
        /// </summary>
        /// <param name="cmPackage">The  entity to add.</param>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        public void AddToCmPackage(global::ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmPackage cmPackage)
        {
            // The CmPackage is held by reference in the context, so changes to the object's
            // properties before SaveChanges are included in the POST body sent then.
            base.AddObject("CmPackage", cmPackage);
        }
        
        /// <summary>
        /// Adds CmProgram to the specified container.
        /// </summary>
        /// <param name="cmProgram">The entity to add.</param>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        public void AddToCmProgram(global::ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmProgram cmProgram)
        {
            // A queued CmProgram that depends on another entity, such as a package, is posted as
            // an independent insert. Ordering or linking between them is up to the caller's
            // sequence of calls and any link calls.
            base.AddObject("CmProgram", cmProgram);
        }
        
        /// <summary>
        /// Adds CmScheduleToken to the specified container.
        /// </summary>
        /// <param name="cmScheduleToken">The  entity to add.</param>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        public void AddToCmScheduleToken(global::ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmScheduleToken cmScheduleToken)
        {
            // Like the other AddTo methods, this returns nothing and gives no key back. Any
            // server-assigned values for the CmScheduleToken are known only after SaveChanges
            // completes.
            base.AddObject("CmScheduleToken", cmScheduleToken);
        }
        
        /// <summary>
        /// Adds CmSDMPackageLocalizedData to the specified container.
        /// </summary>
        /// <param name="cmSDMPackageLocalizedData">The  entity to add.</param>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        public void AddToCmSDMPackageLocalizedData(global::ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmSDMPackageLocalizedData cmSDMPackageLocalizedData)
        {
            // The target set is CmSDMPackageLocalizedData. An entity added here is posted there on
            // save, and one left unsaved is lost with the context instance.
            base.AddObject("CmSDMPackageLocalizedData", cmSDMPackageLocalizedData);
        }
        
        /// <summary>
        /// Adds CmTaskSequencePackage to the specified container.
        /// </summary>
        /// <param name="cmTaskSequencePackage">The  entity to add.</param>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        public void AddToCmTaskSequencePackage(global::ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmTaskSequencePackage cmTaskSequencePackage)
        {
            // Inserting a CmTaskSequencePackage uses the same AddObject path. Until SaveChanges
            // runs it exists only in this context's tracker and is invisible to queries sent to
            // the service.
            base.AddObject("CmTaskSequencePackage", cmTaskSequencePackage);
        }
        
        /// <summary>
        /// Adds CmTaskSequenceReference to the specified container.
        /// </summary>
        /// <param name="cmTaskSequenceReference">The  entity to add.</param>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        public void AddToCmTaskSequenceReference(global::ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmTaskSequenceReference cmTaskSequenceReference)
        {
            // Queries sent before SaveChanges do not see this CmTaskSequenceReference, because it
            // is still only queued in the tracker rather than stored by the service.
            base.AddObject("CmTaskSequenceReference", cmTaskSequenceReference);
        }
        
        /// <summary>
        /// Adds Prirolio_ConfigurationManager_Portal_Core_Models_ConfigurationManager_CmResource to the specified container.
        /// </summary>
        /// <param name="cmResource">The  entity to add.</param>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        public void AddToPrirolio_ConfigurationManager_Portal_Core_Models_ConfigurationManager_CmResource(global::ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmResource cmResource)
        {
            // The set name carries the long
            // Prirolio_ConfigurationManager_Portal_Core_Models_ConfigurationManager_ prefix while
            // the element type is CmResource. The insert is posted to that prefixed set, not to a
            // set named CmResource.
            base.AddObject("Prirolio_ConfigurationManager_Portal_Core_Models_ConfigurationManager_CmResource", cmResource);
        }
        
        /// <summary>
        /// Adds CmpNotification to the specified container.
        /// </summary>
        /// <param name="cmpNotification">The entity to add.</param>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        public void AddToCmpNotification(global::ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.Notifier.CmpNotification cmpNotification)
        {
            // CmpNotification comes from the Notifier model namespace rather than the
            // ConfigurationManager one, but it is queued the same way and posted to <service
            // root>/CmpNotification on save.
            base.AddObject("CmpNotification", cmpNotification);
        }
        
        /// <summary>
        /// Adds CmpNotificationLocalizedBody to the specified container.
        /// </summary>
        /// <param name="cmpNotificationLocalizedBody">The  entity to add.</param>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        public void AddToCmpNotificationLocalizedBody(global::ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.Notifier.CmpNotificationLocalizedBody cmpNotificationLocalizedBody)
        {
            // The localized body is queued as a separate entity in the
            // CmpNotificationLocalizedBody set. Adding it does not attach it to a CmpNotification,
            // so any association has to be set on the entity or through link calls before
            // SaveChanges.
            base.AddObject("CmpNotificationLocalizedBody", cmpNotificationLocalizedBody);
        }
    }
}
