/*
 * Represents an OData client query that addresses one CmpNotification, from which callers reach
 * related entities and collections without running anything. Each navigation property first
 * refuses to go on when the query is not composable. On first access it builds a child query whose
 * path is this query's path plus the property's segment, and caches it in its own field so later
 * reads return the same object. Single-valued navigations yield typed Single wrappers that can be
 * chained further in the same way. Collection navigations yield DataServiceQuery objects created
 * through the shared context. A request is sent only when a returned query is executed or
 * enumerated.
 */
using ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager;

namespace ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.Notifier
{
    /// <summary>
    /// There are no comments for CmpNotificationSingle in the schema.
    /// </summary>
    /// <KeyProperties>
    /// Id
    /// </KeyProperties>
    [Microsoft.OData.Client.OriginalNameAttribute("CmpNotificationSingle")]
    public class CmpNotificationSingle : Microsoft.OData.Client.DataServiceQuerySingle<CmpNotification>
    {
        /// <summary>
        /// Initialize a new CmpNotificationSingle object.
        /// </summary>
        public CmpNotificationSingle(Microsoft.OData.Client.DataServiceContext context, string path)
            : base(context, path) {}

        /// <summary>
        /// Initialize a new CmpNotificationSingle object.
        /// </summary>
        public CmpNotificationSingle(Microsoft.OData.Client.DataServiceContext context, string path, bool isComposable)
            : base(context, path, isComposable) {}

        /// <summary>
        /// Initialize a new CmpNotificationSingle object.
        /// </summary>
        public CmpNotificationSingle(Microsoft.OData.Client.DataServiceQuerySingle<CmpNotification> query)
            : base(query) {}

        /// <summary>
        /// Get an entity of type Models.CmpNotificationSeverity as CmpNotificationSeverity
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("CmpNotificationSeverity")]
        public CmpNotificationSeveritySingle CmpNotificationSeverity
        {
            // Throws when the underlying query cannot take more path segments, for example a
            // function result marked non-composable. The check runs on every read, before the
            // cache, so a non-composable instance never hands out a child.
            get
            {
                if (!this.IsComposable)
                {
                    throw new global::System.NotSupportedException("The previous function is not composable.");
                }
                if (this._CmpNotificationSeverity == null)
                {
                    // GetPath appends the segment to this query's path, so a path P becomes
                    // P/CmpNotificationSeverity. The new wrapper shares this Context, so its
                    // execution and tracking go through the same client.
                    this._CmpNotificationSeverity = new CmpNotificationSeveritySingle(this.Context, GetPath("CmpNotificationSeverity"));
                }
                return this._CmpNotificationSeverity;
            }
        }
        /// <summary>
        /// Cache for the severity navigation: null until the first composable read, then reused for
        /// the life of this instance.
        /// </summary>
        private CmpNotificationSeveritySingle _CmpNotificationSeverity;
    
