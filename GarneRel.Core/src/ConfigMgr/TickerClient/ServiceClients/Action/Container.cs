/*
 * Maps between the OData service's type names and the client classes built for them, and exposes
 * the service's entity sets as queries on a DataServiceContext. ResolveTypeFromName turns a server
 * name into a client type by testing it against a fixed list of server namespaces. Each server
 * namespace is paired with a client namespace formed by putting
 * ConfigMgr.TickerClient.ServiceClients. in front of it. ResolveNameFromType goes the other way:
 * it strips that prefix again and prefers any OriginalNameAttribute over the CLR name. The two
 * methods have the shapes of the Func<string, Type> and Func<Type, string> hooks that
 * DataServiceContext offers as ResolveType and ResolveName. Each query property builds its
 * DataServiceQuery on first read and caches it in a backing field, so later reads get the same
 * root query.
 */
namespace ConfigMgr.TickerClient.ServiceClients.Action
{
    public partial class Container : global::Microsoft.OData.Client.DataServiceContext
    {
        /// <summary>
        /// Resolves a type by name.
        /// </summary>
        /// <param name="typeName">Name of the type to resolve.</param>
        /// <returns>The type with the specified name; null if the type is not known.</returns>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        protected global::System.Type ResolveTypeFromName(string typeName)
        {
            // DefaultResolveType, inherited from DataServiceContext, tests with an ordinal prefix
            // check whether typeName starts with the first namespace. If it does, it swaps that
            // prefix for the second namespace and looks the result up in the assembly that holds
            // this context's type. It returns null when the prefix does not match or no type of
            // that name exists, and a null here only sends the chain on to the next pair.
            global::System.Type resolvedType = this.DefaultResolveType(typeName, "Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager", "ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager");
            if ((resolvedType != null))
            {
                return resolvedType;
            }
            // Every second argument in this chain is the first one behind the same
            // ConfigMgr.TickerClient.ServiceClients. prefix. So any pair whose prefix matches
            // produces one and the same candidate: that prefix plus the whole typeName. Later
            // matching pairs only repeat the lookup of that candidate when an earlier one found
            // nothing.
            resolvedType = this.DefaultResolveType(typeName, "Prirolio.ConfigurationManager.Portal.Core.ConfigMgrAdapter.Models", "ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.ConfigMgrAdapter.Models");
            if ((resolvedType != null))
            {
                return resolvedType;
            }
            // Enum names from the server take the same path as entity and complex types; the
            // lookup is purely by CLR type name, so an enum resolves as long as a type with the
            // mirrored name exists in the assembly.
            resolvedType = this.DefaultResolveType(typeName, "Prirolio.ConfigurationManager.Portal.Core.ConfigMgrAdapter.Enums", "ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.ConfigMgrAdapter.Enums");
            if ((resolvedType != null))
            {
                return resolvedType;
            }
            // Prefix matching is plain text and not namespace-aware. A server namespace that
            // merely begins with the text of a listed one also matches, and gets the client prefix
            // put in front of it.
            resolvedType = this.DefaultResolveType(typeName, "Prirolio.Extension.AppManagement.Actions.SnapshotManagement", "ConfigMgr.TickerClient.ServiceClients.Prirolio.Extension.AppManagement.Actions.SnapshotManagement");
            if ((resolvedType != null))
            {
                return resolvedType;
            }
            // A name from the Notifier models namespace matches here. The candidate is the client
            // prefix followed by the full name, e.g. "...Models.Notifier.X" becomes
            // "ConfigMgr.TickerClient.ServiceClients....Models.Notifier.X".
            resolvedType = this.DefaultResolveType(typeName, "Prirolio.ConfigurationManager.Portal.Core.Models.Notifier", "ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.Notifier");
            if ((resolvedType != null))
            {
                return resolvedType;
            }
            resolvedType = this.DefaultResolveType(typeName, "Prirolio.Core.MultipartDataMediaFormatter.Infrastructure", "ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.MultipartDataMediaFormatter.Infrastructure");
            if ((resolvedType != null))
            {
                return resolvedType;
            }
            // The SystemSettings and UserSettings sub-namespaces of the actions namespace are
            // listed before the broader actions namespace further down. A name from either one is
            // therefore tried here first.
            resolvedType = this.DefaultResolveType(typeName, "Prirolio.Extension.AppManagement.Actions.SystemSettings", "ConfigMgr.TickerClient.ServiceClients.Prirolio.Extension.AppManagement.Actions.SystemSettings");
            if ((resolvedType != null))
            {
                return resolvedType;
            }
            resolvedType = this.DefaultResolveType(typeName, "Prirolio.Extension.AppManagement.Actions.UserSettings", "ConfigMgr.TickerClient.ServiceClients.Prirolio.Extension.AppManagement.Actions.UserSettings");
            if ((resolvedType != null))
            {
                return resolvedType;
            }
            // The Dashboards and WebPage sub-namespaces come before their parent WebUi models
            // namespace, which appears further down the chain.
            resolvedType = this.DefaultResolveType(typeName, "Prirolio.Platform.Extension.WebUi.Models.Dashboards", "ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards");
            if ((resolvedType != null))
            {
                return resolvedType;
            }
            // This shorter ...Portal.Core.Models prefix comes after its longer sub-namespaces.
            // Because StartsWith would match those longer names here as well and yield the same
            // candidate, the order changes only how many lookups run before a hit, not which type
            // comes back.
            resolvedType = this.DefaultResolveType(typeName, "Prirolio.ConfigurationManager.Portal.Core.Models", "ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models");
            if ((resolvedType != null))
            {
                return resolvedType;
            }
            resolvedType = this.DefaultResolveType(typeName, "Prirolio.Core.Interfaces.Services.SystemSettings", "ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.Interfaces.Services.SystemSettings");
            if ((resolvedType != null))
            {
                return resolvedType;
            }
            resolvedType = this.DefaultResolveType(typeName, "Prirolio.Platform.Extension.WebUi.Models.WebPage", "ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.WebPage");
            if ((resolvedType != null))
            {
                return resolvedType;
            }
            resolvedType = this.DefaultResolveType(typeName, "Prirolio.Core.Interfaces.Services.UserSettings", "ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.Interfaces.Services.UserSettings");
            if ((resolvedType != null))
            {
                return resolvedType;
            }
            // WorkScheduler models precede the broader ...Core.DataAccess.Models prefix, which
            // appears further down. A name from this sub-namespace would also match there with the
            // same candidate.
            resolvedType = this.DefaultResolveType(typeName, "Prirolio.Core.DataAccess.Models.WorkScheduler", "ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.WorkScheduler");
            if ((resolvedType != null))
            {
                return resolvedType;
            }
            resolvedType = this.DefaultResolveType(typeName, "Prirolio.Core.Services.ConnectionServices", "ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.Services.ConnectionServices");
            if ((resolvedType != null))
            {
                return resolvedType;
            }
            // The ...AppManagement.Actions prefix follows its SnapshotManagement, SystemSettings
            // and UserSettings sub-namespaces. A name from one of those has already been tried
            // with the identical candidate, so this pair adds a lookup only for names directly in
            // Actions or in sub-namespaces not listed above.
            resolvedType = this.DefaultResolveType(typeName, "Prirolio.Extension.AppManagement.Actions", "ConfigMgr.TickerClient.ServiceClients.Prirolio.Extension.AppManagement.Actions");
            if ((resolvedType != null))
            {
                return resolvedType;
            }
            resolvedType = this.DefaultResolveType(typeName, "Prirolio.Platform.Extension.WebUi.Models", "ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models");
            if ((resolvedType != null))
            {
                return resolvedType;
            }
            // Names from the Localizations Pocos namespace match only this pair, since no other
            // listed prefix is a prefix of it.
            resolvedType = this.DefaultResolveType(typeName, "Prirolio.Extension.Localizations.Pocos", "ConfigMgr.TickerClient.ServiceClients.Prirolio.Extension.Localizations.Pocos");
            if ((resolvedType != null))
            {
                return resolvedType;
            }
            resolvedType = this.DefaultResolveType(typeName, "Prirolio.Core.Interfaces.DataAccess", "ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.Interfaces.DataAccess");
            if ((resolvedType != null))
            {
                return resolvedType;
            }
            resolvedType = this.DefaultResolveType(typeName, "Prirolio.Core.Interfaces.Extensions", "ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.Interfaces.Extensions");
            if ((resolvedType != null))
            {
                return resolvedType;
            }
            resolvedType = this.DefaultResolveType(typeName, "Prirolio.Core.Interfaces.Services", "ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.Interfaces.Services");
            if ((resolvedType != null))
            {
                return resolvedType;
            }
            resolvedType = this.DefaultResolveType(typeName, "Prirolio.Core.DataAccess.Models", "ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models");
            if ((resolvedType != null))
            {
                return resolvedType;
            }
            // ...Core.Interfaces is the broadest prefix of its family and comes after the
            // Services, DataAccess and Extensions pairs. It catches any name in that family that
            // the more specific pairs did not resolve.
            resolvedType = this.DefaultResolveType(typeName, "Prirolio.Core.Interfaces", "ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.Interfaces");
            if ((resolvedType != null))
            {
                return resolvedType;
            }
            // Worked example: typeName "System.Net.HttpStatusCode" misses every earlier prefix,
            // matches here, and yields the candidate
            // ConfigMgr.TickerClient.ServiceClients.System.Net.HttpStatusCode. If no class of that
            // name is in the assembly, the System pair below matches the same string and retries
            // the identical candidate before the method moves on.
            resolvedType = this.DefaultResolveType(typeName, "System.Net", "ConfigMgr.TickerClient.ServiceClients.System.Net");
            if ((resolvedType != null))
            {
                return resolvedType;
            }
            // The "Action" prefix matches any typeName that starts with those six characters, so
            // "ActionItems.Foo" also reaches this lookup, with the candidate
            // ConfigMgr.TickerClient.ServiceClients.ActionItems.Foo. This client namespace is the
            // one Container itself lives in, so "Action.Container" resolves to this class.
            resolvedType = this.DefaultResolveType(typeName, "Action", "ConfigMgr.TickerClient.ServiceClients.Action");
            if ((resolvedType != null))
            {
                return resolvedType;
            }
            // "System" is also the start of "System.Net", so it sits after that pair. Any name
            // starting with "System" that earlier pairs left unresolved gets one more lookup here.
            resolvedType = this.DefaultResolveType(typeName, "System", "ConfigMgr.TickerClient.ServiceClients.System");
            if ((resolvedType != null))
            {
                return resolvedType;
            }
            // This is the last prefix tried; a name that matches none of the listed prefixes falls
            // straight through to the null return.
            resolvedType = this.DefaultResolveType(typeName, "NuGet", "ConfigMgr.TickerClient.ServiceClients.NuGet");
            if ((resolvedType != null))
            {
                return resolvedType;
            }
            // No exception is raised for an unknown name. Both "no prefix matched" and "a prefix
            // matched but the assembly has no class of that name" end here with null.
            return null;
        }
        
