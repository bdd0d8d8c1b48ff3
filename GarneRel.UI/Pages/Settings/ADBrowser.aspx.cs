using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Drawing;
using System.Web;
using System.Web.Security;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;
using System.Runtime.InteropServices;
using Telerik.Web.UI;
using GarneRel.Core;
using GarneRel.Core.DAL;
using GarneRel.Core.UI;

namespace GarneRel.UI.Pages.Settings
{
    public partial class ADBrowser : BaseDialog
    {
        /// <summary>
        /// These three fields belong to the page instance. The selected domain id is kept in the
        /// session so that a node expansion can reload the domain it belongs to.
        /// </summary>
        private DomainItem domainItem = null;
        private IList<OrganizationalUnit> ouList = null;
        private int domainId;

        #region Enums

        /// <summary>
        /// 2453 is the status NetGetDCName returns when no domain controller can be found. Any
        /// other non-zero value is left unnamed and is treated as a failure.
        /// </summary>
        public enum NetApiStatus
        {
            Success = 0,
            DCNotFound = 2453
        }

        #endregion

        #region imports

        /// <summary>
        /// NetGetDCName allocates the returned buffer, and the caller must release it with
        /// NetApiBufferFree.
        /// </summary>
        [DllImport("Netapi32.dll", CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.U4)]
        private static extern NetApiStatus NetGetDCName(string serverName,
                                                        string domainName,
                                                        out IntPtr buffer);

        [DllImport("Netapi32.dll")]
        [return: MarshalAs(UnmanagedType.U4)]
        private static extern NetApiStatus NetApiBufferFree(IntPtr Buffer);
        #endregion

        #region GUI
        protected void Page_Load(object sender, EventArgs e)
        {
            // Load the list of domains for the dropdown

            if (!IsPostBack)
            {
                PopulateDomains();

                // See if a domain Id was passed to the page and store it

                if (Request.QueryString["id"] != null)
                {
                    // A missing or non-numeric id leaves domainId at zero.
                    int.TryParse(Request.QueryString["id"], out domainId);
                }
            }

            if (!IsPostBack)
            {
                // If no domian Id was passed select the first in the dropdown

                if (domainId == 0)
                {
                    // If the combo is empty, which happens when no domains are configured,
                    // domainId stays at zero.
                    int.TryParse(RadComboDomains.SelectedValue, out domainId);
                }
                else
                {
                    RadComboDomains.SelectedValue = domainId.ToString();
                }
            }

            if (!IsPostBack)
            {
                // The client-side RadClose() runs on click. Its return value decides whether the
                // server-side postback still happens.
                ButtonSubmit.Attributes["onclick"] = string.Format("return RadClose();");

                LoadAD(domainId);
            }
        }

        private string GetLDAP(string server, string domain)
        {
            string ldap = "";

            // Split the domain by the dot and construct a new domain string based on DC=divisions

            string[] domainParts = domain.Split('.');
            string dn = "";

            foreach (string domainPart in domainParts)
            {
                if (dn == "")
                {
                    dn = "DC=" + domainPart;
                }
                else
                {
                    dn = dn + ",DC=" + domainPart;
                }
            }

            // TrimEnd returns a new string that is discarded here, so dn is unchanged. The loop
            // never adds a trailing comma anyway.
            dn.TrimEnd(',');

            if (server != "")
            {
                ldap = "LDAP://" + server + "/" + dn;
            }
            else
            {
                ldap = "LDAP://" + dn;
            }

            Logging.AddNew(LogType.System, "ldap: " + ldap, (LogLevel.Debug));

            return ldap;
        }

        private string GetLDAPFromPath(string server, string path)
        {
            string ldap = "";

            if (server != "")
            {
                ldap = "LDAP://" + server + "/" + path;
            }
            else
            {
                ldap = "LDAP://" + path;
            }

            Logging.AddNew(LogType.System, "ldap: " + ldap, (LogLevel.Debug));

            return ldap;
        }

        public string GetDomainControllerInfoFromForest(string forestName, string userName, string userPassword)
        {
            
            return "";
        }

        /// <summary>
        /// Returns an empty string when the lookup fails. On success the name usually carries
        /// leading backslashes, which callers trim off.
        /// </summary>
        public static string GetDCName(string server, string domain)
        {
            // this will hold the name of the DC
            IntPtr pDCName = IntPtr.Zero;
            string DCName = string.Empty;

            try
            {
                // try to find the DC for the specified domain
                // passing in null for the 2nd param signals that we want
                // the current domain
                NetApiStatus result = NetGetDCName(server, domain,
                                                         out pDCName);

                // if successful, convert the pointer to a string
                if (result == NetApiStatus.Success)
                {
                    DCName = Marshal.PtrToStringUni(pDCName);
                }
            }
            finally
            {
                // free the memory
                NetApiBufferFree(pDCName);
            }

            return DCName;
        }

