namespace GarneRel.UI.Pages.Settings
{
    public partial class DeviceView_AddEdit
    {
        protected global::Telerik.Web.UI.RadPersistenceManager RadPersistenceManagerDeviceView;
        protected global::Telerik.Web.UI.RadTextBox RadTextBoxName;
        protected global::Telerik.Web.UI.RadFilter RadFilterQueryBuilder;
        protected global::Telerik.Web.UI.RadToolBar RadToolBarDevice;
        protected global::Telerik.Web.UI.RadGrid RadGridDevices;
    }
}