        /// <summary>
        /// Resolves the name from a type.
        /// </summary>
        /// <param name="clientType">Type to resolve.</param>
        /// <returns>The name from the type; null if not found.</returns>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        protected string ResolveNameFromType(global::System.Type clientType)
        {
            // The attribute is read once, before any namespace test, so both the mapped branches
            // and the fallback at the end use it. SingleOrDefault gives null when the type has no
            // OriginalNameAttribute and throws InvalidOperationException if more than one is
            // returned. The true argument asks for inherited attributes as well.
            global::Microsoft.OData.Client.OriginalNameAttribute originalNameAttribute = ((global::Microsoft.OData.Client.OriginalNameAttribute)(global::System.Linq.Enumerable.SingleOrDefault(global::Microsoft.OData.Client.Utility.GetCustomAttributes(clientType, typeof(global::Microsoft.OData.Client.OriginalNameAttribute), true))));
            // Namespace tests here are ordinal equality, not prefix tests, and the comparison is
            // case-sensitive. A type in ...Models.ConfigurationManager never falls into the
            // ...Models branch below, so branch order does not affect the result, unlike the
            // prefix chain in ResolveTypeFromName.
            if (clientType.Namespace.Equals("ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager", global::System.StringComparison.Ordinal))
            {
                // OriginalNameAttribute takes precedence over the CLR name, so a client type
                // renamed in code still maps back to the server's name. Without it, the CLR name
                // is used as it stands. For example, CmDevice in this client namespace maps to
                // "Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmDevice".
                if ((originalNameAttribute != null))
                {
                    return "Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager." + originalNameAttribute.OriginalName;
                }
                return "Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager." + clientType.Name;
            }
            // Each branch drops the ConfigMgr.TickerClient.ServiceClients. part of the client
            // namespace and returns the server namespace, a dot and the chosen simple name.
            // Because clientType.Name is used rather than FullName, a nested class contributes
            // only its own name, without the outer class or a "+" separator.
            if (clientType.Namespace.Equals("ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.ConfigMgrAdapter.Models", global::System.StringComparison.Ordinal))
            {
                if ((originalNameAttribute != null))
                {
                    return "Prirolio.ConfigurationManager.Portal.Core.ConfigMgrAdapter.Models." + originalNameAttribute.OriginalName;
                }
                return "Prirolio.ConfigurationManager.Portal.Core.ConfigMgrAdapter.Models." + clientType.Name;
            }
            // Enum types in the adapter Enums client namespace map back the same way as classes;
            // the branch looks only at the namespace, not at the kind of type.
            if (clientType.Namespace.Equals("ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.ConfigMgrAdapter.Enums", global::System.StringComparison.Ordinal))
            {
                if ((originalNameAttribute != null))
                {
                    return "Prirolio.ConfigurationManager.Portal.Core.ConfigMgrAdapter.Enums." + originalNameAttribute.OriginalName;
                }
                return "Prirolio.ConfigurationManager.Portal.Core.ConfigMgrAdapter.Enums." + clientType.Name;
            }
            if (clientType.Namespace.Equals("ConfigMgr.TickerClient.ServiceClients.Prirolio.Extension.AppManagement.Actions.SnapshotManagement", global::System.StringComparison.Ordinal))
            {
                if ((originalNameAttribute != null))
                {
                    return "Prirolio.Extension.AppManagement.Actions.SnapshotManagement." + originalNameAttribute.OriginalName;
                }
                return "Prirolio.Extension.AppManagement.Actions.SnapshotManagement." + clientType.Name;
            }
            if (clientType.Namespace.Equals("ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.Notifier", global::System.StringComparison.Ordinal))
            {
                if ((originalNameAttribute != null))
                {
                    return "Prirolio.ConfigurationManager.Portal.Core.Models.Notifier." + originalNameAttribute.OriginalName;
                }
                return "Prirolio.ConfigurationManager.Portal.Core.Models.Notifier." + clientType.Name;
            }
            if (clientType.Namespace.Equals("ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.MultipartDataMediaFormatter.Infrastructure", global::System.StringComparison.Ordinal))
            {
                if ((originalNameAttribute != null))
                {
                    return "Prirolio.Core.MultipartDataMediaFormatter.Infrastructure." + originalNameAttribute.OriginalName;
                }
                return "Prirolio.Core.MultipartDataMediaFormatter.Infrastructure." + clientType.Name;
            }
            if (clientType.Namespace.Equals("ConfigMgr.TickerClient.ServiceClients.Prirolio.Extension.AppManagement.Actions.SystemSettings", global::System.StringComparison.Ordinal))
            {
                if ((originalNameAttribute != null))
                {
                    return "Prirolio.Extension.AppManagement.Actions.SystemSettings." + originalNameAttribute.OriginalName;
                }
                return "Prirolio.Extension.AppManagement.Actions.SystemSettings." + clientType.Name;
            }
            if (clientType.Namespace.Equals("ConfigMgr.TickerClient.ServiceClients.Prirolio.Extension.AppManagement.Actions.UserSettings", global::System.StringComparison.Ordinal))
            {
                if ((originalNameAttribute != null))
                {
                    return "Prirolio.Extension.AppManagement.Actions.UserSettings." + originalNameAttribute.OriginalName;
                }
                return "Prirolio.Extension.AppManagement.Actions.UserSettings." + clientType.Name;
            }
            if (clientType.Namespace.Equals("ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards", global::System.StringComparison.Ordinal))
            {
                if ((originalNameAttribute != null))
                {
                    return "Prirolio.Platform.Extension.WebUi.Models.Dashboards." + originalNameAttribute.OriginalName;
                }
                return "Prirolio.Platform.Extension.WebUi.Models.Dashboards." + clientType.Name;
            }
            // Equality matching needs one branch per exact namespace, which is why
            // ...Portal.Core.Models and its sub-namespaces each have their own. A type placed in a
            // deeper client namespace that is not listed skips every branch and reaches the
            // fallback at the end, keeping the ConfigMgr.TickerClient.ServiceClients. prefix in
            // its name.
            if (clientType.Namespace.Equals("ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models", global::System.StringComparison.Ordinal))
            {
                if ((originalNameAttribute != null))
                {
                    return "Prirolio.ConfigurationManager.Portal.Core.Models." + originalNameAttribute.OriginalName;
                }
                return "Prirolio.ConfigurationManager.Portal.Core.Models." + clientType.Name;
            }
            if (clientType.Namespace.Equals("ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.Interfaces.Services.SystemSettings", global::System.StringComparison.Ordinal))
            {
                if ((originalNameAttribute != null))
                {
                    return "Prirolio.Core.Interfaces.Services.SystemSettings." + originalNameAttribute.OriginalName;
                }
                return "Prirolio.Core.Interfaces.Services.SystemSettings." + clientType.Name;
            }
            if (clientType.Namespace.Equals("ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.WebPage", global::System.StringComparison.Ordinal))
            {
                if ((originalNameAttribute != null))
                {
                    return "Prirolio.Platform.Extension.WebUi.Models.WebPage." + originalNameAttribute.OriginalName;
                }
                return "Prirolio.Platform.Extension.WebUi.Models.WebPage." + clientType.Name;
            }
            if (clientType.Namespace.Equals("ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.Interfaces.Services.UserSettings", global::System.StringComparison.Ordinal))
            {
                if ((originalNameAttribute != null))
                {
                    return "Prirolio.Core.Interfaces.Services.UserSettings." + originalNameAttribute.OriginalName;
                }
                return "Prirolio.Core.Interfaces.Services.UserSettings." + clientType.Name;
            }
            if (clientType.Namespace.Equals("ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.WorkScheduler", global::System.StringComparison.Ordinal))
            {
                if ((originalNameAttribute != null))
                {
                    return "Prirolio.Core.DataAccess.Models.WorkScheduler." + originalNameAttribute.OriginalName;
                }
                return "Prirolio.Core.DataAccess.Models.WorkScheduler." + clientType.Name;
            }
            if (clientType.Namespace.Equals("ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.Services.ConnectionServices", global::System.StringComparison.Ordinal))
            {
                if ((originalNameAttribute != null))
                {
                    return "Prirolio.Core.Services.ConnectionServices." + originalNameAttribute.OriginalName;
                }
                return "Prirolio.Core.Services.ConnectionServices." + clientType.Name;
            }
            // The actions namespace and its three listed sub-namespaces are matched separately. A
            // type directly in ...AppManagement.Actions lands only here.
            if (clientType.Namespace.Equals("ConfigMgr.TickerClient.ServiceClients.Prirolio.Extension.AppManagement.Actions", global::System.StringComparison.Ordinal))
            {
                if ((originalNameAttribute != null))
                {
                    return "Prirolio.Extension.AppManagement.Actions." + originalNameAttribute.OriginalName;
                }
                return "Prirolio.Extension.AppManagement.Actions." + clientType.Name;
            }
            if (clientType.Namespace.Equals("ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models", global::System.StringComparison.Ordinal))
            {
                if ((originalNameAttribute != null))
                {
                    return "Prirolio.Platform.Extension.WebUi.Models." + originalNameAttribute.OriginalName;
                }
                return "Prirolio.Platform.Extension.WebUi.Models." + clientType.Name;
            }
            if (clientType.Namespace.Equals("ConfigMgr.TickerClient.ServiceClients.Prirolio.Extension.Localizations.Pocos", global::System.StringComparison.Ordinal))
            {
                if ((originalNameAttribute != null))
                {
                    return "Prirolio.Extension.Localizations.Pocos." + originalNameAttribute.OriginalName;
                }
                return "Prirolio.Extension.Localizations.Pocos." + clientType.Name;
            }
            if (clientType.Namespace.Equals("ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.Interfaces.DataAccess", global::System.StringComparison.Ordinal))
            {
                if ((originalNameAttribute != null))
                {
                    return "Prirolio.Core.Interfaces.DataAccess." + originalNameAttribute.OriginalName;
                }
                return "Prirolio.Core.Interfaces.DataAccess." + clientType.Name;
            }
            if (clientType.Namespace.Equals("ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.Interfaces.Extensions", global::System.StringComparison.Ordinal))
            {
                if ((originalNameAttribute != null))
                {
                    return "Prirolio.Core.Interfaces.Extensions." + originalNameAttribute.OriginalName;
                }
                return "Prirolio.Core.Interfaces.Extensions." + clientType.Name;
            }
            if (clientType.Namespace.Equals("ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.Interfaces.Services", global::System.StringComparison.Ordinal))
            {
                if ((originalNameAttribute != null))
                {
                    return "Prirolio.Core.Interfaces.Services." + originalNameAttribute.OriginalName;
                }
                return "Prirolio.Core.Interfaces.Services." + clientType.Name;
            }
            if (clientType.Namespace.Equals("ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models", global::System.StringComparison.Ordinal))
            {
                if ((originalNameAttribute != null))
                {
                    return "Prirolio.Core.DataAccess.Models." + originalNameAttribute.OriginalName;
                }
                return "Prirolio.Core.DataAccess.Models." + clientType.Name;
            }
            // The ...Core.Interfaces branch catches types directly in that namespace only; its
            // Services, DataAccess and Extensions sub-namespaces have been handled by the branches
            // above.
            if (clientType.Namespace.Equals("ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.Interfaces", global::System.StringComparison.Ordinal))
            {
                if ((originalNameAttribute != null))
                {
                    return "Prirolio.Core.Interfaces." + originalNameAttribute.OriginalName;
                }
                return "Prirolio.Core.Interfaces." + clientType.Name;
            }
            // Example: a client class Foo in ConfigMgr.TickerClient.ServiceClients.System.Net
            // marked with OriginalName("Bar") yields "System.Net.Bar". Without the attribute it
            // yields "System.Net.Foo".
            if (clientType.Namespace.Equals("ConfigMgr.TickerClient.ServiceClients.System.Net", global::System.StringComparison.Ordinal))
            {
                if ((originalNameAttribute != null))
                {
                    return "System.Net." + originalNameAttribute.OriginalName;
                }
                return "System.Net." + clientType.Name;
            }
            // Container itself is in this namespace. ResolveNameFromType(typeof(Container))
            // reaches this branch and returns "Action.Container" unless the class carries an
            // OriginalNameAttribute.
            if (clientType.Namespace.Equals("ConfigMgr.TickerClient.ServiceClients.Action", global::System.StringComparison.Ordinal))
            {
                if ((originalNameAttribute != null))
                {
                    return "Action." + originalNameAttribute.OriginalName;
                }
                return "Action." + clientType.Name;
            }
            // "System.Net" and "System" are separate exact matches. A type in
            // ...ServiceClients.System.Net never reaches this branch, even though its namespace
            // text starts the same way.
            if (clientType.Namespace.Equals("ConfigMgr.TickerClient.ServiceClients.System", global::System.StringComparison.Ordinal))
            {
                if ((originalNameAttribute != null))
                {
                    return "System." + originalNameAttribute.OriginalName;
                }
                return "System." + clientType.Name;
            }
            // This is the last mapped client namespace. A type whose namespace matches none of the
            // listed ones drops to the two fallback returns below.
            if (clientType.Namespace.Equals("ConfigMgr.TickerClient.ServiceClients.NuGet", global::System.StringComparison.Ordinal))
            {
                if ((originalNameAttribute != null))
                {
                    return "NuGet." + originalNameAttribute.OriginalName;
                }
                return "NuGet." + clientType.Name;
            }
            // Types outside every listed client namespace keep their CLR namespace unchanged. With
            // an attribute, only the simple name is replaced: the result is the namespace, a dot
            // and the original name.
            if ((originalNameAttribute != null))
            {
                return clientType.Namespace + "." + originalNameAttribute.OriginalName;
            }
            // Without an attribute, the CLR FullName is returned as it stands. For a nested type
            // that string has "+" between the outer and inner class names, and for a closed
            // generic type it includes the bracketed type arguments.
            return clientType.FullName;
        }
        
