/*
 * Builds a deferred call to the server-side "CreateDashboard" action, bound to one entity and
 * returning a PinnedItem, for each of many entity query types. Every overload takes a
 * DataServiceQuerySingle over one entity type and first refuses to go on if that query cannot be
 * extended. Otherwise it adds the action segment to the query's request URI and wraps the
 * dashboard name and privacy flag as body parameters. The returned DataServiceActionQuerySingle is
 * built on the source's context, and nothing reaches the server until the caller runs it, for
 * example with GetValue or GetValueAsync. The overload bodies are identical and only the source's
 * entity type differs, so the compiler picks the overload from the static type of the query it is
 * called on.
 */
namespace ConfigMgr.TickerClient.ServiceClients.Action
{
    using ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards;
    using System;
    using Microsoft.OData.Client;
    
    
    /// <summary>
    /// There are no comments for ExtensionMethods in the schema.
    /// </summary>
    public static partial class ExtensionMethods
    {
        /// <summary>
        /// There are no comments for ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.ResourceOverride in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ResourceOverride> source, string DashboardName, Nullable<bool> IsPrivate)
        {
            // The composability flag is checked before any URI or parameter object is built, so a
            // query that cannot take another segment fails at once, with no request sent. Calling
            // this on a null source throws a NullReferenceException here, because the method has
            // no null check of its own.
            if ((source.IsComposable == false))
            {
                // The exception is thrown when CreateDashboard is called, not later when the
                // action query runs. Its message is the same in every overload, so only the stack
                // trace shows which entity type was involved.
                throw new System.NotSupportedException("The previous function is not composable.");
            }
            // For a source whose request URI ends in "Items(7)", the new query targets
            // "Items(7)/Action.CreateDashboard". The two values go into the request body under the
            // literal names "DashboardName" and "IsPrivate". Renaming the C# parameters would
            // therefore leave the names sent to the server unchanged.
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), new Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName), new Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate));
        }
        
        /// <summary>
        /// There are no comments for ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.UserLogin in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.UserLogin> source, string DashboardName, Nullable<bool> IsPrivate)
        {
            // Same guard for UserLogin sources. Only the IsComposable flag is read, so no network
            // work happens and the source is not executed just to test it.
            if ((source.IsComposable == false))
            {
                // NotSupportedException is used rather than ArgumentException. Callers that catch
                // argument errors around this call will not catch this case.
                throw new System.NotSupportedException("The previous function is not composable.");
            }
            // The first constructor argument is source.Context, so the action query runs through
            // the same DataServiceContext as the UserLogin query it came from, including that
            // context's service root.
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), new Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName), new Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate));
        }
        
        /// <summary>
        /// There are no comments for ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.UserSetting in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.UserSetting> source, string DashboardName, Nullable<bool> IsPrivate)
        {
            // A UserSetting source has to be extendable in the same way. The check is purely local
            // and does not depend on DashboardName or IsPrivate.
            if ((source.IsComposable == false))
            {
                // The method stops here, so neither body parameter is created and neither argument
                // value is inspected.
                throw new System.NotSupportedException("The previous function is not composable.");
            }
            // The two BodyOperationParameter objects keep the order written here, DashboardName
            // first and IsPrivate second. Neither value is checked in this method, so a null or
            // empty DashboardName is passed on unchanged for the server to judge.
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), new Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName), new Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate));
        }
        
        /// <summary>
        /// There are no comments for ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.WorkScheduler.ScheduleDefinition in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.WorkScheduler.ScheduleDefinition> source, string DashboardName, Nullable<bool> IsPrivate)
        {
            // ScheduleDefinition overload. As in every overload, this guard is the only check made
            // before the action query is built.
            if ((source.IsComposable == false))
            {
                // Throwing here, rather than returning null, means callers never receive a
                // half-built action query for a query that cannot be extended.
                throw new System.NotSupportedException("The previous function is not composable.");
            }
            // The result is typed as a single PinnedItem no matter which entity the action is
            // bound to. A ScheduleDefinition source and a UserSetting source therefore yield the
            // same result type.
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), new Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName), new Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate));
        }
        
        /// <summary>
        /// There are no comments for ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.WorkScheduler.ScheduledTaskDefinition in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.WorkScheduler.ScheduledTaskDefinition> source, string DashboardName, Nullable<bool> IsPrivate)
        {
            // ScheduledTaskDefinition overload. The guard reads the flag once, and its outcome
            // decides whether any later line runs.
            if ((source.IsComposable == false))
            {
                // Since no request exists yet at this point, nothing needs undoing when this
                // throws and the shared context is left as it was.
                throw new System.NotSupportedException("The previous function is not composable.");
            }
            // IsPrivate is a Nullable<bool>, so three values can reach the body. With true or
            // false, that value is sent. With null, the parameter is still included, its value is
            // null, and no default is filled in here.
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), new Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName), new Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate));
        }
        
        /// <summary>
        /// There are no comments for ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.WorkScheduler.ScheduledTaskExecutionHistoryItem in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.WorkScheduler.ScheduledTaskExecutionHistoryItem> source, string DashboardName, Nullable<bool> IsPrivate)
        {
            // ScheduledTaskExecutionHistoryItem overload. Like the others, it works only on the
            // single-entity query type DataServiceQuerySingle, not on a collection query.
            if ((source.IsComposable == false))
            {
                // The message does not name the entity type or the action. Logs of this error have
                // to rely on the call site for context.
                throw new System.NotSupportedException("The previous function is not composable.");
            }
            // The segment string includes the "Action." prefix. The prefix, dot and action name
            // have to stay together, because the server matches the whole segment when it resolves
            // the bound action.
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), new Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName), new Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate));
        }
        
        /// <summary>
        /// There are no comments for ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Notifier.CmpNotification in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.Notifier.CmpNotification> source, string DashboardName, Nullable<bool> IsPrivate)
        {
            // CmpNotification overload. Overload resolution uses the generic argument of the
            // source query, so a query over a type not listed among these overloads will not
            // compile against CreateDashboard.
            if ((source.IsComposable == false))
            {
                // The guard, and this throw, are the only branch in the method. Every later step
                // runs only for composable sources.
                throw new System.NotSupportedException("The previous function is not composable.");
            }
            // Building the DataServiceActionQuerySingle does not execute it. Running it later, for
            // example with GetValue, sends the request and turns the response into one PinnedItem.
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), new Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName), new Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate));
        }
        
        /// <summary>
        /// There are no comments for ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Notifier.CmpNotificationLocalizedBody in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.Notifier.CmpNotificationLocalizedBody> source, string DashboardName, Nullable<bool> IsPrivate)
        {
            // CmpNotificationLocalizedBody overload. It has the same guard as its neighbours,
            // reading only the source's IsComposable flag.
            if ((source.IsComposable == false))
            {
                // A caller who wants to recover can rebuild a composable single-entity query and
                // call again. This method keeps no state between calls.
                throw new System.NotSupportedException("The previous function is not composable.");
            }
            // A new action query object is created on every call and none is cached, so two calls
            // with the same arguments give two separate queries that are run separately.
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), new Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName), new Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate));
        }
        
        /// <summary>
        /// There are no comments for ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Notifier.CmpNotificationLocalizedSeverity in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.Notifier.CmpNotificationLocalizedSeverity> source, string DashboardName, Nullable<bool> IsPrivate)
        {
            // CmpNotificationLocalizedSeverity overload. The equality test against false reads the
            // same as a plain negation of the flag.
            if ((source.IsComposable == false))
            {
                // The throw happens before the body parameters are created, so a bad DashboardName
                // is never looked at when the source is not composable.
                throw new System.NotSupportedException("The previous function is not composable.");
            }
            // The parameter names passed to BodyOperationParameter must match the action's
            // declared parameter names on the server. A change here has to be made in all
            // overloads together to keep them consistent.
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), new Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName), new Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate));
        }
        
        /// <summary>
        /// There are no comments for ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Notifier.CmpNotificationLocalizedTitle in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.Notifier.CmpNotificationLocalizedTitle> source, string DashboardName, Nullable<bool> IsPrivate)
        {
            // CmpNotificationLocalizedTitle overload. It follows the same check, URI extension and
            // parameter packing as every overload.
            if ((source.IsComposable == false))
            {
                // This is the same exception type and message as the other overloads, so one catch
                // block covers CreateDashboard on any of these entity types.
                throw new System.NotSupportedException("The previous function is not composable.");
            }
            // For a source ending in "Titles(3)", the request targets
            // "Titles(3)/Action.CreateDashboard", with DashboardName and IsPrivate carried in the
            // body instead of the URI.
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), new Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName), new Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate));
        }
        
        /// <summary>
        /// There are no comments for ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Notifier.CmpNotificationNamedComputer in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.Notifier.CmpNotificationNamedComputer> source, string DashboardName, Nullable<bool> IsPrivate)
        {
            // CmpNotificationNamedComputer overload. The guard runs on every call, so a source's
            // composability is checked each time, not remembered.
            if ((source.IsComposable == false))
            {
                // Nothing has been added to the context or the URI when this throws, so the source
                // query can still be used for other purposes.
                throw new System.NotSupportedException("The previous function is not composable.");
            }
            // AppendRequestUri is read from the source, so the action's address always comes from
            // the entity the source points at, never from the arguments.
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), new Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName), new Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate));
        }
        
        /// <summary>
        /// There are no comments for ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Notifier.CmpNotificationNamedUser in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.Notifier.CmpNotificationNamedUser> source, string DashboardName, Nullable<bool> IsPrivate)
        {
            // CmpNotificationNamedUser overload. Extension-method syntax lets callers write
            // query.CreateDashboard(name, flag) straight on a single NamedUser query.
            if ((source.IsComposable == false))
            {
                // The caller gets this exception synchronously, even when they later plan to run
                // the action with GetValueAsync.
                throw new System.NotSupportedException("The previous function is not composable.");
            }
            // IsPrivate set to false is sent as false, not left out. Only null produces a null
            // value, so the three states stay distinct on the wire.
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), new Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName), new Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate));
        }
        
        /// <summary>
        /// There are no comments for ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Notifier.CmpNotificationPopupOption in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.Notifier.CmpNotificationPopupOption> source, string DashboardName, Nullable<bool> IsPrivate)
        {
            // CmpNotificationPopupOption overload. The guard depends only on how the source query
            // was produced, not on any argument passed to this method.
            if ((source.IsComposable == false))
            {
                // Callers cannot turn this check off. A non-composable source always ends here.
                throw new System.NotSupportedException("The previous function is not composable.");
            }
            // The action query is bound to the PopupOption the source selects. Running it posts to
            // that entity's action path and expects a PinnedItem in the response.
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), new Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName), new Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate));
        }
        
        /// <summary>
        /// There are no comments for ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Notifier.CmpNotificationSeverity in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.Notifier.CmpNotificationSeverity> source, string DashboardName, Nullable<bool> IsPrivate)
        {
            // CmpNotificationSeverity overload, with the same composability precondition as every
            // other overload.
            if ((source.IsComposable == false))
            {
                // This is the method's only failure raised locally. Server-side errors surface
                // later, when the returned query is run.
                throw new System.NotSupportedException("The previous function is not composable.");
            }
            // Both parameters are wrapped even when their values are null, so the body always
            // carries both named entries.
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), new Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName), new Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate));
        }
        
        /// <summary>
        /// There are no comments for ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Notifier.CmpNotificationTemplate in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.Notifier.CmpNotificationTemplate> source, string DashboardName, Nullable<bool> IsPrivate)
        {
            // CmpNotificationTemplate overload. Because the flag is on the source, the same
            // Template query passes or fails the same way every time.
            if ((source.IsComposable == false))
            {
                // The exception leaves no partial action URI behind, because the segment is
                // appended only in the return statement.
                throw new System.NotSupportedException("The previous function is not composable.");
            }
            // The returned query uses source.Context, so settings on that context, such as its
            // base URI, also apply when this action runs.
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), new Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName), new Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate));
        }
        
        /// <summary>
        /// There are no comments for ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Notifier.CmpNotificationTickerOption in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.Notifier.CmpNotificationTickerOption> source, string DashboardName, Nullable<bool> IsPrivate)
        {
            // CmpNotificationTickerOption overload. It performs the identical flag test before
            // building the action call.
            if ((source.IsComposable == false))
            {
                // The throw keeps a non-composable query from having an extra URI segment
                // appended.
                throw new System.NotSupportedException("The previous function is not composable.");
            }
            // DashboardName travels as a string body parameter. Its content, including whitespace
            // or an empty string, is sent exactly as given.
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), new Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName), new Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate));
        }
        
        /// <summary>
        /// There are no comments for ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Notifier.CmpNotificationToasterOption in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.Notifier.CmpNotificationToasterOption> source, string DashboardName, Nullable<bool> IsPrivate)
        {
            // CmpNotificationToasterOption overload, guarded by the same IsComposable test.
            if ((source.IsComposable == false))
            {
                // The error is reported as unsupported rather than invalid, because the rejection
                // comes from the shape of the source query, not from the argument values.
                throw new System.NotSupportedException("The previous function is not composable.");
            }
            // The PinnedItem type argument sets what the response is turned into. Changing it here
            // would not change what the server returns for the action.
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), new Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName), new Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate));
        }
        
        /// <summary>
        /// There are no comments for ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Notifier.CmpUserDeviceRelation in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.Notifier.CmpUserDeviceRelation> source, string DashboardName, Nullable<bool> IsPrivate)
        {
            // CmpUserDeviceRelation overload. The source must be a single-entity query whose
            // IsComposable is true.
            if ((source.IsComposable == false))
            {
                // Since the check comes first, a caller always sees this exception, never a failed
                // request, for a non-composable source.
                throw new System.NotSupportedException("The previous function is not composable.");
            }
            // The action is appended to the relation entity's own URI, so it is bound to that
            // relation row, not to the related user or device.
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), new Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName), new Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate));
        }
        
        /// <summary>
        /// There are no comments for ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.ConfigurationManager.CmLogicalDisk in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmLogicalDisk> source, string DashboardName, Nullable<bool> IsPrivate)
        {
            // CmLogicalDisk overload. The composability test works the same way as for the
            // notifier and core entity overloads.
            if ((source.IsComposable == false))
            {
                // When the source is not composable, no argument is validated or used and the
                // method exits here.
                throw new System.NotSupportedException("The previous function is not composable.");
            }
            // For a source ending in "Disks(12)", the request targets
            // "Disks(12)/Action.CreateDashboard" and posts the dashboard name and privacy flag in
            // its body.
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), new Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName), new Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate));
        }
        
        /// <summary>
        /// There are no comments for ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.ConfigurationManager.CmCollection in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmCollection> source, string DashboardName, Nullable<bool> IsPrivate)
        {
            // CmCollection overload. The source's IsComposable value decides whether this method
            // ever returns.
            if ((source.IsComposable == false))
            {
                // The exception comes straight from this method, not from the OData library, so
                // its text is fixed here.
                throw new System.NotSupportedException("The previous function is not composable.");
            }
            // The action query is new and independent of the CmCollection query's results. No
            // collection data is read or sent, only the collection's URI.
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), new Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName), new Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate));
        }
        
        /// <summary>
        /// There are no comments for ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.ConfigurationManager.CmCollectionResourceRelationship in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmCollectionResourceRelationship> source, string DashboardName, Nullable<bool> IsPrivate)
        {
            // CmCollectionResourceRelationship overload. The guard is the same as in the
            // CmCollection overload just before it.
            if ((source.IsComposable == false))
            {
                // The throw stops a URI from being built that the client library could not express
                // as a further segment.
                throw new System.NotSupportedException("The previous function is not composable.");
            }
            // The body holds exactly two parameters. Any extra values the server action might
            // accept would have to be added to this parameter list.
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), new Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName), new Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate));
        }
        
        /// <summary>
        /// There are no comments for ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.ConfigurationManager.CmApplicationLatest in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmApplicationLatest> source, string DashboardName, Nullable<bool> IsPrivate)
        {
            // CmApplicationLatest overload. The composability test must pass before the
            // application's URI is extended with the action segment.
            if ((source.IsComposable == false))
            {
                // The method has no result to return here, so throwing is the only outcome for a
                // non-composable source.
                throw new System.NotSupportedException("The previous function is not composable.");
            }
            // Running the returned query makes the request through source.Context. Errors such as
            // an unknown action or a rejected parameter appear then, not here.
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), new Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName), new Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate));
        }
        
        /// <summary>
        /// There are no comments for ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.ConfigurationManager.CmDeploymentType in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmDeploymentType> source, string DashboardName, Nullable<bool> IsPrivate)
        {
            // CmDeploymentType overload, guarded the same way as the other overloads.
            if ((source.IsComposable == false))
            {
                // No logging or wrapping happens before the throw. Callers get the bare
                // NotSupportedException.
                throw new System.NotSupportedException("The previous function is not composable.");
            }
            // The bound entity comes from the source URI and the two values from the arguments.
            // Those two inputs are everything the request is built from.
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), new Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName), new Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate));
        }
        
        /// <summary>
        /// There are no comments for ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.ConfigurationManager.CmEvalResult in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmEvalResult> source, string DashboardName, Nullable<bool> IsPrivate)
        {
            // CmEvalResult overload. The guard reads a property of the query object and does not
            // evaluate the query.
            if ((source.IsComposable == false))
            {
                // The source query is not executed at any point in this method, including when
                // this throws.
                throw new System.NotSupportedException("The previous function is not composable.");
            }
            // A null IsPrivate is wrapped unchanged. Whatever default the server applies to a null
            // flag is not decided in this method.
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), new Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName), new Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate));
        }
        
        /// <summary>
        /// There are no comments for ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.ConfigurationManager.CmOperatingSystem in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmOperatingSystem> source, string DashboardName, Nullable<bool> IsPrivate)
        {
            // CmOperatingSystem overload. The source must be composable for the action segment to
            // be appended.
            if ((source.IsComposable == false))
            {
                // Throwing before construction means no DataServiceActionQuerySingle is ever
                // created over a non-composable source.
                throw new System.NotSupportedException("The previous function is not composable.");
            }
            // The appended segment is the same literal in every overload, so the action name can
            // change only by editing each of these return statements.
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), new Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName), new Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate));
        }
        
        /// <summary>
        /// There are no comments for ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.ConfigurationManager.CmOSDetails in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("CreateDashboard")]
        public static Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem> CreateDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmOSDetails> source, string DashboardName, Nullable<bool> IsPrivate)
        {
            // CmOSDetails overload, the last in the class, with the same composability
            // precondition as all the others.
            if ((source.IsComposable == false))
            {
                // As in every overload, the fixed message and exception type make this failure
                // look the same whatever the entity type.
                throw new System.NotSupportedException("The previous function is not composable.");
            }
            // The returned action query targets the CmOSDetails entity's URI plus
            // "/Action.CreateDashboard" and carries both body parameters. It gives one PinnedItem
            // when it is run.
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards.PinnedItem>(source.Context, source.AppendRequestUri("Action.CreateDashboard"), new Microsoft.OData.Client.BodyOperationParameter("DashboardName", DashboardName), new Microsoft.OData.Client.BodyOperationParameter("IsPrivate", IsPrivate));
        }
    }
}
