/*
 * Exposes each entity set that the OData service publishes for task sequences, resources,
 * notifications, web UI dashboards and pages, work scheduling, platform users and authentication
 * roles as a query root on the Container data service context. Every property follows the same
 * path: on first read it asks the base DataServiceContext to build a DataServiceQuery for a fixed
 * entity set name, stores it in a field for that set, and returns that same object on every later
 * read. Reading a property sends nothing to the service. A request goes out only when a caller
 * enumerates or executes the query, or a query composed from it. All sets share this context's
 * base URI and entity tracking.
 */
namespace ConfigMgr.TickerClient.ServiceClients.Action
{
    /// <summary>
    /// There are no comments for ConfigMgr.TickerClient.ServiceClients.Action.Container in the schema.
    /// </summary>
    [Microsoft.OData.Client.OriginalNameAttribute("Container")]
    public partial class Container : Microsoft.OData.Client.DataServiceContext
    {
        /// <summary>
        /// The OriginalNameAttribute value and the string passed to CreateQuery below both hold the
        /// service's entity set name. The CreateQuery string becomes the set segment of the request
        /// URI, so it must match the set name in the service metadata. If it does not, queries
        /// built from this property fail when they run, not when the property is read.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("CmTaskSequencePackage")]
        public Microsoft.OData.Client.DataServiceQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmTaskSequencePackage> CmTaskSequencePackage
        {
            // The first read builds the query and later reads only return the stored object, so
            // two reads on one Container give the same reference.
            get
            {
                // A null field means this set has not been read yet on this context. No code here
                // ever clears the field once it is assigned, so the query object lives as long as
                // the Container.
                if ((this._CmTaskSequencePackage == null))
                {
                    // CreateQuery only describes a query rooted at the context's base URI followed
                    // by the set name CmTaskSequencePackage. The element type given here decides
                    // what each returned entry is materialized into, so it has to fit the entries
                    // the set returns.
                    this._CmTaskSequencePackage = base.CreateQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmTaskSequencePackage>("CmTaskSequencePackage");
                }
                // Callers compose filters on the returned object with LINQ or AddQueryOption.
                // Those calls produce new query instances, so the cached root stays unfiltered for
                // the next caller. For example, Where(...).Take(5) turns into a $filter plus
                // $top=5 on a new query.
                return this._CmTaskSequencePackage;
            }
        }
        
        /// <summary>
        /// Task sequence references have their own set and their own cached field. Reading
        /// CmTaskSequencePackage does not create this query, and reading this property does not
        /// create that one.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("CmTaskSequenceReference")]
        public Microsoft.OData.Client.DataServiceQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmTaskSequenceReference> CmTaskSequenceReference
        {
            get
            {
                if ((this._CmTaskSequenceReference == null))
                {
                    // This query targets CmTaskSequenceReference. Enumerating it twice sends two
                    // requests, because the query object holds no results, only the request
                    // description.
                    this._CmTaskSequenceReference = base.CreateQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmTaskSequenceReference>("CmTaskSequenceReference");
                }
                return this._CmTaskSequenceReference;
            }
        }
        
        /// <summary>
        /// Here the set name is the long underscore-joined string, while the element type is just
        /// CmResource. The property copies the set name, so callers must use this long property
        /// name to reach resources.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("Prirolio_ConfigurationManager_Portal_Core_Models_ConfigurationManager_CmResource")]
        public Microsoft.OData.Client.DataServiceQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmResource> Prirolio_ConfigurationManager_Portal_Core_Models_ConfigurationManager_CmResource
        {
            get
            {
                if ((this._Prirolio_ConfigurationManager_Portal_Core_Models_ConfigurationManager_CmResource == null))
                {
                    // The long string must be kept letter for letter. Shortening it to CmResource
                    // in CreateQuery would address a different set segment on the service.
                    this._Prirolio_ConfigurationManager_Portal_Core_Models_ConfigurationManager_CmResource = base.CreateQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmResource>("Prirolio_ConfigurationManager_Portal_Core_Models_ConfigurationManager_CmResource");
                }
                return this._Prirolio_ConfigurationManager_Portal_Core_Models_ConfigurationManager_CmResource;
            }
        }
        