        /// <summary>
        /// There are no comments for Property CmDevice in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [global::Microsoft.OData.Client.OriginalNameAttribute("CmDevice")]
        public global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmDevice> CmDevice
        {
            // Once the query exists, every read of this property returns the same DataServiceQuery
            // instance. LINQ operators applied to it build new queries, so composing a filter on
            // one read does not change what a later read of CmDevice returns.
            get
            {
                // The backing field starts out null. This test lets CreateQuery run on the first
                // read, and later reads skip it while the field stays set.
                if ((this._CmDevice == null))
                {
                    // "CmDevice" is the entity set name that CreateQuery places in the request
                    // URI, so it must match the server's entity set. Renaming the C# property
                    // leaves requests unchanged, but editing this string points the query at a
                    // different set. The type argument is the class that results are materialized
                    // into.
                    this._CmDevice = base.CreateQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmDevice>("CmDevice");
                }
                return this._CmDevice;
            }
        }
        
        /// <summary>
        /// There are no comments for Property CmUser in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [global::Microsoft.OData.Client.OriginalNameAttribute("CmUser")]
        public global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmUser> CmUser
        {
            // CmUser follows the CmDevice pattern. The query for the "CmUser" set is created on
            // first read and kept in _CmUser for later reads.
            get
            {
                if ((this._CmUser == null))
                {
                    this._CmUser = base.CreateQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmUser>("CmUser");
                }
                return this._CmUser;
            }
        }
        
