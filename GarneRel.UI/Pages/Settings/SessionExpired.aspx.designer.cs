namespace GarneRel.UI.Pages.Settings
{
    public partial class SessionExpired
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.Button Button1;
    }
}