        /// <summary>
        /// From here through CmUserDeviceRelation the element types come from the Notifier models
        /// namespace. Each set is a separate root here. Related rows, such as the localized body or
        /// title of a notification, are reached through their own set or by expanding a query. No
        /// property here follows those links.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("CmpNotification")]
        public Microsoft.OData.Client.DataServiceQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.Notifier.CmpNotification> CmpNotification
        {
            get
            {
                if ((this._CmpNotification == null))
                {
                    // Entries that a query on this set materializes are tracked by this context
                    // according to its MergeOption. Reading the same notification again through
                    // this query can therefore update or keep the tracked instance, depending on
                    // that option.
                    this._CmpNotification = base.CreateQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.Notifier.CmpNotification>("CmpNotification");
                }
                return this._CmpNotification;
            }
        }
        
        /// <summary>
        /// Localized notification bodies are read from their own set. Filtering them for one
        /// notification has to be composed on the returned query, for example with Where, which
        /// adds a $filter.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("CmpNotificationLocalizedBody")]
        public Microsoft.OData.Client.DataServiceQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.Notifier.CmpNotificationLocalizedBody> CmpNotificationLocalizedBody
        {
            get
            {
                if ((this._CmpNotificationLocalizedBody == null))
                {
                    // The set name string is the same as the property name, so the request goes to
                    // CmpNotificationLocalizedBody.
                    this._CmpNotificationLocalizedBody = base.CreateQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.Notifier.CmpNotificationLocalizedBody>("CmpNotificationLocalizedBody");
                }
                return this._CmpNotificationLocalizedBody;
            }
        }
        
        /// <summary>
        /// The localized severity set is distinct from CmpNotificationSeverity further down. The
        /// two queries address different set segments and materialize into different element types.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("CmpNotificationLocalizedSeverity")]
        public Microsoft.OData.Client.DataServiceQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.Notifier.CmpNotificationLocalizedSeverity> CmpNotificationLocalizedSeverity
        {
            get
            {
                if ((this._CmpNotificationLocalizedSeverity == null))
                {
                    // The query is built once per context. Later reads reuse it even if the base
                    // URI of the context is read again, since the base URI is taken into account
                    // when the query is executed.
                    this._CmpNotificationLocalizedSeverity = base.CreateQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.Notifier.CmpNotificationLocalizedSeverity>("CmpNotificationLocalizedSeverity");
                }
                return this._CmpNotificationLocalizedSeverity;
            }
        }
        
        /// <summary>
        /// Localized titles follow the same lazy path as the localized bodies and severities above.
        /// Each of the three keeps its own field, so none of them is created until it is read.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("CmpNotificationLocalizedTitle")]
        public Microsoft.OData.Client.DataServiceQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.Notifier.CmpNotificationLocalizedTitle> CmpNotificationLocalizedTitle
        {
            get
            {
                if ((this._CmpNotificationLocalizedTitle == null))
                {
                    // The CmpNotificationLocalizedTitle string must agree with the attribute value
                    // above. Changing only one of them makes the property name map and the request
                    // URI disagree.
                    this._CmpNotificationLocalizedTitle = base.CreateQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.Notifier.CmpNotificationLocalizedTitle>("CmpNotificationLocalizedTitle");
                }
                return this._CmpNotificationLocalizedTitle;
            }
        }
        
