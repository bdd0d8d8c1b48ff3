namespace GarneRel.UI.Pages.Software_Order
{
    public partial class Order_Edit
    {
        protected global::System.Web.UI.WebControls.Label LabelID;
        protected global::System.Web.UI.WebControls.Label LabelUserName;
        protected global::System.Web.UI.WebControls.Label LabelComputerName;
        protected global::System.Web.UI.WebControls.Label LabelApprover;
        protected global::System.Web.UI.WebControls.Label LabelOrderDate;
        protected global::System.Web.UI.WebControls.Label LabelStatus;
        protected global::System.Web.UI.WebControls.Label LabelNextApprover;
        protected global::Telerik.Web.UI.RadGrid RadGridDefault;
    }
}