        /// <summary>
        /// Example: "dc1.corp.example.local" gives "dc1". A name without a dot is returned
        /// unchanged.
        /// </summary>
        private string GetNetBiosName(string server)
        {
            int index = server.IndexOf(".");

            if (index != -1)
            {
                return server.Substring(0, index);
            }
            
            return server;
        }

        #endregion

        /// <summary>
        /// Tries three ways in order. First a NetBIOS lookup from the local machine. Then a lookup
        /// through each controller of the current machine's domain, by FQDN and then by short name.
        /// Finally a credentialed DomainController.FindOne on the FQDN. The method returns "" when
        /// every attempt finds nothing, and null when an exception is thrown.
        /// </summary>
        private string GetDomainControllerFromDomain(string domain, string netbiosdomainname, string userName, string password)
        {
            string dcName = "";
            DirectoryContext domainContext;
            DomainControllerCollection domainControllers;
            DomainController domainController;

            try
            {

                // Try using the netbios domain name

                char[] charsToTrim = { '\\' };

                dcName = GetDCName("", netbiosdomainname).Trim(charsToTrim);

                if (dcName == "")
                {
                    // Unable to get the domain controller using the netbios name so try using the FQDN

                    DirectoryContext forestContext = new DirectoryContext(DirectoryContextType.Domain);

                    // This context has no name, so it targets the web server's own domain, not the
                    // configured one.
                    domainControllers = DomainController.FindAll(forestContext);

                    foreach(DomainController dc in domainControllers)
                    {
                        // Once one controller gives a result, the remaining controllers are
                        // skipped.
                        if (dcName == "")
                        {
                            dcName = GetDCName(dc.Name, netbiosdomainname).Trim(charsToTrim);
                            if (dcName == "")
                            {
                                // Try again using the netbios name of the server

                                string server = GetNetBiosName(dc.Name);
                                dcName = GetDCName(server, netbiosdomainname).Trim(charsToTrim);
                            }
                        }
                    }
                }

                if (dcName == "")
                {
                    // Unable to get the domain controller so now we'll look for one using the FQDN of the domain

                    // Connect to a domain controller in the supplied domain

                    domainContext = new DirectoryContext(DirectoryContextType.Domain, domain, userName, password);

                    domainController = DomainController.FindOne(domainContext);

                    // domainController.Name is dereferenced here, before the null check below
                    // runs.
                    Logging.AddNew(LogType.System, "domain controller:" + domainController.Name, (LogLevel.Debug));

                    if (domainController == null)
                    {
                        // Unable to get the domain controller
                        Logging.AddNew(LogType.System, "domain controller could not be found. ", (LogLevel.Debug));
                    }
                    else
                    {
                        if (domainController.Name.Trim() == "")
                        {
                            Logging.AddNew(LogType.System, "domain controller could not be found.", (LogLevel.Debug));
                        }
                        else
                        {
                            Logging.AddNew(LogType.System, "domain controller:" + domainController.Name, (LogLevel.Debug));
                            dcName = domainController.Name;
                        }
                    }
                }

                return dcName;
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.System, "Error in Presentation.ADBrowser.GetDomainControllerFromDomain. Error: " + ex.Message, (LogLevel.Error));
            }

            // Callers pass this null straight into GetLDAP or GetLDAPFromPath.
            return null;
        }

        private DirectoryEntry GetDirectoryEntry(DomainItem domain)
        {
            DirectoryEntry entry = null;
            string server = null;

            // The locals were just set to null, so this condition always holds and the block
            // always runs.
            if (entry == null || server == null)
            {
                try
                {
                    // This checks the domainItem field rather than the domain parameter. The two
                    // only agree once LoadAD or a node expansion has set domainItem.
                    if (string.IsNullOrEmpty(domainItem.UserPwd))
                    {
                        server = GetDomainControllerFromDomain(domain.Name, domain.NetBiosName, "", "");

                        string ldap = GetLDAP(server, domain.Name);

                        entry = new DirectoryEntry(ldap);
                    }
                    else
                    {
                        // The password is decrypted twice, once for the lookup and once for the
                        // binding.
                        server = GetDomainControllerFromDomain(domain.Name, domain.NetBiosName, domain.UserName, DPAPICrypt.Decrypt(domain.UserPwd));
                        if (server == null)
                        {
                            Logging.AddNew(LogType.System, "Unable to get domain controller using username and password", (LogLevel.Debug));
                        }
                        else
                        {
                            Logging.AddNew(LogType.System, "Server used for LDAP: " + server, (LogLevel.Debug));
                        }

                        Logging.AddNew(LogType.System, "setting ldap", (LogLevel.Debug));

                        string ldap = GetLDAP(server, domain.Name);
                        entry = new DirectoryEntry(ldap, domain.UserName, DPAPICrypt.Decrypt(domain.UserPwd));
                        Logging.AddNew(LogType.System, "ldap:" + ldap.ToString(), (LogLevel.Debug));
                    }
                }
                catch (Exception ex)
                {
                    Logging.AddNew(LogType.System, "Error in Presentation.ADBrowser.GetDirectoryEntry. Error: " + ex.Message, (LogLevel.Error));
                }
                    
            }

            Logging.AddNew(LogType.System, "returning directory entry", (LogLevel.Debug));
            return entry;
        }

