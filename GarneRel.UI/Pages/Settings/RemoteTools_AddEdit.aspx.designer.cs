namespace GarneRel.UI.Pages.Settings
{
    public partial class RemoteTools_AddEdit
    {
        protected global::Telerik.Web.UI.RadCodeBlock RadCodeBlock1;

        protected global::Telerik.Web.UI.RadAjaxManagerProxy RadAjaxManagerProxy1;

        protected global::System.Web.UI.WebControls.Label LabelDescription;

        protected global::System.Web.UI.WebControls.Label LabelName;

        protected global::Telerik.Web.UI.RadTextBox RadTextName;

        protected global::System.Web.UI.WebControls.Label LabelCommandLine;

        protected global::Telerik.Web.UI.RadTextBox RadTextBoxUrl;

        protected global::System.Web.UI.WebControls.CheckBox WebsiteCheck;

        protected global::Telerik.Web.UI.RadMenu RadMenuVars;

        protected global::Telerik.Web.UI.RadButton RadButtonSave;

        protected global::Telerik.Web.UI.RadButton RadButtonClose;
    }
}
