namespace GarneRel.UI.Controls
{
    public partial class ContentHeaderTemplate
    {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl contentHeader;

        protected global::System.Web.UI.WebControls.Image ImageHeaderImage;

        protected global::System.Web.UI.WebControls.Label LabelHeaderTitle;

        protected global::System.Web.UI.WebControls.Label LabelHeaderDescription;
    }
}
