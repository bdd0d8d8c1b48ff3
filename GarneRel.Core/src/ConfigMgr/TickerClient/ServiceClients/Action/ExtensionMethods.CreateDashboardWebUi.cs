/*
 * Builds deferred calls to an OData action named CreateDashboard, which can be chained off a
 * single-entity query of any of 26 element types. Each overload differs only in the element type
 * of its source query. Every overload takes the same path: it rejects a source whose IsComposable
 * flag is false, then creates a DataServiceActionQuerySingle<PinnedItem>. That new query shares
 * the source's context, extends the source request URI with the segment Action.CreateDashboard,
 * and carries DashboardName and IsPrivate as body parameters. No state is kept between calls and
 * no request is sent here; the caller runs the returned query later, for example through GetValue
 * or GetValueAsync.
 */
namespace ConfigMgr.TickerClient.ServiceClients.Action
{
    public static partial class ExtensionMethods
    {
        /// <summary>
        /// Binds the action to a DataServiceQuerySingle&lt;CmPackage&gt;.
        /// DataServiceQuerySingle&lt;T&gt; is a generic class and therefore invariant, so only a
        /// query whose static element type is exactly CmPackage picks this overload. Queries of
        /// other element types need their own overloads, which is why the same method is repeated
        /// below. The OriginalName attribute gives the action name as the service model spells it;
        /// here it equals the C# method name.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmPackage> source, string DashboardName, global::System.Nullable<bool> IsPrivate)
        {
            // Composability is checked first, so a source that cannot take another path segment
            // fails at once with NotSupportedException. This happens before any URI or parameter
            // array is built.
            if (!source.IsComposable)
            {
                // Every overload throws this same message, so the exception text alone does not
                // tell which source element type was involved; the stack trace does.
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            // The new query reuses source.Context, so it runs under the same context as the query
            // it extends. AppendRequestUri returns the source URI with the segment added: a source
            // addressing Items(5) yields Items(5)/Action.CreateDashboard. Both body parameters are
            // always present. Their names are string literals, so renaming the C# parameters
            // leaves the request unchanged, while editing the literals changes the names the
            // service receives.
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), new Microsoft.OData.Client.BodyOperationParameter[] {
        new Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName),
        new Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate)});
        }
        
        /// <summary>
        /// Same action for a CmProgram source. The body copies the CmPackage overload word for
        /// word. Any change to the segment, the parameter literals or the composability check must
        /// be repeated in every overload, or callers will get different requests depending on their
        /// source type.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmProgram> source, string DashboardName, global::System.Nullable<bool> IsPrivate)
        {
            if (!source.IsComposable)
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            // A null IsPrivate is still put into the parameter array rather than left out; how a
            // null value is written into the request body is decided by the OData client, not
            // here.
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), new Microsoft.OData.Client.BodyOperationParameter[] {
        new Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName),
        new Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate)});
        }
        
        /// <summary>
        /// Overload for CmScheduleToken queries. Like every overload, it returns a PinnedItem query
        /// whatever the source element type is. The caller reads the action's result as PinnedItem,
        /// not as CmScheduleToken.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmScheduleToken> source, string DashboardName, global::System.Nullable<bool> IsPrivate)
        {
            if (!source.IsComposable)
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), new Microsoft.OData.Client.BodyOperationParameter[] {
        new Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName),
        new Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate)});
        }
        
        /// <summary>
        /// Overload for CmSDMPackageLocalizedData. This method does no check of its own on
        /// DashboardName; whatever string the caller passes is handed to the parameter as given,
        /// and any validation is left to the OData client or the service.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmSDMPackageLocalizedData> source, string DashboardName, global::System.Nullable<bool> IsPrivate)
        {
            if (!source.IsComposable)
            {
                // Since the method throws instead of returning, a caller holding a non-composable
                // source gets no query object at all, so there is nothing to execute or retry from
                // this call.
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), new Microsoft.OData.Client.BodyOperationParameter[] {
        new Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName),
        new Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate)});
        }
        
        /// <summary>
        /// Overload for CmDevice queries. Calling it only builds a query object. The action is not
        /// invoked until that object is executed, so a returned query that is never executed has no
        /// effect on the service.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmDevice> source, string DashboardName, global::System.Nullable<bool> IsPrivate)
        {
            if (!source.IsComposable)
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), new Microsoft.OData.Client.BodyOperationParameter[] {
        new Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName),
        new Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate)});
        }
        
        /// <summary>
        /// Overload for CmTaskSequencePackage. Each call returns a new query object, so executing
        /// two returned queries sends two separate action requests to the service.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmTaskSequencePackage> source, string DashboardName, global::System.Nullable<bool> IsPrivate)
        {
            if (!source.IsComposable)
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), new Microsoft.OData.Client.BodyOperationParameter[] {
        new Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName),
        new Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate)});
        }
        
        /// <summary>
        /// Overload for CmTaskSequenceReference. AppendRequestUri produces a new URI from the
        /// source rather than changing the source query, so the same source can still be used to
        /// read its entity or to build further calls.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmTaskSequenceReference> source, string DashboardName, global::System.Nullable<bool> IsPrivate)
        {
            if (!source.IsComposable)
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), new Microsoft.OData.Client.BodyOperationParameter[] {
        new Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName),
        new Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate)});
        }
        
        /// <summary>
        /// Overload for CmUser queries. Apart from the element type in the signature, the check,
        /// the URI segment and the parameter list match the other overloads exactly.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmUser> source, string DashboardName, global::System.Nullable<bool> IsPrivate)
        {
            if (!source.IsComposable)
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), new Microsoft.OData.Client.BodyOperationParameter[] {
        new Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName),
        new Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate)});
        }
        
        /// <summary>
        /// Overload for CmResource. IsPrivate is a nullable bool, so the caller may pass true,
        /// false or null. No default is chosen here; the value is forwarded unchanged as the
        /// IsPrivate body parameter.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmResource> source, string DashboardName, global::System.Nullable<bool> IsPrivate)
        {
            if (!source.IsComposable)
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), new Microsoft.OData.Client.BodyOperationParameter[] {
        new Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName),
        new Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate)});
        }
        
        /// <summary>
        /// First of the overloads whose source element types come from the WebUi models namespace
        /// rather than the ConfigurationManager one. The action segment and the returned PinnedItem
        /// type are the same for both groups.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.UrlMap> source, string DashboardName, global::System.Nullable<bool> IsPrivate)
        {
            if (!source.IsComposable)
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            // The segment is appended to whatever URI the UrlMap source holds, so the entity the
            // action applies to is chosen entirely by how the source query was built.
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), new Microsoft.OData.Client.BodyOperationParameter[] {
        new Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName),
        new Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate)});
        }
        
        /// <summary>
        /// Overload for WebDataBehavior queries. It follows the same check-then-build sequence; the
        /// only difference from its neighbours is which query type the extension method accepts.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.WebDataBehavior> source, string DashboardName, global::System.Nullable<bool> IsPrivate)
        {
            if (!source.IsComposable)
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), new Microsoft.OData.Client.BodyOperationParameter[] {
        new Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName),
        new Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate)});
        }
        
        /// <summary>
        /// Overload for WebDataBehaviorBootstrapConfigItem. Because the source type is part of the
        /// signature, removing this overload would turn a call on such a query into a compile error
        /// rather than a fallback to another overload.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.WebDataBehaviorBootstrapConfigItem> source, string DashboardName, global::System.Nullable<bool> IsPrivate)
        {
            if (!source.IsComposable)
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), new Microsoft.OData.Client.BodyOperationParameter[] {
        new Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName),
        new Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate)});
        }
        
        /// <summary>
        /// Overload for WebDataBehaviorDependency. The result type stays PinnedItem even though the
        /// source's element type is unrelated to it in this code.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.WebDataBehaviorDependency> source, string DashboardName, global::System.Nullable<bool> IsPrivate)
        {
            if (!source.IsComposable)
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            // Parameter order in the array is DashboardName then IsPrivate, the same in every
            // overload. The parameters are identified by their names, not their position.
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), new Microsoft.OData.Client.BodyOperationParameter[] {
        new Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName),
        new Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate)});
        }
        
        /// <summary>
        /// Overload for WebDataTemplate queries. A source whose IsComposable flag is false is
        /// rejected before the context is read or a URI is built.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.WebDataTemplate> source, string DashboardName, global::System.Nullable<bool> IsPrivate)
        {
            if (!source.IsComposable)
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), new Microsoft.OData.Client.BodyOperationParameter[] {
        new Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName),
        new Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate)});
        }
        
        /// <summary>
        /// Overload for WebRole. The returned query shares the WebRole source's context, so it is
        /// executed through the same context that built the source.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.WebRole> source, string DashboardName, global::System.Nullable<bool> IsPrivate)
        {
            if (!source.IsComposable)
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), new Microsoft.OData.Client.BodyOperationParameter[] {
        new Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName),
        new Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate)});
        }
        
        /// <summary>
        /// Overload for WebDataTemplateTheme. It returns a single-result action query, so executing
        /// it yields one PinnedItem rather than a collection.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.WebDataTemplateTheme> source, string DashboardName, global::System.Nullable<bool> IsPrivate)
        {
            if (!source.IsComposable)
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), new Microsoft.OData.Client.BodyOperationParameter[] {
        new Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName),
        new Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate)});
        }
        
        /// <summary>
        /// Overload for WebPageContentItemBase. Generic classes are invariant, so a query typed for
        /// some other element type does not convert to this parameter type even if that type
        /// derives from WebPageContentItemBase. Each such element type needs an exact overload.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.WebPage.WebPageContentItemBase> source, string DashboardName, global::System.Nullable<bool> IsPrivate)
        {
            if (!source.IsComposable)
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), new Microsoft.OData.Client.BodyOperationParameter[] {
        new Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName),
        new Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate)});
        }
        
        /// <summary>
        /// Overload for WebPageDefinition queries. It shares the action segment, parameter names
        /// and error handling with all the other overloads.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.WebPage.WebPageDefinition> source, string DashboardName, global::System.Nullable<bool> IsPrivate)
        {
            if (!source.IsComposable)
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), new Microsoft.OData.Client.BodyOperationParameter[] {
        new Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName),
        new Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate)});
        }
        
        /// <summary>
        /// Overload for WebPageNavigationItem. Nothing about the navigation item is read here; only
        /// its query URI and context are carried into the action call.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.WebPage.WebPageNavigationItem> source, string DashboardName, global::System.Nullable<bool> IsPrivate)
        {
            if (!source.IsComposable)
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), new Microsoft.OData.Client.BodyOperationParameter[] {
        new Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName),
        new Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate)});
        }
        
        /// <summary>
        /// Overload for CardBase. The invariance point for WebPageContentItemBase holds here too:
        /// queries typed for the other card types listed below bind to their own overloads, not to
        /// this one.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.CardBase> source, string DashboardName, global::System.Nullable<bool> IsPrivate)
        {
            if (!source.IsComposable)
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            // The PinnedItem type argument fixes how the client reads the response. The shape of
            // the action's result is decided here, not by the source's element type.
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), new Microsoft.OData.Client.BodyOperationParameter[] {
        new Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName),
        new Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate)});
        }
        
        /// <summary>
        /// Overload for DashboardItemBase queries. It binds only when the query's static element
        /// type is exactly DashboardItemBase.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.DashboardItemBase> source, string DashboardName, global::System.Nullable<bool> IsPrivate)
        {
            if (!source.IsComposable)
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), new Microsoft.OData.Client.BodyOperationParameter[] {
        new Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName),
        new Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate)});
        }
        
        /// <summary>
        /// Overload for a Dashboard source. The Dashboard entity is addressed only through the URI
        /// path. DashboardName is a separate body value supplied by the caller, not taken from the
        /// source entity.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.Dashboard> source, string DashboardName, global::System.Nullable<bool> IsPrivate)
        {
            if (!source.IsComposable)
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), new Microsoft.OData.Client.BodyOperationParameter[] {
        new Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName),
        new Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate)});
        }
        
        /// <summary>
        /// Overload for EntitySetCard. The body is the same as in every other overload, so the
        /// request depends only on the source URI, the context and the two argument values.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.EntitySetCard> source, string DashboardName, global::System.Nullable<bool> IsPrivate)
        {
            if (!source.IsComposable)
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), new Microsoft.OData.Client.BodyOperationParameter[] {
        new Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName),
        new Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate)});
        }
        
        /// <summary>
        /// Overload for EntityCard queries. The same rules apply: a composable source is required,
        /// the query is built here but not executed, and the result is a PinnedItem.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.EntityCard> source, string DashboardName, global::System.Nullable<bool> IsPrivate)
        {
            if (!source.IsComposable)
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            // Both BodyOperationParameter objects are created on every call, even when the
            // returned query is never executed.
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), new Microsoft.OData.Client.BodyOperationParameter[] {
        new Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName),
        new Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate)});
        }
        
        /// <summary>
        /// Overload for FunctionCard. A source built from a function call that the client marks as
        /// not composable is rejected by the check below instead of getting the action segment
        /// appended.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.FunctionCard> source, string DashboardName, global::System.Nullable<bool> IsPrivate)
        {
            if (!source.IsComposable)
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), new Microsoft.OData.Client.BodyOperationParameter[] {
        new Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName),
        new Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate)});
        }
        
        /// <summary>
        /// Overload for a PinnedItem source, the same type the action returns. The result is a
        /// DataServiceActionQuerySingle, not a DataServiceQuerySingle, so it does not match this
        /// parameter type and cannot be fed back in to chain a second CreateDashboard call.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> source, string DashboardName, global::System.Nullable<bool> IsPrivate)
        {
            // As in every overload, the composability check runs before anything else, so a
            // PinnedItem source that cannot be composed never produces an action URI.
            if (!source.IsComposable)
            {
                throw new global::System.NotSupportedException("The previous function is not composable.");
            }
            // The returned query has the same element type as this overload's source. It is still
            // a separate action query, built from the source's context and a new URI that ends in
            // Action.CreateDashboard.
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), new Microsoft.OData.Client.BodyOperationParameter[] {
        new Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName),
        new Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate)});
        }
    }
}
