namespace GarneRel.UI.Pages.Settings
{
    public partial class PublishingProfile_AddEdit
    {
        protected global::Telerik.Web.UI.RadScriptBlock RadScriptBlock1;

        protected global::Telerik.Web.UI.RadPanelBar RadPanelBarTemplate;

        protected global::Telerik.Web.UI.RadButton ButtonSave;

        protected global::Telerik.Web.UI.RadButton RadButtonCancel;
    }
}
