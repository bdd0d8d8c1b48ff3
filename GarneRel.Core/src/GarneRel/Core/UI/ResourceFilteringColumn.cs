/*
 * A grid column that replaces its default filter control with a load-on-demand combo box. The
 * combo box suggests resources whose Name contains every typed search term. Suggestions come from
 * a resource list in the cache, and at most 40 are shown. Picking a suggestion puts the combo text
 * into the table view's filter expression and fires a grid Filter command for this column. The get
 * and set filter overrides expect the combo box at index 0 of the filter cell, which
 * SetupFilterControls guarantees.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;
using Telerik.Web.UI;
using GarneRel.Core.DAL;
using GarneRel.Core.UI;
using System.Web.UI;


namespace GarneRel.Core.UI
{
    public class ResourceFilteringColumn : GridBoundColumn
    {
        /// <summary>
        /// Set in the constructor, but replaced from the cache on every items request.
        /// </summary>
        private IList<DistributionResourceItem> allResources;
        private string filterExpression;
        public ResourceFilteringColumn(IList<DistributionResourceItem> passedResourceList)
        {
            this.allResources = passedResourceList;
        }

        /// <summary>
        /// After the first removal and the insert at 0, index 1 holds the next default filter
        /// control. That control is removed too, leaving the combo box at index 0. The ID ends with
        /// UniqueName, so each column's combo box is distinct.
        /// </summary>
        protected override void SetupFilterControls(TableCell cell)
        {
            base.SetupFilterControls(cell);
            cell.Controls.RemoveAt(0);
            RadComboBox list = new RadComboBox();
            list.ID = "RadComboBox1" + UniqueName;
            list.ShowToggleImage = false;
            list.EnableLoadOnDemand = true;
            list.DropDownAutoWidth = RadComboBoxDropDownAutoWidth.Enabled;
            list.AutoPostBack = true;
            list.MarkFirstMatch = false;
            list.Height = Unit.Pixel(100);
            list.Width = Unit.Pixel(250);
            list.EmptyMessage = "Type search phrase";
            list.ItemsRequested += new RadComboBoxItemsRequestedEventHandler(list_ItemsRequested);
            list.SelectedIndexChanged += new RadComboBoxSelectedIndexChangedEventHandler(list_SelectedIndexChanged);
            cell.Controls.AddAt(0, list);
            cell.Controls.RemoveAt(1);
        }
        /// <summary>
        /// An empty filter value leaves the combo text as it is. Any other value is copied into the
        /// combo box so it shows the grid's current filter.
        /// </summary>
        protected override void SetCurrentFilterValueToControl(TableCell cell)
        {
            base.SetCurrentFilterValueToControl(cell);
            RadComboBox combo = (RadComboBox)cell.Controls[0];
            if (CurrentFilterValue != string.Empty)
            {
                combo.Text = CurrentFilterValue;
            }
        }
        /// <summary>
        /// The filter value is the combo box's text, not the value of a selected item.
        /// </summary>
        protected override string GetCurrentFilterValueFromControl(TableCell cell)
        {
            RadComboBox combo = (RadComboBox)cell.Controls[0];
            return combo.Text;
        }

        /// <summary>
        /// Splits the typed text on spaces and asterisks, e.g. "office 2016" gives ["office",
        /// "2016"]. Split always returns at least one element. An empty term, from empty text or a
        /// doubled separator, matches every name, because IndexOf of "" is 0. Matching ignores
        /// case.
        /// </summary>
        void list_ItemsRequested(object o, RadComboBoxItemsRequestedEventArgs e)
        {
            string filterdText = e.Text;
            string[] searchStrings = new string[0];
            string columnName = string.Empty;
            searchStrings = filterdText.Split(' ', '*');

            // Looked up by key and the current user's name, which overwrites the list given to the
            // constructor.
            allResources = (IList<DistributionResourceItem>)Caching.GetCustom("allDistributionResources", ((RadComboBox)o).Page.User.Identity.Name);

            switch (searchStrings.Length)
            {
                case 1:
                    var oneWordMatches = allResources.Where(sw => sw.Name.IndexOf(searchStrings[0], StringComparison.OrdinalIgnoreCase) != -1);
                    ((RadComboBox)o).DataSource = oneWordMatches.Take(40);
                    break;
                case 2:
                    var twoWordMatches = allResources.Where(sw => sw.Name.IndexOf(searchStrings[0], StringComparison.OrdinalIgnoreCase) != -1
                        && sw.Name.IndexOf(searchStrings[1], StringComparison.OrdinalIgnoreCase) != -1);
                    ((RadComboBox)o).DataSource = twoWordMatches.Take(40);
                    break;
                case 3:
                    var threeWordMatches = allResources.Where(sw => sw.Name.IndexOf(searchStrings[0], StringComparison.OrdinalIgnoreCase) != -1
                        && sw.Name.IndexOf(searchStrings[1], StringComparison.OrdinalIgnoreCase) != -1
                        && sw.Name.IndexOf(searchStrings[2], StringComparison.OrdinalIgnoreCase) != -1);
                    ((RadComboBox)o).DataSource = threeWordMatches.Take(40);
                    break;
                case 4:
                    var fourWordMatches = allResources.Where(sw => sw.Name.IndexOf(searchStrings[0], StringComparison.OrdinalIgnoreCase) != -1
                        && sw.Name.IndexOf(searchStrings[1], StringComparison.OrdinalIgnoreCase) != -1
                        && sw.Name.IndexOf(searchStrings[2], StringComparison.OrdinalIgnoreCase) != -1
                        && sw.Name.IndexOf(searchStrings[3], StringComparison.OrdinalIgnoreCase) != -1);
                    ((RadComboBox)o).DataSource = fourWordMatches.Take(40);
                    break;
                case 5:
                    var fiveWordMatches = allResources.Where(sw => sw.Name.IndexOf(searchStrings[0], StringComparison.OrdinalIgnoreCase) != -1
                        && sw.Name.IndexOf(searchStrings[1], StringComparison.OrdinalIgnoreCase) != -1
                        && sw.Name.IndexOf(searchStrings[2], StringComparison.OrdinalIgnoreCase) != -1
                        && sw.Name.IndexOf(searchStrings[3], StringComparison.OrdinalIgnoreCase) != -1
                        && sw.Name.IndexOf(searchStrings[4], StringComparison.OrdinalIgnoreCase) != -1);
                    ((RadComboBox)o).DataSource = fiveWordMatches.Take(40);
                    break;
                // With six or more terms, the first six must all appear in the name.
                default:
                    var manyWordMatches = allResources.Where(sw => sw.Name.IndexOf(searchStrings[0], StringComparison.OrdinalIgnoreCase) != -1
                        && sw.Name.IndexOf(searchStrings[1], StringComparison.OrdinalIgnoreCase) != -1
                        && sw.Name.IndexOf(searchStrings[2], StringComparison.OrdinalIgnoreCase) != -1
                        && sw.Name.IndexOf(searchStrings[3], StringComparison.OrdinalIgnoreCase) != -1
                        && sw.Name.IndexOf(searchStrings[4], StringComparison.OrdinalIgnoreCase) != -1
                        && sw.Name.IndexOf(searchStrings[5], StringComparison.OrdinalIgnoreCase) != -1);
                    ((RadComboBox)o).DataSource = manyWordMatches.Take(40);
                    break;
            }
            ((RadComboBox)o).DataTextField = DataField;
            ((RadComboBox)o).DataValueField = DataField;
            ((RadComboBox)o).DataBind();
        }

        /// <summary>
        /// The combo box's third naming container up is cast to the grid table view. Its filter
        /// expression is set to the combo text before the Filter command fires.
        /// </summary>
        void list_SelectedIndexChanged(object o, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            GridFilteringItem container = (GridFilteringItem)((RadComboBox)o).NamingContainer;
            GridTableView tableView = (GridTableView)((RadComboBox)o).NamingContainer.NamingContainer.NamingContainer;
            tableView.FilterExpression = ((RadComboBox)o).Text;

            // For the column named "Index", an EqualTo filter command fires first. The Contains
            // command below fires for every column, Index included.
            if (UniqueName == "Index")
            {
                container.FireCommandEvent("Filter", new Pair("EqualTo", UniqueName));
            }

            container.FireCommandEvent("Filter", new Pair("Contains", UniqueName));
        }
    }

}
