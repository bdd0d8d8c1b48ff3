/*
 * Lets a user pick a package from a searchable combo box and add a named custom program to it. The
 * combo loads its items on demand. ItemsRequested filters the package list by the user's
 * permissions and by the typed text, and ItemDataBound maps each row to a name and a PackageID.
 * Picking a package shows its details in a label. Create checks the selection, the permission and
 * the name, then creates the program through ImportPackageThread and writes it into the package's
 * settings file.
 */
using System;
using System.Web;
using System.Data;
using System.Text;
using GarneRel.ConfigMgr;
using GarneRel.Core;
using static GarneRel.Core.Security;
using GarneRel.Core.Threads;
using Telerik.Web.UI;

namespace GarneRel.UI.Pages.Packages
{
    using Query = GarneRel.ConfigMgr.Query;
    public partial class Program : Core.UI.BaseDialog
    {
        protected void Page_Load(object sender, EventArgs e) {
            try {
                // The first request only sets the session category; the combo is filled later by
                // ItemsRequested.
                if (!IsPostBack) { LoadData(); }
            }
            catch (Exception ex) {
                gui.ShowNotification(ex.Message, GUI.RadAlertIconType.Error, Page);
            }
        }
        private void LoadData() {
            Session["Category"] = "Packages";
        }
        protected void RadComboBox1_DataBound(object sender, EventArgs e) {
        }
        protected void RadComboBox1_SelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e) {
            // Cleared first so an ID that returns no rows leaves the label empty. If several rows
            // come back, the last one wins.
            LabelPackageName.Text = "";
            var pkg = Query.GetPackageByID(e.Value);
            foreach (DataRow row in pkg.Rows)
            {
                LabelPackageName.Text = row["Manufacturer"] + " " + row["Name"] + " " + row["Version"] + " " + row["Language"];
            }
        }
        protected void RadComboBox1_ItemsRequested(object sender, RadComboBoxItemsRequestedEventArgs e) {
            // e.Text is what the user has typed. Empty text lists every package the user may
            // manage.
            RadComboBox1.DataSource = GetApplications(e.Text);
            RadComboBox1.DataBind();
        }
        private DataView GetApplications(string likeClause) {
            bool isSysAdmin;
            bool permission;
            // Both permission flags are read once, outside the row loop.
            isSysAdmin = this.IsSystemAdmin;
            permission = this.HasClassPermission(PermissionType.manage);
            DataTable getData = GarneRel.ConfigMgr.Query.GetSoftwareByPackageType(0);
            
            foreach(DataRow r in getData.Rows)
            {
                bool found = false;
                string PackageID = r["PackageID"].ToString();
                // A row is kept for system admins, for holders of class manage permission, or when
                // its PackageID is among the user's package values.
                if (isSysAdmin || permission || GlobalSettings.UserPackages().ContainsValue(PackageID))
                {
                    found =  true;
                }
                if(!found)
                    r.Delete();
            }
            // Commits the deletions so the removed rows drop out of the table and its DefaultView.
            getData.AcceptChanges();

            DataView dv = getData.DefaultView;

            if (likeClause != "") {
                string escaped = EscapeLikeValue(likeClause);
                // Matches the typed text anywhere in Name or Manufacturer. For example, "ado"
                // gives "Name LIKE '%ado%' OR Manufacturer LIKE '%ado%'".
                dv.RowFilter = "Name LIKE '%" + escaped + "%' OR Manufacturer LIKE '%" + escaped + "%'";
             }
            dv.Sort = "Manufacturer asc";
            return dv;
        }
        /// <summary>
        /// Applies the same rule as the filter in GetApplications. It is checked again on Create so
        /// that the rule holds for whatever ID arrives in SelectedValue.
        /// </summary>
        private bool CanManagePackage(string packageId) {
            return this.IsSystemAdmin
                || this.HasClassPermission(PermissionType.manage)
                || GlobalSettings.UserPackages().ContainsValue(packageId);
        }
        /// <summary>
        /// Prepares text for a DataView LIKE expression. Bracket and wildcard characters are
        /// wrapped in brackets so they match literally, and quotes are doubled to stay inside the
        /// string literal. For example, "50%" becomes "50[%]" and "O'Neil" becomes "O''Neil".
        /// </summary>
        private static string EscapeLikeValue(string value) {
            if (string.IsNullOrEmpty(value)) return value;
            StringBuilder sb = new StringBuilder(value.Length);
            foreach (char c in value) {
                switch (c) {
                    case '[':
                    case ']':
                    case '%':
                    case '*':
                        sb.Append('[').Append(c).Append(']');
                        break;
                    case '\'':
                        sb.Append("''");
                        break;
                    default:
                        sb.Append(c);
                        break;
                }
            }
            return sb.ToString();
        }
        protected void RadComboBox1_ItemDataBound(object sender, RadComboBoxItemEventArgs e) {
            // The Value is the PackageID that SelectedIndexChanged and Create read back.
            e.Item.Text = ((System.Data.DataRowView)(e.Item.DataItem)).Row["Name"].ToString();
            e.Item.Value = ((System.Data.DataRowView)(e.Item.DataItem)).Row["PackageID"].ToString();
        }
        protected void RadButtonCreate_Click(object sender, EventArgs e) {
            string validationError = "";

            string packageId = string.IsNullOrEmpty(RadComboBox1.SelectedValue) ? "" : RadComboBox1.SelectedValue;

            // Messages are collected rather than returned early, so every problem is shown in one
            // notification.
            if (packageId == "") {
                validationError += "Please select a package\n";
            }
            else if (!CanManagePackage(packageId)) {
                validationError += "You are not allowed to manage the selected package\n";
            }

            if (TextBoxProgramName.Text.Trim() == "") {
                validationError += "Please enter a name for the new program\n";
            }
            // The check runs on trimmed text, so " App1 " passes while "My App" fails.
            if (TextBoxProgramName.Text.Trim().Contains(" ")) {
                validationError += "Program Name cannot contain spaces (\" \")\n";
            }

            if (validationError != "") {
                gui.ShowNotification(validationError, GUI.RadAlertIconType.Error, Page);
            }
            else {
                // Any exception from creating the program or writing the settings file is shown,
                // and the dialog stays open whatever Keep Open says.
                try {
                    ImportPackageThread cmpkg = new ImportPackageThread();
                    cmpkg.CreateCustomProgram(packageId, TextBoxProgramName.Text.Trim());
                    SMSWrapper settingFile = new SMSWrapper();
                    settingFile.logUser = Page.User.Identity.Name;
                    // The settings file lives in the package's folder under the configured
                    // settings file name.
                    string path = Package.GetPackagePath(packageId) + "\\" + Core.Settings.PackageSettingsFilename;
                    settingFile.WriteNewProgram(path, TextBoxProgramName.Text.Trim());
                    gui.ShowNotification("The program has been created!", GUI.RadAlertIconType.Information, Page);
                    if (!CheckBoxKeepOpen.Checked)
                    {
                        GUI.CloseRadWindow(Page);
                    }
                }
                catch (Exception ex) {
                    gui.ShowNotification("Cannot create program: " + ex.Message, GUI.RadAlertIconType.Error, Page);
                }
            }
        }
        protected void RadButtonCancel_Click(object sender, EventArgs e)
        {
            GUI.CloseRadWindow(Page);
        }
    }
}