        /// <summary>
        /// There are no comments for Property CmLogicalDisk in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [global::Microsoft.OData.Client.OriginalNameAttribute("CmLogicalDisk")]
        public global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmLogicalDisk> CmLogicalDisk
        {
            // The element type of the CmLogicalDisk query is the client class of the same name in
            // the mapped ConfigurationManager namespace. ResolveNameFromType turns that class back
            // into the server name in that namespace.
            get
            {
                if ((this._CmLogicalDisk == null))
                {
                    this._CmLogicalDisk = base.CreateQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmLogicalDisk>("CmLogicalDisk");
                }
                return this._CmLogicalDisk;
            }
        }
        
        /// <summary>
        /// There are no comments for Property CmCollection in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [global::Microsoft.OData.Client.OriginalNameAttribute("CmCollection")]
        public global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmCollection> CmCollection
        {
            // CmCollection is built lazily and cached like the properties above. Its
            // OriginalNameAttribute records the same server name as the property and the
            // CreateQuery argument.
            get
            {
                if ((this._CmCollection == null))
                {
                    this._CmCollection = base.CreateQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmCollection>("CmCollection");
                }
                return this._CmCollection;
            }
        }
        
        /// <summary>
        /// There are no comments for Property Prirolio_ConfigurationManager_Portal_Core_Models_ConfigurationManager_CmCollectionResourceRelationship in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [global::Microsoft.OData.Client.OriginalNameAttribute("Prirolio_ConfigurationManager_Portal_Core_Models_ConfigurationManager_CmCollectionResourceRelationship")]
        public global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmCollectionResourceRelationship> Prirolio_ConfigurationManager_Portal_Core_Models_ConfigurationManager_CmCollectionResourceRelationship
        {
            // The server names this set after the full type name in underscore form, and the
            // property keeps that exact name. The property name, the OriginalNameAttribute and the
            // CreateQuery argument are all the same string.
            get
            {
                if ((this._Prirolio_ConfigurationManager_Portal_Core_Models_ConfigurationManager_CmCollectionResourceRelationship == null))
                {
                    // The literal passed here is what appears in the request URI, so it has to
                    // stay the full underscore form rather than a shorter alias.
                    this._Prirolio_ConfigurationManager_Portal_Core_Models_ConfigurationManager_CmCollectionResourceRelationship = base.CreateQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmCollectionResourceRelationship>("Prirolio_ConfigurationManager_Portal_Core_Models_ConfigurationManager_CmCollectionResourceRelationship");
                }
                return this._Prirolio_ConfigurationManager_Portal_Core_Models_ConfigurationManager_CmCollectionResourceRelationship;
            }
        }
        
