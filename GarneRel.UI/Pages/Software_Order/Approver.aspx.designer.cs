namespace GarneRel.UI.Pages.Software_Order
{
    public partial class Approver
    {
        protected global::System.Web.UI.WebControls.TextBox TextBoxSearchString;

        protected global::System.Web.UI.WebControls.Button ButtonSearch;

        protected global::System.Web.UI.WebControls.Button ButtonClearSearchField;

        protected global::System.Web.UI.WebControls.DataGrid DataGridOrders;
    }
}
