/*
 * Attaches a directory user as an approver of one software package, from within a dialog. Every
 * load reads the package ID from the "id" query string and binds the search box to the portal user
 * list kept in ViewState. Both buttons split the typed text into a domain and a user name, look
 * the domain up among the registered domains, and open a PrincipalContext on it. Validate only
 * reports whether the account exists. OK reuses or creates an approver record, links it to the
 * package with the next order number and closes the window.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Web.UI.WebControls;
using GarneRel.Core;
using GarneRel.Core.DAL;
using GarneRel.Core.DAL.SoftwareOrder;
using Telerik.Web.UI;
using RadAlertIconType = GarneRel.Core.GUI.RadAlertIconType;

namespace GarneRel.UI.Pages.Software_Order
{
    public partial class AddApprover : Core.UI.BaseDialog
    {
        /// <summary>
        /// Stays 0 when the query string has no valid integer "id", and this value is used as the
        /// software ID when the approver is linked in RadButtonOK_Click.
        /// </summary>
        private int packageID = 0;

        protected void Page_Load(object sender, EventArgs e)
        {
            int.TryParse(Request.QueryString["id"], out packageID);
            PopulateUsers();
        }

        private void PopulateUsers()
        {
            // The list is fetched once per dialog and kept in ViewState, so postbacks rebind from
            // it instead of querying again.
            if (ViewState["Users"] == null)
                ViewState["Users"] = GlobalSettings.PortalUserList();

            RadSearchBoxPrimaryUser.DataSource = (IList<UserItem>)ViewState["Users"];
            RadSearchBoxPrimaryUser.DataTextField = UserItem.Field.Name.ToString();
            RadSearchBoxPrimaryUser.DataValueField = UserItem.Field.ID.ToString();
            RadSearchBoxPrimaryUser.DataBind();
        }

        protected void RadButtonValidate_Click(object sender, EventArgs e)
        {
            if (RadSearchBoxPrimaryUser.Text.Contains(@"\"))
            {
                // The domain is taken before the first backslash and the user after the last one:
                // "CORP\jdoe" gives "CORP" and "jdoe", and "A\B\C" gives "A" and "C".
                string domainName = RadSearchBoxPrimaryUser.Text.Substring(0, RadSearchBoxPrimaryUser.Text.IndexOf(@"\"));
                string userName = RadSearchBoxPrimaryUser.Text.Substring(RadSearchBoxPrimaryUser.Text.LastIndexOf(@"\") + 1);

                DomainItem domainItem = null;
                // A dotted name such as "corp.example.com" is looked up as a full domain name, and
                // a plain one such as "CORP" by its NetBIOS name.
                if (domainName.Contains("."))
                    domainItem = Domain.GetItem(domainName);
                else
                    domainItem = Domain.GetItemByNetBiosName(domainName);

                PrincipalContext context = null;

                if (domainItem != null)
                {
                    // check if a set of credentials are applied to the domain
                    if (domainItem.UserName != string.Empty)
                        context = new PrincipalContext(ContextType.Domain, domainItem.Name, domainItem.UserName,
                            DPAPICrypt.Decrypt(domainItem.UserPwd));
                    else
                        context = new PrincipalContext(ContextType.Domain, domainItem.Name);
                }
                else
                {
                    gui.ShowRadAlert("Domain not registered", "The domain '" + domainName +
                        "' is not registered in the database. Please register the domain in Settings.", RadAlertIconType.Error);
                    return;
                }

                // FindByIdentity returns null when no principal matches; otherwise the SAM account
                // name is compared with the typed name ignoring case, so "JDoe" validates against
                // "jdoe".
                UserPrincipal user = UserPrincipal.FindByIdentity(context, userName);

                if (user != null && user.SamAccountName.ToLower() == userName.ToLower())
                    gui.ShowRadAlert("User validated", "The user '" + userName + "' has been validated.", RadAlertIconType.OK);
                else
                    gui.ShowRadAlert("User was not validated", "The user '" + userName + "' could not be validated.", RadAlertIconType.Error);
            }
            else
                gui.ShowRadAlert("Cannot validate", @"User must be specified as domain\username.", RadAlertIconType.Error);
        }

        protected void RadButtonOK_Click(object sender, EventArgs e)
        {
            ApproverItem approver = null;

            if (!RadSearchBoxPrimaryUser.Text.Contains(@"\"))
            {
                gui.ShowRadAlert("Cannot add approver", @"User must be specified as domain\username.", RadAlertIconType.Error);
                return;
            }

            string domainName = RadSearchBoxPrimaryUser.Text.Substring(0, RadSearchBoxPrimaryUser.Text.IndexOf(@"\"));
            string userName = RadSearchBoxPrimaryUser.Text.Substring(RadSearchBoxPrimaryUser.Text.LastIndexOf(@"\") + 1);

            DomainItem domainItem = null;
            if (domainName.Contains("."))
                domainItem = Domain.GetItem(domainName);
            else
                domainItem = Domain.GetItemByNetBiosName(domainName);

            if (domainItem == null)
            {
                gui.ShowRadAlert("Domain not registered", "The domain '" + domainName + "' is not registered in the portal database. Please register the domain in Settings.", RadAlertIconType.Error);
                return;
            }

            // Only the first approver with this user name is considered, and it is reused only
            // when its stored domain equals the resolved domain name ignoring case; otherwise
            // approver stays null and a new record is created below.
            IList<ApproverItem> approverItems = Core.DAL.SoftwareOrder.Approver.GetItemsByField(ApproverItem.Field.Username, CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, userName);

            if (approverItems != null && approverItems.Count > 0)
                if (approverItems[0].Domain.ToLower() == domainItem.Name.ToLower())
                    approver = approverItems[0];

            if (approver == null)
            {
                PrincipalContext context = null;

                // check if a set of credentials are applied to the domain
                if (domainItem.UserName != string.Empty)
                    context = new PrincipalContext(ContextType.Domain, domainItem.Name, domainItem.UserName, DPAPICrypt.Decrypt(domainItem.UserPwd));
                else
                    context = new PrincipalContext(ContextType.Domain, domainItem.Name);

                UserPrincipal user = UserPrincipal.FindByIdentity(context, userName);

                // An account not found in the directory still becomes an approver, with an empty
                // display name.
                string name = string.Empty;
                if (user != null)
                    name = user.DisplayName;

                approver = Core.DAL.SoftwareOrder.Approver.AddNew(userName, name, domainItem.Name);
            }

            // New links go to the end of the approval order: with two approvers already on the
            // package, approverOrder is 2 and the new one is stored with 3.
            if (!SoftwareApprover.ExistsItem(packageID, approver.Id))
            {
                // count how many current approvers there are..
                int approverOrder = SoftwareApprover.GetItemsByField(SoftwareApproverItem.Field.SoftwareId, CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, packageID).Count;
                SoftwareApprover.AddNew(packageID, approver.Id, ++approverOrder);
            }
            else
            {
                // Returning here leaves the dialog open so the alert is seen; the window closes
                // only after a successful add.
                gui.ShowRadAlert("Approver exists", "The approver is already approver on the software.", RadAlertIconType.Error);
                return;
            }

            GUI.CloseRadWindow(this.Page);
        }

        protected void RadButtonCancel_Click(object sender, EventArgs e)
        {
            GUI.CloseRadWindow(Page);
        }
    }
}
