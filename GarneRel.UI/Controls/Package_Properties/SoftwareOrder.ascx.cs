/*
 * Edits a package's software-order settings: whether ordering is on, its price, whether approvers
 * are needed, and the approver list. Page_Load reads the package id from session into packageId,
 * which LoadData, EnableSO and the approver lookups all use, so it must run before them. LoadData
 * fills the controls on first load only, while EnableSO recomputes which controls are enabled
 * after loading and whenever either checkbox changes. Adding a user approver checks the typed name
 * against Active Directory through ExistUserName and GetFullName, and errors appear through
 * ShowNotification on the master page's notification control.
 */
using System;
using System.Linq;
using System.DirectoryServices.AccountManagement;
using System.Web.UI;
using System.Web.UI.WebControls;
using GarneRel.Core;
using GarneRel.Core.DAL;
using static GarneRel.Core.GUI;
using Telerik.Web.UI;
using GarneRel.Core.DAL.SoftwareOrder;


namespace GarneRel.UI.Controls.Package_Properties
{
    public partial class SoftwareOrder : UserControl
    {
        /// <summary>
        /// Package being edited; it stays 0 when the session holds no parsable id, and LoadData
        /// then sets only the currency label.
        /// </summary>
        int packageId = 0;
      

        /// <summary>
        /// Page Load
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, EventArgs e)
        {
            // A missing or non-numeric session value makes TryParse set packageId to 0.
            Int32.TryParse((string)Session["PackagePropertyID"], out packageId);

            if (!this.IsPostBack)
            {
                // Controls are filled only on the first request, so postbacks keep the values the
                // user has edited.
                this.LoadData();
            }
            // Runs on every request, postbacks included, so the search box is rebound with a data
            // source each time.
            this.PopulateUsers();
        }

        /// <summary>
        /// Populates the table of AD user's for use by the search / autocomplete box.
        /// </summary>
        private void PopulateUsers()
        {
            // The user list is cached in ViewState, so User.GetAll runs only when ViewState holds
            // no list yet and later postbacks read the cached copy.
            if (this.ViewState["Users"] == null)
            {
                this.ViewState["Users"] = User.GetAll();
            }
            // The search box shows each user's full name and submits the account name as the
            // value.
            RadSearchBoxPrimaryUser.DataSource = (System.Collections.Generic.IList<GarneRel.Core.DAL.UserItem>)this.ViewState["Users"];
            RadSearchBoxPrimaryUser.DataTextField = GarneRel.Core.DAL.UserItem.Field.FullName.ToString();
            RadSearchBoxPrimaryUser.DataValueField = GarneRel.Core.DAL.UserItem.Field.Name.ToString();
            RadSearchBoxPrimaryUser.DataBind();

        }

        /// <summary>
        /// Data loading sub
        /// </summary>
        private void LoadData()
        {
            // Only one of the two currency labels gets the currency text, so it appears either
            // before or after the price box.
            if(Settings.SoftwareOrderCurrencyIsPrefixed)
                LabelCurrencyPrefix.Text = Settings.SoftwareOrderCurrency;
            else
                LabelCurrencySuffix.Text = Settings.SoftwareOrderCurrency;
            // With no package id there is nothing to load, so the remaining controls keep their
            // rendered defaults.
            if (packageId == 0) return;
               var soft = Software.GetItem(packageId);

            if (soft != null)
            {
                RadTextBoxLicensePrice.Text = soft.Price.ToString();
                var si = Software.GetItem(packageId);
                CheckBoxEnableSO.Checked = si.SoftwareOrder;

                // The approval checkboxes are set only when ordering is on; an ApprovalMethod
                // outside the two cases leaves both as rendered.
                if (CheckBoxEnableSO.Checked)
                {
                    switch (soft.ApprovalMethod)
                    {

                        case (int)ApprovalMethod.ApproverRequired:
                            CheckBoxEnableApprovers.Checked = true;
                            break;
                        // This method also implies approvers, so both boxes are checked.
                        case (int)ApprovalMethod.ApproverRequiredButReorderWithNoApprove:
                            CheckBoxEnableApprovers.Checked = true;
                            CheckBoxAllowreorder.Checked = true;
                            break;


                    }
                }

                // Called after the checkboxes are set, so the enabled states and the status label
                // match the loaded values.
                EnableSO();

                var itms = SoftwareApprover.GetItemsByField(
                    SoftwareApproverItem.Field.SoftwareId, CodeEngine.Framework.QueryBuilder.Enums.Comparison.Is, packageId);
                // Approvers are listed in ascending Rank order.
                RadListBoxApprovers.DataSource = itms.OrderBy(swApp => swApp.Rank);
                // Each item's value starts out as the SoftwareApprover Id. ItemDataBound then rewrites the
                // text and the value.
                RadListBoxApprovers.DataValueField = SoftwareApproverItem.Field.Id.ToString();
                RadListBoxApprovers.DataBind();
            }
        }

