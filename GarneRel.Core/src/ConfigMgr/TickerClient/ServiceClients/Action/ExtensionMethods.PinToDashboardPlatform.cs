/*
 * Builds OData bound-action calls from a query that targets one entity. Each method first checks
 * that the source query can be extended. It then appends a qualified action segment to the source
 * request URI and wraps that URI in a DataServiceActionQuerySingle typed to PinnedItem, together
 * with the source's DataServiceContext and the caller's arguments as body parameters. Nothing is
 * sent when these methods run: the POST happens only when the caller executes the returned query,
 * for example with GetValue or GetValueAsync. CreateDashboard binds to ExtendedPlatformUser, while
 * the PinToDashboard overloads are identical apart from the entity type they accept as receiver.
 */
namespace ConfigMgr.TickerClient.ServiceClients.Action
{
    #region Namespaces
    
    using System;
    using Microsoft.OData.Client;
    using System.Xml.Serialization;
    using ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models;
    
    #endregion

    public static partial class ExtensionMethods
    {
        /// <summary>
        /// Creates a dashboard through the action bound to one ExtendedPlatformUser.
        /// OriginalNameAttribute ties this method to the model name CreateDashboard, so renaming
        /// the C# method alone does not change what is called. Neither argument is checked for null
        /// here, so a null DashboardName or IsPrivate is passed on as it stands.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this DataServiceQuerySingle<ExtendedPlatformUser> source, string DashboardName, Nullable<bool> IsPrivate)
        {
            // IsComposable is false when the source query cannot take further URI segments.
            // Checking it before anything is built means the caller gets the error while composing
            // the query, not later when executing it.
            if (!source.IsComposable)
            {
                // Every method in this class throws this same message, so the stack trace, not the
                // text, shows which method rejected its source.
                throw new NotSupportedException("The previous function is not composable.");
            }
            // Example: if the source URI ends with a key segment such as (5), the new URI is that
            // URI followed by /Action.CreateDashboard. DashboardName and IsPrivate become two body
            // parameters whose names must match the action's parameter names in the service model.
            // The result is read as a PinnedItem, the same result type every PinToDashboard
            // overload uses.
            return new DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), new BodyOperationParameter("DashboardName", DashboardName), new BodyOperationParameter("IsPrivate", IsPrivate));
        }

        /// <summary>
        /// Pins one AuthenticationFilterToAuthenticationRole entity to the dashboard given by
        /// DashboardId. C# picks among the PinToDashboard overloads by the static type of the
        /// DataServiceQuerySingle the call is made on. Every overload sends the same segment and
        /// parameter.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("PinToDashboard")]
        public static DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this DataServiceQuerySingle<AuthenticationFilterToAuthenticationRole> source, Nullable<long> DashboardId)
        {
            // Same guard as CreateDashboard, and it runs first for the same reason: a
            // non-composable source is refused before any action query exists.
            if (!source.IsComposable)
            {
                throw new NotSupportedException("The previous function is not composable.");
            }
            // DashboardId is the only body parameter. A null value is not rejected here; whatever
            // the server does with a missing id is decided there.
            return new DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new BodyOperationParameter("DashboardId", DashboardId));
        }

        /// <summary>
        /// Overload for a single AuthenticationRole. The receiver must be a DataServiceQuerySingle,
        /// a query that already addresses one entity, because the action is appended to that
        /// entity's URI.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("PinToDashboard")]
        public static DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this DataServiceQuerySingle<AuthenticationRole> source, Nullable<long> DashboardId)
        {
            // AppendRequestUri assumes the source URI may be extended. Without this check, a
            // non-composable source would still yield an action URI.
            if (!source.IsComposable)
            {
                throw new NotSupportedException("The previous function is not composable.");
            }
            // The segment is the literal Action.PinToDashboard for every entity type. The server
            // can tell the targets apart only by the entity path that comes before it in the URI.
            return new DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new BodyOperationParameter("DashboardId", DashboardId));
        }

        /// <summary>
        /// Pins one ApplyEntityAuthorizationFilter entity. Like its siblings, it returns a deferred
        /// query, so no network call is made until the result is executed.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("PinToDashboard")]
        public static DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this DataServiceQuerySingle<ApplyEntityAuthorizationFilter> source, Nullable<long> DashboardId)
        {
            if (!source.IsComposable)
            {
                throw new NotSupportedException("The previous function is not composable.");
            }
            // Example: with DashboardId = 12, the body carries one parameter named DashboardId
            // with value 12. The URI is the source entity's URI with /Action.PinToDashboard
            // appended.
            return new DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new BodyOperationParameter("DashboardId", DashboardId));
        }

        /// <summary>
        /// Pins one CpexMigrationHistory entity. The OriginalName value is PinToDashboard on each
        /// overload, so all of them map to one action name in the model.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("PinToDashboard")]
        public static DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this DataServiceQuerySingle<CpexMigrationHistory> source, Nullable<long> DashboardId)
        {
            if (!source.IsComposable)
            {
                throw new NotSupportedException("The previous function is not composable.");
            }
            // Passing source.Context, rather than a new context, runs the action on the same
            // DataServiceContext the source query was created from.
            return new DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new BodyOperationParameter("DashboardId", DashboardId));
        }

        /// <summary>
        /// Pins one EntityAuditPropertyMetaData entity. Nullable&lt;long&gt; lets a caller leave
        /// DashboardId unset without a compile error.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("PinToDashboard")]
        public static DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this DataServiceQuerySingle<EntityAuditPropertyMetaData> source, Nullable<long> DashboardId)
        {
            if (!source.IsComposable)
            {
                throw new NotSupportedException("The previous function is not composable.");
            }
            // The body key comes from this string, so it must keep matching the action's parameter
            // name in the service model even if the C# parameter is renamed.
            return new DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new BodyOperationParameter("DashboardId", DashboardId));
        }

        /// <summary>
        /// Pins one EntityAuditTypeMetaData entity. The method body is the same as in the other
        /// PinToDashboard overloads.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("PinToDashboard")]
        public static DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this DataServiceQuerySingle<EntityAuditTypeMetaData> source, Nullable<long> DashboardId)
        {
            if (!source.IsComposable)
            {
                throw new NotSupportedException("The previous function is not composable.");
            }
            // The generic argument fixes how the response is materialized: the result is read as
            // one PinnedItem, whatever the source entity type is.
            return new DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new BodyOperationParameter("DashboardId", DashboardId));
        }

        /// <summary>
        /// Pins one EntityAuditDetail entity. Call it on a query already narrowed to that entity;
        /// the extension itself adds no filtering.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("PinToDashboard")]
        public static DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this DataServiceQuerySingle<EntityAuditDetail> source, Nullable<long> DashboardId)
        {
            if (!source.IsComposable)
            {
                throw new NotSupportedException("The previous function is not composable.");
            }
            // Only source.Context and the URI are taken from the source. The source's own element
            // type plays no further part once the URI is built.
            return new DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new BodyOperationParameter("DashboardId", DashboardId));
        }

        /// <summary>
        /// Pins one EntityAuditItem entity. It follows the same guard-then-build order as every
        /// other method in this class.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("PinToDashboard")]
        public static DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this DataServiceQuerySingle<EntityAuditItem> source, Nullable<long> DashboardId)
        {
            if (!source.IsComposable)
            {
                throw new NotSupportedException("The previous function is not composable.");
            }
            // The returned query holds its own URI and parameter, so the source query can be
            // reused after this call to build other requests.
            return new DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new BodyOperationParameter("DashboardId", DashboardId));
        }

        /// <summary>
        /// Overload for ExtendedEntityAttribute. Because each overload repeats the same body, a
        /// change to the action's parameters has to be made in every overload to keep them alike.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("PinToDashboard")]
        public static DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this DataServiceQuerySingle<ExtendedEntityAttribute> source, Nullable<long> DashboardId)
        {
            if (!source.IsComposable)
            {
                throw new NotSupportedException("The previous function is not composable.");
            }
            // A second argument for the action would need another BodyOperationParameter passed
            // here, as CreateDashboard does with two.
            return new DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new BodyOperationParameter("DashboardId", DashboardId));
        }

        /// <summary>
        /// Pins one ExtendedEntityProperty entity to the dashboard with the given id.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("PinToDashboard")]
        public static DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this DataServiceQuerySingle<ExtendedEntityProperty> source, Nullable<long> DashboardId)
        {
            // A failed check throws NotSupportedException, so callers that wrap these calls must
            // catch that type rather than a general query exception.
            if (!source.IsComposable)
            {
                throw new NotSupportedException("The previous function is not composable.");
            }
            return new DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new BodyOperationParameter("DashboardId", DashboardId));
        }

        /// <summary>
        /// Pins one ExtendedEntity entity. The receiver type decides which overload binds, not the
        /// runtime type of the entity.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("PinToDashboard")]
        public static DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this DataServiceQuerySingle<ExtendedEntity> source, Nullable<long> DashboardId)
        {
            if (!source.IsComposable)
            {
                throw new NotSupportedException("The previous function is not composable.");
            }
            // The constructor receives the finished URI, so URI composition is complete here.
            // Executing the result only adds the POST and reads the PinnedItem reply.
            return new DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new BodyOperationParameter("DashboardId", DashboardId));
        }

        /// <summary>
        /// Pins one ExtensionGallery entity, sending the id in the body rather than in the URI.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("PinToDashboard")]
        public static DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this DataServiceQuerySingle<ExtensionGallery> source, Nullable<long> DashboardId)
        {
            if (!source.IsComposable)
            {
                throw new NotSupportedException("The previous function is not composable.");
            }
            // Only one segment is appended. The resulting action query is not itself composed
            // further by this class.
            return new DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new BodyOperationParameter("DashboardId", DashboardId));
        }

        /// <summary>
        /// Pins one FullTextIndexDefinition entity. It takes the same single nullable id as its
        /// siblings.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("PinToDashboard")]
        public static DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this DataServiceQuerySingle<FullTextIndexDefinition> source, Nullable<long> DashboardId)
        {
            // The guard runs before source.Context or AppendRequestUri is touched, so a failed
            // check builds nothing.
            if (!source.IsComposable)
            {
                throw new NotSupportedException("The previous function is not composable.");
            }
            return new DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new BodyOperationParameter("DashboardId", DashboardId));
        }

        /// <summary>
        /// Pins one FullTextPropertyDefinition entity to the dashboard given by DashboardId.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("PinToDashboard")]
        public static DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this DataServiceQuerySingle<FullTextPropertyDefinition> source, Nullable<long> DashboardId)
        {
            if (!source.IsComposable)
            {
                throw new NotSupportedException("The previous function is not composable.");
            }
            // Same URI and body as the other overloads. Only the entity path taken from the source
            // differs.
            return new DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new BodyOperationParameter("DashboardId", DashboardId));
        }

        /// <summary>
        /// Pins one KnownExtensionGalleryItem entity.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("PinToDashboard")]
        public static DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this DataServiceQuerySingle<KnownExtensionGalleryItem> source, Nullable<long> DashboardId)
        {
            if (!source.IsComposable)
            {
                throw new NotSupportedException("The previous function is not composable.");
            }
            // DashboardId is sent as given. No range or sign check is made here, so zero or
            // negative ids reach the server unchanged.
            return new DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new BodyOperationParameter("DashboardId", DashboardId));
        }

        /// <summary>
        /// Pins one KnownProviderRole entity. Calls on other single-entity types need their own
        /// overload to compile.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("PinToDashboard")]
        public static DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this DataServiceQuerySingle<KnownProviderRole> source, Nullable<long> DashboardId)
        {
            if (!source.IsComposable)
            {
                throw new NotSupportedException("The previous function is not composable.");
            }
            // The result type is PinnedItem, as for every other overload, so callers can handle
            // any pin result the same way.
            return new DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new BodyOperationParameter("DashboardId", DashboardId));
        }

        /// <summary>
        /// Pins one PlatformExtension entity.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("PinToDashboard")]
        public static DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this DataServiceQuerySingle<PlatformExtension> source, Nullable<long> DashboardId)
        {
            if (!source.IsComposable)
            {
                throw new NotSupportedException("The previous function is not composable.");
            }
            // Executing this query more than once sends the POST again each time, because the
            // action query carries no result of its own until run.
            return new DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new BodyOperationParameter("DashboardId", DashboardId));
        }

        /// <summary>
        /// Pins one PlatformExtensionDll entity.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("PinToDashboard")]
        public static DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this DataServiceQuerySingle<PlatformExtensionDll> source, Nullable<long> DashboardId)
        {
            if (!source.IsComposable)
            {
                throw new NotSupportedException("The previous function is not composable.");
            }
            // The segment is built from fixed text only. Nothing from DashboardId enters the URI;
            // the id travels in the body.
            return new DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new BodyOperationParameter("DashboardId", DashboardId));
        }

        /// <summary>
        /// Pins one PlatformExtensionResource entity.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("PinToDashboard")]
        public static DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this DataServiceQuerySingle<PlatformExtensionResource> source, Nullable<long> DashboardId)
        {
            if (!source.IsComposable)
            {
                throw new NotSupportedException("The previous function is not composable.");
            }
            // Builds the same bound action call as the overloads above, on this resource's URI.
            return new DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new BodyOperationParameter("DashboardId", DashboardId));
        }

        /// <summary>
        /// Pins one AuthToken entity. The signature and body are the same as the other
        /// PinToDashboard overloads.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("PinToDashboard")]
        public static DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this DataServiceQuerySingle<AuthToken> source, Nullable<long> DashboardId)
        {
            if (!source.IsComposable)
            {
                throw new NotSupportedException("The previous function is not composable.");
            }
            // The request uses source.Context, so it is sent through the same context that built
            // the source query.
            return new DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new BodyOperationParameter("DashboardId", DashboardId));
        }

        /// <summary>
        /// Pins one BinaryData entity.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("PinToDashboard")]
        public static DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this DataServiceQuerySingle<BinaryData> source, Nullable<long> DashboardId)
        {
            if (!source.IsComposable)
            {
                throw new NotSupportedException("The previous function is not composable.");
            }
            // The entity's own data is not sent. Only the URI that addresses it and the
            // DashboardId body parameter reach the server.
            return new DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new BodyOperationParameter("DashboardId", DashboardId));
        }

        /// <summary>
        /// Pins one PlatformUserRole entity.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("PinToDashboard")]
        public static DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this DataServiceQuerySingle<PlatformUserRole> source, Nullable<long> DashboardId)
        {
            if (!source.IsComposable)
            {
                throw new NotSupportedException("The previous function is not composable.");
            }
            // As with every overload, the id is wrapped in a BodyOperationParameter and is never
            // added to the query string.
            return new DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new BodyOperationParameter("DashboardId", DashboardId));
        }

        /// <summary>
        /// Pins one ProcessWorkerInstance entity.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("PinToDashboard")]
        public static DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this DataServiceQuerySingle<ProcessWorkerInstance> source, Nullable<long> DashboardId)
        {
            if (!source.IsComposable)
            {
                throw new NotSupportedException("The previous function is not composable.");
            }
            // The returned query stays unsent until executed, so building it has no effect on the
            // server.
            return new DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new BodyOperationParameter("DashboardId", DashboardId));
        }

        /// <summary>
        /// Pins one ProviderRoleToApplicationRoleMap entity.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("PinToDashboard")]
        public static DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this DataServiceQuerySingle<ProviderRoleToApplicationRoleMap> source, Nullable<long> DashboardId)
        {
            if (!source.IsComposable)
            {
                throw new NotSupportedException("The previous function is not composable.");
            }
            // Same action segment and parameter name as the other overloads. The server receives
            // one id for one mapping entity.
            return new DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new BodyOperationParameter("DashboardId", DashboardId));
        }

        /// <summary>
        /// Pins one RegisteredApiConnectionToken entity.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("PinToDashboard")]
        public static DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this DataServiceQuerySingle<RegisteredApiConnectionToken> source, Nullable<long> DashboardId)
        {
            if (!source.IsComposable)
            {
                throw new NotSupportedException("The previous function is not composable.");
            }
            // Builds the bound action query on the token entity's URI. Only the dashboard id goes
            // in the body.
            return new DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new BodyOperationParameter("DashboardId", DashboardId));
        }

        /// <summary>
        /// Pins one RemotePlatformConnection entity.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("PinToDashboard")]
        public static DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this DataServiceQuerySingle<RemotePlatformConnection> source, Nullable<long> DashboardId)
        {
            if (!source.IsComposable)
            {
                throw new NotSupportedException("The previous function is not composable.");
            }
            // The result is a PinnedItem, read from the action's response when the caller executes
            // the query.
            return new DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new BodyOperationParameter("DashboardId", DashboardId));
        }

        /// <summary>
        /// Pins one SystemSetting entity.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("PinToDashboard")]
        public static DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this DataServiceQuerySingle<SystemSetting> source, Nullable<long> DashboardId)
        {
            if (!source.IsComposable)
            {
                throw new NotSupportedException("The previous function is not composable.");
            }
            // Appends /Action.PinToDashboard to the setting's URI and passes DashboardId in the
            // body, as the other overloads do.
            return new DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new BodyOperationParameter("DashboardId", DashboardId));
        }

        /// <summary>
        /// Pins one DisabledSecurityDescriptor entity. It follows the same guard, URI and body
        /// pattern as every PinToDashboard overload above.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("PinToDashboard")]
        public static DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this DataServiceQuerySingle<DisabledSecurityDescriptor> source, Nullable<long> DashboardId)
        {
            if (!source.IsComposable)
            {
                throw new NotSupportedException("The previous function is not composable.");
            }
            // The action query reuses source.Context and carries the single DashboardId parameter.
            // Execution returns the resulting PinnedItem.
            return new DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new BodyOperationParameter("DashboardId", DashboardId));
        }
    }
}
