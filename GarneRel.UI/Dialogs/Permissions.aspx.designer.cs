namespace GarneRel.UI.Dialogs
{
    public partial class Permissions
    {
        protected global::System.Web.UI.WebControls.HiddenField HiddenFieldSecurityGroupID;

        protected global::System.Web.UI.WebControls.Label LabelObjectName;

        protected global::Telerik.Web.UI.RadGrid RadGridSecGroups;

        protected global::Telerik.Web.UI.RadButton ButtonSave;

        protected global::Telerik.Web.UI.RadButton RadButton1;
    }
}