        /// <summary>
        /// Databinding the approvers when active.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void RadListBoxApprovers_ItemDataBound(object sender, RadListBoxItemEventArgs e)
        {
            // Looks up each bound item's SoftwareApprover row by the Id held in its value, then
            // that row's Approver, to build the display text.
            int _approverid = 0;
            if (Int32.TryParse(e.Item.Value, out _approverid))
            {
                var itm = SoftwareApprover.GetItem(_approverid);
                if (itm != null)
                {
                    var appitm = Approver.GetItem(itm.ApproverId);
                    if (appitm != null)
                    {
                        // Text becomes username@domain, or the bare username when Domain is blank
                        // or only whitespace.
                        if(appitm.Domain.Trim() != string.Empty)
                            e.Item.Text = appitm.Username + "@" + appitm.Domain;
                        else
                            e.Item.Text = appitm.Username;
                        // An empty FullName leaves the value as the SoftwareApprover Id.
                        if(appitm.FullName != string.Empty)
                            e.Item.Value = appitm.FullName;
                    }

                }
            }


        }


        /// <summary>
        /// Checkbox checked event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void CheckBoxSO_CheckedChanged(object sender, EventArgs e)
        {
           // Recomputes enabled states after the ordering checkbox toggles.
           EnableSO();
        }

        /// <summary>
        /// Enables The checkbox for approvers
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void CheckBoxEnableApprovers_CheckedChanged(object sender, EventArgs e)
        {
            EnableSO();
        }

        /// <summary>
        /// Enables the Order Controls
        /// </summary>
        private void EnableSO()
        {
            // A package that has metadata cannot use software order, so every order control is
            // disabled and the ordering checkbox is locked.
            bool _enableonstate = Core.DAL.MetaData.ExistMetadata(packageId);
            CheckBoxEnableSO.Enabled = !_enableonstate;
            bool _active = CheckBoxEnableSO.Checked & !_enableonstate;
            // Here & binds tighter than &&, so this reads SO && (Approvers & !metadata). Example:
            // SO checked and approvers unchecked gives _active true but _activeApprovers false, so
            // only the approvers checkbox is usable.
            bool _activeApprovers = CheckBoxEnableSO.Checked && CheckBoxEnableApprovers.Checked & !_enableonstate;
            CheckBoxEnableApprovers.Enabled = _active;
            RadSearchBoxPrimaryUser.Enabled = _activeApprovers;
            RadComboBoxADObject.Enabled = _activeApprovers;
            ButtonAddGroup.Enabled = _activeApprovers;
            ButtonAddUser.Enabled = _activeApprovers;
            RadListBoxApprovers.Enabled = _activeApprovers;
            CheckBoxAllowreorder.Enabled = _activeApprovers;
            if (_active)
                LabelState.Text = "Software Order is enabled for this package";
            else
            {
                LabelState.Text = "Software Order is not enabled for this package";

            }

            // Checked last, so the metadata message replaces whichever enabled or disabled text
            // was set above.
            if (_enableonstate)
            {
                LabelState.Text = "Software Order is not available for this package because it has Package variables!";
            }
        }

        protected void CheckBoxAllowreorder_CheckedChanged(object sender, EventArgs e)
        {

        }