        private DirectoryEntry GetDirectoryEntry(DomainItem domain, string path)
        {
            Logging.AddNew(LogType.System, "entering GetDirectoryEntry", (LogLevel.Debug));
            DirectoryEntry entry = null;
            string server = null;

            if (entry == null || server == null)
            {
                try
                {
                    if (string.IsNullOrEmpty(domainItem.UserPwd))
                    {
                        // With no stored password the path is bound serverless under the app pool
                        // identity, and no controller lookup is made.
                        entry = new DirectoryEntry("LDAP://" + path);
                    }
                    else
                    {
                        server = GetDomainControllerFromDomain(domain.Name, domain.NetBiosName, domain.UserName, DPAPICrypt.Decrypt(domain.UserPwd));
                        if (server == null)
                        {
                            Logging.AddNew(LogType.System, "Unable to get domain controller using username and password", (LogLevel.Debug));
                        }
                        else
                        {
                            Logging.AddNew(LogType.System, "server: " + server, (LogLevel.Debug));
                        }

                        Logging.AddNew(LogType.System, "setting ldap", (LogLevel.Debug));

                        string ldap = GetLDAPFromPath(server, path);

                        Logging.AddNew(LogType.System, "ldap: " + ldap, (LogLevel.Debug));
                        
                        entry = new DirectoryEntry(ldap, domain.UserName, DPAPICrypt.Decrypt(domain.UserPwd));
                    }
                }
                catch (Exception ex)
                {
                    Logging.AddNew(LogType.System, "Error in Presentation.ADBrowser.GetDirectoryEntry. Error: " + ex.Message, (LogLevel.Error));
                }
            }

            Logging.AddNew(LogType.System, "returning directory entry", (LogLevel.Debug));
            return entry;
        }