        /// <summary>
        /// There are no comments for Property CmApplicationLatest in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [global::Microsoft.OData.Client.OriginalNameAttribute("CmApplicationLatest")]
        public global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmApplicationLatest> CmApplicationLatest
        {
            // CmApplicationLatest uses the same first-read creation and caching. Its query element
            // type is the client class of the same name in the ConfigurationManager models
            // namespace.
            get
            {
                if ((this._CmApplicationLatest == null))
                {
                    this._CmApplicationLatest = base.CreateQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmApplicationLatest>("CmApplicationLatest");
                }
                return this._CmApplicationLatest;
            }
        }
        
        /// <summary>
        /// There are no comments for Property CmDeploymentType in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [global::Microsoft.OData.Client.OriginalNameAttribute("CmDeploymentType")]
        public global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmDeploymentType> CmDeploymentType
        {
            // CmDeploymentType follows the same pattern. Its CreateQuery argument,
            // "CmDeploymentType", is the set name used in requests.
            get
            {
                if ((this._CmDeploymentType == null))
                {
                    this._CmDeploymentType = base.CreateQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmDeploymentType>("CmDeploymentType");
                }
                return this._CmDeploymentType;
            }
        }
        
        /// <summary>
        /// There are no comments for Property CmEvalResult in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [global::Microsoft.OData.Client.OriginalNameAttribute("CmEvalResult")]
        public global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmEvalResult> CmEvalResult
        {
            // CmEvalResult caches its root query in _CmEvalResult after the first read. Later
            // reads return that instance without calling CreateQuery again.
            get
            {
                if ((this._CmEvalResult == null))
                {
                    this._CmEvalResult = base.CreateQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmEvalResult>("CmEvalResult");
                }
                return this._CmEvalResult;
            }
        }
        
