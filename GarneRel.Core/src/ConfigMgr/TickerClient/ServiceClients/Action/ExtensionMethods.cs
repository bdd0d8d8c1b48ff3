/*
 * Adds CreateDashboard extension methods to the OData client's single-entity queries, so code that
 * has already addressed one entity of any of 26 model types can chain a call to the service's
 * bound action and get back a deferred query typed for one PinnedItem. Each overload takes the
 * caller's DataServiceQuerySingle and rejects it if it cannot be extended. It then builds a
 * DataServiceActionQuerySingle on the same DataServiceContext, with the action's qualified name
 * appended to the source URI and the two arguments packed as body parameters. Nothing is sent
 * while these methods run; the request goes out only when the caller executes the returned query,
 * for example with GetValue or GetValueAsync. The class holds no state, and all overloads share
 * one body that differs only in the element type it extends.
 */
namespace ConfigMgr.TickerClient.ServiceClients.Action
{
    #pragma warning disable 1591

    public static partial class ExtensionMethods
    {
        #region OperationTypes_f0d0d4788b4c4e159c29b4e2ddfb84f4
    
        /// <summary>
        /// Extends a single-entity query over EntityAuditPropertyMetaData. The attribute records
        /// the service-side operation name as CreateDashboard, but it plays no part in overload
        /// resolution: the compiler picks an overload only from the element type of the source
        /// query. A query whose element type is not one of the 26 listed here will not see a
        /// CreateDashboard method at all. The method is visible only where this namespace is
        /// imported.
        /// </summary>
        [global::Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static global::Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this global::Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.EntityAuditPropertyMetaData> source, string DashboardName, global::System.Nullable<bool> IsPrivate)
        {
            // IsComposable is false when the source came from an operation that cannot be followed
            // by further path segments. Checking it first means that for such a source no URI is
            // formed and no query object is built. If source itself is null, reading IsComposable
            // throws NullReferenceException here, because an extension method can be called on a
            // null receiver.
            if ((source.IsComposable == false))
            {
                // Fails at call time, before any network traffic, so an invalid chain is reported
                // at once instead of surfacing only when the query later runs. The message text is
                // the same in every overload, so it does not say which entity type was involved.
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            // Builds the action query on source.Context, so it shares that context's base address,
            // credentials, headers and entity tracking. AppendRequestUri produces a new URI with
            // the namespace-qualified action name after the source path: a source at <base>/Set(7)
            // yields <base>/Set(7)/Action.CreateDashboard. The source query itself is not changed
            // and stays usable. The two values travel as named body parameters, not in the URI.
            // Neither argument is checked here, so null is accepted for both.
            return new global::Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), 
                    new global::Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName), 
                    new global::Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate));
        }
        
        /// <summary>
        /// Overload for EntityAuditTypeMetaData with the same body as the one above. The result is
        /// typed PinnedItem whatever the source type, so the caller's result type does not follow
        /// the entity the chain started from.
        /// </summary>
        [global::Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static global::Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this global::Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.EntityAuditTypeMetaData> source, string DashboardName, global::System.Nullable<bool> IsPrivate)
        {
            if ((source.IsComposable == false))
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            // Executing the returned query sends the action request; executing it a second time
            // sends the request again, because the query object holds no cached result of its own.
            return new global::Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), 
                    new global::Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName), 
                    new global::Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate));
        }
        
        /// <summary>
        /// Overload for EntityAuditDetail. DashboardName and IsPrivate are written as named members
        /// of the request body, so their order in this call does not decide how they are matched.
        /// </summary>
        [global::Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static global::Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this global::Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.EntityAuditDetail> source, string DashboardName, global::System.Nullable<bool> IsPrivate)
        {
            if ((source.IsComposable == false))
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            // IsPrivate is a Nullable<bool>, so it has three states: true, false, or null. Null is
            // passed through as a null body value rather than being turned into false here.
            return new global::Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), 
                    new global::Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName), 
                    new global::Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate));
        }
        
        /// <summary>
        /// Overload for EntityAuditItem. Since there is no generic version, supporting another
        /// entity type means adding one more overload with this exact body and its own element
        /// type.
        /// </summary>
        [global::Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static global::Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this global::Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.EntityAuditItem> source, string DashboardName, global::System.Nullable<bool> IsPrivate)
        {
            if ((source.IsComposable == false))
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            // The segment string must keep the Action. prefix. OData names bound actions by their
            // schema namespace, and a bare CreateDashboard segment would be read as something
            // other than this action.
            return new global::Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), 
                    new global::Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName), 
                    new global::Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate));
        }
        
        /// <summary>
        /// Overload for ExtendedEntityAttribute. The global:: prefixes on every type force lookup
        /// from the root namespace, so a nested namespace or type called Microsoft or System under
        /// ConfigMgr cannot capture these names.
        /// </summary>
        [global::Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static global::Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this global::Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ExtendedEntityAttribute> source, string DashboardName, global::System.Nullable<bool> IsPrivate)
        {
            if ((source.IsComposable == false))
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            // The returned DataServiceActionQuerySingle is a description of one request, not a
            // result. The caller has to execute it to obtain the PinnedItem, and any transport or
            // service error surfaces at that point rather than in this method.
            return new global::Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), 
                    new global::Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName), 
                    new global::Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate));
        }
        
        /// <summary>
        /// Overload for ExtendedEntityProperty; it composes on the source exactly like the others,
        /// with the composability check and then the action segment.
        /// </summary>
        [global::Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static global::Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this global::Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ExtendedEntityProperty> source, string DashboardName, global::System.Nullable<bool> IsPrivate)
        {
            if ((source.IsComposable == false))
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            return new global::Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), 
                    new global::Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName), 
                    new global::Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate));
        }
        
        /// <summary>
        /// Overload for ExtendedEntity. Because the class holds no fields, concurrent calls share
        /// nothing through it. Anything shared comes only through the DataServiceContext carried by
        /// each source.
        /// </summary>
        [global::Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static global::Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this global::Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ExtendedEntity> source, string DashboardName, global::System.Nullable<bool> IsPrivate)
        {
            if ((source.IsComposable == false))
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            // Passing source.Context rather than a new context keeps the action tied to whatever
            // the caller configured on the context, such as request pipeline hooks or merge
            // options.
            return new global::Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), 
                    new global::Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName), 
                    new global::Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate));
        }
        
        /// <summary>
        /// Overload for ExtensionGallery, with the same check, segment and parameters as every
        /// other overload.
        /// </summary>
        [global::Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static global::Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this global::Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ExtensionGallery> source, string DashboardName, global::System.Nullable<bool> IsPrivate)
        {
            if ((source.IsComposable == false))
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            // The URI grows only by the one action segment. Query options or further segments on
            // the source stay in front of it in the path, because AppendRequestUri starts from the
            // source's own request URI.
            return new global::Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), 
                    new global::Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName), 
                    new global::Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate));
        }
        
        /// <summary>
        /// Overload for FullTextIndexDefinition. A source that is non-composable is rejected before
        /// its context is read.
        /// </summary>
        [global::Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static global::Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this global::Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.FullTextIndexDefinition> source, string DashboardName, global::System.Nullable<bool> IsPrivate)
        {
            if ((source.IsComposable == false))
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            return new global::Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), 
                    new global::Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName), 
                    new global::Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate));
        }
        
        /// <summary>
        /// Overload for FullTextPropertyDefinition, identical in behavior to the overloads around
        /// it.
        /// </summary>
        [global::Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static global::Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this global::Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.FullTextPropertyDefinition> source, string DashboardName, global::System.Nullable<bool> IsPrivate)
        {
            if ((source.IsComposable == false))
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            // Renaming a BodyOperationParameter name changes the member name in the request body.
            // It must therefore keep matching the action's parameter names as the service declares
            // them, DashboardName and IsPrivate.
            return new global::Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), 
                    new global::Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName), 
                    new global::Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate));
        }
        
        /// <summary>
        /// Overload for KnownExtensionGalleryItem. Like the rest, it expects exactly one PinnedItem
        /// back when executed, since the return type is the single-value action query.
        /// </summary>
        [global::Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static global::Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this global::Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.KnownExtensionGalleryItem> source, string DashboardName, global::System.Nullable<bool> IsPrivate)
        {
            if ((source.IsComposable == false))
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            return new global::Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), 
                    new global::Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName), 
                    new global::Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate));
        }
        
        /// <summary>
        /// Overload for KnownProviderRole, using the same body as the others.
        /// </summary>
        [global::Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static global::Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this global::Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.KnownProviderRole> source, string DashboardName, global::System.Nullable<bool> IsPrivate)
        {
            if ((source.IsComposable == false))
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            // Each call allocates a fresh query and fresh parameter objects, so returned queries
            // from separate calls do not share arguments even when they extend the same source.
            return new global::Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), 
                    new global::Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName), 
                    new global::Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate));
        }
        
        /// <summary>
        /// Overload for PlatformExtension. The region around these members only groups them for
        /// editors and has no effect on compilation.
        /// </summary>
        [global::Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static global::Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this global::Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.PlatformExtension> source, string DashboardName, global::System.Nullable<bool> IsPrivate)
        {
            if ((source.IsComposable == false))
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            return new global::Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), 
                    new global::Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName), 
                    new global::Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate));
        }
        
        /// <summary>
        /// Overload for PlatformExtensionDll, with the same composability check and the same action
        /// segment.
        /// </summary>
        [global::Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static global::Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this global::Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.PlatformExtensionDll> source, string DashboardName, global::System.Nullable<bool> IsPrivate)
        {
            if ((source.IsComposable == false))
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            return new global::Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), 
                    new global::Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName), 
                    new global::Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate));
        }
        
        /// <summary>
        /// Overload for PlatformExtensionResource, identical to the overloads above it.
        /// </summary>
        [global::Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static global::Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this global::Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.PlatformExtensionResource> source, string DashboardName, global::System.Nullable<bool> IsPrivate)
        {
            if ((source.IsComposable == false))
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            // Async callers can execute the returned query with GetValueAsync on the same context.
            // The request built here is the same whichever execution path is used.
            return new global::Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), 
                    new global::Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName), 
                    new global::Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate));
        }
        
        /// <summary>
        /// Overload for AuthToken. Only the element type of the source differs; the action name,
        /// parameters and result type are unchanged.
        /// </summary>
        [global::Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static global::Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this global::Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.AuthToken> source, string DashboardName, global::System.Nullable<bool> IsPrivate)
        {
            if ((source.IsComposable == false))
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            return new global::Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), 
                    new global::Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName), 
                    new global::Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate));
        }
        
        /// <summary>
        /// Overload for BinaryData, following the same pattern.
        /// </summary>
        [global::Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static global::Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this global::Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.BinaryData> source, string DashboardName, global::System.Nullable<bool> IsPrivate)
        {
            if ((source.IsComposable == false))
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            return new global::Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), 
                    new global::Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName), 
                    new global::Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate));
        }
        
        /// <summary>
        /// Overload for PlatformUserRole. A caller that holds a query over a collection rather than
        /// a single entity cannot use this overload, because it extends only
        /// DataServiceQuerySingle.
        /// </summary>
        [global::Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static global::Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this global::Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.PlatformUserRole> source, string DashboardName, global::System.Nullable<bool> IsPrivate)
        {
            if ((source.IsComposable == false))
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            return new global::Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), 
                    new global::Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName), 
                    new global::Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate));
        }
        
        /// <summary>
        /// Overload for ProcessWorkerInstance, identical in body.
        /// </summary>
        [global::Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static global::Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this global::Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ProcessWorkerInstance> source, string DashboardName, global::System.Nullable<bool> IsPrivate)
        {
            if ((source.IsComposable == false))
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            return new global::Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), 
                    new global::Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName), 
                    new global::Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate));
        }
        
        /// <summary>
        /// Overload for ProviderRoleToApplicationRoleMap, with the same check, segment and body
        /// parameters as the rest.
        /// </summary>
        [global::Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static global::Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this global::Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ProviderRoleToApplicationRoleMap> source, string DashboardName, global::System.Nullable<bool> IsPrivate)
        {
            if ((source.IsComposable == false))
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            return new global::Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), 
                    new global::Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName), 
                    new global::Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate));
        }
        
        /// <summary>
        /// Overload for RegisteredApiConnectionToken. The source's key and path determine which
        /// entity the action is bound to; this method adds nothing to identify it.
        /// </summary>
        [global::Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static global::Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this global::Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.RegisteredApiConnectionToken> source, string DashboardName, global::System.Nullable<bool> IsPrivate)
        {
            if ((source.IsComposable == false))
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            return new global::Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), 
                    new global::Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName), 
                    new global::Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate));
        }
        
        /// <summary>
        /// Overload for RemotePlatformConnection, following the same pattern.
        /// </summary>
        [global::Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static global::Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this global::Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.RemotePlatformConnection> source, string DashboardName, global::System.Nullable<bool> IsPrivate)
        {
            if ((source.IsComposable == false))
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            return new global::Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), 
                    new global::Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName), 
                    new global::Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate));
        }
        
        /// <summary>
        /// Overload for SystemSetting, with the same body as every overload here.
        /// </summary>
        [global::Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static global::Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this global::Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.SystemSetting> source, string DashboardName, global::System.Nullable<bool> IsPrivate)
        {
            if ((source.IsComposable == false))
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            // As with every overload, the only per-type difference in the built query is the path
            // inherited from the source; the action segment and the parameter names stay fixed.
            return new global::Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), 
                    new global::Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName), 
                    new global::Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate));
        }
        
        /// <summary>
        /// Overload for DisabledSecurityDescriptor, identical in check, URI building and
        /// parameters.
        /// </summary>
        [global::Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static global::Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this global::Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.DisabledSecurityDescriptor> source, string DashboardName, global::System.Nullable<bool> IsPrivate)
        {
            if ((source.IsComposable == false))
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            return new global::Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), 
                    new global::Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName), 
                    new global::Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate));
        }
        
        /// <summary>
        /// Overload for PlatformUser, following the same pattern.
        /// </summary>
        [global::Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static global::Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this global::Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.PlatformUser> source, string DashboardName, global::System.Nullable<bool> IsPrivate)
        {
            if ((source.IsComposable == false))
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            return new global::Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), 
                    new global::Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName), 
                    new global::Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate));
        }
        
        /// <summary>
        /// Overload for Localization, the last of the 26. After the namespace closes, the
        /// documentation warning silenced at the top of the class is restored.
        /// </summary>
        [global::Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static global::Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this global::Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.Localization> source, string DashboardName, global::System.Nullable<bool> IsPrivate)
        {
            if ((source.IsComposable == false))
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            // Same construction as every overload: shared context, source URI plus
            // /Action.CreateDashboard, and DashboardName and IsPrivate as body parameters, sent
            // only when the returned query is executed.
            return new global::Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), 
                    new global::Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName), 
                    new global::Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate));
        }
        #endregion
    }
}
#pragma warning restore 1591
