namespace GarneRel.UI.Pages.Settings
{
    public partial class General
    {
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hidHeightInput;

        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hidWidthInput;

        protected global::Telerik.Web.UI.RadCodeBlock CodeBlock1;

        protected global::Telerik.Web.UI.RadPanelBar RadPanelBarGeneralSetting;

        protected global::Telerik.Web.UI.RadButton ButtonSave;
    }
}