        /// <summary>
        /// There are no comments for Property CmOperatingSystem in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [global::Microsoft.OData.Client.OriginalNameAttribute("CmOperatingSystem")]
        public global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmOperatingSystem> CmOperatingSystem
        {
            // CmOperatingSystem creates its query on first access, like the other set properties
            // of this class.
            get
            {
                if ((this._CmOperatingSystem == null))
                {
                    this._CmOperatingSystem = base.CreateQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmOperatingSystem>("CmOperatingSystem");
                }
                return this._CmOperatingSystem;
            }
        }
        
        /// <summary>
        /// There are no comments for Property CmOSDetails in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [global::Microsoft.OData.Client.OriginalNameAttribute("CmOSDetails")]
        public global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmOSDetails> CmOSDetails
        {
            // CmOSDetails keeps the server's capitalization in the set name passed to CreateQuery.
            // Any change of case there would name a different set.
            get
            {
                if ((this._CmOSDetails == null))
                {
                    this._CmOSDetails = base.CreateQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmOSDetails>("CmOSDetails");
                }
                return this._CmOSDetails;
            }
        }
        
        /// <summary>
        /// There are no comments for Property CmPackage in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [global::Microsoft.OData.Client.OriginalNameAttribute("CmPackage")]
        public global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmPackage> CmPackage
        {
            // CmPackage is built lazily and cached like the properties above. The query element
            // type is the CmPackage client class.
            get
            {
                if ((this._CmPackage == null))
                {
                    this._CmPackage = base.CreateQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmPackage>("CmPackage");
                }
                return this._CmPackage;
            }
        }
        