        /// <summary>
        /// Named computers for notifications are queried from CmpNotificationNamedComputer. Results
        /// are materialized as CmpNotificationNamedComputer objects from the Notifier namespace.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("CmpNotificationNamedComputer")]
        public Microsoft.OData.Client.DataServiceQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.Notifier.CmpNotificationNamedComputer> CmpNotificationNamedComputer
        {
            get
            {
                if ((this._CmpNotificationNamedComputer == null))
                {
                    // Nothing is requested here. Enumeration, Execute or an async execute call on
                    // this query, or on one composed from it, is what contacts the service.
                    this._CmpNotificationNamedComputer = base.CreateQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.Notifier.CmpNotificationNamedComputer>("CmpNotificationNamedComputer");
                }
                return this._CmpNotificationNamedComputer;
            }
        }
        
        /// <summary>
        /// Named users form a separate set from named computers. A caller that needs both issues
        /// two queries, one on each property.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("CmpNotificationNamedUser")]
        public Microsoft.OData.Client.DataServiceQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.Notifier.CmpNotificationNamedUser> CmpNotificationNamedUser
        {
            get
            {
                if ((this._CmpNotificationNamedUser == null))
                {
                    // The cached root is shared by all callers of this Container. Composing on it
                    // is harmless, because composition returns new queries and leaves this object
                    // as it was.
                    this._CmpNotificationNamedUser = base.CreateQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.Notifier.CmpNotificationNamedUser>("CmpNotificationNamedUser");
                }
                return this._CmpNotificationNamedUser;
            }
        }
        
        /// <summary>
        /// The popup, ticker and toaster option sets below are three separate roots, each typed to
        /// its own option class in the Notifier namespace.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("CmpNotificationPopupOption")]
        public Microsoft.OData.Client.DataServiceQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.Notifier.CmpNotificationPopupOption> CmpNotificationPopupOption
        {
            get
            {
                if ((this._CmpNotificationPopupOption == null))
                {
                    // The set name CmpNotificationPopupOption goes into the URI as is. Applying
                    // Select to the returned query adds $select to a new query, not to this cached
                    // one.
                    this._CmpNotificationPopupOption = base.CreateQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.Notifier.CmpNotificationPopupOption>("CmpNotificationPopupOption");
                }
                return this._CmpNotificationPopupOption;
            }
        }
        
        /// <summary>
        /// CmpNotificationSeverity is the plain severity set, as opposed to
        /// CmpNotificationLocalizedSeverity above. Picking the wrong property reaches the other set
        /// and the other element type.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("CmpNotificationSeverity")]
        public Microsoft.OData.Client.DataServiceQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.Notifier.CmpNotificationSeverity> CmpNotificationSeverity
        {
            get
            {
                if ((this._CmpNotificationSeverity == null))
                {
                    // If the service splits results into pages, one enumeration of this query
                    // yields only the first page. Further pages need the continuation returned
                    // with the query response.
                    this._CmpNotificationSeverity = base.CreateQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.Notifier.CmpNotificationSeverity>("CmpNotificationSeverity");
                }
                return this._CmpNotificationSeverity;
            }
        }
        
        /// <summary>
        /// Notification templates are read from their own set. New templates are added through the
        /// context with AddObject and the same set name string, then sent with SaveChanges.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("CmpNotificationTemplate")]
        public Microsoft.OData.Client.DataServiceQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.Notifier.CmpNotificationTemplate> CmpNotificationTemplate
        {
            get
            {
                if ((this._CmpNotificationTemplate == null))
                {
                    // Because AddObject takes the set name as a string, it must use
                    // CmpNotificationTemplate exactly as passed to CreateQuery here. Otherwise the
                    // insert goes to a different set.
                    this._CmpNotificationTemplate = base.CreateQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.Notifier.CmpNotificationTemplate>("CmpNotificationTemplate");
                }
                return this._CmpNotificationTemplate;
            }
        }
        
        /// <summary>
        /// The ticker option set follows the popup option set in shape. Only the set name and the
        /// element type change, so the request goes to CmpNotificationTickerOption.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("CmpNotificationTickerOption")]
        public Microsoft.OData.Client.DataServiceQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.Notifier.CmpNotificationTickerOption> CmpNotificationTickerOption
        {
            get
            {
                if ((this._CmpNotificationTickerOption == null))
                {
                    // The query root is created lazily. A context that never reads this property
                    // never builds a query for ticker options.
                    this._CmpNotificationTickerOption = base.CreateQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.Notifier.CmpNotificationTickerOption>("CmpNotificationTickerOption");
                }
                return this._CmpNotificationTickerOption;
            }
        }
        
