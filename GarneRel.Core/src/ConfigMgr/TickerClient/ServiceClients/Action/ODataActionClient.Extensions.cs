/*
 * Builds client-side requests that call a bound server action, PinToDashboard, on a single entity
 * of any of 28 entity types, each returning a PinnedItem. Every overload takes a single-entity
 * query, rejects it when that query is not composable, then appends the action segment to the
 * query's URI and puts the dashboard id in the request body. The new request reuses the source
 * query's context, so it has the same service root and settings. Nothing is sent until the caller
 * executes the returned action query. The overloads differ only in the entity type they accept, so
 * the compiler picks one from the static type of the query.
 */
using System;
using ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models;

namespace ConfigMgr.TickerClient.ServiceClients.Action
{    using System.Collections.Generic;
    using Microsoft.OData.Client;
    
    public static partial class ExtensionMethods
    {
        /// <summary>
        /// The attribute records the service-side operation name for this method. Here it equals
        /// the C# name, so renaming the method alone would not change which action is called. This
        /// overload binds the action to a PlatformUser entity.
        /// </summary>
        [OriginalNameAttribute("PinToDashboard")]
        public static DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this DataServiceQuerySingle<Prirolio.Core.DataAccess.Models.PlatformUser> source, Nullable<long> DashboardId)
        {
            // A query can only take a further path segment when its IsComposable flag is true.
            // When it is false, the method fails here, before any request object exists.
            if (source.IsComposable == false)
            {
                // The exception is raised while the request is being built, so no HTTP traffic has
                // happened when a caller sees it. The message is fixed and does not name the
                // entity type involved.
                throw new System.NotSupportedException("The previous function is not composable.");
            }
            // AppendRequestUri adds the qualified segment after the entity's own URI. A query
            // whose URI ends in a key such as (5) becomes a request ending in
            // (5)/Action.PinToDashboard. DashboardId goes in the body, not the URI.
            return new DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new BodyOperationParameter("DashboardId", DashboardId));
        }
        
        /// <summary>
        /// Same pattern, bound to a Localization entity. Because these are extension methods,
        /// callers write query.PinToDashboard(id). If the query reference is null, reading
        /// IsComposable throws NullReferenceException rather than NotSupportedException.
        /// </summary>
        [OriginalNameAttribute("PinToDashboard")]
        public static DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this DataServiceQuerySingle<Prirolio.Core.DataAccess.Models.Localization> source, Nullable<long> DashboardId)
        {
            if (source.IsComposable == false)
            {
                throw new System.NotSupportedException("The previous function is not composable.");
            }
            // The generic argument PinnedItem tells the client what type to materialize from the
            // response when the returned action query is executed.
            return new DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new BodyOperationParameter("DashboardId", DashboardId));
        }
        
        /// <summary>
        /// ResourceOverride overload. DashboardId is a nullable long and is passed through
        /// unchecked: null, zero and negative values all reach the body unchanged, and any
        /// validation is left to the service.
        /// </summary>
        [OriginalNameAttribute("PinToDashboard")]
        public static DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this DataServiceQuerySingle<Prirolio.Core.DataAccess.Models.ResourceOverride> source, Nullable<long> DashboardId)
        {
            if (source.IsComposable == false)
            {
                throw new System.NotSupportedException("The previous function is not composable.");
            }
            return new DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new BodyOperationParameter("DashboardId", DashboardId));
        }
        
        /// <summary>
        /// UserLogin overload. Each call creates a new, independent action query, so calling it
        /// twice with the same id produces two separate requests if both are executed.
        /// </summary>
        [OriginalNameAttribute("PinToDashboard")]
        public static DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this DataServiceQuerySingle<Prirolio.Core.DataAccess.Models.UserLogin> source, Nullable<long> DashboardId)
        {
            if (source.IsComposable == false)
            {
                throw new System.NotSupportedException("The previous function is not composable.");
            }
            // The body parameter name "DashboardId" must match the name the service declares for
            // the action's parameter, since the server binds body values by name.
            return new DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new BodyOperationParameter("DashboardId", DashboardId));
        }
        
        /// <summary>
        /// UserSetting overload. The action string and parameter name are literals repeated in
        /// every overload, so changing the server-side action means editing every copy.
        /// </summary>
        [OriginalNameAttribute("PinToDashboard")]
        public static DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this DataServiceQuerySingle<Prirolio.Core.DataAccess.Models.UserSetting> source, Nullable<long> DashboardId)
        {
            if (source.IsComposable == false)
            {
                throw new System.NotSupportedException("The previous function is not composable.");
            }
            return new DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new BodyOperationParameter("DashboardId", DashboardId));
        }
        
        /// <summary>
        /// First of the WorkScheduler entity overloads, for ScheduleDefinition. The source
        /// namespace of the entity type does not change the appended segment; every overload
        /// targets the same qualified action.
        /// </summary>
        [OriginalNameAttribute("PinToDashboard")]
        public static DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this DataServiceQuerySingle<Prirolio.Core.DataAccess.Models.WorkScheduler.ScheduleDefinition> source, Nullable<long> DashboardId)
        {
            if (source.IsComposable == false)
            {
                throw new System.NotSupportedException("The previous function is not composable.");
            }
            return new DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new BodyOperationParameter("DashboardId", DashboardId));
        }
        
        /// <summary>
        /// ScheduledTaskDefinition overload. Passing source.Context keeps the action on the
        /// caller's DataServiceContext, so it uses that context's base address, credentials and
        /// serialization settings.
        /// </summary>
        [OriginalNameAttribute("PinToDashboard")]
        public static DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this DataServiceQuerySingle<Prirolio.Core.DataAccess.Models.WorkScheduler.ScheduledTaskDefinition> source, Nullable<long> DashboardId)
        {
            if (source.IsComposable == false)
            {
                throw new System.NotSupportedException("The previous function is not composable.");
            }
            // Executing this object sends the action to the service. OData client action queries
            // are sent as POST requests carrying the body parameters.
            return new DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new BodyOperationParameter("DashboardId", DashboardId));
        }
        
        /// <summary>
        /// ScheduledTaskExecutionHistoryItem overload. Overload resolution uses the compile-time
        /// type parameter of the query. A query typed as a base or unrelated entity type will not
        /// reach this method.
        /// </summary>
        [OriginalNameAttribute("PinToDashboard")]
        public static DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this DataServiceQuerySingle<Prirolio.Core.DataAccess.Models.WorkScheduler.ScheduledTaskExecutionHistoryItem> source, Nullable<long> DashboardId)
        {
            if (source.IsComposable == false)
            {
                throw new System.NotSupportedException("The previous function is not composable.");
            }
            return new DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new BodyOperationParameter("DashboardId", DashboardId));
        }
        
        /// <summary>
        /// First of the Notifier overloads, for CmpNotification. Apart from the bound entity type,
        /// its behavior is the same as the PlatformUser version.
        /// </summary>
        [OriginalNameAttribute("PinToDashboard")]
        public static DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this DataServiceQuerySingle<Prirolio.ConfigurationManager.Portal.Core.Models.Notifier.CmpNotification> source, Nullable<long> DashboardId)
        {
            // The composability test must come first. Without it, AppendRequestUri would extend a
            // URI that the service cannot address further.
            if (source.IsComposable == false)
            {
                throw new System.NotSupportedException("The previous function is not composable.");
            }
            return new DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new BodyOperationParameter("DashboardId", DashboardId));
        }
        
        /// <summary>
        /// CmpNotificationLocalizedBody overload. Because the source is a single-entity query, the
        /// action is bound to one entity instance, not to a whole entity set.
        /// </summary>
        [OriginalNameAttribute("PinToDashboard")]
        public static DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this DataServiceQuerySingle<Prirolio.ConfigurationManager.Portal.Core.Models.Notifier.CmpNotificationLocalizedBody> source, Nullable<long> DashboardId)
        {
            if (source.IsComposable == false)
            {
                throw new System.NotSupportedException("The previous function is not composable.");
            }
            return new DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new BodyOperationParameter("DashboardId", DashboardId));
        }
        
        /// <summary>
        /// CmpNotificationLocalizedSeverity overload. The result type does not depend on the source
        /// entity type, so callers handle the same PinnedItem shape whichever overload they use.
        /// </summary>
        [OriginalNameAttribute("PinToDashboard")]
        public static DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this DataServiceQuerySingle<Prirolio.ConfigurationManager.Portal.Core.Models.Notifier.CmpNotificationLocalizedSeverity> source, Nullable<long> DashboardId)
        {
            if (source.IsComposable == false)
            {
                throw new System.NotSupportedException("The previous function is not composable.");
            }
            return new DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new BodyOperationParameter("DashboardId", DashboardId));
        }
        
        /// <summary>
        /// CmpNotificationLocalizedTitle overload. The returned object is only a description of the
        /// request; building it does not touch the network, and it can be kept and executed later.
        /// </summary>
        [OriginalNameAttribute("PinToDashboard")]
        public static DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this DataServiceQuerySingle<Prirolio.ConfigurationManager.Portal.Core.Models.Notifier.CmpNotificationLocalizedTitle> source, Nullable<long> DashboardId)
        {
            if (source.IsComposable == false)
            {
                throw new System.NotSupportedException("The previous function is not composable.");
            }
            return new DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new BodyOperationParameter("DashboardId", DashboardId));
        }
        
        /// <summary>
        /// CmpNotificationNamedComputer overload. The qualified name "Action.PinToDashboard" must
        /// match the action as the service exposes it for this entity type.
        /// </summary>
        [OriginalNameAttribute("PinToDashboard")]
        public static DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this DataServiceQuerySingle<Prirolio.ConfigurationManager.Portal.Core.Models.Notifier.CmpNotificationNamedComputer> source, Nullable<long> DashboardId)
        {
            if (source.IsComposable == false)
            {
                throw new System.NotSupportedException("The previous function is not composable.");
            }
            return new DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new BodyOperationParameter("DashboardId", DashboardId));
        }
        
        /// <summary>
        /// CmpNotificationNamedUser overload. The source query is not modified. AppendRequestUri
        /// returns a new URI, and the new action query holds it.
        /// </summary>
        [OriginalNameAttribute("PinToDashboard")]
        public static DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this DataServiceQuerySingle<Prirolio.ConfigurationManager.Portal.Core.Models.Notifier.CmpNotificationNamedUser> source, Nullable<long> DashboardId)
        {
            if (source.IsComposable == false)
            {
                throw new System.NotSupportedException("The previous function is not composable.");
            }
            return new DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new BodyOperationParameter("DashboardId", DashboardId));
        }
        
        /// <summary>
        /// CmpNotificationPopupOption overload. Supporting another entity type means adding one
        /// more overload like this one, with only the type argument of the source changed.
        /// </summary>
        [OriginalNameAttribute("PinToDashboard")]
        public static DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this DataServiceQuerySingle<Prirolio.ConfigurationManager.Portal.Core.Models.Notifier.CmpNotificationPopupOption> source, Nullable<long> DashboardId)
        {
            if (source.IsComposable == false)
            {
                throw new System.NotSupportedException("The previous function is not composable.");
            }
            return new DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new BodyOperationParameter("DashboardId", DashboardId));
        }
        
        /// <summary>
        /// CmpNotificationSeverity overload. The only things taken from the source are its context,
        /// its URI and its composability flag.
        /// </summary>
        [OriginalNameAttribute("PinToDashboard")]
        public static DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this DataServiceQuerySingle<Prirolio.ConfigurationManager.Portal.Core.Models.Notifier.CmpNotificationSeverity> source, Nullable<long> DashboardId)
        {
            if (source.IsComposable == false)
            {
                throw new System.NotSupportedException("The previous function is not composable.");
            }
            return new DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new BodyOperationParameter("DashboardId", DashboardId));
        }
        
        /// <summary>
        /// CmpNotificationTemplate overload. One BodyOperationParameter is passed, so the request
        /// body carries exactly one named value.
        /// </summary>
        [OriginalNameAttribute("PinToDashboard")]
        public static DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this DataServiceQuerySingle<Prirolio.ConfigurationManager.Portal.Core.Models.Notifier.CmpNotificationTemplate> source, Nullable<long> DashboardId)
        {
            if (source.IsComposable == false)
            {
                throw new System.NotSupportedException("The previous function is not composable.");
            }
            return new DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new BodyOperationParameter("DashboardId", DashboardId));
        }
        
        /// <summary>
        /// CmpNotificationTickerOption overload. Whether the entity key in the source URI exists is
        /// not checked here; a missing entity surfaces only when the request is executed.
        /// </summary>
        [OriginalNameAttribute("PinToDashboard")]
        public static DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this DataServiceQuerySingle<Prirolio.ConfigurationManager.Portal.Core.Models.Notifier.CmpNotificationTickerOption> source, Nullable<long> DashboardId)
        {
            if (source.IsComposable == false)
            {
                throw new System.NotSupportedException("The previous function is not composable.");
            }
            return new DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new BodyOperationParameter("DashboardId", DashboardId));
        }
        
        /// <summary>
        /// CmpNotificationToasterOption overload. A NotSupportedException from here always means
        /// the source query was not composable, never a server response.
        /// </summary>
        [OriginalNameAttribute("PinToDashboard")]
        public static DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this DataServiceQuerySingle<Prirolio.ConfigurationManager.Portal.Core.Models.Notifier.CmpNotificationToasterOption> source, Nullable<long> DashboardId)
        {
            if (source.IsComposable == false)
            {
                throw new System.NotSupportedException("The previous function is not composable.");
            }
            return new DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new BodyOperationParameter("DashboardId", DashboardId));
        }
        
        /// <summary>
        /// CmpUserDeviceRelation overload, the last of the Notifier group.
        /// </summary>
        [OriginalNameAttribute("PinToDashboard")]
        public static DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this DataServiceQuerySingle<Prirolio.ConfigurationManager.Portal.Core.Models.Notifier.CmpUserDeviceRelation> source, Nullable<long> DashboardId)
        {
            if (source.IsComposable == false)
            {
                throw new System.NotSupportedException("The previous function is not composable.");
            }
            return new DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new BodyOperationParameter("DashboardId", DashboardId));
        }
        
        /// <summary>
        /// First of the ConfigurationManager overloads, for CmLogicalDisk. The class is declared
        /// partial, so other declarations of ExtensionMethods in this namespace can add more
        /// members to it.
        /// </summary>
        [OriginalNameAttribute("PinToDashboard")]
        public static DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this DataServiceQuerySingle<Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmLogicalDisk> source, Nullable<long> DashboardId)
        {
            if (source.IsComposable == false)
            {
                throw new System.NotSupportedException("The previous function is not composable.");
            }
            return new DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new BodyOperationParameter("DashboardId", DashboardId));
        }
        
        /// <summary>
        /// CmCollection overload.
        /// </summary>
        [OriginalNameAttribute("PinToDashboard")]
        public static DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this DataServiceQuerySingle<Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmCollection> source, Nullable<long> DashboardId)
        {
            if (source.IsComposable == false)
            {
                throw new System.NotSupportedException("The previous function is not composable.");
            }
            return new DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new BodyOperationParameter("DashboardId", DashboardId));
        }
        
        /// <summary>
        /// CmCollectionResourceRelationship overload. Like the others, it needs a composable
        /// single-entity query and returns a PinnedItem action query.
        /// </summary>
        [OriginalNameAttribute("PinToDashboard")]
        public static DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this DataServiceQuerySingle<Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmCollectionResourceRelationship> source, Nullable<long> DashboardId)
        {
            if (source.IsComposable == false)
            {
                throw new System.NotSupportedException("The previous function is not composable.");
            }
            return new DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new BodyOperationParameter("DashboardId", DashboardId));
        }
        
        /// <summary>
        /// CmApplicationLatest overload.
        /// </summary>
        [OriginalNameAttribute("PinToDashboard")]
        public static DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this DataServiceQuerySingle<Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmApplicationLatest> source, Nullable<long> DashboardId)
        {
            if (source.IsComposable == false)
            {
                throw new System.NotSupportedException("The previous function is not composable.");
            }
            return new DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new BodyOperationParameter("DashboardId", DashboardId));
        }
        
        /// <summary>
        /// CmDeploymentType overload.
        /// </summary>
        [OriginalNameAttribute("PinToDashboard")]
        public static DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this DataServiceQuerySingle<Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmDeploymentType> source, Nullable<long> DashboardId)
        {
            if (source.IsComposable == false)
            {
                throw new System.NotSupportedException("The previous function is not composable.");
            }
            return new DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new BodyOperationParameter("DashboardId", DashboardId));
        }
        
        /// <summary>
        /// CmEvalResult overload.
        /// </summary>
        [OriginalNameAttribute("PinToDashboard")]
        public static DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this DataServiceQuerySingle<Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmEvalResult> source, Nullable<long> DashboardId)
        {
            if (source.IsComposable == false)
            {
                throw new System.NotSupportedException("The previous function is not composable.");
            }
            return new DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new BodyOperationParameter("DashboardId", DashboardId));
        }
        
        /// <summary>
        /// CmOperatingSystem overload.
        /// </summary>
        [OriginalNameAttribute("PinToDashboard")]
        public static DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this DataServiceQuerySingle<Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmOperatingSystem> source, Nullable<long> DashboardId)
        {
            if (source.IsComposable == false)
            {
                throw new System.NotSupportedException("The previous function is not composable.");
            }
            return new DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new BodyOperationParameter("DashboardId", DashboardId));
        }
        
        /// <summary>
        /// CmOSDetails overload, the last in the class. Its guard, URI building and body parameter
        /// are the same as in every earlier overload.
        /// </summary>
        [OriginalNameAttribute("PinToDashboard")]
        public static DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> PinToDashboard(this DataServiceQuerySingle<Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmOSDetails> source, Nullable<long> DashboardId)
        {
            if (source.IsComposable == false)
            {
                throw new System.NotSupportedException("The previous function is not composable.");
            }
            return new DataServiceActionQuerySingle<Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.PinToDashboard"), new BodyOperationParameter("DashboardId", DashboardId));
        }
    }
}