        /// <summary>
        /// There are no comments for Property CmProgram in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [global::Microsoft.OData.Client.OriginalNameAttribute("CmProgram")]
        public global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmProgram> CmProgram
        {
            // CmProgram follows the same pattern; the query for the "CmProgram" set is created
            // once and kept in _CmProgram.
            get
            {
                if ((this._CmProgram == null))
                {
                    this._CmProgram = base.CreateQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmProgram>("CmProgram");
                }
                return this._CmProgram;
            }
        }
        
        /// <summary>
        /// There are no comments for Property CmScheduleToken in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [global::Microsoft.OData.Client.OriginalNameAttribute("CmScheduleToken")]
        public global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmScheduleToken> CmScheduleToken
        {
            // CmScheduleToken caches its root query after the first read, so repeated reads share
            // one DataServiceQuery instance.
            get
            {
                if ((this._CmScheduleToken == null))
                {
                    this._CmScheduleToken = base.CreateQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmScheduleToken>("CmScheduleToken");
                }
                return this._CmScheduleToken;
            }
        }
        
        /// <summary>
        /// There are no comments for Property CmSDMPackageLocalizedData in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [global::Microsoft.OData.Client.OriginalNameAttribute("CmSDMPackageLocalizedData")]
        public global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmSDMPackageLocalizedData> CmSDMPackageLocalizedData
        {
            // The set name "CmSDMPackageLocalizedData" keeps the server's capitalization, and the
            // property, the OriginalNameAttribute and the CreateQuery argument all use this same
            // string.
            get
            {
                if ((this._CmSDMPackageLocalizedData == null))
                {
                    this._CmSDMPackageLocalizedData = base.CreateQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager.CmSDMPackageLocalizedData>("CmSDMPackageLocalizedData");
                }
                // Once the cached query is set, this return hands back the stored instance, so
                // callers reading the property twice get the same object.
                return this._CmSDMPackageLocalizedData;
            }
        }
    }
}
