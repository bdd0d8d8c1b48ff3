/*
 * Dialog page that creates or edits a metadata variable definition, links it to a software package
 * and then hands the computers linked to that package to a role-assignment window. On first load,
 * Page_Load reads id, mode and metaid from the query string into view state. LoadData then binds
 * the value-type combo and the length bounds, and in edit mode LoadPackageMetaValues fills the
 * form from the stored item. On a successful save the create button collects the computers linked
 * through the package's role packages, writes them and the package id to session, and registers a
 * startup script that opens the assignment window. SaveAllMetadata reads per-computer values from
 * a session list keyed by user name and writes each one as a computer variable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Web.UI;
using GarneRel.MDT;

using GarneRel.Core;
using GarneRel.Core.DAL;
using static GarneRel.Core.GUI;
using GarneRel.Core.UI;
using System.Data;

namespace GarneRel.UI.Pages.Packages
{
    using Query = GarneRel.MDT.Query;
    public partial class NewMetaData : BaseDialog
    {
        /// <summary>
        /// Holds the definitions for the current package as loaded by LoadData; as an instance
        /// field it is not carried across requests.
        /// </summary>
        private IList<MetaDataItem> mdItems = null;

        /// <summary>
        /// Package id kept in view state across postbacks; 0 when absent, which CreateMetadata's
        /// create branch accepts as a definition with no package.
        /// </summary>
        private int packageID
        {
            get { return ViewState["packageID"] != null ? (int)ViewState["packageID"] : 0; }
            set { ViewState["packageID"] = value; }
        }

        /// <summary>
        /// Id of the definition being edited, taken from the metaid query value; 0 until it is set.
        /// </summary>
        private int metaDataID
        {
            get { return ViewState["metaDataID"] != null ? (int)ViewState["metaDataID"] : 0; }
            set { ViewState["metaDataID"] = value; }
        }

        /// <summary>
        /// Page_Load copies the query value and falls back to "new" when it is empty; only "new"
        /// and "edit" trigger loading, and CreateMetadata treats every value other than "edit" as a
        /// create.
        /// </summary>
        private string mode
        {
            get { return ViewState["mode"] != null ? (string)ViewState["mode"] : string.Empty; }
            set { ViewState["mode"] = value; }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // The button is hidden with an inline style on every request rather than with
            // Visible=false, so it is still rendered into the page.
            RadbuttonCreateWithMetadata.Attributes.Add("style", "display:none");

            if (!IsPostBack)
            {
                int queryPackageID;
                // TryParse leaves 0 for a missing or non-numeric id, so "?id=abc" gives packageID
                // 0.
                int.TryParse(Request.QueryString["id"], out queryPackageID);
                packageID = queryPackageID;

                if (Request.QueryString["mode"] != null)
                    mode = Request.QueryString["mode"];

                // No mode in the query string means a new definition.
                if (mode == string.Empty)
                    mode = "new";

                if (!IsPostBack)
                {
                    if (mode == "new")
                        LoadData();
                    if (mode == "edit")
                    {
                        // Edit mode without metaid loads nothing, so the combo stays unbound and
                        // the form stays empty.
                        if (Request.QueryString["metaid"] != null)
                        {
                            this.Title = "Edit Meta Data definition";
                            int queryMetaDataID;
                            int.TryParse(Request.QueryString["metaid"], out queryMetaDataID);
                            metaDataID = queryMetaDataID;
                            LoadData();
                            // Must run after LoadData, because the combo items it selects from are
                            // bound there and its values replace the defaults LoadData set.
                            LoadPackageMetaValues(packageID, metaDataID);
                        }
                    }
                }
            }
        }

        private void LoadData()
        {
            // The package name is filled in only when the id resolves; for id 0 or an unknown id
            // the box keeps its rendered text.
            SoftwareItem package = Software.GetItem(packageID);
            if (package != null)
                RadTextBoxPackage.Text = package.Name;

            // One row is built per enum member, holding the member name and the underlying
            // integer. Only Name is bound as the item text, so the combo text equals the enum name
            // that CreateMetadata later matches.
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add("Name");
            dataTable.Columns.Add("Values");
            foreach (int enumValue in Enum.GetValues(typeof(MetaData.ValueType)))
            {
                // Enum.Parse of the numeric string turns the integer back into its member; for
                // example "2" yields the member whose value is 2.
                MetaData.ValueType enumVar = (MetaData.ValueType)Enum.Parse(typeof(MetaData.ValueType), enumValue.ToString());
                dataTable.Rows.Add(new object[] { enumVar.ToString(), enumValue.ToString() });
            }
            RadComboBoxVariableType.DataSource = dataTable;
            RadComboBoxVariableType.DataTextField = "Name";
            RadComboBoxVariableType.DataBind();
            // The defaults run from 0 to int.MaxValue, and both boxes accept exactly the Int32
            // range, so the values later passed to Convert.ToInt32 fit an Int32.
            RadNumericTextBoxMinLenth.Value = 0;
            RadNumericTextBoxMinLenth.MinValue = -2147483648;
            RadNumericTextBoxMinLenth.MaxValue = 2147483647;
            RadNumericTextBoxMaxLenght.Value = int.MaxValue;
            RadNumericTextBoxMaxLenght.MinValue = -2147483648;
            RadNumericTextBoxMaxLenght.MaxValue = 2147483647;

            /// Pre-load meta data
            mdItems = MetaData.GetAll(packageID);
        }

        /// <summary>
        /// In edit mode LoadData runs first, so the type combo is bound here and FindItemByText
        /// can select the stored type.
        /// </summary>
        private void LoadPackageMetaValues(int packageID, int metaDataID)
        {
            IList<MetaDataItem> PackageMetaItem = MetaData.GetAll(packageID);
            MetaDataItem MetaItem = MetaData.GetItem(metaDataID);
            // A missing id leaves the fields as loaded.
            if (MetaItem == null)
                return;
            // In edit mode the name is made read-only, and CreateMetadata's edit branch never
            // writes Variable back.
            RadTextBoxVariable.Text = MetaItem.Variable;
            RadTextBoxVariable.ReadOnly = true;
            if (MetaItem != null)
            {
                // The match is by text, so the stored ValueType string must equal an enum name
                // exactly; if nothing matches, the combo keeps its default selection.
                RadComboBoxItem item = RadComboBoxVariableType.FindItemByText(MetaItem.ValueType);
                if (item != null)
                    item.Selected = true;
            }
            RadTextBoxDefaultValue.Text = MetaItem.DefaultValue;
            RadTextBoxExpr.Text = MetaItem.ValidationExpression;
            RadNumericTextBoxMinLenth.Value = MetaItem.MinLenght;
            RadNumericTextBoxMaxLenght.Value = MetaItem.MaxLenght;
            RadEditDescription.Content = MetaItem.Description;
            CheckBoxRequired.Checked = MetaItem.Required;

            // Only the caption changes; the same click handler runs and branches on mode.
            RadButtonCreate.Text = "Save changes";
        }

        /// <summary>
        /// Relies on mdItems, which is only set during the first load; the comparison ignores
        /// case.
        /// </summary>
        [System.Web.Services.WebMethod]
        protected bool ExistsVariable(string variableName)
        {
            bool result = false;
            // Both sides are lowered, so "Path" matches "path"; the loop stops at the first match.
            foreach (MetaDataItem item in mdItems)
            {
                if (variableName.ToLower() == item.Variable.ToLower())
                {
                    result = true;
                    break;
                }
            }
            return result;
        }

        protected void RadButtonCreate_Click(object sender, EventArgs e)
        {
            // Role assignment follows only when the save reported success.
            if (CreateMetadata())
            {
                List<string> computerList = new List<string>();
                // With packageID 0 the computer list stays empty, so no assignment window is
                // opened.
                if (packageID != 0)
                {
                    SoftwareItem Spackage = Software.GetItem(packageID);

                    // For each role package tied to this software package, the ids of its linked
                    // computers are collected; the Contains check keeps each id once, so a
                    // computer reached through two role packages is listed once.
                    foreach (DataRow packageRow in Query.GetRolePackages(Spackage.PackageId).Rows)
                    {
                        
                         System.Data.DataTable dtComputers = Query.GetLinkedComputerIds(packageRow["ID"].ToString());
                        foreach (System.Data.DataRow computerRow in dtComputers.Rows)
                        {
                            if (!computerList.Contains(computerRow["Id"].ToString()))
                            {
                                computerList.Add(computerRow["Id"].ToString());
                            }
                        }

                    }
                }
                if(computerList.Count>0)
                {
                    // The session values are written on the server before the startup script runs
                    // on the client after page load.
                    SetSessionPackages(packageID.ToString());
                    SetSessionComputers(computerList);
                    // Sys.Application.add_load defers the call until the ASP.NET AJAX client
                    // framework has finished loading.
                    string scriptString = "<script language='javascript' type='text/javascript'>Sys.Application.add_load(showRadWindowAssignMetaDataRole);</script>";
                    this.ClientScript.RegisterStartupScript(this.GetType(), "showRadWindowAssignMetaDataRole", scriptString);


                }
            }
        }

        private bool CreateMetadata()
        {
            if (mode == "edit")
            {
                try
                {
                    MetaData.ValueType valueType = MetaData.ValueType.String;
                    // The combo text is mapped back to the enum by name; text that matches no
                    // member keeps String.
                    foreach (int enumValue in Enum.GetValues(typeof(MetaData.ValueType)))
                    {
                        MetaData.ValueType enumVar = (MetaData.ValueType)Enum.Parse(typeof(MetaData.ValueType), enumValue.ToString());
                        if (enumVar.ToString() == RadComboBoxVariableType.Text)
                        {
                            valueType = enumVar;
                            break;
                        }
                    }

                    // The stored item is loaded and every field except Variable and DefaultValue
                    // is overwritten; it is saved before being linked to the package.
                    MetaDataItem newMetaDataItem = MetaData.GetItem(metaDataID);
                    newMetaDataItem.ValueType = valueType.ToString();
                    newMetaDataItem.ValidationExpression = RadTextBoxExpr.Text;
                    newMetaDataItem.Required = CheckBoxRequired.Checked;
                    newMetaDataItem.MinLenght = Convert.ToInt32(RadNumericTextBoxMinLenth.Value);
                    newMetaDataItem.MaxLenght = Convert.ToInt32(RadNumericTextBoxMaxLenght.Value);
                    newMetaDataItem.Description = RadEditDescription.Content;
                    newMetaDataItem.Save();

                    SoftwareItem package = Software.GetItem(packageID);
                    // If the package does not load, the saved changes stay in place but the method
                    // returns false, so no role assignment follows.
                    if (package != null)
                    {
                        newMetaDataItem.AddToPackage(package);
                        gui.ShowNotification("Successfully updated Package variable '" + RadTextBoxVariable.Text + "' for the package '" + package.Name + "'", RadAlertIconType.Information, this.Page);
                        return true;
                    }
                    else
                    {
                        gui.ShowNotification("The Package variable '" + RadTextBoxVariable.Text + "' was updated but could not be linked to the selected package, because the package data could not be loaded.", RadAlertIconType.Error, this.Page);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception shows its message and falls through to return false.
                    gui.ShowNotification("Error updating Package variable. " + ex.Message, RadAlertIconType.Error, this.Page);
                }
            }
            else
            {
                try
                {
                    // The duplicate check reads fresh from the database and ignores case, so
                    // "Path" clashes with an existing "path"; it does not depend on mdItems.
                    IList<MetaDataItem> PackageMetaData = MetaData.GetAll(packageID);
                    foreach (MetaDataItem meta in PackageMetaData)
                    {
                        if (meta.Variable.ToLower() == RadTextBoxVariable.Text.ToLower())
                        {
                            gui.ShowNotification("The variable already exists. Please enter another variable name.", RadAlertIconType.Error, this.Page);
                            return false;
                        }
                    }

                    MetaData.ValueType valueType = MetaData.ValueType.String;
                    foreach (int enumValue in Enum.GetValues(typeof(MetaData.ValueType)))
                    {
                        MetaData.ValueType enumVar = (MetaData.ValueType)Enum.Parse(typeof(MetaData.ValueType), enumValue.ToString());
                        if (enumVar.ToString() == RadComboBoxVariableType.Text)
                        {
                            valueType = enumVar;
                            break;
                        }
                    }
                    MetaDataItem newMetaDataItem = new MetaDataItem();
                    // The check compares the combo text. That type goes through a separate factory
                    // that also takes the expression, while the other types receive the parsed
                    // enum value and the expression box is not used.
                    if (RadComboBoxVariableType.Text == "Regular_Expressions")
                        newMetaDataItem = MetaData.AddNewRegExpression(RadTextBoxVariable.Text, RadTextBoxDefaultValue.Text, RadTextBoxExpr.Text);
                    else
                        newMetaDataItem = MetaData.AddNew(RadTextBoxVariable.Text, valueType, RadTextBoxDefaultValue.Text);

                    // Fields the factory methods do not take are set afterwards, and Save stores
                    // them.
                    newMetaDataItem.Required = CheckBoxRequired.Checked;
                    newMetaDataItem.MinLenght = Convert.ToInt32(RadNumericTextBoxMinLenth.Value);
                    newMetaDataItem.MaxLenght = Convert.ToInt32(RadNumericTextBoxMaxLenght.Value);
                    newMetaDataItem.Description = RadEditDescription.Content;
                    newMetaDataItem.Save();

                    SoftwareItem package = Software.GetItem(packageID);
                    // packageID 0 counts as success without any link, so a definition can be
                    // created unattached. A nonzero id that fails to load is reported as an error
                    // after the definition has already been saved.
                    if (package != null || packageID == 0)
                    {
                        if (package != null)
                        {
                            newMetaDataItem.AddToPackage(package);
                            gui.ShowNotification("Successfully added metadata definition '" + RadTextBoxVariable.Text + "' for the package '" + package.Name + "'", RadAlertIconType.Information, this.Page);
                        }
                        else
                        {
                            gui.ShowNotification("Successfully added metadata definition '" + RadTextBoxVariable.Text, RadAlertIconType.Information, this.Page);
                        }
                        return
                            true;
                    }
                    else
                    {
                        gui.ShowNotification("The metadata definition '" + RadTextBoxVariable.Text + "' was added but could not be linked to the selected package, because the package data could not be loaded.", RadAlertIconType.Error, this.Page);
                    }
                }
                catch (Exception ex)
                {
                    gui.ShowNotification("Error adding new meta data item. " + ex.Message, RadAlertIconType.Error, this.Page);
                }
            }

            // Reached from every failure branch and after any caught exception.
            return false;
        }

        private void SetSessionPackages(string softwareId)
        {
            // Stores the single package id as a string under a fixed session key.
            Session["rolemanager_PACKAGES"] = softwareId;
        }
        
        private void SetSessionComputers(List<string> computers)
        {
            // Builds a comma-separated string that starts empty; the Split check skips ids already
            // present, so ["12","7","12"] gives "12,7".
            Session["rolemanager_COMPUTERS"] = "";
            foreach (string item in computers)
            {
                if (!Session["rolemanager_COMPUTERS"].ToString().Split(',').Contains(item))
                {
                    if (Session["rolemanager_COMPUTERS"].ToString() == "")
                    {
                        Session["rolemanager_COMPUTERS"] = item;
                    }
                    else
                    {
                        Session["rolemanager_COMPUTERS"] = Session["rolemanager_COMPUTERS"] + "," + item;
                    }
                }
            }
        }

        protected void RadbuttonCreateWithMetadata_Click(object sender, EventArgs e)
        {
            // Both outcomes use the Information icon.
            if (SaveAllMetadata())
            {
                gui.ShowNotification("Successfully updated metadata", RadAlertIconType.Information, this.Page);
            }
            else
            {
                gui.ShowNotification("Failed to update metadata definition", RadAlertIconType.Information, this.Page);
            }
        }


        private bool SaveAllMetadata()
        {
            
            try
            {
                // The list is stored under the user name plus a suffix; a missing entry is null,
                // and the foreach below then throws into the catch, which returns false.
                List<MetaData.ComputerPackageMetadata> computerMetaDataList = (List<MetaData.ComputerPackageMetadata>)HttpContext.Current.Session[Page.User.Identity.Name + "_computerPackagesMetadata"];

                foreach (MetaData.ComputerPackageMetadata computerMetadata in computerMetaDataList)
                {
                    foreach (MetaData.ComputerPackageMetadata.Package packageItem in computerMetadata.packageList)
                    {
                        // Picks the entries for this computer and package out of the whole session
                        // list.
                        List<MetaData.ListEntry> metadataList = MetaData.ComputerPackageMetadata.GetMedatadaList(computerMetaDataList, computerMetadata.computerId, packageItem.PackageId);

                        // A single failing computer is logged by SaveMetadataToComputer and makes
                        // this method return false.
                        foreach (MetaData.ListEntry tmpMetadataList in metadataList)
                        {
                            // Stops at the first failed write; writes already made stay in place.
                            if (!SaveMetadataToComputer(tmpMetadataList, computerMetadata.computerId, computerMetadata.siteCode, computerMetadata.siteServer))
                                return false;
                        }
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        private bool SaveMetadataToComputer(MetaData.ListEntry tmpMetadataItem, int computerId, string siteCode, string siteServer)
        {
            try
            {
                // A new ComputerVariable is made per entry, and its errors are logged under the
                // Packages type instead of being rethrown.
                ComputerVariable vars = new ComputerVariable();

                vars.AddVariable(computerId, siteCode, siteServer, tmpMetadataItem.Variable, tmpMetadataItem.Value); 


                return true;
            }
            catch (Exception exp)
            {
                Logging.AddNew(LogType.Packages, "Error in Controls.SaveMetadataToComputer Error: " + exp.Message);
                return false;
            }

        }
    }
}
