namespace GarneRel.UI._Setup.Wizards
{
    public partial class Default
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::Telerik.Web.UI.RadBinaryImage RadBinaryImageLogo;
        protected global::Telerik.Web.UI.RadScriptManager RadScriptManager1;
        protected global::Telerik.Web.UI.RadWindowManager RadWindowManagerWizard;
        protected global::Telerik.Web.UI.RadWindow RadWindowWizard;
    }
}
