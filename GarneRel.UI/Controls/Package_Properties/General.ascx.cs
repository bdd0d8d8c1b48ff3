/*
 * Fills the general fields of the package editor on first load. With no package id in session, the
 * name stays editable and the owner defaults to the signed-in user's name; otherwise the name,
 * type label, owner and description come from the stored software item.
 */
using System;
using GarneRel.Core.DAL;

namespace GarneRel.UI.Controls.Package_Properties
{
    public partial class General : System.Web.UI.UserControl
    {
        #region Variables

        private int packageId = 0;

        #endregion Variables

        #region Page Event Handling

        protected void Page_Load(object sender, EventArgs e)
        {
            int.TryParse((string)Session["PackagePropertyID"], out packageId);

            if (!IsPostBack)
            {
                LoadData();
            }
        }

        #endregion Page Event Handling

        #region Methods

        private void LoadData()
        {
            // 0 stands for no package, either because none is set in session or because the value
            // failed to parse.
            if (packageId == 0)
            {
                RadTextBoxName.ReadOnly = false;
                RadTextBoxOwner.Text = System.Web.HttpContext.Current.User.Identity.Name;
            }
            else
            {
                SoftwareItem item = Software.GetItem(packageId);
                // If the lookup returns null, every field keeps its markup value.
                if (item != null)
                {
                    RadTextBoxName.Text = item.Name;
                    // Type ids below 7 show as Normal and the AppV type id shows as AppV™; any
                    // other id leaves the label unchanged.
                    if (item.PackageTypeId < 7) LabelType.Text = "Normal";
                    else if (item.PackageTypeId == (int)Software.SoftwareType.AppV) LabelType.Text = "AppV™";
                    RadTextBoxOwner.Text = item.Owner;
                    RadTextBoxPackageDescription.Text = item.Description;
                }
            }
        }

        #endregion Methods
    }
}
