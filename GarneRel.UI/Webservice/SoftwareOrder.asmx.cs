/*
 * Exposes an ASMX web service for a self-service software catalogue backed by Configuration
 * Manager. Clients list categories and the packages a computer may order, then submit orders that
 * either go straight to distribution or wait for approvers. A direct order removes the computer
 * from a sibling collection when the program is not the install program, adds a direct membership
 * rule to the target collection, and reruns the advertisement on a background thread. An approval
 * order stores an order with ranked orderlines and mails the rank-1 approver. OrderMultiple and
 * OrderWithApproval share the orderID field, so it must be reset before each new order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.ServiceModel;
using System.Threading;
using System.Web.Services;
using GarneRel.ConfigMgr;
using GarneRel.Core;
using GarneRel.Core.DAL;
using GarneRel.Core.DAL.SoftwareOrder;
using GarneRel.Core.SoftwareOrder;
using CodeEngine.Framework.QueryBuilder.Enums;
using System.DirectoryServices.AccountManagement;
using System.DirectoryServices;

namespace GarneRel.UI.Webservice
{
    using Query = GarneRel.ConfigMgr.Query;
    [WebService(Namespace = "http://portal.prirolio.com/GarneRel")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class SoftwareOrder : System.Web.Services.WebService
    {
        /// <summary>
        /// Created with each service instance; no method in this class reads it, and all logging
        /// goes through the static Logging class instead.
        /// </summary>
        Log log = new Log();
        /// <summary>
        /// Id of the order most recently created by OrderWithApproval. OrderMultiple sets it to 0
        /// before each row, and OrderWithApproval only creates an order while it is 0.
        /// OrderMultiple then reloads and saves that order. If a row needs no approval, the field
        /// stays 0 and Order.GetItem(0) is looked up.
        /// </summary>
        private int orderID = 0;

        /// <summary>
        /// Builds a single table of ID, Name and Path for every category, passing the Name field to
        /// Category.GetAll, and wraps it in a DataSet so it serialises over SOAP.
        /// </summary>
        [WebMethod(BufferResponse = true, Description = "Returns the list of categories for software order")]
        public DataSet Categories()
        {
            DataSet ds = new DataSet();
            // The table name is empty; callers read the table by index rather than by name.
            DataTable dt = new DataTable("");
            dt.Columns.Add("ID", typeof(int));

            dt.Columns.Add("Name", typeof(string));
            dt.Columns.Add("Path", typeof(string));
            // Accepting changes on the empty schema and again after filling leaves every row
            // Unchanged, so the returned DataSet carries no pending row states.
            dt.AcceptChanges();

            foreach (GarneRel.Core.DAL.CategoryItem ci in GarneRel.Core.DAL.Category.GetAll(GarneRel.Core.DAL.CategoryItem.Field.Name))
            {
                DataRow dr = dt.NewRow();
                dr["ID"] = ci.Id;
                dr["Name"] = ci.Name;
                dr["Path"] = ci.Path;
                dt.Rows.Add(dr);
            }

            dt.AcceptChanges();
            ds.Tables.Add(dt);

            return ds;
        }

        /// <summary>
        /// Treats any ConfigMgr resource id above zero as existing. A failed lookup is logged and
        /// rethrown, so the caller gets a SOAP fault instead of false.
        /// </summary>
        [WebMethod(BufferResponse = true, Description = "Checks if the specified computer exists in the ConfigMgr. database")]
        public bool ResourceExists(string ComputerName)
        {
            try
            {
                Logging.AddNew(LogType.SoftwareOrder, "Checking if computer resource with name '" + ComputerName + "' exists.", LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);

                if (Query.GetComputerIDByName(ComputerName) > 0)
                {
                    Logging.AddNew(LogType.SoftwareOrder, ComputerName + " exists.", LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);
                    return true;
                }
                else
                {
                    Logging.AddNew(LogType.SoftwareOrder, ComputerName + "does not exists.", LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);
                    return false;
                }
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.SoftwareOrder, "Error looking up resource. " + ex.Message, LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);
                throw;
            }
        }

        /// <summary>
        /// Returns the configured currency text unchanged, for clients to show next to the Price
        /// column from the package lists.
        /// </summary>
        [WebMethod(BufferResponse = true, Description = "Returns the currency for software prices")]
        public string Currency()
        {
            return GarneRel.Core.Settings.SoftwareOrderCurrency;
        }

        /// <summary>
        /// Processes every row of the first table in PackageDS, which must have SoftwareID and
        /// InstallType columns. It returns one status row per known software id. A first pass marks
        /// approval-free rows and earlier approvals, a second pass sorted by Approver places each
        /// order, and a single machine policy refresh runs at the end if anything was distributed.
        /// On an unexpected error the DataSet is returned as it stands, possibly without any table.
        /// </summary>
        [WebMethod(BufferResponse = true, Description = "Order multiple software packages and returns dataset with status")]
        public DataSet OrderMultiple(string ComputerName, string UserName, DataSet PackageDS)
        {
            DataSet dsStatus = new DataSet();

            try
            {
                Logging.AddNew(LogType.SoftwareOrder, "*************** New Software Order ***************", LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);
                Logging.AddNew(LogType.SoftwareOrder, "Computer: " + ComputerName, LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);
                Logging.AddNew(LogType.SoftwareOrder, "User: " + UserName, LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);

                // Status columns returned to the client: Status is true only when the order call
                // returned no message, and Information carries that message.
                DataTable dtStatus = new DataTable();
                dtStatus.Columns.Add("Name", typeof(string));
                dtStatus.Columns.Add("InstallType", typeof(string));
                dtStatus.Columns.Add("Status", typeof(bool));
                dtStatus.Columns.Add("Information", typeof(string));
                dtStatus.Columns.Add("ApprovalMethod", typeof(int));

                DataTable dt = PackageDS.Tables[0];

                // Reused across both passes and parsed with int.Parse, so a non-numeric SoftwareID
                // throws and ends in the outer catch.
                int softwareID = 0;
                // Set when at least one row went to direct distribution (install without approval,
                // or uninstall). It controls the one policy refresh after the loop.
                bool refreshed = false;

                // Ensure columns exists
                if (!dt.Columns.Contains("Approver"))
                    dt.Columns.Add("Approver", typeof(string));

                if (!dt.Columns.Contains("Reason"))
                    dt.Columns.Add("Reason", typeof(string));

                if (!dt.Columns.Contains("PreviouslyApproved"))
                    dt.Columns.Add("PreviouslyApproved", typeof(string));

                // Add a default approver for easier sorting further down
                foreach (DataRow drInput in dt.Rows)
                {
                    softwareID = int.Parse(drInput["SoftwareID"].ToString());
                    Logging.AddNew(LogType.SoftwareOrder, "SoftwareID: " + softwareID.ToString(), LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);

                    // Unknown software ids are skipped in both passes, so they produce no status
                    // row at all.
                    SoftwareItem si = Software.GetItem(softwareID);

                    if (si == null)
                        continue;

                    Logging.AddNew(LogType.SoftwareOrder, "Software Name: " + si.Name, LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);

                    switch (si.ApprovalMethod)
                    {
                        case (int)ApprovalMethod.ApproverRequired:
                            Logging.AddNew(LogType.SoftwareOrder, "Approval method: Approver required.", LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);
                            // In the approver-required case this lookup only logs whether the
                            // ordering user has an AD email; it sets no column on the row.
                            ADUserItem adu = ADUser.GetItem(UserName);

                            if (adu != null)
                            {
                                if (adu.Email != string.Empty)
                                    Logging.AddNew(LogType.SoftwareOrder, "User " + UserName + " has email '" + adu.Email + "'", LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);
                                else
                                    Logging.AddNew(LogType.SoftwareOrder, "Warning. User " + UserName + " does not have an email set in AD.", LogLevel.Warning, GlobalSettings.ApplicationPoolUserName);
                            }
                            break;
                        case (int)ApprovalMethod.ApproverRequiredButReorderWithNoApprove:
                            Logging.AddNew(LogType.SoftwareOrder, "Approval method: Approver required, but re-order does not require re-approvals.", LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);
                            // Scans every order ever placed for this software. One Approved order
                            // by the same user, compared case-insensitively, marks the row as a
                            // re-order that can skip approval.
                            IList<OrderItem> orderItems = Order.GetItemsByField(OrderItem.Field.SoftwareId, Comparison.Equals, softwareID);
                            foreach (OrderItem o in orderItems)
                            {
                                if (o.UserName.ToLower() == UserName.ToLower() && o.Status == OrderItem.EnumStatus.Approved)
                                {
                                    Logging.AddNew(LogType.SoftwareOrder, "Software has previously been approved, re-approval not required.", LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);
                                    // Stored as the string "True" because the column may have been
                                    // created as string. The second pass reads it back with
                                    // bool.TryParse.
                                    drInput["PreviouslyApproved"] = true.ToString();
                                    break;
                                }
                            }
                            break;
                        default:
                            Logging.AddNew(LogType.SoftwareOrder, "Approval method: No approver", LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);
                            // Only approval-free rows get an empty Approver. Rows that need
                            // approval keep DBNull, so the sort below groups rows by whether an
                            // approver is needed.
                            drInput["Approver"] = "";
                            break;
                    }
                }

                dt.AcceptChanges();

                // Now sort by Approver ASC
                DataView dv = dt.DefaultView;
                // The view enumerates rows in this sort order. Rows needing approval and
                // direct-distribution rows are therefore processed as two groups rather than in
                // input order.
                dv.Sort = "Approver ASC";

                foreach (DataRowView drv in dv)
                {
                    softwareID = int.Parse(drv["SoftwareID"].ToString());
                    SoftwareItem si = Software.GetItem(softwareID);

                    if (si == null)
                        continue;

                    bool add = false;
                    string info = "";
                    // Looked up again for every row, so a computer that is missing fails every row
                    // with the same message and no order is placed.
                    int resourceID = Query.GetComputerIDByName(ComputerName);
                    string reason = dt.Columns.Contains("Reason") ? drv["Reason"].ToString() : "";
                    string packageName = Query.GetPackageFullName(si.PackageId);
                    string installType = drv["InstallType"].ToString();
                    // The program collection name is the package name followed by the install
                    // type. For example "Office" and "Install" give "Office Install", and a blank
                    // install type gives just "Office".
                    string programName = (packageName + " " + installType).Trim();
                    string collectionName = Query.GetCollectionID(programName);
                    bool reOrder = false;
                    // A DBNull or missing value turns into an empty string, which TryParse
                    // rejects, so reOrder stays false and normal approval applies.
                    bool.TryParse(drv["PreviouslyApproved"].ToString(), out reOrder);
                    // These checks run in order and record only the first failure in info. The row
                    // still gets a status line with Status false.
                    if (resourceID == 0)
                        info = "Unable to order software! Computer was not found in Configuration Manager.";
                    else if (packageName == "")
                        info = "Unable to order software! Package was not found in Configuration Manager.";
                    else if (collectionName == "")
                        info = "Unable to order software! Collection was not found in Configuration Manager.";
                    else
                    {
                        // Resetting here lets OrderWithApproval create a fresh order for this row
                        // instead of reusing the previous row's id.
                        orderID = 0;

                        // Install types other than install or uninstall (ignoring case) match no
                        // case. They leave info empty and add false, giving a silent failed status
                        // row.
                        switch (installType.ToLower())
                        {
                            case "install":
                                // Direct distribution applies when no approver is configured, or
                                // when this user had the software approved before and the method
                                // allows re-orders without approval.
                                if (si.ApprovalMethod == (int)ApprovalMethod.NoApprover || (si.ApprovalMethod == (int)ApprovalMethod.ApproverRequiredButReorderWithNoApprove && reOrder))
                                {
                                    Logging.AddNew(LogType.SoftwareOrder, "Distributing package '" + packageName + "'", LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);
                                    info = OrderWithoutApproval(ComputerName, UserName, packageName, installType);
                                    Logging.AddNew(LogType.SoftwareOrder, "Success. Checking Info...", LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);
                                    if (string.IsNullOrEmpty(info))
                                    {
                                        add = true;
                                        refreshed = true;
                                    }
                                }
                                else
                                {
                                    Logging.AddNew(LogType.SoftwareOrder, "Ordering package '" + packageName + "'. Waiting for approval!", LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);
                                    // Creates a pending order with orderlines and mails the first
                                    // approver. Nothing is distributed, so refreshed is not set.
                                    info = OrderWithApproval(ComputerName, UserName, softwareID, packageName, reason);
                                    if (string.IsNullOrEmpty(info))
                                    {
                                        add = true;
                                    }
                                }
                                break;
                            // Uninstalls never need approval, whatever the software's approval
                            // method.
                            case "uninstall":
                                Logging.AddNew(LogType.SoftwareOrder, "Distributing package '" + packageName + "' (Uninstall)", LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);
                                info = OrderWithoutApproval(ComputerName, UserName, packageName, installType);
                                if (string.IsNullOrEmpty(info))
                                {
                                    add = true;
                                    refreshed = true;
                                }

                                break;
                        }
                    }
                    Logging.AddNew(LogType.SoftwareOrder, "Finalizing. Setting up status datatable...", LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);
                    DataRow dr = dtStatus.NewRow();
                    dr["Name"] = si.Name;
                    dr["InstallType"] = installType;
                    dr["Status"] = add;
                    dr["Information"] = info;
                    dr["ApprovalMethod"] = (int)si.ApprovalMethod;
                    dtStatus.Rows.Add(dr);
                    dtStatus.AcceptChanges();

                    Logging.AddNew(LogType.SoftwareOrder, "Done. Getting instance of Order.", LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);

                    // Reloads the order created in this row, if any, and saves it again. Rows that
                    // were distributed directly leave orderID at 0.
                    OrderItem item = Order.GetItem(orderID);

                    if (item != null)
                    {
                        item.Save();
                    }
                }

                // A single refresh covers all distributed rows, because every row targets the same
                // ComputerName.
                if (refreshed)
                {
                    Logging.AddNew(LogType.SoftwareOrder, "************* Refreshing Machine Policy *************", LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);

                    try
                    {
                        int trigDelay = 0;
                        // A setting that is 0 or cannot be parsed falls back to 60, and that value
                        // goes to RefreshMachinePolicy as the trigger delay.
                        int.TryParse(Settings.MachinePolicyTrigDelay.ToString(), out trigDelay);
                        if (trigDelay == 0)
                            trigDelay = 60; // Default delay
                        Distribution Distribution = new Distribution();
                        Distribution.LogUserName = GlobalSettings.ApplicationPoolUserName;
                        Distribution.LogTypeName = "SoftwareOrder";

                        // Runs as a background thread so the web call returns the status DataSet
                        // without waiting. Failures inside the thread are not caught by the try
                        // around it.
                        Thread t = new Thread(() =>
                        {
                            Distribution.RefreshMachinePolicy(ComputerName, trigDelay);
                        });
                        t.Priority = ThreadPriority.AboveNormal;
                        // The thread name is a pipe-separated string of action, pool user, a new
                        // GUID and fixed trailing fields.
                        t.Name = "RefreshMachinePolicy|" + GlobalSettings.ApplicationPoolUserName + "|" + Guid.NewGuid().ToString() + "|SoftwareOrder|false";
                        t.IsBackground = true;
                        t.Start();
                    }
                    catch (Exception Ex)
                    {
                        GarneRel.Core.Logging.AddNew(Core.LogType.SoftwareOrder, "Unable to refresh machine policy for " + ComputerName + ". Error " + Ex.Message + ".", LogLevel.Error, GlobalSettings.ApplicationPoolUserName);
                    }
                }

                dsStatus.Tables.Add(dtStatus);
                return dsStatus;
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.SoftwareOrder, "Error ordering software. " + ex.Message, LogLevel.Error, GlobalSettings.ApplicationPoolUserName);
                // Returns whatever was built so far. If the failure happened before Tables.Add,
                // the client gets a DataSet with no tables.
                return dsStatus;
            }
            finally
            {
                Logging.AddNew(LogType.SoftwareOrder, "************************************************", LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);
            }
        }

        /// <summary>
        /// Single-package variant of OrderMultiple. It returns the message from the order call, or
        /// an empty string on success. Unlike OrderMultiple, every install whose method is not
        /// NoApprover goes to approval, with no re-order check, and an empty reason is passed.
        /// </summary>
        [WebMethod(BufferResponse = true, Description = "Order a software package and returns error description")]
        public string OrderSingle(string ComputerName, string UserName, int SoftwareID, string PackageName, string InstallType)
        {
            string ret = "";
            bool refreshed = false;

            SoftwareItem si = Software.GetItem(SoftwareID);

            if (si == null)
            {
                // The only case that returns before any order work; the id is put into the
                // message.
                return string.Format("Software with ID {0} not found!", SoftwareID.ToString());
            }

            // An install type that is neither install nor uninstall leaves ret empty and refreshed
            // false, so the caller sees success with no action.
            switch (InstallType.ToLower())
            {
                case "install":
                    if (si.ApprovalMethod == (int)ApprovalMethod.NoApprover)
                    {
                        // Set before the order call and not cleared when it returns an error, so
                        // the policy refresh runs even for a failed distribution.
                        refreshed = true;
                        ret = OrderWithoutApproval(ComputerName, UserName, PackageName, "install");
                    }
                    else
                        ret = OrderWithApproval(ComputerName, UserName, SoftwareID, PackageName, "");

                    break;
                case "uninstall":
                    refreshed = true;
                    ret = OrderWithoutApproval(ComputerName, UserName, PackageName, InstallType);
                    break;
            }

            if (refreshed)
            {
                Logging.AddNew(LogType.SoftwareOrder, "************* Refreshing Machine Policy *************", LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);
                Distribution Distribution = new Distribution();
                Distribution.LogUserName = UserName;
                Distribution.LogTypeName = "Software Order";

                Thread t = new Thread(() =>
                {
                    // Uses the overload without a delay, unlike OrderMultiple, which passes the
                    // configured trigger delay.
                    Distribution.RefreshMachinePolicy(ComputerName);
                });
                t.Priority = ThreadPriority.AboveNormal;
                t.Name = "RefreshMachinePolicy|" + GlobalSettings.ApplicationPoolUserName + "|" + Guid.NewGuid().ToString() + "|SoftwareOrder|false";
                t.IsBackground = true;
                t.Start();

                Logging.AddNew(LogType.SoftwareOrder, "************************************************", LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);
            }

            return ret;
        }

        /// <summary>
        /// Validates the inputs in a fixed order and returns the first failing message; a
        /// SoftwareID of zero or less counts as missing. It then creates at most one order per
        /// orderID reset, and returns an empty string both on success and when an order already
        /// exists.
        /// </summary>
        [WebMethod(BufferResponse = true, Description = "Order a software package for approval and returns error description")]
        public string OrderWithApproval(string ComputerName, string UserName, int SoftwareID, string PackageName, string Reason)
        {

            if (string.IsNullOrEmpty(ComputerName))
                return "Computer Name not specified!";
            if (string.IsNullOrEmpty(UserName))
                return "User Name not specified!";
            if (!(SoftwareID > 0))
                return "Software ID not specified!";
            if (string.IsNullOrEmpty(PackageName))
                return "Package Name not specified!";

            // When orderID is already non-zero, nothing is created and success is reported;
            // OrderMultiple resets it to avoid that.
            if (orderID == 0)
            {
                // The order itself gets a placeholder reason. The caller's Reason is copied onto
                // each orderline in CreateOrderlines.
                OrderItem o = Order.AddNew(ComputerName, UserName, PackageName, "reason not set", SoftwareID);

                if (o != null)
                {
                    // Recorded in the shared field so that OrderMultiple can reload and save this
                    // order afterwards.
                    orderID = o.Id;
                    SoftwareItem software = Software.GetItem(SoftwareID);
                    CreateOrderlines(o, software, UserName, Reason);
                }
                else
                {
                    string msg = string.Format("Failed to create order for \"{0}\" to computer \"{1}\"", PackageName, ComputerName);
                    Logging.AddNew(LogType.SoftwareOrder, msg, LogLevel.Error, GlobalSettings.ApplicationPoolUserName);
                    return "Failed to create new software order!";
                }
            }

            return "";
        }

        /// <summary>
        /// Creates one orderline per approver configured for the software and collects them by
        /// rank. An approver given as a bracketed AD attribute name is swapped for the user found
        /// in that attribute of the ordering user's account. Only the rank-1 line is mailed.
        /// </summary>
        private void CreateOrderlines(OrderItem order, SoftwareItem software, string UserName, string Reason)
        {
            Logging.AddNew(LogType.SoftwareOrder, "Creating orderlines", LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);

            if (software != null)
            {
                // Keyed by rank. Dictionary.Add throws if two approvers of the same software share
                // a rank, and that exception leaves this method.
                Dictionary<int, OrderlineItem> orderlines = new Dictionary<int, OrderlineItem>();

                IList<SoftwareApproverItem> softwareApproverItems = SoftwareApprover.GetItemsByField(SoftwareApproverItem.Field.SoftwareId, Comparison.Equals, software.Id);

                foreach (SoftwareApproverItem sai in softwareApproverItems)
                {
                    Logging.AddNew(LogType.SoftwareOrder, "Processing approver item " + sai.Id, LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);
                    ApproverItem approver = sai.Approver;

                    if (approver != null)
                    {
                        Logging.AddNew(LogType.SoftwareOrder, "Processing approver " + approver.Username + " (" + approver.FullName + ").", LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);

                        // A bracketed approver name such as "[manager]" is not an account. It
                        // names the AD attribute, here "manager", to read on the ordering user's
                        // account.
                        if (approver.Username.StartsWith("["))
                        {
                            Logging.AddNew(LogType.SoftwareOrder, "Getting AD property item '" + approver.Username + "' for ordering user " + UserName, LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);
                            string property = approver.Username.Replace("[", "").Replace("]", "").ToLower();

                            string propertySource = "";
                            string propertyUserName = UserName;

                            if (UserName.Contains("\\"))
                            {
                                propertySource = UserName.Substring(0, UserName.IndexOf("\\"));
                                propertyUserName = UserName.Substring(UserName.LastIndexOf("\\") + 1);
                            }

                            DomainItem di = null;

                            // A dotted source is treated as a DNS domain name; anything else goes
                            // to the NetBIOS lookup.
                            if (propertySource.Contains("."))
                                di = Domain.GetItem(propertySource);
                            else
                                di = Domain.GetItemByNetBiosName(propertySource);

                            PrincipalContext pc = null;

                            if (di == null)
                                Logging.AddNew(LogType.SoftwareOrder, "Warning. The domain '" + propertySource + "' is not registered in the portal database.", LogLevel.Warning, GlobalSettings.ApplicationPoolUserName);
                            else if (di.UserName != string.Empty)
                            {
                                // When the registered domain has a service account, its stored
                                // password is decrypted and the AD context binds with those
                                // credentials. Otherwise the context uses the process identity.
                                string pwdDecrypted = DPAPICrypt.Decrypt(di.UserPwd);
                                pc = new PrincipalContext(ContextType.Domain, di.Name, di.UserName, pwdDecrypted);
                            }
                            else
                                pc = new PrincipalContext(ContextType.Domain, di.Name);

                            // Without a registered domain, pc stays null and the lookup is
                            // skipped, so the bracketed approver record is kept as it stands.
                            UserPrincipal up = pc != null ? UserPrincipal.FindByIdentity(pc, propertyUserName) : null;

                            if (up != null)
                            {
                                UserPrincipal up2 = null;

                                DirectoryEntry de = up.GetUnderlyingObject() as DirectoryEntry;

                                if (de != null)
                                {
                                    // Only the first value of the attribute is used. It is passed
                                    // to FindByIdentity, which accepts forms such as a
                                    // distinguished name or a SAM account name.
                                    if (de.Properties[property] != null && de.Properties[property].Count > 0)
                                    {
                                        string lookupValue = de.Properties[property][0].ToString();
                                        up2 = UserPrincipal.FindByIdentity(pc, lookupValue);
                                    }
                                }

                                if (up2 != null)
                                {
                                    Logging.AddNew(LogType.SoftwareOrder, "User " + UserName + " has the following " + property + " set in AD: " + up2.DisplayName, LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);

                                    ApproverItem ai = null;
                                    // Reuses an existing approver with the same SAM account name
                                    // whose domain matches, ignoring case. Otherwise a new
                                    // approver record is created for the resolved user.
                                    IList<ApproverItem> aiList = Approver.GetItemsByField(ApproverItem.Field.Username, Comparison.Equals, up2.SamAccountName);

                                    foreach (ApproverItem a in aiList)
                                    {
                                        if (a.Domain.ToLower() == di.Name.ToLower())
                                        {
                                            ai = a;
                                            break;
                                        }
                                    }

                                    if (ai == null)
                                    {
                                        ai = Approver.AddNew(up2.SamAccountName, up2.DisplayName, di.Name);
                                    }

                                    // From here on, the orderline points to the resolved user
                                    // rather than to the bracketed placeholder approver.
                                    approver = ai;
                                }
                                else
                                    Logging.AddNew(LogType.SoftwareOrder, "Warning. User " + UserName + " does not have the '" + property + " object set in AD.", LogLevel.Warning, GlobalSettings.ApplicationPoolUserName);
                            }
                            else
                                Logging.AddNew(LogType.SoftwareOrder, "Warning. User " + propertyUserName + " could not be found in the AD lookup.", LogLevel.Warning, GlobalSettings.ApplicationPoolUserName);
                        }

                        Logging.AddNew(LogType.SoftwareOrder, "Adding orderline for package " + software.Name + " for approver " + approver.FullName + " (rank " + sai.Rank.ToString() + ").", LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);
                        // Approvers whose AD resolution failed still get an orderline, pointing to
                        // the bracketed placeholder record.
                        OrderlineItem ol = OrderLine.AddNew(approver.Id, order.Id, sai.Rank);

                        if (ol != null)
                        {
                            ol.Reason = Reason;
                            ol.Save();
                            orderlines.Add(ol.Rank, ol);
                        }
                    }
                }

                // get approver for rank 1
                OrderlineItem oliFirst = null;

                // TryGetValue with the fixed key 1 gives the same answer on every pass. The result
                // is the rank-1 line, or null when there are no lines or no rank 1.
                for (int i = 0; i < orderlines.Count; i++)
                {
                    if (orderlines.TryGetValue(1, out oliFirst))
                    {
                        break;
                    }
                }

                // Only the rank-1 approver is mailed here, and at most once per order.
                if (oliFirst != null)
                    SendMailToFirstApprover(oliFirst, UserName);
                else
                    Logging.AddNew(LogType.SoftwareOrder, "Warning. Error getting valid rank. Cannot determine first approver.", LogLevel.Warning, GlobalSettings.ApplicationPoolUserName);
            }
            else
            {
                Logging.AddNew(LogType.SoftwareOrder, "Software item is not valid, cannot create orderlines", LogLevel.Error, GlobalSettings.ApplicationPoolUserName);
            }
        }

        /// <summary>
        /// Finds the first approver in AD through that approver's registered domain and sends the
        /// request mail only when AD has an email address. Every failure is logged and swallowed,
        /// so a mail problem never fails the order.
        /// </summary>
        private void SendMailToFirstApprover(OrderlineItem firstOrderLine, string orderingUserName)
        {
            try
            {
                Logging.AddNew(LogType.SoftwareOrder, "Sending mail to first approver " + firstOrderLine.Approver.Username + " (having approverID " + firstOrderLine.ApproverId.ToString() + ").", LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);

                DomainItem di = null;

                // Same DNS-versus-NetBIOS rule as in CreateOrderlines, applied here to the
                // approver's stored domain.
                if (firstOrderLine.Approver.Domain.Contains("."))
                    di = Domain.GetItem(firstOrderLine.Approver.Domain);
                else
                    di = Domain.GetItemByNetBiosName(firstOrderLine.Approver.Domain);

                if (di != null)
                {
                    PrincipalContext pc = null;

                    if (di.UserName != string.Empty)
                    {
                        pc = new PrincipalContext(ContextType.Domain, di.Name, di.UserName, DPAPICrypt.Decrypt(di.UserPwd));
                    }
                    else
                        pc = new PrincipalContext(ContextType.Domain, di.Name);

                    UserPrincipal up = UserPrincipal.FindByIdentity(pc, firstOrderLine.Approver.Username);

                    if (up != null)
                    {
                        Logging.AddNew(LogType.SoftwareOrder, "Approver successfully found in AD, getting email address.", LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);
                        string email = string.Empty;

                        // The address read here is only logged. SendSoftwareRequestMail gets the
                        // orderline and the ordering user's name, not this address.
                        if (!string.IsNullOrEmpty(up.EmailAddress))
                        {
                            email = up.EmailAddress;

                            Core.SoftwareOrder.Mails om = new Core.SoftwareOrder.Mails();
                            Logging.AddNew(LogType.SoftwareOrder, "Processing email to approver " + firstOrderLine.Approver.FullName + " (mailto:" + email + ")", LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);
                            om.SendSoftwareRequestMail(firstOrderLine, orderingUserName);
                        }
                        else
                            Logging.AddNew(LogType.SoftwareOrder, "Approver (" + up.DisplayName + ") does not have an email address set. Cannot send mail.", LogLevel.Warning, GlobalSettings.ApplicationPoolUserName);
                    }
                }
                else
                {
                    // This is the only log call in the class without the pool user name argument.
                    Logging.AddNew(LogType.SoftwareOrder, "The domain '" + firstOrderLine.Approver.Domain + "' is not registered in the portal database, please register the domain  in Settings\\Domains", LogLevel.Error);
                }
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.SoftwareOrder, "Error sending mail: " + ex.Message, LogLevel.Error, GlobalSettings.ApplicationPoolUserName);
            }
        }

        /// <summary>
        /// Adds the computer directly to the program's ConfigMgr collection and reruns the
        /// advertisement. It returns an empty string on success, a fixed message for each missing
        /// input or missing ConfigMgr object, and a generic message for any exception.
        /// </summary>
        [WebMethod(BufferResponse = true, Description = "Orders a software package directly from SCCM and returns error description")]
        public string OrderWithoutApproval(string ComputerName, string UserName, string PackageName, string ProgramName)
        {
            try
            {
                if (string.IsNullOrEmpty(ComputerName))
                {
                    return "Computer Name not specified!";
                }

                if (string.IsNullOrEmpty(UserName))
                {
                    return "User Name not specified!";
                }

                if (string.IsNullOrEmpty(PackageName))
                {
                    return "Package Name not specified!";
                }

                if (string.IsNullOrEmpty(ProgramName))
                {
                    return "Program Name not specified!";
                }

                Logging.AddNew(LogType.SoftwareOrder, "Getting instance of requesting computer.", LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);
                ComputerItem ci = Core.DAL.Computer.GetItem(ComputerName);

                // int.Parse throws if the stored resource id is not numeric, and the catch below
                // turns that into the generic distribution error.
                int resourceID = int.Parse(ci.ResourceID);

                string realPackageName = PackageName;
                // Built the same way as in OrderMultiple, so "Office" with "Install" looks for the
                // collection "Office Install".
                string realProgramName = (PackageName + " " + ProgramName).Trim();

                Logging.AddNew(LogType.SoftwareOrder, "Getting instance of requested software.", LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);
                // Modify search path if software is TaskSequence
                SoftwareItem si = GarneRel.Core.DAL.Software.GetItem(PackageName);
                if (si != null)
                {
                    if (si.PackageTypeId == 2)
                    {
                        // Software is Task Sequence
                        Logging.AddNew(LogType.SoftwareOrder, "Software is a TaskSequence - modifying names.", LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);
                        // The prefix goes on both the package name and the program name, so the
                        // collection lookup and the sibling collection name both use the prefixed
                        // names.
                        realPackageName = Settings.TaskSequencePrefix + realPackageName;
                        realProgramName = Settings.TaskSequencePrefix + realProgramName;
                    }
                }

                string collectionID = "";

                collectionID = Query.GetCollectionID(realProgramName);

                if (resourceID == 0)
                {
                    return "Unable to order software! Computer was not found in Configuration Manager.";
                }
                // Checks the original PackageName, which was already rejected above if empty. So
                // in practice only resourceID and collectionID can fail here.
                if (PackageName == "")
                {
                    return "Unable to order software! Package was not found in Configuration Manager.";
                }
                if (collectionID == "")
                {
                    return "Unable to order software! Collection was not found in Configuration Manager.";
                }

                Logging.AddNew(LogType.SoftwareOrder, "*************** Distributing Package ***************", LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);
                Logging.AddNew(LogType.SoftwareOrder, "Package: " + PackageName + Environment.NewLine + "Program: " + ProgramName.ToLower() + Environment.NewLine + "ProgramCollectionName: " + realProgramName + Environment.NewLine + "Type: System" + Environment.NewLine + "ComputerName: " + ComputerName + Environment.NewLine + "ResourceID: " + resourceID.ToString(), LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);

                // Maps the configured install program name to its collection name, "<package>
                // <install program>". It holds that one entry, so only the install collection is
                // ever a sibling.
                Hashtable siblingCollections = new Hashtable();

                siblingCollections.Add(Settings.InstallProgramName, realPackageName + " " + Settings.InstallProgramName);

                Collection sccmCollection = new Collection();

                // Remove computer from sibling collections
                foreach (DictionaryEntry de in siblingCollections)
                {
                    // Ignore the specific install collection
                    if (de.Key.ToString().ToLower() != ProgramName.ToLower())
                    {
                        if (collectionID != "")
                        {
                            string CollectionID = Query.GetCollectionID(de.Value.ToString());

                            if (CollectionID != string.Empty)
                            {
                                // Delete the sibling
                                Logging.AddNew(LogType.SoftwareOrder, "Bulk deleting direct rule for this computer on sibling collection '" + de.Value.ToString() + "' (CollectionID: " + CollectionID + ")", LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);
                                sccmCollection.DeleteDirectRule(CollectionID, ComputerName);
                            }
                            else
                                Logging.AddNew(LogType.SoftwareOrder, "CollectionID for sibling collection '" + de.Value.ToString() + "' could not be found.", LogLevel.Warning, GlobalSettings.ApplicationPoolUserName);
                        }
                    }
                }

                Logging.AddNew(LogType.SoftwareOrder, "************************************************", LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);
                Logging.AddNew(LogType.SoftwareOrder, "Creating direct rule between collection and computer!", LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);
                Logging.AddNew(LogType.SoftwareOrder, "ProgramCollectionName: " + realProgramName +
                                                      Environment.NewLine + "ProgramCollectionID: " + collectionID +
                                                      Environment.NewLine + "ComputerResourceID: " + resourceID, LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);
                Logging.AddNew(LogType.SoftwareOrder, "************************************************", LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);

                // Adds a direct membership rule for the computer's resource id to the target
                // collection. The id is cast to uint, which is the type the rule takes.
                sccmCollection.CreateDirectRule(collectionID, "SMS_R_System", (uint)resourceID);

                Logging.AddNew(LogType.SoftwareOrder, "Package successfully added for distribution!", LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);
                Logging.AddNew(LogType.SoftwareOrder, "************************************************", LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);

                Distribution Distribution = new Distribution();
                Distribution.LogUserName = UserName;
                Distribution.LogTypeName = "Software Order";

                Logging.AddNew(LogType.SoftwareOrder, "*************** Rerun Advertisement ***************", LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);
                Logging.AddNew(LogType.SoftwareOrder, "Trying to Rerun Advertisement on system!", LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);

                // The rerun is passed the unprefixed package and program names and runs in the
                // background. Its errors are not caught here, and the method has already returned
                // success.
                Thread t = new Thread(() =>
                {
                    Distribution.RerunAdvertisement(ComputerName, PackageName, ProgramName, "Package");
                });
                t.Priority = ThreadPriority.AboveNormal;
                t.Name = "RerunAdvertisement|" + GlobalSettings.ApplicationPoolUserName + "|" + Guid.NewGuid().ToString() + "|SoftwareOrder|false";
                t.IsBackground = true;
                t.Start();

                Logging.AddNew(LogType.SoftwareOrder, "************************************************", LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);
            }
            catch (System.Exception ex)
            {
                Logging.AddNew(LogType.SoftwareOrder, "Error distributing package to computer! Error: " + ex.Message, LogLevel.Error, GlobalSettings.ApplicationPoolUserName);

                if (ex.InnerException != null)
                    Logging.AddNew(LogType.SoftwareOrder, "Error distributing package to computer! InnerExeption: " + ex.InnerException.Message, LogLevel.Error, GlobalSettings.ApplicationPoolUserName);

                Logging.AddNew(LogType.SoftwareOrder, "************************************************", LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);
                return "Error adding package for distribution to computer!";
            }

            return "";
        }

        /// <summary>
        /// Returns the orderable packages for a computer, filtered by category name. An empty name
        /// or "all" (ignoring case) means every category. Any exception, for example a null name or
        /// a failed category lookup, yields a DataSet with no tables.
        /// </summary>
        [WebMethod(BufferResponse = true, Description = "Returns a dataset with packages from a specific category")]
        public DataSet GetSoftwareList(string computerName, string categoryName)
        {
            DataSet ds = new DataSet();
            try
            {
                string resourceID = Query.GetComputerIDByName(computerName).ToString();
                int categoryID = 0;

                // The non-short-circuit | evaluates both sides, so ToLower runs even when the name
                // is empty.
                if (categoryName == string.Empty | categoryName.ToLower() == "all")
                    categoryID = 0;
                else
                    categoryID = Core.DAL.Category.GetItem(categoryName).Id;

                ds.Tables.Add(GetPackages(resourceID, categoryID));

                return ds;
            }
            catch
            {
                return ds;
            }
        }

        /// <summary>
        /// Starts from all orderable packages and keeps only those whose PackageID is also in the
        /// list of packages the computer has installed through the wrapper, comparing
        /// case-insensitively. An unknown computer gives an empty table.
        /// </summary>
        [WebMethod(BufferResponse = true, Description = "Returns a dataset with installed software from a specific category")]
        public DataSet GetInstalledSoftwareList(string ComputerName)
        {
            DataSet ds = new DataSet();

            try
            {
                int resourceID = Query.GetComputerIDByName(ComputerName);

                // GetPackages runs even for resource id 0, and its rows are then cleared below.
                DataTable dt = GetPackages(resourceID.ToString(), 0);

                if (resourceID > 0)
                {
                    DataTable installedSoftware = Query.GetPackagesInstalledByWrapper(resourceID);

                    // Remove from installed list if package is not available for the user
                    foreach (DataRow drAvailable in dt.Rows)
                    {
                        bool found = false;
                        foreach (DataRow drInstalled in installedSoftware.Rows)
                        {
                            if (drInstalled["PackageID"].ToString().ToLower() == drAvailable["PackageID"].ToString().ToLower())
                            {
                                found = true;
                            }
                        }
                        if (!found)
                            drAvailable.Delete();
                    }
                }
                else
                {
                    dt.Clear();
                }

                dt.AcceptChanges();
                ds.Tables.Add(dt);

                return ds;
            }
            catch
            {
                return ds;
            }
        }

        /// <summary>
        /// The opposite of GetInstalledSoftwareList: it keeps orderable packages in the given
        /// category (0 for all) that are not yet installed through the wrapper, using the same
        /// case-insensitive PackageID match.
        /// </summary>
        [WebMethod(BufferResponse = true, Description = "Returns a dataset with available software from a specific category")]
        public DataSet GetUninstalledSoftwareList(string computerName, int CategoryID)
        {
            DataSet ds = new DataSet();
            try
            {
                int resourceID = Query.GetComputerIDByName(computerName);

                DataTable dt = GetPackages(resourceID.ToString(), CategoryID);

                if (resourceID > 0)
                {
                    DataTable installedSoftware = Query.GetPackagesInstalledByWrapper(resourceID);

                    // Remove from approved list if installed
                    foreach (DataRow drAvailable in dt.Rows)
                    {
                        bool found = false;
                        foreach (DataRow drInstalled in installedSoftware.Rows)
                        {
                            if (drInstalled["PackageID"].ToString().ToLower() == drAvailable["PackageID"].ToString().ToLower())
                            {
                                found = true;
                                // One match is enough to drop the row, so the inner scan stops
                                // early.
                                break;
                            }
                        }
                        if (found)
                            drAvailable.Delete();
                    }
                }
                else
                {
                    dt.Clear();
                }

                dt.AcceptChanges();
                ds.Tables.Add(dt);

                return ds;
            }
            catch
            {
                return ds;
            }
        }

        /// <summary>
        /// Runs the refresh on the request thread and reports true if it returned and false on any
        /// exception. The exception details are not logged here.
        /// </summary>
        [WebMethod(BufferResponse = true, Description = "Refresh Machine Policy on computer")]
        public bool RefreshMachinePolicy(string ComputerName, string UserName)
        {
            try
            {
                Distribution Distribution = new Distribution();

                Distribution.LogUserName = UserName;
                Distribution.LogTypeName = "Software Order";

                Distribution.RefreshMachinePolicy(ComputerName);

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Starts the refresh on a background thread and returns at once. Only errors in starting
        /// the thread are caught and silently ignored, so the caller gets no result.
        /// </summary>
        [WebMethod(BufferResponse = true, Description = "Refresh Machine Policy on computer")]
        public void RefreshMachinePolicyInThread(string ComputerName, string UserName)
        {
            try
            {
                Distribution Distribution = new Distribution();
                Distribution.LogUserName = UserName;
                Distribution.LogTypeName = "Software Order";

                Thread t = new Thread(() =>
                {
                    Distribution.RefreshMachinePolicy(ComputerName);
                });
                t.Priority = ThreadPriority.AboveNormal;
                t.Name = "RefreshMachinePolicy|" + GlobalSettings.ApplicationPoolUserName + "|" + Guid.NewGuid().ToString() + "|SoftwareOrder|false";
                t.IsBackground = true;
                t.Start();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Always returns true, so any successful response shows that the service can be reached.
        /// </summary>
        [WebMethod(BufferResponse = true, Description = "Returns true if connected to the webservice")]
        public bool IsConnected()
        {
            return true;
        }

        /// <summary>
        /// Resolves a client's computer name from its IP address through WMI and returns whatever
        /// WMIConnection returns, with no added handling or logging.
        /// </summary>
        [WebMethod(BufferResponse = true, Description = "Returns the computername by querying the client WMI.")]
        public string GetComputerName(string ipAddress, string userName)
        {
            string ret = string.Empty;

            ret = WMIConnection.GetComputerNameByIPAddress(ipAddress, userName);

            return ret;
        }

        /// <summary>
        /// Copies each exception service's name into an array sized to the list, keeping the order
        /// GetAll returns.
        /// </summary>
        [WebMethod(BufferResponse = true, Description = "Returns list of exception services")]
        public string[] GetExceptionServices()
        {
            IList<ExceptionServiceItem> ecServices = ExceptionService.GetAll();

            string[] ret = new String[ecServices.Count];

            int i = 0;

            foreach (ExceptionServiceItem item in ecServices)
            {
                ret[i] = item.ServiceName;
                i++;
            }

            return ret;
        }

        /// <summary>
        /// Builds the Packages table for a ConfigMgr resource id passed as a numeric string. The
        /// list is the union of orderable software linked to each department of the synchronised
        /// computer, and each row carries its categories joined with semicolons. An unsynchronised
        /// computer gives an empty table.
        /// </summary>
        private DataTable GetPackages(string resourceID, int categoryId)
        {
            DataTable dt = new DataTable("Packages");
            dt.Columns.Add("ID", typeof(int));
            dt.Columns.Add("Name", typeof(string));
            dt.Columns.Add("PackageID", typeof(string));
            dt.Columns.Add("Description", typeof(string));
            dt.Columns.Add("Categories", typeof(string));
            dt.Columns.Add("Price", typeof(int));
            dt.Columns.Add("ApprovalMethod", typeof(int));
            dt.AcceptChanges();

            List<SoftwareItem> list = new List<SoftwareItem>();

            Logging.AddNew(LogType.SoftwareOrder, "Getting computer item for computer having resourceID '" + resourceID + "'", LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);

            // int.Parse throws on a non-numeric id. The public callers pass the text of an int,
            // and their catch blocks absorb any exception.
            ComputerItem ci = Core.DAL.Computer.GetFromResourceId(int.Parse(resourceID));

            if (ci != null)
            {
                Logging.AddNew(LogType.SoftwareOrder, "Computer item found: '" + ci.Name + "'.", LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);

                // Get Computer Departments
                foreach (DepartmentItem di in Core.DAL.Department.GetComputerDepartments(ci))
                {
                    Logging.AddNew(LogType.SoftwareOrder, "Computer linked to group '" + di.Name + "'", LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);

                    // For each group, get the software linked to software
                    IList<SoftwareItem> softwareItems = GarneRel.Core.DAL.Software.GetSoftwareFromDepartment(di.Id);

                    foreach (SoftwareItem si in softwareItems)
                    {
                        // Stops the same software from being added twice when several of the
                        // computer's departments link to it. This depends on how SoftwareItem
                        // implements equality.
                        if (!list.Contains(si))
                        {
                            // A positive category id also requires a software-to-category link. In
                            // both branches only software marked for ordering (SoftwareOrder) is
                            // listed.
                            if (categoryId > 0)
                            {
                                if (GarneRel.Core.DAL.SoftwareToCategory.GetItem(si.Id, categoryId) != null && si.SoftwareOrder)
                                {
                                    list.Add(si);
                                }
                            }
                            else
                            {
                                if (si.SoftwareOrder)
                                {
                                    Logging.AddNew(LogType.SoftwareOrder, "Adding linked software '" + si.Name + "' to list.", LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);
                                    list.Add(si);
                                }
                            }
                        }
                    }
                }
            }
            else
                Logging.AddNew(LogType.SoftwareOrder, "Computer is not synchronized to the portal database.", LogLevel.Warning, GlobalSettings.ApplicationPoolUserName);

            foreach (SoftwareItem si in list)
            {
                string categories = "";
                foreach (CategoryItem category in si.GetCategories())
                {
                    // Joins the names with semicolons and no trailing separator, for example
                    // "Office;Tools", or an empty string when there are no categories.
                    if (categories != "")
                        categories += ";";

                    categories += category.Name;
                }

                Logging.AddNew(LogType.SoftwareOrder, "'" + si.Name + "' is link to these categories: '" + categories + "'.", LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);

                DataRow dr = dt.NewRow();
                dr["ID"] = si.Id;
                dr["Name"] = si.Name;
                dr["PackageID"] = si.PackageId;
                dr["Description"] = si.Description;
                dr["Categories"] = categories;
                dr["Price"] = si.Price;
                // Carries the approval method to the client so it can show which packages will
                // need approval before ordering.
                dr["ApprovalMethod"] = si.ApprovalMethod;
                Logging.AddNew(LogType.SoftwareOrder, "Adding '" + si.Name + "' to datatable.", LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);
                dt.Rows.Add(dr);
            }

            dt.AcceptChanges();

            Logging.AddNew(LogType.SoftwareOrder, "Returning datatable with " + dt.Rows.Count + " rows to client.", LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);
            // The row count goes both to the SoftwareOrder log and to the trace output.
            Logging.Trace(LogLevel.Debug, "SoftwareOrder", "Returning datatable with " + dt.Rows.Count + " rows to client.");

            return dt;
        }

        /// <summary>
        /// Returns the software order UI strings stored for one locale id, for example 1033. An
        /// unknown id gives whatever GetByField returns for no matches.
        /// </summary>
        [WebMethod(BufferResponse = true, Description = "Returns a list of localized text")]
        public List<SoftwareOrderStringsItem> GetLocalizedText(int LCID)
        {
            List<SoftwareOrderStringsItem> items = SoftwareOrderStrings.GetByField(SoftwareOrderStringsItem.Field.LCID, Comparison.Equals, LCID);

            return items;
        }
    }
}