        /// <summary>
        /// Toaster options complete the three option sets for notifications, each cached separately
        /// on this context.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("CmpNotificationToasterOption")]
        public Microsoft.OData.Client.DataServiceQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.Notifier.CmpNotificationToasterOption> CmpNotificationToasterOption
        {
            get
            {
                if ((this._CmpNotificationToasterOption == null))
                {
                    // The element type CmpNotificationToasterOption must fit the entries this set
                    // returns. A mismatch only shows up when results are materialized, not at this
                    // call.
                    this._CmpNotificationToasterOption = base.CreateQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.Notifier.CmpNotificationToasterOption>("CmpNotificationToasterOption");
                }
                return this._CmpNotificationToasterOption;
            }
        }
        
        /// <summary>
        /// This set relates users to devices and is the last one typed from the Notifier namespace.
        /// Queries on it return relation rows, which a caller joins with user or computer data by
        /// querying the other sets.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("CmpUserDeviceRelation")]
        public Microsoft.OData.Client.DataServiceQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.Notifier.CmpUserDeviceRelation> CmpUserDeviceRelation
        {
            get
            {
                if ((this._CmpUserDeviceRelation == null))
                {
                    // OrderBy on the returned query adds $orderby to a new query. This cached root
                    // carries no ordering.
                    this._CmpUserDeviceRelation = base.CreateQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.Notifier.CmpUserDeviceRelation>("CmpUserDeviceRelation");
                }
                return this._CmpUserDeviceRelation;
            }
        }
        
        /// <summary>
        /// From here through PinnedItem the element types come from the WebUi Dashboards models
        /// namespace. Each card or dashboard kind has its own set and its own cached query.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("EntitySetCard")]
        public Microsoft.OData.Client.DataServiceQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.EntitySetCard> EntitySetCard
        {
            get
            {
                if ((this._EntitySetCard == null))
                {
                    // The set name EntitySetCard is passed as is. Results are materialized as
                    // EntitySetCard objects.
                    this._EntitySetCard = base.CreateQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.EntitySetCard>("EntitySetCard");
                }
                return this._EntitySetCard;
            }
        }
        
        /// <summary>
        /// EntityCard is queried separately from EntitySetCard. The names differ by one word and
        /// lead to different set segments.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("EntityCard")]
        public Microsoft.OData.Client.DataServiceQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.EntityCard> EntityCard
        {
            get
            {
                if ((this._EntityCard == null))
                {
                    this._EntityCard = base.CreateQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.EntityCard>("EntityCard");
                }
                return this._EntityCard;
            }
        }
        
        /// <summary>
        /// Function cards have their own root. A query on this set returns only the entries the
        /// service exposes under FunctionCard.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("FunctionCard")]
        public Microsoft.OData.Client.DataServiceQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.FunctionCard> FunctionCard
        {
            get
            {
                if ((this._FunctionCard == null))
                {
                    this._FunctionCard = base.CreateQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.FunctionCard>("FunctionCard");
                }
                return this._FunctionCard;
            }
        }
        
        /// <summary>
        /// CardBase is exposed as its own set, with CardBase as the element type passed to
        /// CreateQuery.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("CardBase")]
        public Microsoft.OData.Client.DataServiceQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.CardBase> CardBase
        {
            get
            {
                if ((this._CardBase == null))
                {
                    this._CardBase = base.CreateQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.CardBase>("CardBase");
                }
                return this._CardBase;
            }
        }
        
