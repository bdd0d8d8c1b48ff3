namespace ConfigMgr.TickerClient.ServiceClients.Action
{
    using System;
    
    /// <summary>
    /// Extends the functionality of this entity.
    /// </summary>
    public static partial class ExtensionMethods
    {
        /// <summary>
        /// Adds the specified data pin item to the specified dashboard.
        /// </summary>
        /// <param name="source">Complex parameter specifying the data pin to add to dashboard.</param>
        [Microsoft.OData.Client.OriginalNameAttribute("PinToDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmPackage> source, global::System.Nullable<long> DashboardId)
        {
            // The action is reached by adding a path segment to the source's request URI. That
            // only works when the source can take more segments after it. A source that ends in a
            // non-composable function cannot, so the call is refused here.
            if ((source.IsComposable == false))
            {
                // This is thrown while the query is being built, before any request leaves the
                // client. The caller gets the failure without a round trip to the service.
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            // This only builds the request. Nothing is sent until the caller executes the returned
            // query. Both "Action.PinToDashboard" and "DashboardId" are sent exactly as written,
            // so they must match the service's qualified action name and parameter name. A null
            // DashboardId is passed on without any check here.
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new Microsoft.OData.Client.BodyOperationParameter("DashboardId", DashboardId));
        }
        /// <summary>
        /// Adds the specified data pin item to the specified dashboard.
        /// </summary>
        /// <param name="source">Complex parameter specifying the data pin to add to dashboard.</param>
        [Microsoft.OData.Client.OriginalNameAttribute("PinToDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmProgram> source, global::System.Nullable<long> DashboardId)
        {
            // This is the same composability rule as the CmPackage overload. Only the bound
            // element type differs, and that type alone decides at compile time which overload
            // runs.
            if ((source.IsComposable == false))
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            // This uses the same action segment and body parameter as every other overload. The
            // service tells the bound types apart by the URI the source already points at.
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new Microsoft.OData.Client.BodyOperationParameter("DashboardId", DashboardId));
        }
        /// <summary>
        /// Adds the specified data pin item to the specified dashboard.
        /// </summary>
        /// <param name="source">Complex parameter specifying the data pin to add to dashboard.</param>
        [Microsoft.OData.Client.OriginalNameAttribute("PinToDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmScheduleToken> source, global::System.Nullable<long> DashboardId)
        {
            // The URI gets an extra segment here too, so a non-composable source is refused before
            // the request is built.
            if ((source.IsComposable == false))
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            // The request is built for a CmScheduleToken source, but it is not sent until the
            // caller executes the result.
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new Microsoft.OData.Client.BodyOperationParameter("DashboardId", DashboardId));
        }
        /// <summary>
        /// Adds the specified data pin item to the specified dashboard.
        /// </summary>
        /// <param name="source">Complex parameter specifying the data pin to add to dashboard.</param>
        [Microsoft.OData.Client.OriginalNameAttribute("PinToDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmSDMPackageLocalizedData> source, global::System.Nullable<long> DashboardId)
        {
            // A non-composable source is refused for the same reason as in the other overloads:
            // the action needs a further URI segment.
            if ((source.IsComposable == false))
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            // The literal action and parameter names must stay identical across overloads, or this
            // binding would call a different server operation.
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new Microsoft.OData.Client.BodyOperationParameter("DashboardId", DashboardId));
        }
        /// <summary>
        /// Adds the specified data pin item to the specified dashboard.
        /// </summary>
        /// <param name="source">Complex parameter specifying the data pin to add to dashboard.</param>
        [Microsoft.OData.Client.OriginalNameAttribute("PinToDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmDevice> source, global::System.Nullable<long> DashboardId)
        {
            // The device query must stay composable, because the action is added after its last
            // segment.
            if ((source.IsComposable == false))
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            // The request is built only, not sent. DashboardId is sent in the body, not the URI,
            // under the exact name "DashboardId".
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new Microsoft.OData.Client.BodyOperationParameter("DashboardId", DashboardId));
        }
        /// <summary>
        /// Adds the specified data pin item to the specified dashboard.
        /// </summary>
        /// <param name="source">Complex parameter specifying the data pin to add to dashboard.</param>
        [Microsoft.OData.Client.OriginalNameAttribute("PinToDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmTaskSequencePackage> source, global::System.Nullable<long> DashboardId)
        {
            // Task sequence package sources follow the same rule. Failing here avoids sending a
            // URI the service cannot parse.
            if ((source.IsComposable == false))
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            // This returns a single PinnedItem query. The result type is the same whichever entity
            // is pinned.
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new Microsoft.OData.Client.BodyOperationParameter("DashboardId", DashboardId));
        }
        /// <summary>
        /// Adds the specified data pin item to the specified dashboard.
        /// </summary>
        /// <param name="source">Complex parameter specifying the data pin to add to dashboard.</param>
        [Microsoft.OData.Client.OriginalNameAttribute("PinToDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmTaskSequenceReference> source, global::System.Nullable<long> DashboardId)
        {
            // Task sequence reference sources must also allow a further path segment.
            if ((source.IsComposable == false))
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            // The request is built only and sent when executed. A null DashboardId passes through
            // unchanged.
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new Microsoft.OData.Client.BodyOperationParameter("DashboardId", DashboardId));
        }
        /// <summary>
        /// Adds the specified data pin item to the specified dashboard.
        /// </summary>
        /// <param name="source">Complex parameter specifying the data pin to add to dashboard.</param>
        [Microsoft.OData.Client.OriginalNameAttribute("PinToDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmUser> source, global::System.Nullable<long> DashboardId)
        {
            // The user query needs to accept an added action segment. Without this check, the
            // failure would only show up at the service.
            if ((source.IsComposable == false))
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            // This uses the same action name and parameter as the other overloads. Only the source
            // URI identifies the user being pinned.
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new Microsoft.OData.Client.BodyOperationParameter("DashboardId", DashboardId));
        }
        /// <summary>
        /// Adds the specified data pin item to the specified dashboard.
        /// </summary>
        /// <param name="source">Complex parameter specifying the data pin to add to dashboard.</param>
        [Microsoft.OData.Client.OriginalNameAttribute("PinToDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmResource> source, global::System.Nullable<long> DashboardId)
        {
            // Resource sources are checked the same way before the action segment is added.
            if ((source.IsComposable == false))
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            // The request is built but not executed. The service's reply becomes the returned
            // PinnedItem.
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new Microsoft.OData.Client.BodyOperationParameter("DashboardId", DashboardId));
        }
        /// <summary>
        /// Adds the specified data pin item to the specified dashboard.
        /// </summary>
        /// <param name="source">Complex parameter specifying the data pin to add to dashboard.</param>
        [Microsoft.OData.Client.OriginalNameAttribute("PinToDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.UrlMap> source, global::System.Nullable<long> DashboardId)
        {
            // A UrlMap source must still accept a further URI segment for the action.
            if ((source.IsComposable == false))
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            // The action segment and parameter name are shared with every overload. Renaming
            // either one here alone would split this binding from the others.
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new Microsoft.OData.Client.BodyOperationParameter("DashboardId", DashboardId));
        }
        /// <summary>
        /// Adds the specified data pin item to the specified dashboard.
        /// </summary>
        /// <param name="source">Complex parameter specifying the data pin to add to dashboard.</param>
        [Microsoft.OData.Client.OriginalNameAttribute("PinToDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.WebDataBehavior> source, global::System.Nullable<long> DashboardId)
        {
            // WebDataBehavior sources are held to the same composability rule.
            if ((source.IsComposable == false))
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            // The request is built only. Executing it is left to the caller.
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new Microsoft.OData.Client.BodyOperationParameter("DashboardId", DashboardId));
        }
        /// <summary>
        /// Adds the specified data pin item to the specified dashboard.
        /// </summary>
        /// <param name="source">Complex parameter specifying the data pin to add to dashboard.</param>
        [Microsoft.OData.Client.OriginalNameAttribute("PinToDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.WebDataBehaviorBootstrapConfigItem> source, global::System.Nullable<long> DashboardId)
        {
            // A non-composable bootstrap config item source cannot take the action segment, so it
            // is refused.
            if ((source.IsComposable == false))
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            // This is the same request shape as every other overload, bound to
            // WebDataBehaviorBootstrapConfigItem.
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new Microsoft.OData.Client.BodyOperationParameter("DashboardId", DashboardId));
        }
        /// <summary>
        /// Adds the specified data pin item to the specified dashboard.
        /// </summary>
        /// <param name="source">Complex parameter specifying the data pin to add to dashboard.</param>
        [Microsoft.OData.Client.OriginalNameAttribute("PinToDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.WebDataBehaviorDependency> source, global::System.Nullable<long> DashboardId)
        {
            // Dependency sources must allow the action segment to be added after them.
            if ((source.IsComposable == false))
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            // The request is built only. DashboardId goes unchecked in the body.
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new Microsoft.OData.Client.BodyOperationParameter("DashboardId", DashboardId));
        }
        /// <summary>
        /// Adds the specified data pin item to the specified dashboard.
        /// </summary>
        /// <param name="source">Complex parameter specifying the data pin to add to dashboard.</param>
        [Microsoft.OData.Client.OriginalNameAttribute("PinToDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.WebDataTemplate> source, global::System.Nullable<long> DashboardId)
        {
            // A WebDataTemplate source is refused here if nothing can follow its last segment.
            if ((source.IsComposable == false))
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            // This is the same qualified action name. The service resolves the binding from the
            // template URI.
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new Microsoft.OData.Client.BodyOperationParameter("DashboardId", DashboardId));
        }
        /// <summary>
        /// Adds the specified data pin item to the specified dashboard.
        /// </summary>
        /// <param name="source">Complex parameter specifying the data pin to add to dashboard.</param>
        [Microsoft.OData.Client.OriginalNameAttribute("PinToDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.WebRole> source, global::System.Nullable<long> DashboardId)
        {
            // Role sources must be composable for the action segment to be appended.
            if ((source.IsComposable == false))
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            // The request is built only. The caller decides when it is sent.
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new Microsoft.OData.Client.BodyOperationParameter("DashboardId", DashboardId));
        }
        /// <summary>
        /// Adds the specified data pin item to the specified dashboard.
        /// </summary>
        /// <param name="source">Complex parameter specifying the data pin to add to dashboard.</param>
        [Microsoft.OData.Client.OriginalNameAttribute("PinToDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.WebDataTemplateTheme> source, global::System.Nullable<long> DashboardId)
        {
            // Theme sources are checked before any URI is built from them.
            if ((source.IsComposable == false))
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            // This is the same request shape, bound to WebDataTemplateTheme.
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new Microsoft.OData.Client.BodyOperationParameter("DashboardId", DashboardId));
        }
        /// <summary>
        /// Adds the specified data pin item to the specified dashboard.
        /// </summary>
        /// <param name="source">Complex parameter specifying the data pin to add to dashboard.</param>
        [Microsoft.OData.Client.OriginalNameAttribute("PinToDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.WebPage.WebPageContentItemBase> source, global::System.Nullable<long> DashboardId)
        {
            // This overload binds to the base page content type, so any query typed as
            // WebPageContentItemBase can use it. It must still be composable.
            if ((source.IsComposable == false))
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            // The action name and body parameter are shared with all other overloads.
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new Microsoft.OData.Client.BodyOperationParameter("DashboardId", DashboardId));
        }
        /// <summary>
        /// Adds the specified data pin item to the specified dashboard.
        /// </summary>
        /// <param name="source">Complex parameter specifying the data pin to add to dashboard.</param>
        [Microsoft.OData.Client.OriginalNameAttribute("PinToDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.WebPage.WebPageDefinition> source, global::System.Nullable<long> DashboardId)
        {
            // Page definition sources need to accept an added action segment.
            if ((source.IsComposable == false))
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            // The request is built only, not sent. A null DashboardId is passed as is.
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new Microsoft.OData.Client.BodyOperationParameter("DashboardId", DashboardId));
        }
        /// <summary>
        /// Adds the specified data pin item to the specified dashboard.
        /// </summary>
        /// <param name="source">Complex parameter specifying the data pin to add to dashboard.</param>
        [Microsoft.OData.Client.OriginalNameAttribute("PinToDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.WebPage.WebPageNavigationItem> source, global::System.Nullable<long> DashboardId)
        {
            // Navigation item sources follow the same composability rule.
            if ((source.IsComposable == false))
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            // This is the same request shape, bound to WebPageNavigationItem.
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new Microsoft.OData.Client.BodyOperationParameter("DashboardId", DashboardId));
        }
        /// <summary>
        /// Adds the specified data pin item to the specified dashboard.
        /// </summary>
        /// <param name="source">Complex parameter specifying the data pin to add to dashboard.</param>
        [Microsoft.OData.Client.OriginalNameAttribute("PinToDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.CardBase> source, global::System.Nullable<long> DashboardId)
        {
            // This binds to the base card type, so a query typed as CardBase can be pinned
            // directly. A non-composable source is refused.
            if ((source.IsComposable == false))
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            // The request is built only. The result is one PinnedItem.
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new Microsoft.OData.Client.BodyOperationParameter("DashboardId", DashboardId));
        }
        /// <summary>
        /// Adds the specified data pin item to the specified dashboard.
        /// </summary>
        /// <param name="source">Complex parameter specifying the data pin to add to dashboard.</param>
        [Microsoft.OData.Client.OriginalNameAttribute("PinToDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.DashboardItemBase> source, global::System.Nullable<long> DashboardId)
        {
            // This binds to the base dashboard item type. The source must accept the action
            // segment.
            if ((source.IsComposable == false))
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            // This is the same action and parameter names as the other overloads. The source URI
            // carries the item identity.
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new Microsoft.OData.Client.BodyOperationParameter("DashboardId", DashboardId));
        }
        /// <summary>
        /// Adds the specified data pin item to the specified dashboard.
        /// </summary>
        /// <param name="source">Complex parameter specifying the data pin to add to dashboard.</param>
        [Microsoft.OData.Client.OriginalNameAttribute("PinToDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.Dashboard> source, global::System.Nullable<long> DashboardId)
        {
            // Even a dashboard itself can be pinned to a dashboard. Its source must still be
            // composable.
            if ((source.IsComposable == false))
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            // DashboardId names the target dashboard, which is separate from the dashboard
            // addressed by the source URI.
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new Microsoft.OData.Client.BodyOperationParameter("DashboardId", DashboardId));
        }
        /// <summary>
        /// Adds the specified data pin item to the specified dashboard.
        /// </summary>
        /// <param name="source">Complex parameter specifying the data pin to add to dashboard.</param>
        [Microsoft.OData.Client.OriginalNameAttribute("PinToDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.EntitySetCard> source, global::System.Nullable<long> DashboardId)
        {
            // Entity set card sources are checked before the action segment is appended.
            if ((source.IsComposable == false))
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            // This is the same request shape, bound to EntitySetCard.
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new Microsoft.OData.Client.BodyOperationParameter("DashboardId", DashboardId));
        }
        /// <summary>
        /// Adds the specified data pin item to the specified dashboard.
        /// </summary>
        /// <param name="source">Complex parameter specifying the data pin to add to dashboard.</param>
        [Microsoft.OData.Client.OriginalNameAttribute("PinToDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.EntityCard> source, global::System.Nullable<long> DashboardId)
        {
            // Entity card sources must allow a further path segment.
            if ((source.IsComposable == false))
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            // The request is built only and executed by the caller.
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new Microsoft.OData.Client.BodyOperationParameter("DashboardId", DashboardId));
        }
        /// <summary>
        /// Adds the specified data pin item to the specified dashboard.
        /// </summary>
        /// <param name="source">Complex parameter specifying the data pin to add to dashboard.</param>
        [Microsoft.OData.Client.OriginalNameAttribute("PinToDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.FunctionCard> source, global::System.Nullable<long> DashboardId)
        {
            // Function card sources are held to the same composability rule.
            if ((source.IsComposable == false))
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            // This is the same action name and body parameter, bound to FunctionCard.
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new Microsoft.OData.Client.BodyOperationParameter("DashboardId", DashboardId));
        }
        /// <summary>
        /// Adds the specified data pin item to the specified dashboard.
        /// </summary>
        /// <param name="source">Complex parameter specifying the data pin to add to dashboard.</param>
        [Microsoft.OData.Client.OriginalNameAttribute("PinToDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> source, global::System.Nullable<long> DashboardId)
        {
            // A PinnedItem query can also be pinned again. As with every overload, it must be
            // composable.
            if ((source.IsComposable == false))
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            // The same PinnedItem source type is also accepted by Unpin below. Which action is
            // called depends only on the method used.
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new Microsoft.OData.Client.BodyOperationParameter("DashboardId", DashboardId));
        }
        /// <summary>
        /// Adds the specified data pin item to the specified dashboard.
        /// </summary>
        /// <param name="source">Complex parameter specifying the data pin to add to dashboard.</param>
        [Microsoft.OData.Client.OriginalNameAttribute("PinToDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ExtendedPlatformUser> source, global::System.Nullable<long> DashboardId)
        {
            // Extended platform user sources must accept the action segment.
            if ((source.IsComposable == false))
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            // This is the same request shape, bound to ExtendedPlatformUser. The request is built
            // only.
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new Microsoft.OData.Client.BodyOperationParameter("DashboardId", DashboardId));
        }
        /// <summary>
        /// Removes the pin item
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("Unpin")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<string> Unpin(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> source)
        {
            // Unpin is also appended as a URI segment, so it needs a composable PinnedItem source.
            if ((source.IsComposable == false))
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            // No body parameters are sent. The pinned item to remove is identified only by the
            // source URI, and the service's reply comes back as a string.
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<string>(source.Context, source.AppendRequestUri("Action.Unpin"));
        }
    }
}
