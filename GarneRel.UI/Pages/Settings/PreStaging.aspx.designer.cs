namespace GarneRel.UI.Pages.Settings
{
	public partial class Commence
	{
		protected global::System.Web.UI.WebControls.Label LabelCommenceDesc;
		protected global::System.Web.UI.WebControls.Label LabelAutonamingDesc;
		protected global::System.Web.UI.WebControls.Label LabelAutonamingDesc2;
		protected global::System.Web.UI.WebControls.Label LabelPrefix;
		protected global::Telerik.Web.UI.RadTextBox RadTextBoxPrefix;
		protected global::System.Web.UI.WebControls.RadioButtonList RadioButtonListAutonaming;
		protected global::Telerik.Web.UI.RadButton RadButtonSave;
	}
}
