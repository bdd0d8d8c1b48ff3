namespace GarneRel.UI.Pages.Common
{
    public partial class ViewInfo
    {
        protected global::System.Web.UI.WebControls.HiddenField netbiosname;
        protected global::System.Web.UI.WebControls.HiddenField computername;
        protected global::System.Web.UI.WebControls.HiddenField sccmserver;
        protected global::System.Web.UI.WebControls.HiddenField reportingurl;
        protected global::System.Web.UI.WebControls.Label LabelComputerName;
        protected global::System.Web.UI.WebControls.Label LabelIPAddress;
        protected global::System.Web.UI.WebControls.Label LabelUserName;
        protected global::System.Web.UI.WebControls.Label Status;
        protected global::System.Web.UI.WebControls.DropDownList DropDownListDisplay;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl Div1;
        protected global::System.Web.UI.WebControls.DataGrid DatagridInstalledSoftware;
        protected global::System.Web.UI.WebControls.Button PingComputer;
        protected global::System.Web.UI.WebControls.Button ComputerDetails;
        protected global::System.Web.UI.HtmlControls.HtmlInputButton ButtonComputerDetails;
    }
}