        /// <summary>
        /// Dashboards are read from the Dashboard set. Tracked dashboards share this context's
        /// entity tracker with every other set here.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("Dashboard")]
        public Microsoft.OData.Client.DataServiceQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.Dashboard> Dashboard
        {
            get
            {
                if ((this._Dashboard == null))
                {
                    this._Dashboard = base.CreateQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.Dashboard>("Dashboard");
                }
                return this._Dashboard;
            }
        }
        
        /// <summary>
        /// DashboardItemBase is queried as its own set and typed as DashboardItemBase.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("DashboardItemBase")]
        public Microsoft.OData.Client.DataServiceQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.DashboardItemBase> DashboardItemBase
        {
            get
            {
                if ((this._DashboardItemBase == null))
                {
                    this._DashboardItemBase = base.CreateQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.DashboardItemBase>("DashboardItemBase");
                }
                return this._DashboardItemBase;
            }
        }
        
        /// <summary>
        /// Pinned items end the Dashboards group. Requests go to PinnedItem, and entries are
        /// materialized as PinnedItem objects.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("PinnedItem")]
        public Microsoft.OData.Client.DataServiceQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinnedItem
        {
            get
            {
                if ((this._PinnedItem == null))
                {
                    this._PinnedItem = base.CreateQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>("PinnedItem");
                }
                return this._PinnedItem;
            }
        }
        
        /// <summary>
        /// The next three sets take their element types from the WebUi WebPage models namespace,
        /// not from Dashboards.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("WebPageNavigationItem")]
        public Microsoft.OData.Client.DataServiceQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.WebPage.WebPageNavigationItem> WebPageNavigationItem
        {
            get
            {
                if ((this._WebPageNavigationItem == null))
                {
                    // The query is cached after this assignment, so later reads skip CreateQuery
                    // entirely.
                    this._WebPageNavigationItem = base.CreateQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.WebPage.WebPageNavigationItem>("WebPageNavigationItem");
                }
                return this._WebPageNavigationItem;
            }
        }
        
        /// <summary>
        /// The content item set is separate from the navigation item set above. Each is a root of
        /// its own and is not derived from the other here.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("WebPageContentItemBase")]
        public Microsoft.OData.Client.DataServiceQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.WebPage.WebPageContentItemBase> WebPageContentItemBase
        {
            get
            {
                if ((this._WebPageContentItemBase == null))
                {
                    this._WebPageContentItemBase = base.CreateQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.WebPage.WebPageContentItemBase>("WebPageContentItemBase");
                }
                return this._WebPageContentItemBase;
            }
        }
        
        /// <summary>
        /// WebPageDefinition closes the WebPage group. Its set name equals the property name and
        /// the type name.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("WebPageDefinition")]
        public Microsoft.OData.Client.DataServiceQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.WebPage.WebPageDefinition> WebPageDefinition
        {
            get
            {
                if ((this._WebPageDefinition == null))
                {
                    this._WebPageDefinition = base.CreateQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.WebPage.WebPageDefinition>("WebPageDefinition");
                }
                return this._WebPageDefinition;
            }
        }
        
        /// <summary>
        /// From UrlMap through WebDataTemplateTheme the element types sit directly in the WebUi
        /// models namespace, outside the Dashboards and WebPage namespaces.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("UrlMap")]
        public Microsoft.OData.Client.DataServiceQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.UrlMap> UrlMap
        {
            get
            {
                if ((this._UrlMap == null))
                {
                    this._UrlMap = base.CreateQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.UrlMap>("UrlMap");
                }
                return this._UrlMap;
            }
        }
        
        /// <summary>
        /// WebDataBehavior and the two sets that follow it are three separate roots. Their
        /// configuration items and dependencies are not loaded along with a behavior query.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("WebDataBehavior")]
        public Microsoft.OData.Client.DataServiceQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.WebDataBehavior> WebDataBehavior
        {
            get
            {
                if ((this._WebDataBehavior == null))
                {
                    this._WebDataBehavior = base.CreateQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.WebDataBehavior>("WebDataBehavior");
                }
                return this._WebDataBehavior;
            }
        }
        
