/*
 * Creates or edits an organizational unit's name and LDAP path in a dialog. The "id" query string
 * selects the mode: itemId stays -1 when there is no query string (create), and any parsed value
 * loads that OU for editing. A domain list feeds the browse button, which calls a client-side AD
 * browser script for the chosen domain. Session["LDAPPath"], when set, overwrites the LDAP path
 * box on every request. Saving validates the input, loads or creates the OU, saves it, clears the
 * OU cache and closes the window only on success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;
using GarneRel.Core;
using GarneRel.Core.DAL;
using GarneRel.Core.UI;
using Telerik.Web.UI;

namespace GarneRel.UI.Pages.Settings
{
    public class OU_AddEdit : BaseDialog
    {
        int itemId = -1;

        protected Label LabelOUName;
        protected RadTextBox RadTextBoxName;
        protected Label LabelDomain;
        protected RadComboBox RadComboBoxDomain;
        protected RadButton RadTextBoxBrowse;
        protected Label LabelLDAP;
        protected RadTextBox RadTextBoxLDAPPath;
        protected Label LabelID;
        protected RadButton ButtonSubmit;
        protected RadButton RadButtonCancel;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (Request.QueryString.Count > 0)
            {
                // TryParse writes 0 on failure, so a query string without a valid "id" yields 0
                // rather than -1 and still takes the edit branch.
                int.TryParse(Request.QueryString["id"], out itemId);
            }

            if (!IsPostBack)
            {
                LoadData();
                if (itemId != -1)
                {
                    HeaderTitle = "Edit Organizational Unit";
                    // LoadData runs first so the edit values are not reset to empty strings
                    // afterwards.
                    LoadControlsForEdit();
                }
                else
                {
                    HeaderTitle = "Create Organizational Unit";
                }
                Session["Category"] = "Settings";
            }

            if (!IsPostBack)
            {
                Session["Category"] = "Settings";
            }

            // Runs on postbacks as well, so a path placed in Session replaces the box's content,
            // including a path loaded for editing.
            if (Session["LDAPPath"] != null) RadTextBoxLDAPPath.Text = Session["LDAPPath"].ToString();
        }

        private void LoadData()
        {
            RadTextBoxName.Text = "";
            RadTextBoxLDAPPath.Text = "";

            try
            {
                List<DomainItem> domains = Core.DAL.Domain.GetAll().ToList<DomainItem>();
                RadComboBoxDomain.DataSource = domains;
                // Both text and value are the domain name, which the browse button passes to the
                // client script.
                RadComboBoxDomain.DataTextField = DomainItem.Field.Name.ToString();
                RadComboBoxDomain.DataValueField = DomainItem.Field.Name.ToString();
                RadComboBoxDomain.DataBind(); 
            }
            catch (Exception ex)
            {
                string message = "Error loading settings:\n" + ex.Message;
                gui.ShowNotification(message, GUI.RadAlertIconType.Warning, this.Page);
            }
        }

        /// <summary>
        /// When LabelID holds no number, id becomes 0 (a new OU). A name conflicts only when the
        /// existing id is nonzero and differs from id, so an OU keeping its own name passes.
        /// </summary>
        protected bool ValidateInput()
        {
            int id;
            int.TryParse(LabelID.Text, out id);
            string name = RadTextBoxName.Text;
            string ldap = RadTextBoxLDAPPath.Text;
            // GetItemID is called before the empty-name check; the empty-name branch ignores its
            // result.
            int existingID = OrganizationalUnits.GetItemID(name);
            string error = "";

            if (name == "")
            {
                error = error + "Name must be specified." + Environment.NewLine;
            }
            else
            {
                if (existingID != id && existingID != 0)
                {
                    error = error + "Organizational Unit '" + name + "' already exists.";
                }
            }

            if (ldap == "")
            {
                error += "LDAP Path must be specified.";
            }

            if (error != "")
            {
                gui.ShowNotification(error, GUI.RadAlertIconType.Warning, this.Page);
                return false;
            }
            return true;
        }

        private void SaveData()
        {
            if (!ValidateInput()) return;

            int id;
            int.TryParse(LabelID.Text, out id);
            string name = RadTextBoxName.Text;
            string ldap = RadTextBoxLDAPPath.Text;

            try
            {
                // When no OU exists for id, including 0, a new one is created with id 0, the
                // current time and the current user as owner.
                OrganizationalUnit ou = OrganizationalUnits.GetItem(id);
                if (ou == null)
                {
                    ou = new OrganizationalUnit(0, DateTime.Now);
                    ou.Owner = User.Identity.Name;
                }

                ou.Name = name;
                ou.LDAPPath = ldap;

                ou.Save();

                Caching.RemoveAll(Caching.OBJECT_TYPE.OrganizationalUnit);
                // Placed inside the try, so a failed save keeps the dialog open with the error
                // shown.
                GUI.CloseRadWindow(Page);
            }
            catch (Exception ex)
            {
                gui.ShowNotification(ex.Message, GUI.RadAlertIconType.Warning, this.Page);
            }
        }

        protected void ButtonSave_Click(object sender, EventArgs e)
        {
            SaveData();
        }

        protected void btnCancel_Click(object sender, EventArgs e)
        {
            // Registers a startup script that calls the client function RadClose() once the
            // response loads.
            Page.ClientScript.RegisterStartupScript(this.GetType(), "hwa", "RadClose();", true);
        }

        protected void RadButtonBrowse_Click(object sender, EventArgs e)
        {
            if (RadComboBoxDomain.Text != string.Empty)
            {
                // The domain value is JavaScript-string encoded because it is placed inside a
                // quoted string literal in the generated script.
                Page.ClientScript.RegisterStartupScript(this.GetType(), "hwa", "showRadwindowAdbrowser('" + HttpUtility.JavaScriptStringEncode(RadComboBoxDomain.SelectedItem.Value) + "');", true);
            }
            else
            {
                gui.ShowNotification("You must select a domain to browse. If there are no domains listed, you must link existing domains in General Settings->Domains.", GUI.RadAlertIconType.Warning, this.Page);
            }
        }
        
        private void LoadControlsForEdit()
        {
            OrganizationalUnit ou = OrganizationalUnits.GetItem(itemId);
            if (ou == null) return;

            LabelID.Text = itemId.ToString();
            RadTextBoxName.Text = ou.Name;
            RadTextBoxLDAPPath.Text = ou.LDAPPath;
            // Added only in edit mode; if the user declines the confirm prompt, the button's
            // postback does not run.
            ButtonSubmit.Attributes.Add("onclick", "return confirm('Are you sure you want to save changes?');");
        }
    }
}
