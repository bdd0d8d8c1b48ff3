/*
 * Event handlers for a deploy wizard dialog in which the user picks software and target resources
 * in Telerik grids. RadGridPackages_NeedDataSource chooses the software rows from the fields
 * currentFilterSoftwareList and categorisedSoftware, or else from all allowed software. The filter
 * command handler fills currentFilterSoftwareList, and the category check handler fills
 * categorisedSoftware. Packages the user adds are kept by ws and shown in the selected-packages
 * grid. The resource handlers switch between computer and user lists and reset the custom resource
 * filter column the same way the software ones do.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.Management;
using System.Web.UI;
using System.Web.UI.WebControls;
using GarneRel.Core;
using GarneRel.Core.DAL;
using GarneRel.Core.UI;
using GarneRel.UI.Webservice;
using Telerik.Web.UI;

namespace GarneRel.UI.Pages.Distribution
{
    public partial class DeployWizard : BaseDialog
    {
        #region OnChanges
        /// <summary>
        /// Chooses the resource list from the combo value "Computer" or "User". Any other value
        /// leaves the current DataSource in place, but the grid is still rebound.
        /// </summary>
        protected void RadComboBoxCategories_SelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            switch (e.Value)
            {
                case "Computer":
                    RadGridResource.DataSource = GlobalSettings.PortalComputerList();
                    break;
                case "User":
                    RadGridResource.DataSource = GlobalSettings.PortalUserList();
                    break;
            }
            RadGridResource.DataBind();
        }

        /// <summary>
        /// Only the "ImportComputers" button does anything here. Other button values fall through
        /// the switch unhandled.
        /// </summary>
        protected void RadToolBarResources_ButtonClick(object sender, RadToolBarEventArgs e)
        {
            const string importResourcesUrl = "/pages/distribution/importresources.aspx";

            switch (((ControlItem)e.Item).Value)
            {
                case "ImportComputers":
                    //Show the import resource dialog
                    gui.OpenRadWindow(importResourcesUrl, 800, 500, "Import resources", true, "OnClientClose", Page);
                    break;
            }
        }

        protected void RadToolBarPackages_ButtonClick(object sender, RadToolBarEventArgs e)
        {
            //Not in use
        }

        /// <summary>
        /// Filters the package grid by type. "all", or a value that does not parse as an int, shows
        /// every allowed item. A numeric value such as "6000" keeps only items whose PackageTypeId
        /// equals 6000.
        /// </summary>
        protected void RadComboBoxPackageType_SelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            switch (e.Value)
            {
                case "all":
                    RadGridPackages.DataSource = RestrictSoftwareItemTypes();
                    break;
                default:
                    //And parse the selected value into an int based on ID in the combobox
                    int intTypeID = 0;
                    if (int.TryParse(e.Value, out intTypeID))
                    {
                        RadGridPackages.DataSource = RestrictSoftwareItemTypes().Where(swType => swType.PackageTypeId == int.Parse(e.Value));
                    }
                    else
                        RadGridPackages.DataSource = RestrictSoftwareItemTypes();
                    break;
            }
            RadGridPackages.DataBind();
        }

        /// <summary>
        /// Replaces a column declared as SoftwareFilteringColumn with a new instance built on the
        /// current allowed software list. That instance is what the grid's custom filter works
        /// against.
        /// </summary>
        protected void RadGridPackages_ColumnCreating(object sender, GridColumnCreatingEventArgs e)
        {
            if (e.ColumnType == typeof(SoftwareFilteringColumn).Name)
            {
                e.Column = new SoftwareFilteringColumn(RestrictSoftwareItemTypes().ToList());
            }
        }

        /// <summary>
        /// Runs on the grid's filter command, before the grid rebinds.
        /// </summary>
        protected void RadGridPackages_ItemCommand(object sender, GridCommandEventArgs e)
        {
            switch (e.CommandName)
            {
                case RadGrid.FilterCommandName:
                    foreach (GridColumn col in e.Item.OwnerTableView.Columns)
                    {
                        // For the custom filter column, the grid's own filter value and function
                        // are cleared first. The name search is then done by
                        // SetSoftwareFilterFromCustomFilter, which builds
                        // currentFilterSoftwareList for NeedDataSource.
                        if (col.ColumnType == typeof(SoftwareFilteringColumn).Name)
                        {
                            col.CurrentFilterValue = string.Empty;
                            col.CurrentFilterFunction = GridKnownFunction.NoFilter;
                            SetSoftwareFilterFromCustomFilter(col);
                            col.ResetCurrentFilterValue();
                        }
                        if (col.UniqueName == "PackageTypeIdFormatted")
                        {
                            string colType = col.ColumnType;

                            // For a filter command the argument is a Pair whose Second value is
                            // the unique name of the filtered column. It is used to find that
                            // column's cell in the filter row.
                            var pair = (Pair)e.CommandArgument;

                            var typefilter = (((GridFilteringItem)e.Item)[pair.Second.ToString()].FindControl("RadComboBoxTypeFilter") as RadComboBox);
                            if (typefilter != null)
                            {
                                // Looks up the item by the combo's own selected text and marks it
                                // selected. The text is also kept in currentQueryType.
                                var filterItem = typefilter.FindItemByText(typefilter.SelectedItem.Text);
                                if (filterItem != null)
                                    filterItem.Selected = true;

                                currentQueryType = typefilter.SelectedItem.Text;
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Picks the software rows in a fixed order. The name-filtered list comes first, then the
        /// categorised list, then the "none" category case, and finally all allowed software. The
        /// count label is set to match, and the selected-packages grid is bound each time.
        /// </summary>
        protected void RadGridPackages_NeedDataSource(object sender, GridNeedDataSourceEventArgs e)
        {
            bool filteredApplied = false;

            Logging.Trace(LogLevel.Debug, "RadGridPackages_NeedDataSource", "Getting filter expressions");
            string rebindReason = e.RebindReason.ToString();
            string filterExpression = RadGridPackages.MasterTableView.FilterExpression;
            Logging.Trace(LogLevel.Debug, "RadGridPackages_NeedDataSource", "filter expression '" + filterExpression);

            #region RemoveSearchStringsFromFilterExpression
            // Cuts the first Name LIKE clause out of the grid's expression so the grid does not
            // filter names itself. For example, "([Name] LIKE '%abc%') AND ([PackageTypeID] = 1)"
            // leaves " AND ([PackageTypeID] = 1)". A trailing " AND" is trimmed by four
            // characters.
            if (filterExpression.Contains("([Name] LIKE"))
            {
                int startIndex = filterExpression.IndexOf("([Name] LIKE");
                int endIndex = filterExpression.IndexOf(")", startIndex);
                string searchStringExp = filterExpression.Substring(startIndex, endIndex - startIndex + 1);

                string newfilterExpression = filterExpression.Replace(searchStringExp, string.Empty);
                if (newfilterExpression.Trim().EndsWith(" AND")) newfilterExpression = newfilterExpression.Substring(0, newfilterExpression.Length - 4);

                RadGridPackages.MasterTableView.FilterExpression = newfilterExpression;

                Logging.Trace(LogLevel.Debug, "RadGridPackages_NeedDataSource", "Recalculated filter expression and returned '" + newfilterExpression);
                filteredApplied = true;
            }
            #endregion

            // The filtered list is used only when a Name LIKE clause was found and removed above.
            // Without such a clause, a list left over from an earlier filter is not shown.
            if (currentFilterSoftwareList != null & filteredApplied)
            {
                Logging.Trace(LogLevel.Debug, "RadGridPackages_NeedDataSource", "Returning filtered software");

                #region RemoveSelectedPackagesFromList
                // Removes every item already on the deployment list from the filtered list,
                // matching by Id. The list is changed in place, so those items stay out of it on
                // later binds too.
                if (ws.GetSoftwareList().Count > 0)
                {
                    foreach (var selectedSoftware in ws.GetSoftwareList())
                    {
                        List<SoftwareItem> itemToRemove = currentFilterSoftwareList.Where(x => x.Id == selectedSoftware.Id).ToList();
                        foreach (var item in itemToRemove)
                        {
                            currentFilterSoftwareList.Remove(item);
                        }
                    }
                }
                #endregion

                RadGridPackages.DataSource = currentFilterSoftwareList;
                labelSoftwareCount.Text = DisplayCountResult(currentFilterSoftwareList.Count, "software items", "item");
            }
            else if (categorisedSoftware != null && categorisedSoftware.Count > 0)
            {
                Logging.Trace(LogLevel.Debug, "RadGridPackages_NeedDataSource", "Returning categories software");
                RadGridPackages.DataSource = categorisedSoftware;
                labelSoftwareCount.Text = DisplayCountResult(categorisedSoftware.Count, "software items", "item");
            }
            else if (ViewState["Categories"] != null && ViewState["Categories"].ToString() == "none")
            {
                RadGridPackages.DataSource = categorisedSoftware;
                labelSoftwareCount.Text = DisplayCountResult(categorisedSoftware.Count, "software items", "item");
            }
            else
            {
                Logging.Trace(LogLevel.Debug, "RadGridPackages_NeedDataSource", "Returning all (unfiltered) software");
                RadGridPackages.DataSource = RestrictSoftwareItemTypes();
                labelSoftwareCount.Text = DisplayCountResult(RestrictSoftwareItemTypes().Count(), "software items", "item");
            }

            IList<DistributionSoftwareItem> selectedPackages = ws.GetSoftwareList();
            // Stores the type of the first selected package. The null-conditional operator gives
            // null when nothing is selected yet.
            HiddenFieldSelectedSoftwareType.Value = selectedPackages.FirstOrDefault()?.Type;
            RadGridSelectedPackages.DataSource = selectedPackages;
            RadGridSelectedPackages.DataBind();
        }


        /// <summary>
        /// Builds the list of checked category IDs. int.Parse throws if any checked item's value is
        /// not an integer.
        /// </summary>
        protected void RadComboBoxCategories_ItemChecked(object sender, RadComboBoxItemEventArgs e)
        {
            var catID = new List<int>();
            foreach (RadComboBoxItem item in ((RadComboBox) sender).CheckedItems)
            {
                catID.Add(int.Parse(item.Value));
            }

            // ViewState keeps the number of checked categories as a string, for example "2".
            // Unchecking every category stores "0".
            ViewState["Categories"] = catID.Count.ToString();
            IList <SoftwareToCategoryItem> swToCat = SoftwareToCategory.GetAll();
            categorisedSoftware = new List<SoftwareItem>();
            // Keeps only the mapping rows whose category is checked. A software mapped to two
            // checked categories is added once for each mapping.
            IEnumerable<SoftwareToCategoryItem> swFromCatList = swToCat.Where(swCat => catID.Contains(swCat.CategoryId));

            foreach (var swCatItem in swFromCatList)
            {
                // An item is looked up only among the allowed types. A mapped software that is not
                // among them is left out.
                IEnumerable<SoftwareItem> matchingSoftware = RestrictSoftwareItemTypes().Where(swItem => swItem.Id == swCatItem.SoftwareId);
                SoftwareItem software = matchingSoftware.FirstOrDefault();
                if (software != null)
                    categorisedSoftware.Add(software);
            }

            // Caches the result under the current user's name. Rebind then raises NeedDataSource,
            // which shows this list when it is not empty.
            Caching.AddCustom("allDistributionResources", Page.User.Identity.Name, categorisedSoftware);
            RadGridPackages.Rebind();
        }

        /// <summary>
        /// Adds every row the grid currently holds to ws. Each row's ID, Name, type text and Action
        /// cell text are read from its cells, and int.Parse throws if an ID cell is not numeric.
        /// </summary>
        protected void imgBtnCheckAllSoftware_Click(object sender, EventArgs e)
        {
            foreach (GridDataItem gridDataItem in RadGridPackages.Items)
            {
                ws.AddSoftware(int.Parse(gridDataItem["ID"].Text), gridDataItem["Name"].Text, gridDataItem["PackageTypeIdFormatted"].Text, gridDataItem["Action"].Text);
            }
            string pkgTypeString = string.Empty;
            int pkgType = 0;
            // Reads the type from the first row only, so an empty grid leaves the string empty and
            // TryParse fails. In that case no warning is shown.
            if (RadGridPackages.Items.Count > 0)
                pkgTypeString = RadGridPackages.Items[0]["Type"].Text;

            if (int.TryParse(pkgTypeString, out pkgType))
            {
                List<SoftwareItem> softwareOfType = GlobalSettings.PortalSoftwareList(Page.User.Identity.Name).Where(x => x.PackageTypeId == pkgType).ToList();
                // Warns only when the grid holds exactly as many rows as the portal has software
                // of that type and there are more than 20 of them. For example, 25 rows against 25
                // items of type 1 shows the notice.
                if (RadGridPackages.Items.Count == softwareOfType.Count && softwareOfType.Count > 1 && softwareOfType.Count > 20)
                {
                    gui.ShowNotification("Please be aware that you have added all software that met the query criteria to the deployment list.", GUI.RadAlertIconType.Warning, Page);
                }
            }
        }

        /// <summary>
        /// Data rows get their action button set from their software type, and rows are hidden when
        /// they have no action or no distribution points. The filter row's type combo and the count
        /// label are kept in line with the current filter expression.
        /// </summary>
        protected void RadGridPackages_ItemDataBound(object sender, GridItemEventArgs e)
        {
            if (e.Item is GridDataItem)
            {
                var dataBoundItem = e.Item as GridDataItem;

                string dpCount = ((SoftwareItem)dataBoundItem.DataItem).DPCountFormatted;
                int packageTypeID = 1;
                // A failed TryParse sets packageTypeID to 0, not 1. No case then matches and the
                // button is left as it is.
                int.TryParse(dataBoundItem["Type"].Text, out packageTypeID);

                // Takes the control at index 1 of the Action cell. The as-cast gives null when
                // that control is not a RadButton, and the row is then left untouched.
                var actionButton = dataBoundItem["Action"].Controls[1] as RadButton;
                if (actionButton != null)
                {
                    string strButtonValue = string.Empty;
                    switch (packageTypeID)
                    {
                        case (int)Software.SoftwareType.Packages:
                            strButtonValue = string.Empty;
                            //Get all programs / advertisements
                            var entities = GlobalSettings.GlobalPrograms().AsEnumerable().Where(rows => rows.Field<string>("PkgID") == dataBoundItem["PackageID"].Text);
                            var programNames = new List<string>();
                            foreach (DataRow entity in entities)
                            {
                                string actualProgramName = entity.Field<string>("Name");
                                programNames.Add(actualProgramName);
                                if (strButtonValue == string.Empty)
                                {
                                    strButtonValue = actualProgramName;
                                }
                                else {
                                    strButtonValue = strButtonValue + "|" + actualProgramName;
                                }
                            }

                            // The default program is the first name starting with "install",
                            // ignoring case, or failing that one starting with "run". In the
                            // example above the text becomes "Install Silent".
                            var defaultProgram = programNames.FirstOrDefault(x => x.StartsWith("install", StringComparison.OrdinalIgnoreCase));
                            if (defaultProgram == null)
                                defaultProgram = programNames.FirstOrDefault(x => x.StartsWith("run", StringComparison.OrdinalIgnoreCase));
                            if (defaultProgram == null)
                            {
                                // No install or run program was found, so the first program name
                                // is shown. With no programs at all, the button text is not set by
                                // this case.
                                if (programNames.Count > 0)
                                {
                                    actionButton.Value = strButtonValue;
                                    actionButton.Text = programNames[0];
                                }
                            }
                            else
                            {
                              // An exact "Install" program is preferred over any other
                              // install-like name.
                              if (programNames.Contains("Install"))
                                    actionButton.Text = "Install";
                                else
                                    actionButton.Text = defaultProgram;
                                actionButton.Value = strButtonValue;
                            }

                            break;
                        case (int)Software.SoftwareType.TaskSequence:
                            strButtonValue = "Install";
                            actionButton.Value = strButtonValue;
                            actionButton.Text = "Install";
                            break;
                        case (int)Software.SoftwareType.Applications:
                            //Application
                            strButtonValue = "Install|Uninstall";
                            actionButton.Value = strButtonValue;
                            actionButton.Text = "Install";
                            break;
                    }

                    //Hide selected programs without any programs - we have no safe way of deploying these
                    if (string.IsNullOrEmpty(actionButton.Text))
                        e.Item.Display = false;

                    // Rows showing "0/0" are hidden only when their type text is not "Task
                    // Sequence".
                    if (dpCount == "0/0" && dataBoundItem["PackageTypeIdFormatted"].Text != "Task Sequence") //hide all packages with no distribution points, but not task sequences   
                        dataBoundItem.Display = false;
                }
            }

            if (e.Item is GridFilteringItem)
            {
                var filterItem = e.Item as GridFilteringItem;
                var typeFilterCell = filterItem["PackageTypeIdFormatted"];

                var typeFilterCombo = typeFilterCell.FindControl("RadComboBoxTypeFilter") as RadComboBox;

                string actualExpression = RadGridPackages.MasterTableView.FilterExpression;
                RadComboBoxItem actualCollabedItem=null;
                // Only these three exact single-clause expressions are recognised. Each one
                // selects the matching combo item and recounts the items of that type. Any other
                // expression, such as a combined one, leaves the combo and the label as they are.
                if (actualExpression!=string.Empty)
                { 
                int count = 0;

                switch (actualExpression)
                {
                    case "([PackageTypeID] = 1)":
                        actualCollabedItem = typeFilterCombo.Items.FindItemByValue("1");
                        count = RestrictSoftwareItemTypes().Where(s => s.PackageTypeId == (int)Software.SoftwareType.Packages).Count();
                        labelSoftwareCount.Text = DisplayCountResult(count, "software items", "item");
                        break;
                    case "([PackageTypeID] = 2)":
                        actualCollabedItem = typeFilterCombo.Items.FindItemByValue("2");
                        count = RestrictSoftwareItemTypes().Where(s => s.PackageTypeId == (int)Software.SoftwareType.TaskSequence).Count();
                        labelSoftwareCount.Text = DisplayCountResult(count, "software items", "item"); 
                        break;
                    case "([PackageTypeID] = 6000)":
                        actualCollabedItem = typeFilterCombo.Items.FindItemByValue("6000");
                        count = RestrictSoftwareItemTypes().Where(s => s.PackageTypeId == (int)Software.SoftwareType.Applications).Count();
                        labelSoftwareCount.Text = DisplayCountResult(count, "software items", "item"); 
                        break;
                }
                if (actualCollabedItem!=null)
                    actualCollabedItem.Selected = true;

            }
        }
        }
        #endregion

        #region Helper Methods
        /// <summary>
        /// Returns the count followed by the message. The plural form is kept only when count is
        /// above one, and otherwise "items" is replaced by "item". For example, 3 gives "3 software
        /// items", while 1 gives "1 software item" and 0 gives "0 software item".
        /// </summary>
        private string DisplayCountResult(int count, string msg, string singular)
        {
            string singularMsg = string.Format("{0}s", singular);
            string returnMsg = count > 1 ? msg : msg.Replace(singularMsg,singular);

            return string.Format("{0} {1}", count.ToString(), returnMsg);

        }

        /// <summary>
        /// Sets currentFilterSoftwareList from the column owner's filter expression, then clears
        /// that expression. An empty expression gives all allowed software.
        /// </summary>
        private void SetSoftwareFilterFromCustomFilter(GridColumn actualColumn)
        {
            string[] searchStrings = new string[] { };
            string filterValue = string.Empty;

            if (actualColumn.Owner.FilterExpression != string.Empty)
            {
                // Splits the expression at spaces and asterisks, and with up to six parts a name
                // must contain every part, ignoring case. For example, "adobe*reader" gives
                // "adobe" and "reader". Two separators in a row give an empty part, which IndexOf
                // finds in every name.
                searchStrings = actualColumn.Owner.FilterExpression.Split(new char[] { ' ', '*' });
                switch (searchStrings.Length)
                {
                    case 1:
                        // Name contains(searchStrings[0])
                        currentFilterSoftwareList = RestrictSoftwareItemTypes().Where(sw => sw.Name.IndexOf(searchStrings[0], StringComparison.OrdinalIgnoreCase) != -1).ToList();
                        break;
                    case 2:
                        // Name contains(searchStrings[0]) AND NAME contains(searchStrings[1])
                        currentFilterSoftwareList = RestrictSoftwareItemTypes().Where(sw => sw.Name.IndexOf(searchStrings[0], StringComparison.OrdinalIgnoreCase) != -1 && sw.Name.IndexOf(searchStrings[1], StringComparison.OrdinalIgnoreCase) != -1).ToList();
                        break;
                    case 3:
                        // Name contains(searchStrings[0]) AND NAME contains(searchStrings[1]) ......
                        currentFilterSoftwareList = RestrictSoftwareItemTypes().Where(sw => sw.Name.IndexOf(searchStrings[0], StringComparison.OrdinalIgnoreCase) != -1 && sw.Name.IndexOf(searchStrings[1], StringComparison.OrdinalIgnoreCase) != -1 && sw.Name.IndexOf(searchStrings[2], StringComparison.OrdinalIgnoreCase) != -1).ToList();
                        break;
                    case 4:
                        currentFilterSoftwareList = RestrictSoftwareItemTypes().Where(sw => sw.Name.IndexOf(searchStrings[0], StringComparison.OrdinalIgnoreCase) != -1 && sw.Name.IndexOf(searchStrings[1], StringComparison.OrdinalIgnoreCase) != -1 && sw.Name.IndexOf(searchStrings[2], StringComparison.OrdinalIgnoreCase) != -1 && sw.Name.IndexOf(searchStrings[3], StringComparison.OrdinalIgnoreCase) != -1).ToList();
                        break;
                    case 5:
                        currentFilterSoftwareList = RestrictSoftwareItemTypes().Where(sw => sw.Name.IndexOf(searchStrings[0], StringComparison.OrdinalIgnoreCase) != -1 && sw.Name.IndexOf(searchStrings[1], StringComparison.OrdinalIgnoreCase) != -1 && sw.Name.IndexOf(searchStrings[2], StringComparison.OrdinalIgnoreCase) != -1 && sw.Name.IndexOf(searchStrings[3], StringComparison.OrdinalIgnoreCase) != -1 && sw.Name.IndexOf(searchStrings[4], StringComparison.OrdinalIgnoreCase) != -1).ToList();
                        break;
                    case 6:
                        currentFilterSoftwareList = RestrictSoftwareItemTypes().Where(sw => sw.Name.IndexOf(searchStrings[0], StringComparison.OrdinalIgnoreCase) != -1 && sw.Name.IndexOf(searchStrings[1], StringComparison.OrdinalIgnoreCase) != -1 && sw.Name.IndexOf(searchStrings[2], StringComparison.OrdinalIgnoreCase) != -1 && sw.Name.IndexOf(searchStrings[3], StringComparison.OrdinalIgnoreCase) != -1 && sw.Name.IndexOf(searchStrings[4], StringComparison.OrdinalIgnoreCase) != -1 && sw.Name.IndexOf(searchStrings[5], StringComparison.OrdinalIgnoreCase) != -1).ToList();
                        break;
                    default:
                        // With seven or more parts the whole expression is searched for as one
                        // string, using IndexOf(string) without the case-insensitive option used
                        // above.
                        currentFilterSoftwareList = RestrictSoftwareItemTypes().Where(sw => sw.Name.IndexOf(actualColumn.Owner.FilterExpression) != -1).ToList();
                        break;
                }
                actualColumn.Owner.FilterExpression = string.Empty;
            }
            else
                currentFilterSoftwareList = RestrictSoftwareItemTypes().ToList();
        }

        #endregion

        #region Resources

        /// <summary>
        /// Replaces a column declared as ResourceFilteringColumn with a new instance built on
        /// allResources.
        /// </summary>
        protected void RadGridResource_ColumnCreating(object sender, GridColumnCreatingEventArgs e)
        {
            if (e.ColumnType == typeof(ResourceFilteringColumn).Name)
            {
                e.Column = new ResourceFilteringColumn(allResources);
            }
        }

        /// <summary>
        /// Follows the same steps as RadGridPackages_ItemCommand. It resets the custom resource
        /// column through SetResourceFilterFromCustomFilter and re-selects the resource type combo
        /// item by its own text.
        /// </summary>
        protected void RadGridResources_ItemCommand(object sender, GridCommandEventArgs e)
        {
            switch (e.CommandName)
            {
                case RadGrid.FilterCommandName:
                    foreach (GridColumn col in e.Item.OwnerTableView.Columns)
                    {
                        if(col.ColumnType==typeof(ResourceFilteringColumn).Name)
                        {
                            col.CurrentFilterValue = string.Empty;
                            col.CurrentFilterFunction = GridKnownFunction.NoFilter;
                            // Clearing the column's own value and function first means the custom
                            // filter alone limits the rows. ResetCurrentFilterValue then runs
                            // after the filter has been built.
                            SetResourceFilterFromCustomFilter(col);
                            col.ResetCurrentFilterValue();
                        }
                        if (col.UniqueName == "ResourceType")
                        {
                            string colType = col.ColumnType;

                            var pair = (Pair)e.CommandArgument;

                            // The Pair's Second value names the filtered column's cell, where the
                            // combo "RadComboBoxResouceTypeFilter" is looked up. A null result
                            // skips the re-selection.
                            var typefilter = (((GridFilteringItem)e.Item)[pair.Second.ToString()].FindControl("RadComboBoxResouceTypeFilter") as RadComboBox);
                            if (typefilter != null)
                            {
                                var filterItem = typefilter.FindItemByText(typefilter.SelectedItem.Text);
                                if (filterItem != null)
                                    filterItem.Selected = true;
                            }
                        }
                    }
                    break;
            }
        }

        #endregion
    }
}