        /// <summary>
        /// The bootstrap config item set is read on its own. A caller that needs the items of one
        /// behavior filters this query.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("WebDataBehaviorBootstrapConfigItem")]
        public Microsoft.OData.Client.DataServiceQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.WebDataBehaviorBootstrapConfigItem> WebDataBehaviorBootstrapConfigItem
        {
            get
            {
                if ((this._WebDataBehaviorBootstrapConfigItem == null))
                {
                    this._WebDataBehaviorBootstrapConfigItem = base.CreateQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.WebDataBehaviorBootstrapConfigItem>("WebDataBehaviorBootstrapConfigItem");
                }
                return this._WebDataBehaviorBootstrapConfigItem;
            }
        }
        
        /// <summary>
        /// Dependencies of behaviors come from WebDataBehaviorDependency, typed to the matching
        /// dependency class.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("WebDataBehaviorDependency")]
        public Microsoft.OData.Client.DataServiceQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.WebDataBehaviorDependency> WebDataBehaviorDependency
        {
            get
            {
                if ((this._WebDataBehaviorDependency == null))
                {
                    this._WebDataBehaviorDependency = base.CreateQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.WebDataBehaviorDependency>("WebDataBehaviorDependency");
                }
                return this._WebDataBehaviorDependency;
            }
        }
        
        /// <summary>
        /// Templates are queried from WebDataTemplate. The theme set further down is a different
        /// set with a different element type.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("WebDataTemplate")]
        public Microsoft.OData.Client.DataServiceQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.WebDataTemplate> WebDataTemplate
        {
            get
            {
                if ((this._WebDataTemplate == null))
                {
                    this._WebDataTemplate = base.CreateQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.WebDataTemplate>("WebDataTemplate");
                }
                return this._WebDataTemplate;
            }
        }
        
        /// <summary>
        /// WebRole is its own set in the WebUi models namespace. It is kept apart from the
        /// authentication roles at the end of this class.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("WebRole")]
        public Microsoft.OData.Client.DataServiceQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.WebRole> WebRole
        {
            get
            {
                if ((this._WebRole == null))
                {
                    this._WebRole = base.CreateQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.WebRole>("WebRole");
                }
                return this._WebRole;
            }
        }
        
        /// <summary>
        /// Template themes end the WebUi group. The set name WebDataTemplateTheme is passed as is
        /// to CreateQuery.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("WebDataTemplateTheme")]
        public Microsoft.OData.Client.DataServiceQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.WebDataTemplateTheme> WebDataTemplateTheme
        {
            get
            {
                if ((this._WebDataTemplateTheme == null))
                {
                    this._WebDataTemplateTheme = base.CreateQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.WebDataTemplateTheme>("WebDataTemplateTheme");
                }
                return this._WebDataTemplateTheme;
            }
        }
        
        /// <summary>
        /// The scheduler sets are exposed with a "Prirolio_Core_" prefix on the service side. That
        /// prefix is part of the set name and must be kept in the CreateQuery argument.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("Prirolio_Core_ScheduleDefinition")]
        public Microsoft.OData.Client.DataServiceQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.WorkScheduler.ScheduleDefinition> Prirolio_Core_ScheduleDefinition
        {
            get
            {
                if ((this._Prirolio_Core_ScheduleDefinition == null))
                {
                    // The element type comes from the WorkScheduler models namespace, while the
                    // set name carries the prefix. So the property name, the attribute value and
                    // this string all keep the prefix, and only the type name drops it.
                    this._Prirolio_Core_ScheduleDefinition = base.CreateQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.WorkScheduler.ScheduleDefinition>("Prirolio_Core_ScheduleDefinition");
                }
                return this._Prirolio_Core_ScheduleDefinition;
            }
        }
        
