/*
 * Runs the wizard dialog that creates a Task Sequence package. On the first request, LoadData
 * fills the boot image combo with boot images whose package IDs the RBAC settings allow, and
 * builds a similar lookup of allowed OS images. On Finish, CreateTaskSequencePackage checks the
 * entered name, saves a new TaskSequence, then adds or updates the portal SoftwareItem for its ID.
 * The shared canClose flag tells the Finish handler whether to close the window or keep it open
 * for a warning.
 */
using System;
using Telerik.Web.UI;
using GarneRel.Core;
using GarneRel.ConfigMgr;
using DcmObjectModel;
using GarneRel.Core.JSON;
using GarneRel.Core.DAL;

using System.Web.UI.WebControls;
using System.Data;
using System.Collections.Generic;

namespace GarneRel.UI.Pages.TaskSequence
{
    public partial class TSWizard : GarneRel.Core.UI.BaseDialog
    {
        /// <summary>
        /// Set to false by CreateTaskSequencePackage when validation stops creation, so the Finish
        /// handler leaves the dialog open with its notification.
        /// </summary>
        private bool canClose = true;

        protected void Page_Load(object sender, EventArgs e)    
        {
            // Binding only on the first request keeps the posted combo selection from being
            // replaced before Finish reads it.
            if (!this.IsPostBack)
            {
                this.LoadData();
            }

        }

        #region Load form data methods

        private void LoadData()
        {
            #region Load boot images

            DataTable dt = GarneRel.ConfigMgr.Query.GetBootImages();

            // remove if not in GlobalSettings
            for (int i = dt.Rows.Count - 1; i >= 0; i--)
            {
                // The loop walks backwards so that removing a row cannot shift the indices of rows
                // still to be visited.
                DataRow r = dt.Rows[i];
                if (!GlobalSettings.RBACBootImages().Contains(r["PackageID"].ToString()))
                {
                    r.Delete();
                }
            }

            // Commits the deletions so DataBind sees only the allowed rows.
            dt.AcceptChanges();

            RadComboBoxBootImage.DataSource = dt;
            RadComboBoxBootImage.DataTextField = "Name";
            RadComboBoxBootImage.DataValueField = "PackageID";
            RadComboBoxBootImage.DataBind();

            // Inserted after binding so it becomes the first item; its value "0" is what
            // CreateTaskSequencePackage checks to leave the boot image unset.
            RadComboBoxBootImage.Items.Insert(0, new RadComboBoxItem("None", "0"));

            #endregion

            #region Load operating system images        

            dt = GarneRel.ConfigMgr.Query.GetOSImages();

            // remove if not in GlobalSettings
            for (int i = dt.Rows.Count - 1; i >= 0; i--)
            {
                DataRow r = dt.Rows[i];
                if (!GlobalSettings.RBACOSImages().Contains(r["PackageID"].ToString()))
                {
                    r.Delete();
                }
            }

            dt.AcceptChanges();

            var dict = new Dictionary<string, string>();

            // Enumerating is safe because AcceptChanges has already dropped the deleted rows.
            foreach (DataRow row in dt.Rows)
            {
                // Keyed by PackageID, so Add throws on a duplicate ID; e.g. Name "Win", Version
                // "10", Language "en" gives "Win 10 en".
                dict.Add(row["PackageID"].ToString(), row["Name"].ToString() + " " + row["Version"].ToString() + " " + row["Language"].ToString());
            }


            #endregion
        }

        #endregion

        #region UI Events

        protected void RadWizardTSWizard_ActiveStepChanged(object sender, EventArgs e)
        {
        }

        protected void RadWizardTSWizard_FinishButtonClick(object sender, WizardEventArgs e)
        {
            CreateTaskSequencePackage();

            // canClose is reset to true at the start of CreateTaskSequencePackage, so it reflects
            // only this click.
            if (canClose)
                GUI.CloseRadWindow(this.Page);
        }

        protected void RadWizardTSWizard_CancelButtonClick(object sender, WizardEventArgs e)
        {
            GUI.CloseRadWindow(this.Page);
        }

        #endregion

        #region Data methods

        private void CreateTaskSequencePackage()
        {
            RadProgressContext progress = RadProgressContext.Current;

            progress.SecondaryTotal = 2;
            progress.SecondaryValue = 1;
            // Reports step 1 of 2 while the package is being created.
            progress.CurrentOperationText = "... This may take up to a minute to complete.";

            canClose = true;

            string name = RadTextBoxTSName.Text.Trim();
            string userName = this.Page.User.Identity.Name;
            int price = 0;

            // The name was trimmed, so a name of only spaces is also rejected.
            if (string.IsNullOrEmpty(name))
            {
                gui.ShowNotification("You need to provide a name for the Task Sequence package.", GUI.RadAlertIconType.Warning, Page);
                canClose = false;
                return;
            }

            // Uniqueness is checked against every software item, not just task sequences; the
            // switch only picks the wording of the warning.
            SoftwareItem item = GarneRel.Core.DAL.Software.GetItem(name);

            if (item != null)
            {
                string type = string.Empty;

                switch (item.PackageTypeId)
                {
                    case 1:
                        type = "A software package";
                        break;
                    case 2:
                        type = "A Task Sequence";
                        break;
                    case 6000:
                        type = "An application";
                        break;
                    default:
                        type = "A software item";
                        break;
                }

                gui.ShowNotification(type + " with that name already exists.", GUI.RadAlertIconType.Warning, Page);
                canClose = false;
                return;
            }

            GarneRel.Core.TaskSequence ts = new GarneRel.Core.TaskSequence(name, "Created by " + GlobalSettings.ProductName(), "TS Packages");
           
            ts.logUser = this.Page.User.Identity.Name; 
            ts.Description = RadTextBoxDescription.Text;

            if (RadComboBoxBootImage.SelectedValue != "0")
                ts.BootImageID = RadComboBoxBootImage.SelectedValue;


            // The package is saved before the portal lookup below, which uses ts.ID.
            ts.Save();

            progress.SecondaryTotal = 2;
            progress.CurrentOperationText = "Registering Task Sequence package in the portal...";

            // Matches case 2, "A Task Sequence", in the switch above.
            byte packageType = 2;       // Task Sequence

            // Check if Task Sequence exists in the Portal
            SoftwareItem sa = GarneRel.Core.DAL.Software.GetItemByPackageID(ts.ID);

            // An existing portal record for this package ID is reused and only logged; in both
            // cases its fields are overwritten and saved below.
            if (sa == null)
                sa = GarneRel.Core.DAL.Software.AddNew(packageType, ts.ID, name, RadTextBoxDescription.Text, price);
            else
                Logging.AddNew(LogType.System, "Task Sequence Package already registered in database.", GarneRel.Core.LogLevel.Information);

            sa.Description = RadTextBoxDescription.Text;
            sa.Price = price;
            sa.Owner = userName == "" ? this.Page.User.Identity.Name : userName;
            sa.LogUser = this.Page.User.Identity.Name;

            // Stores the boot image's display text rather than its package ID, or an empty string
            // when "None" is selected.
            sa.BootImage = RadComboBoxBootImage.SelectedValue != "0" ? RadComboBoxBootImage.Text : "";            
            sa.Save();
        }

        #endregion
    }
}
