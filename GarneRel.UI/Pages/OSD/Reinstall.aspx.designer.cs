namespace GarneRel.UI.Pages.OSD
{
    public partial class Reinstall
    {
        protected global::Telerik.Web.UI.RadAjaxLoadingPanel RadAjaxLoadingPanel1;
        protected global::Telerik.Web.UI.RadAjaxManagerProxy RadAjaxManagerProxyReinstall;
        protected global::Telerik.Web.UI.RadAjaxPanel RadAjaxPanelReinstall;
        protected global::System.Web.UI.WebControls.Label LabelOSDesc;
        protected global::Telerik.Web.UI.RadComboBox DrpDwnLstCollection;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow trApplyChanges;
        protected global::System.Web.UI.WebControls.CheckBox CheckBoxUpdateComputers;
        protected global::System.Web.UI.WebControls.Label LabelPrimaryUser;
        protected global::Telerik.Web.UI.RadSearchBox RadSearchBoxPrimaryUser;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow trOU;
        protected global::System.Web.UI.WebControls.Label LabelOUDesc;
        protected global::Telerik.Web.UI.RadComboBox DrpDwnLstOU;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow trOSInstall;
        protected global::System.Web.UI.WebControls.CheckBox CheckBoxAllowInstall;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow trUSMT;
        protected global::System.Web.UI.WebControls.CheckBox CheckBoxUSMT;
        protected global::System.Web.UI.WebControls.CheckBox CheckBoxPXE;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell tdMDTRoles;
        protected global::Telerik.Web.UI.RadSearchBox RadSearchBoxAvailable;
        protected global::System.Web.UI.WebControls.Label LabelSeletedRoles;
        protected global::Telerik.Web.UI.RadListBox RadListBoxRoles;
        protected global::Telerik.Web.UI.RadListBox RadListBoxSelectedRoles;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell tdButtons;
        protected global::Telerik.Web.UI.RadButton RadBtnSaveWithMetadata;
        protected global::Telerik.Web.UI.RadButton ButtonReinstall;
        protected global::Telerik.Web.UI.RadButton ButtonClose;
    }
}