        /// <summary>
        /// Task definitions for the scheduler are a separate set from schedule definitions, with
        /// their own cached field.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("Prirolio_Core_ScheduledTaskDefinition")]
        public Microsoft.OData.Client.DataServiceQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.WorkScheduler.ScheduledTaskDefinition> Prirolio_Core_ScheduledTaskDefinition
        {
            get
            {
                if ((this._Prirolio_Core_ScheduledTaskDefinition == null))
                {
                    this._Prirolio_Core_ScheduledTaskDefinition = base.CreateQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.WorkScheduler.ScheduledTaskDefinition>("Prirolio_Core_ScheduledTaskDefinition");
                }
                return this._Prirolio_Core_ScheduledTaskDefinition;
            }
        }
        
        /// <summary>
        /// Execution history items are read from their own set. Paging on the service side, if any,
        /// applies per enumeration, as described for the other sets.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("Prirolio_Core_ScheduledTaskExecutionHistoryItem")]
        public Microsoft.OData.Client.DataServiceQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.WorkScheduler.ScheduledTaskExecutionHistoryItem> Prirolio_Core_ScheduledTaskExecutionHistoryItem
        {
            get
            {
                if ((this._Prirolio_Core_ScheduledTaskExecutionHistoryItem == null))
                {
                    // The query only describes the history set. To limit a large history, compose
                    // Take or Where on the returned query so the service receives $top or $filter.
                    this._Prirolio_Core_ScheduledTaskExecutionHistoryItem = base.CreateQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.WorkScheduler.ScheduledTaskExecutionHistoryItem>("Prirolio_Core_ScheduledTaskExecutionHistoryItem");
                }
                return this._Prirolio_Core_ScheduledTaskExecutionHistoryItem;
            }
        }
        
        /// <summary>
        /// Here the set name and the element type differ. Requests go to PlatformUser, while each
        /// returned entry is materialized as ExtendedPlatformUser from the DataAccess models
        /// namespace.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("PlatformUser")]
        public Microsoft.OData.Client.DataServiceQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ExtendedPlatformUser> PlatformUser
        {
            get
            {
                if ((this._PlatformUser == null))
                {
                    // The set name PlatformUser has no prefix, unlike the neighbouring Core sets,
                    // so the property, the attribute and this string all use the bare name.
                    this._PlatformUser = base.CreateQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ExtendedPlatformUser>("PlatformUser");
                }
                return this._PlatformUser;
            }
        }
        
        /// <summary>
        /// This set is a relation between authentication filters and authentication roles. Like the
        /// other "Prirolio_Core_" sets, it keeps the prefixed name in both the attribute and the
        /// CreateQuery argument.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("Prirolio_Core_AuthenticationFilterToAuthenticationRole")]
        public Microsoft.OData.Client.DataServiceQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.AuthenticationFilterToAuthenticationRole> Prirolio_Core_AuthenticationFilterToAuthenticationRole
        {
            get
            {
                if ((this._Prirolio_Core_AuthenticationFilterToAuthenticationRole == null))
                {
                    this._Prirolio_Core_AuthenticationFilterToAuthenticationRole = base.CreateQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.AuthenticationFilterToAuthenticationRole>("Prirolio_Core_AuthenticationFilterToAuthenticationRole");
                }
                return this._Prirolio_Core_AuthenticationFilterToAuthenticationRole;
            }
        }
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("Prirolio_Core_AuthenticationRole")]
        public Microsoft.OData.Client.DataServiceQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.AuthenticationRole> Prirolio_Core_AuthenticationRole
        {
            // Authentication roles are read from the prefixed set. Rows of the relation set above
            // point to roles, but those roles are fetched only by querying this property.
            get
            {
                if ((this._Prirolio_Core_AuthenticationRole == null))
                {
                    this._Prirolio_Core_AuthenticationRole = base.CreateQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.AuthenticationRole>("Prirolio_Core_AuthenticationRole");
                }
                // The same query object is returned for the life of this Container, like every
                // other set root here.
                return this._Prirolio_Core_AuthenticationRole;
            }
        }
    }
}
