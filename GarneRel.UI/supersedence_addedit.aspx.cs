/*
 * Dialog for choosing an application to supersede and collecting its deployment types. Every
 * request reloads the user's cached selection, reads packageid and Technology from the query
 * string, and binds the autocomplete to all applications except the current one. When no packageid
 * is given, the package name comes from the session selection instead. Adding an entry fetches
 * that application's deployment types, keeps them in session and binds them to the grid. OK
 * matches grid rows back to that list by CI_ID, appends the matches to the cached selection and
 * closes, so an entry must have been added before OK has anything to add.
 */
#region

using System;
using System.Collections.Generic;
using GarneRel.ConfigMgr;
using GarneRel.Core;
using GarneRel.Core.DAL;
using GarneRel.Core.UI;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Telerik.Web.UI;
using System.Collections;

#endregion

namespace
    GarneRel.UI.Pages.Packages
{
    public partial class Supersedence_AddEdit : BaseDialog
    {
        /// <summary>
        /// Filled from the query string on every load; an empty value switches Page_Load to
        /// GetPackage and changes what the grid's dropdowns offer.
        /// </summary>
        private string currentPackageID = string.Empty;
        private string packageName = string.Empty;
        private string technology = string.Empty;

        /// <summary>
        /// Row model for the grid; NewDTName is always set to "Unknown" when rows are built.
        /// </summary>
        private class ApplicationDeploymentType
        {
            public string CI_ID { get; set; }
            public string ExistingDTName { get; set; }
            public string Technology { get; set; }
            public string NewDTName { get; set; }
        }

        /// <summary>
        /// Rebuilt only in EntryAdded, which also keeps a copy in session so later postbacks can
        /// read it back.
        /// </summary>
        private List<ApplicationDeploymentType> appDTList = null;
        /// <summary>
        /// Starts each request from the cached list, and OK appends to it without checking, so
        /// repeated submits can add the same deployment type more than once.
        /// </summary>
        private List<ApplicationDeploymentType> selectedAppDTList = new List<ApplicationDeploymentType>();

        #region **Events**
        protected void Page_Load(object sender, EventArgs e)
        {
            // The cache entry is keyed by "SupersededApps" and the user name, and
            // RadButtonOK_Click writes it back.
            object o = Caching.GetCustom("SupersededApps", this.Page.User.Identity.Name);

            if (o != null)
                selectedAppDTList = (List<ApplicationDeploymentType>)o;

            // Registering these buttons makes them do full postbacks rather than asynchronous
            // ones; if the control is not found, the cast yields null and the next line throws.
            var ajaxPanelManager = Page.Master.FindControl("RadScriptManager_Global_Dialog") as RadScriptManager;
            ajaxPanelManager.RegisterPostBackControl(RadButtonOK);
            ajaxPanelManager.RegisterPostBackControl(RadButtonCancel);

            if (Request.QueryString["packageid"] != null)
                currentPackageID = Request.QueryString["packageid"].ToString();

            if (Request.QueryString["Technology"] != null)
                technology = Request.QueryString["Technology"].ToString();

            IList<SoftwareItem> allItems = GarneRel.Core.DAL.Software.GetAll(Software.SoftwareType.Applications);

            if (currentPackageID != string.Empty)
            {
                // The current application is removed from the choices; if no equal item is in the
                // list, Remove leaves it unchanged, and a null appItem throws on the next line.
                SoftwareItem appItem = GarneRel.Core.DAL.Software.GetItemByPackageID(currentPackageID);
                allItems.Remove(appItem);
                packageName = appItem.Name;
            }
            else
            {
                GetPackage();
            }

            RadAutoCompleteBoxSupersede.DataSource = allItems;
            RadAutoCompleteBoxSupersede.DataTextField = SoftwareItem.Field.Name.ToString();
            RadAutoCompleteBoxSupersede.DataValueField = SoftwareItem.Field.PackageID.ToString();
            RadAutoCompleteBoxSupersede.DataBind();

        }

        protected void RadGridDefault_NeedDataSource(object sender, GridNeedDataSourceEventArgs e)
        {

        }

        protected void RadGridDefault_ItemCommand(object sender, GridCommandEventArgs e)
        {

        }

        private void GetPackage()
        {
            if (Session["SEL_PACKAGES"] != null)
            {
                ArrayList alSelectedPackages = (ArrayList)Session["SEL_PACKAGES"];
                if (alSelectedPackages != null)
                {
                    // Takes the first value of each selected package's dictionary, so with several
                    // selections the last package's value is kept.
                    for (int j = 0; j < alSelectedPackages.Count; j++)
                    {
                        Dictionary<string, string> hash = (Dictionary<string, string>)alSelectedPackages[j];
                        foreach (KeyValuePair<string, string> pair in hash)
                        {
                            packageName = pair.Value;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The value is the PackageID bound as DataValueField in Page_Load; an empty value skips the
        /// lookup.
        /// </summary>
        protected void RadAutoCompleteBoxSupersede_EntryAdded(object sender, AutoCompleteEntryEventArgs e)
        {
            var ciid = e.Entry.Value;
            if (ciid != string.Empty)
            {
                // Create a list of Deployment types.
                var deploymentTypeList = ApplicationManagement.GetDeploymentTypes(ciid);

                // A new list replaces any earlier one, so the grid and session hold only the
                // deployment types of the most recently added entry.
                appDTList = new List<ApplicationDeploymentType>();

                foreach (var pair in deploymentTypeList)
                {
                    Dictionary<string, object> DTTypesInfo = pair.Value;
                    ApplicationDeploymentType appDT = new ApplicationDeploymentType();
                    // A missing key throws KeyNotFoundException and a null value throws on
                    // ToString; neither case is caught here.
                    appDT.CI_ID = DTTypesInfo["CI_ID"].ToString();
                    appDT.ExistingDTName = DTTypesInfo["LocalizedDisplayName"].ToString();
                    appDT.Technology = DTTypesInfo["Technology"].ToString();
                    appDT.NewDTName = "Unknown";

                    appDTList.Add(appDT);
                }

                Session["SupersedeAppDTList"] = appDTList;
                RadGridDefault.DataSource = appDTList;
                RadGridDefault.Rebind();
            }
        }

        protected void RadGridDefault_ItemDataBound(object sender, GridItemEventArgs e)
        {
            // Only items whose template contains the combo get one, so header and footer items are
            // skipped.
            var dtDropDown = (RadComboBox)e.Item.FindControl("RadComboBoxNewDT");
            if (dtDropDown != null)
            {
                if (currentPackageID != string.Empty)
                {
                    // appDTList is non-null only in the request where EntryAdded ran, so in other
                    // binds this dropdown stays empty.
                    if (appDTList != null)
                    {
                        dtDropDown.DataSource = appDTList;
                        dtDropDown.DataTextField = "ExistingDTName";
                        dtDropDown.DataValueField = "CI_ID";
                        dtDropDown.DataBind();
                    }
                }
                else
                {
                    // Both items carry technology as their value and differ only in text.
                    dtDropDown.Items.Add(new RadComboBoxItem("None", technology));
                    dtDropDown.Items.Add(new RadComboBoxItem("New " + technology + " based Deployment Type", technology));
                }
            }
        }

        /// <summary>
        /// Grid rows are matched to appDTList by CI_ID; appDTList is read back from session when
        /// EntryAdded did not run in this same request.
        /// </summary>
        protected void RadButtonOK_Click(object sender, EventArgs e)
        {
            if (appDTList == null)
                appDTList = (Session["SupersedeAppDTList"] as List<ApplicationDeploymentType>) ?? new List<ApplicationDeploymentType>();

            foreach (GridDataItem row in RadGridDefault.Items)
            {
                // Reads the rendered text of the row's CI_ID column.
                string appCiId = ((GridEditableItem)row)["CI_ID"].Text;

                // Every list entry with a matching CI_ID is added, so duplicate CI_IDs add several
                // entries.
                foreach (ApplicationDeploymentType dt in appDTList)
                {
                    if(dt.CI_ID == appCiId)
                    {
                        selectedAppDTList.Add(dt);
                    }
                }
            }

            // Stores the whole list, earlier picks included, for the next load of this dialog by
            // the same user.
            Caching.AddCustom("SupersededApps", Page.User.Identity.Name, selectedAppDTList);


            GUI.CloseRadWindow(this.Page);
        }

        protected void RadButtonCancel_Click(object sender, EventArgs e)
        {
            GUI.CloseRadWindow(this.Page);
        }
        #endregion
    }
}