        /// <summary>
        /// Adds the user to the list of approvers
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void ButtonAddUser_Click(object sender, EventArgs e)
        {
            bool _edit = true;
            if (RadSearchBoxPrimaryUser.Text.Contains("@") | RadSearchBoxPrimaryUser.Text.Contains(@"\"))
            {
                if (ExistUserName(RadSearchBoxPrimaryUser.Text))
                {
                    if (_edit)
                    {
                        var _fullname = GetFullName(RadSearchBoxPrimaryUser.Text);

                        // The item shows the typed identity as its text and stores the directory
                        // display name as its value, which is empty if GetFullName finds nothing
                        // or fails.
                        RadListBoxApprovers.Items.Add(new RadListBoxItem(RadSearchBoxPrimaryUser.Text, _fullname));
                    }
                    else
                    {
                        ShowNotification("User already added!.", RadAlertIconType.Error, Page);
                    }
                }
                else
                {
                    ShowNotification("User could not be located in AD. Note. Only known domain names are allowed.", RadAlertIconType.Error, Page);
                }
            }
            else
            {
                ShowNotification("Approver must be specified as either username@domain.com or domain\\username.", RadAlertIconType.Error, Page);
            }

        }



        /// <summary>
        /// Adds a AD group to the list of approvers
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void ButtonAddGroup_Click(object sender, EventArgs e)
        {
            // Group items use the combo box's selected value as both their text and their value.
            RadListBoxApprovers.Items.Add(new RadListBoxItem(RadComboBoxADObject.SelectedValue, RadComboBoxADObject.SelectedValue));

        }



        /// <summary>
        /// Returns true only when the name resolves to a user principal in the directory; any
        /// exception yields false.
        /// </summary>
        private bool ExistUserName(string UserName)
        {
            try
            {
                string _domainName = string.Empty;
                string _userName = UserName;
                if (UserName.Contains("@"))
                {
                    _userName = UserName.Substring(0, UserName.IndexOf(@"@"));
                    _domainName = UserName.Substring(UserName.LastIndexOf(@"@") + 1);
                }
                else if (UserName.Contains(@"\"))
                {
                    _domainName  = UserName.Substring(0, UserName.IndexOf(@"\"));
                    _userName = UserName.Substring(UserName.LastIndexOf(@"\") + 1);
                }

                DomainItem domain = null;
                // A dotted name is looked up as a DNS domain name, otherwise as a NetBIOS name.
                if (_domainName.Contains("."))
                    domain = Domain.GetItem(_domainName);
                else
                    domain = Domain.GetItemByNetBiosName(_domainName);
                string domaincontroller = string.Empty;

                PrincipalContext ctx = null;
                   
                if (domain != null)
                {
                    // The stored bind password is DPAPI-protected and is decrypted here for both
                    // the domain-controller lookup and the context.
                    string pwd = DPAPICrypt.Decrypt(domain.UserPwd);
                    domaincontroller = Core.AD.GetDomainControllerFromDomain(domain.Name, domain.NetBiosName,
                                                                             domain.UserName, pwd);
                    if (domain.UserName != string.Empty)
                    {
                        // A short controller name is qualified with the domain, so "dc01" becomes
                        // "dc01.corp.example.com".
                        if (!domaincontroller.Contains("."))
                            domaincontroller = domaincontroller + "." + domain.Name;
                        // With a stored account the context binds with those credentials;
                        // otherwise it is created without explicit credentials.
                        ctx = new PrincipalContext(ContextType.Domain, domaincontroller, domain.UserName, pwd);
                    }
                    else
                    {
                        if (!domaincontroller.Contains("."))
                            domaincontroller = domaincontroller + "." + domain.Name;
                        ctx = new PrincipalContext(ContextType.Domain, domaincontroller);
                    }



                }
                else
                {
                    // Without a domain record the domain comes from the signed-in user's
                    // "DOMAIN\name"; an identity with no backslash makes Substring throw, and the
                    // method returns false.
                    string tmpDomain = this.Page.User.Identity.Name.Substring(0, this.Page.User.Identity.Name.IndexOf(@"\"));
                    domaincontroller = Core.AD.GetDomainControllerFromDomain(tmpDomain,tmpDomain,string.Empty,string.Empty);
                    if (!domaincontroller.Contains("."))
                        domaincontroller = domaincontroller + "." + tmpDomain;
                    ctx = new PrincipalContext(ContextType.Domain, domaincontroller);
                }
                var user = UserPrincipal.FindByIdentity(ctx, _userName);
                if (user != null)
                {
                   return true;
                }
                

            }
            catch (Exception ex)
            {
                return false;
            }
            return false;
        }

        /// <summary>
        /// Returns the directory DisplayName for a user@domain input, or an empty string when the
        /// user is not found or any step throws.
        /// </summary>
        private string GetFullName(string UserName)
        {
            try
            {
                string _domainName = string.Empty;
                string _userName = UserName;
                // Only the '@' form is split here; any other input is used whole as the identity.
                if (UserName.Contains("@"))
                {
                    _userName = UserName.Substring(0,UserName.IndexOf(@"@"));
                    _domainName = UserName.Substring(UserName.LastIndexOf(@"@") +1);
                }
                DomainItem domain = null;
                if (_domainName.Contains("."))
                    domain = Domain.GetItem(_domainName);
                else
                    domain = Domain.GetItemByNetBiosName(_domainName);

                PrincipalContext ctx = null;

                string pwd = DPAPICrypt.Decrypt(domain.UserPwd);
                string domaincontroller = Core.AD.GetDomainControllerFromDomain(domain.Name, domain.NetBiosName, domain.UserName, pwd);
                if (!domaincontroller.Contains("."))
                    domaincontroller = domaincontroller + "." + domain.Name;
                if (domain.UserName != string.Empty)
                {
                    ctx = new PrincipalContext(ContextType.Domain, domaincontroller, domain.UserName, pwd);
                }
                else
                {
                    ctx = new PrincipalContext(ContextType.Domain, domaincontroller);
                }
                var user = UserPrincipal.FindByIdentity(ctx, _userName);
                if (user != null)
                {
                    return user.DisplayName;
                }


            }
            catch (Exception ex)
            {
                return string.Empty;
            }
            return string.Empty;
        }

        public void ShowNotification(string text, RadAlertIconType type, System.Web.UI.Page page)
        {
            // The master page must contain a RadNotification named RadSiteNotification.
            RadNotification rns = (RadNotification)page.Master.FindControl("RadSiteNotification");

            text = text.Replace(@"\\", @"\");
            rns.Text = text;
            rns.TitleIcon = "none";
            rns.ShowCloseButton = false;
            rns.AutoCloseDelay = 0;
            // The title follows the icon type; any other value leaves the title unchanged.
            switch (type)
            {
                case RadAlertIconType.Information:
                    rns.Title = "Portal Information";
                    break;
                case RadAlertIconType.Warning:
                    rns.Title = "Portal Warning";
                    break;
                case RadAlertIconType.Error:
                    rns.Title = "Portal Error";
                    break;
                case RadAlertIconType.OK:
                    rns.Title = "Portal Confirmation";
                    break;

            }

            rns.Show();
        }
    }
}