        private void LoadAD(int domainId)
        {
            string adPath = string.Empty;

            try
            {
                // Clear the tree each tiime

                RadTreeViewAD.Nodes.Clear();

                // Get the domain selected in the dropdown

                domainItem = GarneRel.Core.DAL.Domain.GetItem(domainId);
                Session["ADBrowserDomainId"] = domainId;

                // Get the AD root as per the provided credentials

                LabelAD.Text = "Browsing Active Directory for the domain '" + domainItem.Name + "'";
                
                // This may return null after a logged failure. If so, entry.Path throws below and
                // the outer catch reports it.
                DirectoryEntry entry = GetDirectoryEntry(domainItem);

                // Load the root in to the treeview

                adPath = entry.Path;
                DirectoryEntries entries = entry.Children;

                foreach (DirectoryEntry adEntry in entries)
                {
                    // Each node's value is the entry's distinguishedName. NodeExpand and the OU
                    // match both rely on that value.
                    RadTreeNode node = new RadTreeNode(adEntry.Name, adEntry.Properties["distinguishedName"].Value.ToString());
                    node.ExpandMode = TreeNodeExpandMode.ServerSideCallBack;
                    node.ImageUrl = imageUrl(adEntry.Properties["objectClass"].Value);

                    RadTreeViewAD.Nodes.Add(node);
                }

                // Get the organizational unit list

                ouList = OrganizationalUnits.GetAll("LDAPPath LIKE '%" + entry.Path.Replace("LDAP://", string.Empty).Replace("'", "''") + "'", string.Empty);
                
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.System, "Error in Presentation.ADBrowser.LoadAD. Error: " + ex.Message, (LogLevel.Error));
                gui.ShowNotification("Error loading from Active Directory. " + ex.Message, GUI.RadAlertIconType.Error, Page);
            }
        }

        /// <summary>
        /// Expanding a node twice does not add duplicates, because existing children are matched by
        /// distinguishedName. An entry that has no distinguishedName throws, and that ends the
        /// whole expansion.
        /// </summary>
        protected void RadTreeViewAD_NodeExpand(object sender, Telerik.Web.UI.RadTreeNodeEventArgs e)
        {
            try
            {
                // Get the path for the expanded node

                domainItem = GarneRel.Core.DAL.Domain.GetItem((int)Session["ADBrowserDomainId"]);
                DirectoryEntry entry = GetDirectoryEntry(domainItem, e.Node.Value);
                DirectoryEntries entries = entry.Children;

                foreach (DirectoryEntry adEntry in entries)
                {
                    DirectoryEntries subEntries = adEntry.Children;
                    // This lookup result is never used.
                    RadTreeNode node = e.Node.Nodes.FindNodeByText(adEntry.Name);
                    RadTreeNode childNode = e.Node.Nodes.FindNodeByValue(adEntry.Properties["distinguishedName"].Value.ToString());

                    if (childNode == null)
                    {
                        childNode = new RadTreeNode(adEntry.Name, adEntry.Properties["distinguishedName"].Value.ToString());
                        childNode.ImageUrl = imageUrl(adEntry.Properties["objectClass"].Value);

                        // See if the item being added has any child items that we need to flag as being expandable
                        int childCount = 0;
                        // Each child is enumerated only to learn whether it is empty, which costs
                        // one directory round trip per child. Leaf nodes get no expand arrow.
                        foreach (DirectoryEntry subEntry in subEntries)
                        {
                            childCount++;
                        }
                        if (childCount > 0) childNode.ExpandMode = TreeNodeExpandMode.ServerSideCallBack;

                        e.Node.Nodes.Add(childNode);
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.System, "Error in Presentation.ADBrowser.RadTreeViewAD_NodeExpand. Error: " + ex.Message, (LogLevel.Error));
                gui.ShowNotification("Error expanding AD node. " + ex.Message, GUI.RadAlertIconType.Error, Page);
            }
        }

        /// <summary>
        /// ouList is null until LoadAD has succeeded, and this loop throws if it is. The comparison
        /// ignores case.
        /// </summary>
        protected void RadTreeViewAD_NodeDataBound(object sender, Telerik.Web.UI.RadTreeNodeEventArgs e)
        {
            // Check to see if this node is already an OU that we've added and if so flag it with its current collection name

            foreach (OrganizationalUnit item in ouList)
            {
                if (e.Node.Value.ToLower() == item.LDAPPath.ToLower())
                {
                    e.Node.ForeColor = System.Drawing.Color.Orange;
                    break;
                }
            }
        }

        /// <summary>
        /// objectClass must be a multi-valued array, or the cast throws. "computer" is tested first
        /// because computer objects also list "user" among their classes.
        /// </summary>
        private string imageUrl(object objectClass)
        {
            string iconPath = "~/gfx/icons/16x16/";

            string classValue = string.Empty;

            foreach(var item in (Array)objectClass)
            {
                string value = item.ToString();
                if (classValue == string.Empty)
                    classValue = value;
                else
                    classValue = classValue + ',' + value;
            }

            // See if this class value contains a recognized keyword
            if (classValue.Contains("computer"))
                return iconPath + "ad_computer.png";
            else if (classValue.Contains("user"))
                return iconPath + "ad_user.png";

            // Nothing so return the folder icon
            return iconPath + "ad_cn.png";
        }

        /// <summary>
        /// Figure out which node has been clicked and load its LDAP path in to the label
        /// </summary>
        protected void RadTreeViewAD_Click(object sender, RadTreeNodeEventArgs e)
        {
            LabelldapPath.Text = RadTreeViewAD.SelectedNode.Value;

            Session["LDAPPath"] = RadTreeViewAD.SelectedNode.Value;

            HiddenField1.Value = RadTreeViewAD.SelectedNode.Value;
        }

        /// <summary>
        /// Return the selected LDAP path a string
        /// </summary>
        /// <returns></returns>
        public string Path()
        {
            return LabelldapPath.Text;
        }

        /// <summary>
        /// close button click
        /// </summary>
        protected void ButtonSubmit_Click(object sender, EventArgs e)
        {
        }

        public void PopulateDomains()
        {
            // Populate list from Domains

            RadComboDomains.DataSource = GarneRel.Core.DAL.Domain.GetAll();
            RadComboDomains.DataTextField = "Name";
            RadComboDomains.DataValueField = DomainItem.Field.ID.ToString();
            RadComboDomains.DataBind();
        }
        /// <summary>
        /// On dropdown changed populate the AD tree
        /// </summary>
        protected void DrpDwnLstOU_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Any failure here, including a parse error, is silently ignored and the tree
                // stays as it was.
                LoadAD(int.Parse(RadComboDomains.SelectedValue));
            }
            catch (Exception)
            {
            }
        }

        protected void RadButtonCancel_Click(object sender, EventArgs e)
        {
            GUI.CloseRadWindow(this.Page, false);
        }


    }
}
