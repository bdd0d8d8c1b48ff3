namespace GarneRel.UI.Dialogs
{
    public partial class ImportResources
    {
        protected global::Telerik.Web.UI.RadCodeBlock RadCodeBlock1;

        protected global::System.Web.UI.WebControls.Label LabelReportName;

        protected global::Telerik.Web.UI.RadUpload RadUpload1;

        protected global::Telerik.Web.UI.RadComboBox RadComboBoxFieldSep;

        protected global::System.Web.UI.WebControls.Label LabelSubmit;

        protected global::Telerik.Web.UI.RadButton ButtonUpload;

        protected global::System.Web.UI.WebControls.Label LabelFileNameDesc;

        protected global::System.Web.UI.WebControls.Label LabelFileName;

        protected global::System.Web.UI.WebControls.Label LabelNameColumnDesc;

        protected global::Telerik.Web.UI.RadComboBox RadComboBoxNameColumn;

        protected global::System.Web.UI.WebControls.Label LabelExcludeRow;

        protected global::System.Web.UI.WebControls.CheckBox CheckBoxOmitFirstRow;

        protected global::System.Web.UI.WebControls.Label LabelImportDesc;

        protected global::Telerik.Web.UI.RadButton RadButtonSubmit;
    }
}
