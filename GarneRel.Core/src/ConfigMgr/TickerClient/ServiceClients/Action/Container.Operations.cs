namespace ConfigMgr.TickerClient.ServiceClients.Action
{
    /// <summary>
    /// There are no comments for GarneRel.Core.Data.DataSource in the schema.
    /// </summary>
    public partial class Container : Microsoft.OData.Client.DataServiceContext
    {
        /// <summary>
        /// There are no comments for Method GetAvailableSystemSettingTypes in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("GetAvailableSystemSettingTypes")]
        public Microsoft.OData.Client.DataServiceQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.Extension.AppManagement.Actions.SystemSettings.AvailableSystemSettingType> GetAvailableSystemSettingTypes()
        {
            // Functions are created through CreateFunctionQuery with an empty entity-set name and
            // isComposable set to false, which makes them unbound service-root functions that
            // cannot have further query options composed onto them.
            return this.CreateFunctionQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.Extension.AppManagement.Actions.SystemSettings.AvailableSystemSettingType>("", "GetAvailableSystemSettingTypes", false);
        }
        /// <summary>
        /// There are no comments for Method Get_SystemSetting in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("Get_SystemSetting")]
        public Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.Interfaces.Services.SystemSettings.SystemSettingsBase> Get_SystemSetting(string TypeName)
        {
            // The TypeName argument is sent as a UriOperationParameter, so it is encoded into the
            // request URL; a null value is still passed through as a parameter rather than omitted
            // by this method.
            return this.CreateFunctionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.Interfaces.Services.SystemSettings.SystemSettingsBase>("", "Get_SystemSetting", false, new Microsoft.OData.Client.UriOperationParameter("TypeName", TypeName));
        }
        /// <summary>
        /// There are no comments for Method ListSnapshots in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("ListSnapshots")]
        public Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Extension.AppManagement.Actions.SnapshotManagement.SnapshotList> ListSnapshots()
        {
            return this.CreateFunctionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Extension.AppManagement.Actions.SnapshotManagement.SnapshotList>("", "ListSnapshots", false);
        }
        /// <summary>
        /// There are no comments for Method SnapshotsSupported in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("SnapshotsSupported")]
        public Microsoft.OData.Client.DataServiceQuerySingle<bool> SnapshotsSupported()
        {
            return this.CreateFunctionQuerySingle<bool>("", "SnapshotsSupported", false);
        }
        /// <summary>
        /// There are no comments for Method ApplicationRoles in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("ApplicationRoles")]
        public Microsoft.OData.Client.DataServiceQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.Interfaces.Services.ApplicationRoleDetail> ApplicationRoles()
        {
            return this.CreateFunctionQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.Interfaces.Services.ApplicationRoleDetail>("", "ApplicationRoles", false);
        }
        /// <summary>
        /// There are no comments for Method GetWebDataTemplatesHtml in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("GetWebDataTemplatesHtml")]
        public Microsoft.OData.Client.DataServiceQuerySingle<string> GetWebDataTemplatesHtml()
        {
            return this.CreateFunctionQuerySingle<string>("", "GetWebDataTemplatesHtml", false);
        }
        /// <summary>
        /// There are no comments for Method GetAllMatchingWebTemplates in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("GetAllMatchingWebTemplates")]
        public Microsoft.OData.Client.DataServiceQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.WebDataTemplate> GetAllMatchingWebTemplates(string TemplateKey, string Types)
        {
            // Both TemplateKey and Types are sent in the URL as function parameters, and their
            // order in the call matches the order declared in the method signature.
            return this.CreateFunctionQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.WebDataTemplate>("", "GetAllMatchingWebTemplates", false, new Microsoft.OData.Client.UriOperationParameter("TemplateKey", TemplateKey), new Microsoft.OData.Client.UriOperationParameter("Types", Types));
        }
        /// <summary>
        /// There are no comments for Method GetAuthPageUrl in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("GetAuthPageUrl")]
        public Microsoft.OData.Client.DataServiceQuerySingle<string> GetAuthPageUrl()
        {
            return this.CreateFunctionQuerySingle<string>("", "GetAuthPageUrl", false);
        }
        /// <summary>
        /// There are no comments for Method GetDefaultRoute in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("GetDefaultRoute")]
        public Microsoft.OData.Client.DataServiceQuerySingle<string> GetDefaultRoute(string HostName, string RequestedPage)
        {
            // HostName and RequestedPage travel in the query URL, so very long values lengthen the
            // request URI.
            return this.CreateFunctionQuerySingle<string>("", "GetDefaultRoute", false, new Microsoft.OData.Client.UriOperationParameter("HostName", HostName), new Microsoft.OData.Client.UriOperationParameter("RequestedPage", RequestedPage));
        }
        /// <summary>
        /// There are no comments for Method GetInstalledThemes in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("GetInstalledThemes")]
        public Microsoft.OData.Client.DataServiceQuery<string> GetInstalledThemes()
        {
            return this.CreateFunctionQuery<string>("", "GetInstalledThemes", false);
        }
        /// <summary>
        /// There are no comments for Method GetPageDefinition in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("GetPageDefinition")]
        public Microsoft.OData.Client.DataServiceQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.WebPage.WebPageDefinition> GetPageDefinition(string PageName)
        {
            return this.CreateFunctionQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.WebPage.WebPageDefinition>("", "GetPageDefinition", false, new Microsoft.OData.Client.UriOperationParameter("PageName", PageName));
        }
        /// <summary>
        /// There are no comments for Method templates_json in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("templates_json")]
        public Microsoft.OData.Client.DataServiceQuerySingle<string> Templates_json()
        {
            // The service-side name "templates_json" is kept in the string and in
            // OriginalNameAttribute while the C# method is Templates_json; renaming the string
            // would call a different operation.
            return this.CreateFunctionQuerySingle<string>("", "templates_json", false);
        }
        /// <summary>
        /// There are no comments for Method GetCultures in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("GetCultures")]
        public Microsoft.OData.Client.DataServiceQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.Extension.Localizations.Pocos.Culture> GetCultures()
        {
            return this.CreateFunctionQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.Extension.Localizations.Pocos.Culture>("", "GetCultures", false);
        }
        /// <summary>
        /// There are no comments for Method GetCurrentCulture in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("GetCurrentCulture")]
        public Microsoft.OData.Client.DataServiceQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Extension.Localizations.Pocos.Culture> GetCurrentCulture()
        {
            return this.CreateFunctionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Extension.Localizations.Pocos.Culture>("", "GetCurrentCulture", false);
        }
        /// <summary>
        /// There are no comments for Method GetLocalizationFor in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("GetLocalizationFor")]
        public Microsoft.OData.Client.DataServiceQuerySingle<string> GetLocalizationFor(string Key, string Culture)
        {
            // Key and Culture are both URL parameters; GetLocalizationsFor below takes only the
            // culture.
            return this.CreateFunctionQuerySingle<string>("", "GetLocalizationFor", false, new Microsoft.OData.Client.UriOperationParameter("Key", Key), new Microsoft.OData.Client.UriOperationParameter("Culture", Culture));
        }
        /// <summary>
        /// There are no comments for Method GetLocalizationsFor in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("GetLocalizationsFor")]
        public Microsoft.OData.Client.DataServiceQuerySingle<string> GetLocalizationsFor(string Culture)
        {
            return this.CreateFunctionQuerySingle<string>("", "GetLocalizationsFor", false, new Microsoft.OData.Client.UriOperationParameter("Culture", Culture));
        }
        /// <summary>
        /// There are no comments for Method Activate in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("Activate")]
        public Microsoft.OData.Client.DataServiceActionQuerySingle<bool> Activate(global::System.Collections.Generic.ICollection<long> ExtensionIds)
        {
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<bool>(this, (this.BaseUri.OriginalString.Trim(new char[] {
                            '/'}) + "/Activate"), new Microsoft.OData.Client.BodyOperationParameter("ExtensionIds", ExtensionIds));
        }
        /// <summary>
        /// There are no comments for Method ExtensionsAvailable in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("ExtensionsAvailable")]
        public Microsoft.OData.Client.DataServiceActionQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.Interfaces.Extensions.CpexPackageInfo> ExtensionsAvailable()
        {
            // This action takes no body parameters and returns a collection, so it uses
            // DataServiceActionQuery rather than the Single variant.
            return new Microsoft.OData.Client.DataServiceActionQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.Interfaces.Extensions.CpexPackageInfo>(this, (this.BaseUri.OriginalString.Trim(new char[] {
                            '/'}) + "/ExtensionsAvailable"));
        }
        /// <summary>
        /// There are no comments for Method ExtensionInstall in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("ExtensionInstall")]
        public Microsoft.OData.Client.DataServiceActionQuerySingle<bool> ExtensionInstall(string Version, string Name, global::System.Nullable<bool> IgnoreDependencies)
        {
            // IgnoreDependencies is nullable, so a null value is sent as a body parameter
            // alongside Version and Name rather than defaulting on the client.
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<bool>(this, (this.BaseUri.OriginalString.Trim(new char[] {
                            '/'}) + "/ExtensionInstall"), new Microsoft.OData.Client.BodyOperationParameter("Version", Version), new Microsoft.OData.Client.BodyOperationParameter("Name", Name), new Microsoft.OData.Client.BodyOperationParameter("IgnoreDependencies", IgnoreDependencies));
        }
        /// <summary>
        /// There are no comments for Method IsExtensionUploaded in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("IsExtensionUploaded")]
        public Microsoft.OData.Client.DataServiceActionQuerySingle<bool> IsExtensionUploaded(string ExtensionName)
        {
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<bool>(this, (this.BaseUri.OriginalString.Trim(new char[] {
                            '/'}) + "/IsExtensionUploaded"), new Microsoft.OData.Client.BodyOperationParameter("ExtensionName", ExtensionName));
        }
        /// <summary>
        /// There are no comments for Method CreateRemoteServiceToken in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("CreateRemoteServiceToken")]
        public Microsoft.OData.Client.DataServiceActionQuerySingle<string> CreateRemoteServiceToken(global::System.Nullable<global::System.DateTimeOffset> Expiration, string Name)
        {
            // Expiration is a nullable DateTimeOffset sent in the body together with Name; the
            // action returns a string.
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<string>(this, (this.BaseUri.OriginalString.Trim(new char[] {
                            '/'}) + "/CreateRemoteServiceToken"), new Microsoft.OData.Client.BodyOperationParameter("Expiration", Expiration), new Microsoft.OData.Client.BodyOperationParameter("Name", Name));
        }
        /// <summary>
        /// There are no comments for Method RegisterRemoteService in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("RegisterRemoteService")]
        public Microsoft.OData.Client.DataServiceActionQuerySingle<long> RegisterRemoteService(global::System.Nullable<global::System.DateTimeOffset> Expires, string Secret, string HostUrl, string ConnectionName)
        {
            // The four body parameters are sent under the names Expires, Secret, HostUrl and
            // ConnectionName; the action returns a long.
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<long>(this, (this.BaseUri.OriginalString.Trim(new char[] {
                            '/'}) + "/RegisterRemoteService"), new Microsoft.OData.Client.BodyOperationParameter("Expires", Expires), new Microsoft.OData.Client.BodyOperationParameter("Secret", Secret), new Microsoft.OData.Client.BodyOperationParameter("HostUrl", HostUrl), new Microsoft.OData.Client.BodyOperationParameter("ConnectionName", ConnectionName));
        }
        /// <summary>
        /// There are no comments for Method RemoveExtensionContent in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("RemoveExtensionContent")]
        public Microsoft.OData.Client.DataServiceActionQuerySingle<bool> RemoveExtensionContent(string ExtensionName)
        {
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<bool>(this, (this.BaseUri.OriginalString.Trim(new char[] {
                            '/'}) + "/RemoveExtensionContent"), new Microsoft.OData.Client.BodyOperationParameter("ExtensionName", ExtensionName));
        }
        /// <summary>
        /// There are no comments for Method RemoveExtensionContentFile in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("RemoveExtensionContentFile")]
        public Microsoft.OData.Client.DataServiceActionQuerySingle<bool> RemoveExtensionContentFile(string ExtensionName, string FilePath)
        {
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<bool>(this, (this.BaseUri.OriginalString.Trim(new char[] {
                            '/'}) + "/RemoveExtensionContentFile"), new Microsoft.OData.Client.BodyOperationParameter("ExtensionName", ExtensionName), new Microsoft.OData.Client.BodyOperationParameter("FilePath", FilePath));
        }
        /// <summary>
        /// There are no comments for Method RemoveRemoteServiceToken in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("RemoveRemoteServiceToken")]
        public Microsoft.OData.Client.DataServiceActionQuerySingle<string> RemoveRemoteServiceToken(string Name)
        {
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<string>(this, (this.BaseUri.OriginalString.Trim(new char[] {
                            '/'}) + "/RemoveRemoteServiceToken"), new Microsoft.OData.Client.BodyOperationParameter("Name", Name));
        }
        /// <summary>
        /// There are no comments for Method UnregisterRemoteService in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("UnregisterRemoteService")]
        public Microsoft.OData.Client.DataServiceActionQuerySingle<string> UnregisterRemoteService(string Name)
        {
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<string>(this, (this.BaseUri.OriginalString.Trim(new char[] {
                            '/'}) + "/UnregisterRemoteService"), new Microsoft.OData.Client.BodyOperationParameter("Name", Name));
        }
        /// <summary>
        /// There are no comments for Method UploadAppPackage in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("UploadAppPackage")]
        public Microsoft.OData.Client.DataServiceActionQuerySingle<long> UploadAppPackage(ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.MultipartDataMediaFormatter.Infrastructure.HttpFile FileUpload, global::System.Nullable<bool> Activate, global::System.Nullable<bool> IgnoreDependencies)
        {
            // FileUpload is passed as a body parameter of type HttpFile along with the nullable
            // Activate and IgnoreDependencies flags; the action returns a long.
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<long>(this, (this.BaseUri.OriginalString.Trim(new char[] {
                            '/'}) + "/UploadAppPackage"), new Microsoft.OData.Client.BodyOperationParameter("FileUpload", FileUpload), new Microsoft.OData.Client.BodyOperationParameter("Activate", Activate), new Microsoft.OData.Client.BodyOperationParameter("IgnoreDependencies", IgnoreDependencies));
        }
        /// <summary>
        /// There are no comments for Method UploadResourceFile in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("UploadResourceFile")]
        public Microsoft.OData.Client.DataServiceActionQuerySingle<long> UploadResourceFile(ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.MultipartDataMediaFormatter.Infrastructure.HttpFile File, string Directory, global::System.Nullable<bool> Enable, string ExtensionName)
        {
            // File, Directory, Enable and ExtensionName are all sent in the body; Enable is
            // nullable and is passed through even when null.
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<long>(this, (this.BaseUri.OriginalString.Trim(new char[] {
                            '/'}) + "/UploadResourceFile"), new Microsoft.OData.Client.BodyOperationParameter("File", File), new Microsoft.OData.Client.BodyOperationParameter("Directory", Directory), new Microsoft.OData.Client.BodyOperationParameter("Enable", Enable), new Microsoft.OData.Client.BodyOperationParameter("ExtensionName", ExtensionName));
        }
        /// <summary>
        /// There are no comments for Method Set_UserSetting in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("Set_UserSetting")]
        public Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.System.Net.HttpStatusCode> Set_UserSetting(ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.Interfaces.Services.UserSettings.UserSettingsBase UserSetting)
        {
            // The result type is the HttpStatusCode declared under
            // ConfigMgr.TickerClient.ServiceClients.System.Net, not the framework's
            // System.Net.HttpStatusCode, so callers must use that type when reading the result.
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.System.Net.HttpStatusCode>(this, (this.BaseUri.OriginalString.Trim(new char[] {
                            '/'}) + "/Set_UserSetting"), new Microsoft.OData.Client.BodyOperationParameter("UserSetting", UserSetting));
        }
        /// <summary>
        /// There are no comments for Method Set_SystemSetting in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("Set_SystemSetting")]
        public Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.System.Net.HttpStatusCode> Set_SystemSetting(ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.Interfaces.Services.SystemSettings.SystemSettingsBase SystemSettings)
        {
            // The body parameter is named "SystemSettings" while the function Get_SystemSetting
            // uses "TypeName"; each name must match its operation on the service.
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.System.Net.HttpStatusCode>(this, (this.BaseUri.OriginalString.Trim(new char[] {
                            '/'}) + "/Set_SystemSetting"), new Microsoft.OData.Client.BodyOperationParameter("SystemSettings", SystemSettings));
        }
        /// <summary>
        /// There are no comments for Method CreateSnapshot in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("CreateSnapshot")]
        public Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Extension.AppManagement.Actions.SnapshotManagement.SnapshotList> CreateSnapshot(string Name)
        {
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<ConfigMgr.TickerClient.ServiceClients.Prirolio.Extension.AppManagement.Actions.SnapshotManagement.SnapshotList>(this, (this.BaseUri.OriginalString.Trim(new char[] {
                            '/'}) + "/CreateSnapshot"), new Microsoft.OData.Client.BodyOperationParameter("Name", Name));
        }
        /// <summary>
        /// There are no comments for Method DeleteSnapshot in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("DeleteSnapshot")]
        public Microsoft.OData.Client.DataServiceActionQuerySingle<bool> DeleteSnapshot(string Name)
        {
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<bool>(this, (this.BaseUri.OriginalString.Trim(new char[] {
                            '/'}) + "/DeleteSnapshot"), new Microsoft.OData.Client.BodyOperationParameter("Name", Name));
        }
        /// <summary>
        /// There are no comments for Method RevertToSnapshot in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("RevertToSnapshot")]
        public Microsoft.OData.Client.DataServiceActionQuerySingle<bool> RevertToSnapshot(string Name)
        {
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<bool>(this, (this.BaseUri.OriginalString.Trim(new char[] {
                            '/'}) + "/RevertToSnapshot"), new Microsoft.OData.Client.BodyOperationParameter("Name", Name));
        }
        /// <summary>
        /// There are no comments for Method CreateApplicationRoleMap in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("CreateApplicationRoleMap")]
        public Microsoft.OData.Client.DataServiceActionQuerySingle<bool> CreateApplicationRoleMap(string ProviderRole, string ApplicationRole)
        {
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<bool>(this, (this.BaseUri.OriginalString.Trim(new char[] {
                            '/'}) + "/CreateApplicationRoleMap"), new Microsoft.OData.Client.BodyOperationParameter("ProviderRole", ProviderRole), new Microsoft.OData.Client.BodyOperationParameter("ApplicationRole", ApplicationRole));
        }
        /// <summary>
        /// There are no comments for Method RemoveApplicationRoleMap in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("RemoveApplicationRoleMap")]
        public Microsoft.OData.Client.DataServiceActionQuerySingle<bool> RemoveApplicationRoleMap(string ProviderRole, string ApplicationRole)
        {
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<bool>(this, (this.BaseUri.OriginalString.Trim(new char[] {
                            '/'}) + "/RemoveApplicationRoleMap"), new Microsoft.OData.Client.BodyOperationParameter("ProviderRole", ProviderRole), new Microsoft.OData.Client.BodyOperationParameter("ApplicationRole", ApplicationRole));
        }
        /// <summary>
        /// There are no comments for Method AddResourcesToCollection in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("AddResourcesToCollection")]
        public Microsoft.OData.Client.DataServiceActionQuerySingle<string> AddResourcesToCollection(global::System.Collections.Generic.ICollection<string> ResourceIds, string CollectionId, global::System.Nullable<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.ConfigMgrAdapter.Enums.ResourceType> ResourceType)
        {
            // ResourceIds is an ICollection of strings and ResourceType a nullable enum, both sent
            // in the body with CollectionId; RemoveResourcesFromCollection uses the same three
            // parameter names.
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<string>(this, (this.BaseUri.OriginalString.Trim(new char[] {
                            '/'}) + "/AddResourcesToCollection"), new Microsoft.OData.Client.BodyOperationParameter("ResourceIds", ResourceIds), new Microsoft.OData.Client.BodyOperationParameter("CollectionId", CollectionId), new Microsoft.OData.Client.BodyOperationParameter("ResourceType", ResourceType));
        }
        /// <summary>
        /// There are no comments for Method GetCmpNotifications in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("GetCmpNotifications")]
        public Microsoft.OData.Client.DataServiceActionQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.Notifier.CmpNotification> GetCmpNotifications(string ComputerName, string UserName, global::System.Nullable<global::System.DateTimeOffset> LocalTime)
        {
            // Although this reads notifications, it is invoked as an action, so the call is a POST
            // with ComputerName, UserName and LocalTime in the body, and it returns a collection.
            return new Microsoft.OData.Client.DataServiceActionQuery<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.Notifier.CmpNotification>(this, (this.BaseUri.OriginalString.Trim(new char[] {
                            '/'}) + "/GetCmpNotifications"), new Microsoft.OData.Client.BodyOperationParameter("ComputerName", ComputerName), new Microsoft.OData.Client.BodyOperationParameter("UserName", UserName), new Microsoft.OData.Client.BodyOperationParameter("LocalTime", LocalTime));
        }
        /// <summary>
        /// There are no comments for Method RemoveResourcesFromCollection in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("RemoveResourcesFromCollection")]
        public Microsoft.OData.Client.DataServiceActionQuerySingle<string> RemoveResourcesFromCollection(global::System.Collections.Generic.ICollection<string> ResourceIds, string CollectionId, global::System.Nullable<ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.ConfigMgrAdapter.Enums.ResourceType> ResourceType)
        {
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<string>(this, (this.BaseUri.OriginalString.Trim(new char[] {
                            '/'}) + "/RemoveResourcesFromCollection"), new Microsoft.OData.Client.BodyOperationParameter("ResourceIds", ResourceIds), new Microsoft.OData.Client.BodyOperationParameter("CollectionId", CollectionId), new Microsoft.OData.Client.BodyOperationParameter("ResourceType", ResourceType));
        }
        /// <summary>
        /// There are no comments for Method TestFullSync in the schema.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("TestFullSync")]
        public Microsoft.OData.Client.DataServiceActionQuerySingle<string> TestFullSync()
        {
            // This action sends no body parameters and returns a single string.
            return new Microsoft.OData.Client.DataServiceActionQuerySingle<string>(this, (this.BaseUri.OriginalString.Trim(new char[] {
                            '/'}) + "/TestFullSync"));
        }
    }
}
