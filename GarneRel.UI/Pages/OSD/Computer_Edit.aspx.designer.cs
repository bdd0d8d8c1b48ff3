namespace GarneRel.UI.Pages.OSD
{
    public partial class Computer_Edit
    {
        protected global::Telerik.Web.UI.RadScriptBlock ScriptBlock;

        protected global::System.Web.UI.WebControls.HiddenField hf_collectionIds;

        protected global::System.Web.UI.WebControls.Label LabelComputerNameDesc;

        protected global::System.Web.UI.WebControls.Label LabelComputerName;

        protected global::System.Web.UI.WebControls.Label LabelOU;

        protected global::Telerik.Web.UI.RadComboBox DrpDwnLstOURad;

        protected global::System.Web.UI.WebControls.Label label_PrimaryUser;

        protected global::Telerik.Web.UI.RadSearchBox RadSearchBoxPrimaryUser;

        protected global::System.Web.UI.HtmlControls.HtmlTableRow trMDT1;

        protected global::System.Web.UI.HtmlControls.HtmlTableRow trMDT2;

        protected global::Telerik.Web.UI.RadSearchBox RadSearchBoxAvailable;

        protected global::Telerik.Web.UI.RadListBox RadListBoxRoles;

        protected global::Telerik.Web.UI.RadListBox RadListBoxSelectedRoles;

        protected global::System.Web.UI.HtmlControls.HtmlTableRow trMDT3;

        protected global::System.Web.UI.HtmlControls.HtmlTableRow trMDT4;

        protected global::System.Web.UI.WebControls.CheckBox CheckBoxAllowInstall;

        protected global::System.Web.UI.WebControls.CheckBox CheckBoxUSMT;

        protected global::System.Web.UI.WebControls.Button ButtonSave;

        protected global::System.Web.UI.WebControls.Button ButtonCancel;
    }
}
