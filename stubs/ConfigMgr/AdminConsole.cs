// Stand-in for the ConfigMgr console's wrappers (Microsoft.ConfigurationManagement.AdminConsole.*):
// they tie an application-model or configuration-item object to its SMS Provider instance.
using System;
using Microsoft.ConfigurationManagement.ApplicationManagement;
using Microsoft.ConfigurationManagement.ApplicationManagement.Serialization;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using Microsoft.ConfigurationManagement.ManagementProvider;

namespace Microsoft.ConfigurationManagement.AdminConsole.AppManFoundation
{
    public interface IAppManFactory
    {
        /// <summary>Writes the wrapped model object into the wrapper's result object, ready for Put.</summary>
        void PrepareResultObject(AppManWrapper wrapper);
    }

    public class ApplicationFactory : IAppManFactory
    {
        public void PrepareResultObject(AppManWrapper wrapper)
        {
            Validator.CheckForNull(wrapper, "wrapper");
            Application application = wrapper.InnerAppManObject as Application;
            if (application == null) throw new InvalidOperationException("The wrapper holds no application.");
            wrapper.InnerResultObject["SDMPackageXML"].StringValue = SccmSerializer.SerializeToString(application);
        }
    }

    public class AppManWrapper
    {
        private AppManWrapper(IResultObject resultObject, IAppManFactory factory)
        {
            InnerResultObject = resultObject;
            Factory = factory;
        }

        public IAppManFactory Factory { get; private set; }
        public IResultObject InnerResultObject { get; private set; }
        public object InnerAppManObject { get; set; }

        /// <summary>A wrapper around a new SMS_Application instance.</summary>
        public static AppManWrapper Create(ConnectionManagerBase connection, IAppManFactory factory)
        {
            Validator.CheckForNull(connection, "connection");
            return new AppManWrapper(connection.CreateInstance("SMS_Application"), factory);
        }

        /// <summary>A wrapper around a stored instance, with the model object read from its SDMPackageXML.</summary>
        public static AppManWrapper WrapExisting(IResultObject resultObject, IAppManFactory factory)
        {
            Validator.CheckForNull(resultObject, "resultObject");
            return new AppManWrapper(resultObject, factory) { InnerAppManObject = SccmSerializer.DeserializeFromString(PackageXml(resultObject)) };
        }

        internal static string PackageXml(IResultObject resultObject)
        {
            string xml = resultObject["SDMPackageXML"].StringValue;
            if (xml == null)
            {
                resultObject.Get();
                xml = resultObject["SDMPackageXML"].StringValue;
            }
            if (xml == null) throw new SmsException(resultObject.ObjectClass + " has no SDMPackageXML.");
            return xml;
        }
    }
}

namespace Microsoft.ConfigurationManagement.AdminConsole.DesiredConfigurationManagement
{
    using Microsoft.ConfigurationManagement.AdminConsole.AppManFoundation;

    public class DcmObjectWrapper
    {
        public IResultObject InnerResultObject { get; private set; }
        public ConfigurationItem InnerConfigurationItem { get; private set; }

        /// <summary>Wraps a stored configuration item (such as an SMS_GlobalCondition), reading its definition.</summary>
        public static DcmObjectWrapper WrapExistingConfigurationItem(IResultObject resultObject)
        {
            Validator.CheckForNull(resultObject, "resultObject");
            ConfigurationItem item = SccmSerializer.DeserializeFromString(AppManWrapper.PackageXml(resultObject)) as ConfigurationItem;
            if (item == null) throw new SmsException(resultObject.ObjectClass + " does not hold a configuration item.");
            return new DcmObjectWrapper { InnerResultObject = resultObject, InnerConfigurationItem = item };
        }
    }
}

namespace Microsoft.ConfigurationManagement.AdminConsole.SmsProviderManagement
{
    // The portal imports this namespace without calling any type of it.
    internal static class NamespaceMarker { }
}

namespace Microsoft.ConfigurationManagement.ManagementProvider
{
    /// <summary>Operation codes of SMS_ClientOperation.InitiateClientOperation.</summary>
    public enum ClientOperationType
    {
        DownloadCurrentPolicy = 8
    }
}
