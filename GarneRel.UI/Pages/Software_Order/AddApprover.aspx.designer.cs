namespace GarneRel.UI.Pages.Software_Order
{
    public partial class AddApprover
    {
        protected global::Telerik.Web.UI.RadScriptBlock RadScriptApprover;

        protected global::System.Web.UI.WebControls.RadioButtonList RadioButtonList1;

        protected global::Telerik.Web.UI.RadSearchBox RadSearchBoxPrimaryUser;

        protected global::Telerik.Web.UI.RadButton RadButtonValidate;

        protected global::Telerik.Web.UI.RadButton RadButtonOK;

        protected global::Telerik.Web.UI.RadButton RadButtonCancel;
    }
}