        /// <summary>
        /// Get an entity of type Models.ConfigurationManager.CmCollection as ConfigMgrCollection
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("ConfigMgrCollection")]
        public CmCollectionSingle ConfigMgrCollection
        {
            get
            {
                if (!this.IsComposable)
                {
                    throw new global::System.NotSupportedException("The previous function is not composable.");
                }
                if (this._ConfigMgrCollection == null)
                {
                    // Same pattern for the collection navigation, typed as CmCollectionSingle from
                    // the ConfigurationManager models namespace imported at the top.
                    this._ConfigMgrCollection = new CmCollectionSingle(this.Context, GetPath("ConfigMgrCollection"));
                }
                return this._ConfigMgrCollection;
            }
        }
        /// <summary>
        /// Stays null until it is read. Because the cache belongs to each instance, two
        /// CmpNotificationSingle objects for the same notification build separate child queries.
        /// </summary>
        private CmCollectionSingle _ConfigMgrCollection;
    
        /// <summary>
        /// Get an entity of type Models.Notifier.CmpNotificationTickerOption as CmpNotificationTickerOption
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("CmpNotificationTickerOption")]
        public CmpNotificationTickerOptionSingle CmpNotificationTickerOption
        {
            get
            {
                if (!this.IsComposable)
                {
                    throw new global::System.NotSupportedException("The previous function is not composable.");
                }
                if (this._CmpNotificationTickerOption == null)
                {
                    // The segment string passed to GetPath must match the name given in
                    // OriginalNameAttribute; otherwise the built path names a different property
                    // than the one this member claims.
                    this._CmpNotificationTickerOption = new CmpNotificationTickerOptionSingle(this.Context, GetPath("CmpNotificationTickerOption"));
                }
                return this._CmpNotificationTickerOption;
            }
        }
        private CmpNotificationTickerOptionSingle _CmpNotificationTickerOption;
    
        /// <summary>
        /// Get an entity of type Models.Notifier.CmpNotificationPopupOption as CmpNotificationPopupOption
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("CmpNotificationPopupOption")]
        public CmpNotificationPopupOptionSingle CmpNotificationPopupOption
        {
            get
            {
                if (!this.IsComposable)
                {
                    throw new global::System.NotSupportedException("The previous function is not composable.");
                }
                if (this._CmpNotificationPopupOption == null)
                {
                    // Popup option navigation, built and cached the same way. Reading it does not
                    // contact the service.
                    this._CmpNotificationPopupOption = new CmpNotificationPopupOptionSingle(this.Context, GetPath("CmpNotificationPopupOption"));
                }
                return this._CmpNotificationPopupOption;
            }
        }
        private CmpNotificationPopupOptionSingle _CmpNotificationPopupOption;
    
        /// <summary>
        /// Get an entity of type Models.Notifier.CmpNotificationToasterOption as CmpNotificationToasterOption
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("CmpNotificationToasterOption")]
        public CmpNotificationToasterOptionSingle CmpNotificationToasterOption
        {
            get
            {
                if (!this.IsComposable)
                {
                    throw new global::System.NotSupportedException("The previous function is not composable.");
                }
                if (this._CmpNotificationToasterOption == null)
                {
                    // Toaster option navigation. The returned wrapper can itself be executed or
                    // navigated further, so a chain from notification to toaster option builds one
                    // combined path.
                    this._CmpNotificationToasterOption = new CmpNotificationToasterOptionSingle(this.Context, GetPath("CmpNotificationToasterOption"));
                }
                return this._CmpNotificationToasterOption;
            }
        }
        private CmpNotificationToasterOptionSingle _CmpNotificationToasterOption;
    
        /// <summary>
        /// Get an entity set Models.Notifier.CmpNotificationLocalizedTitle as LocalizedTitles
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("LocalizedTitles")]
        public Microsoft.OData.Client.DataServiceQuery<CmpNotificationLocalizedTitle> LocalizedTitles
        {
            get
            {
                if (!this.IsComposable)
                {
                    throw new global::System.NotSupportedException("The previous function is not composable.");
                }
                if (this._LocalizedTitles == null)
                {
                    // Collection navigations use Context.CreateQuery rather than a Single wrapper.
                    // The result therefore supports LINQ operators such as filtering and ordering,
                    // which are turned into the request when it runs.
                    this._LocalizedTitles = this.Context.CreateQuery<CmpNotificationLocalizedTitle>(GetPath("LocalizedTitles"));
                }
                return this._LocalizedTitles;
            }
        }
        /// <summary>
        /// Cached query for localized titles. LINQ operators applied by callers produce new query
        /// objects, so this cached base stays unchanged for later reads.
        /// </summary>
        private Microsoft.OData.Client.DataServiceQuery<CmpNotificationLocalizedTitle> _LocalizedTitles;
    
        /// <summary>
        /// Get an entity set Models.Notifier.CmpNotificationLocalizedBody as LocalizedBodies
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("LocalizedBodies")]
        public Microsoft.OData.Client.DataServiceQuery<CmpNotificationLocalizedBody> LocalizedBodies
        {
            get
            {
                if (!this.IsComposable)
                {
                    throw new global::System.NotSupportedException("The previous function is not composable.");
                }
                if (this._LocalizedBodies == null)
                {
                    // Localized bodies follow the titles pattern and give a separate query under
                    // the LocalizedBodies segment.
                    this._LocalizedBodies = this.Context.CreateQuery<CmpNotificationLocalizedBody>(GetPath("LocalizedBodies"));
                }
                return this._LocalizedBodies;
            }
        }
        private Microsoft.OData.Client.DataServiceQuery<CmpNotificationLocalizedBody> _LocalizedBodies;
    
        /// <summary>
        /// Get an entity set Models.Notifier.CmpNotificationNamedComputer as CmpNotificationNamedComputers
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("CmpNotificationNamedComputers")]
        public Microsoft.OData.Client.DataServiceQuery<CmpNotificationNamedComputer> CmpNotificationNamedComputers
        {
            get
            {
                if (!this.IsComposable)
                {
                    throw new global::System.NotSupportedException("The previous function is not composable.");
                }
                if (this._CmpNotificationNamedComputers == null)
                {
                    // Named computers collection. Nothing here filters or pages it, so enumerating
                    // the query returns whatever the service sends for that segment.
                    this._CmpNotificationNamedComputers = this.Context.CreateQuery<CmpNotificationNamedComputer>(GetPath("CmpNotificationNamedComputers"));
                }
                return this._CmpNotificationNamedComputers;
            }
        }
        private Microsoft.OData.Client.DataServiceQuery<CmpNotificationNamedComputer> _CmpNotificationNamedComputers;
    
        /// <summary>
        /// Get an entity set Models.Notifier.CmpNotificationNamedUser as CmpNotificationNamedUsers
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("CmpNotificationNamedUsers")]
        public Microsoft.OData.Client.DataServiceQuery<CmpNotificationNamedUser> CmpNotificationNamedUsers
        {
            get
            {
                if (!this.IsComposable)
                {
                    throw new global::System.NotSupportedException("The previous function is not composable.");
                }
                if (this._CmpNotificationNamedUsers == null)
                {
                    // Named users collection, built like the other collections and guarded by the
                    // same IsComposable check.
                    this._CmpNotificationNamedUsers = this.Context.CreateQuery<CmpNotificationNamedUser>(GetPath("CmpNotificationNamedUsers"));
                }
                return this._CmpNotificationNamedUsers;
            }
        }
        /// <summary>
        /// Null until first read; after that, every access returns the same DataServiceQuery
        /// instance.
        /// </summary>
        private Microsoft.OData.Client.DataServiceQuery<CmpNotificationNamedUser> _CmpNotificationNamedUsers;
    }
}
