/*
 * A grid column that replaces its default filter control with a load-on-demand combo box. The
 * combo box suggests software items whose Name contains every typed search term. Suggestions come
 * from the list given at construction; the cached list is loaded only when that list is null or
 * empty. Picking a suggestion puts the combo text into the table view's filter expression and
 * fires a grid Filter command for this column. The get and set filter overrides expect the combo
 * box at index 0 of the filter cell.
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
    public class SoftwareFilteringColumn : GridBoundColumn
    {
        /// <summary>
        /// Kept between requests handled by this column instance. It is only reloaded from the
        /// cache while it is null or empty.
        /// </summary>
        private IList<SoftwareItem> allSoftware;
        private string filterExpression;
        public SoftwareFilteringColumn(IList<SoftwareItem> passedSoftwareList)
        {
            this.allSoftware = passedSoftwareList;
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
        /// Splits the typed text on spaces and asterisks, e.g. "adobe*reader" gives ["adobe",
        /// "reader"]. An empty term, from empty text or a doubled separator, matches every name,
        /// because IndexOf of "" is 0. Matching ignores case.
        /// </summary>
        void list_ItemsRequested(object o, RadComboBoxItemsRequestedEventArgs e)
        {
            string filterdText = e.Text;
            string[] searchStrings = new string[0];
            string columnName = string.Empty;
            searchStrings = filterdText.Split(' ', '*');

            // A null list is treated as empty, so both cases load the list cached under this key
            // for the current user's name.
            if ((this.allSoftware ?? new List<SoftwareItem>()).Count == 0)
                this.allSoftware = (IList<SoftwareItem>)Caching.GetCustom("allDistributionSoftware", ((RadComboBox)o).Page.User.Identity.Name);

            // Every match is bound, with no cap on the number of suggestions.
            switch (searchStrings.Length)
            {
                case 1:
                    var oneWordMatches = allSoftware.Where(sw => sw.Name.IndexOf(searchStrings[0], StringComparison.OrdinalIgnoreCase) != -1);
                    ((RadComboBox)o).DataSource = oneWordMatches;
                    break;
                case 2:
                    var twoWordMatches = allSoftware.Where(sw => sw.Name.IndexOf(searchStrings[0], StringComparison.OrdinalIgnoreCase) != -1
                        && sw.Name.IndexOf(searchStrings[1], StringComparison.OrdinalIgnoreCase) != -1);
                    ((RadComboBox)o).DataSource = twoWordMatches;
                    break;
                case 3:
                    var threeWordMatches = allSoftware.Where(sw => sw.Name.IndexOf(searchStrings[0], StringComparison.OrdinalIgnoreCase) != -1
                        && sw.Name.IndexOf(searchStrings[1], StringComparison.OrdinalIgnoreCase) != -1
                        && sw.Name.IndexOf(searchStrings[2], StringComparison.OrdinalIgnoreCase) != -1);
                    ((RadComboBox)o).DataSource = threeWordMatches;
                    break;
                case 4:
                    var fourWordMatches = allSoftware.Where(sw => sw.Name.IndexOf(searchStrings[0], StringComparison.OrdinalIgnoreCase) != -1
                        && sw.Name.IndexOf(searchStrings[1], StringComparison.OrdinalIgnoreCase) != -1
                        && sw.Name.IndexOf(searchStrings[2], StringComparison.OrdinalIgnoreCase) != -1
                        && sw.Name.IndexOf(searchStrings[3], StringComparison.OrdinalIgnoreCase) != -1);
                    ((RadComboBox)o).DataSource = fourWordMatches;
                    break;
                case 5:
                    var fiveWordMatches = allSoftware.Where(sw => sw.Name.IndexOf(searchStrings[0], StringComparison.OrdinalIgnoreCase) != -1
                        && sw.Name.IndexOf(searchStrings[1], StringComparison.OrdinalIgnoreCase) != -1
                        && sw.Name.IndexOf(searchStrings[2], StringComparison.OrdinalIgnoreCase) != -1
                        && sw.Name.IndexOf(searchStrings[3], StringComparison.OrdinalIgnoreCase) != -1
                        && sw.Name.IndexOf(searchStrings[4], StringComparison.OrdinalIgnoreCase) != -1);
                    ((RadComboBox)o).DataSource = fiveWordMatches;
                    break;
                // With six or more terms, the first six must all appear in the name.
                default:
                    var manyWordMatches = allSoftware.Where(sw => sw.Name.IndexOf(searchStrings[0], StringComparison.OrdinalIgnoreCase) != -1
                        && sw.Name.IndexOf(searchStrings[1], StringComparison.OrdinalIgnoreCase) != -1
                        && sw.Name.IndexOf(searchStrings[2], StringComparison.OrdinalIgnoreCase) != -1
                        && sw.Name.IndexOf(searchStrings[3], StringComparison.OrdinalIgnoreCase) != -1
                        && sw.Name.IndexOf(searchStrings[4], StringComparison.OrdinalIgnoreCase) != -1
                        && sw.Name.IndexOf(searchStrings[5], StringComparison.OrdinalIgnoreCase) != -1);
                    ((RadComboBox)o).DataSource = manyWordMatches;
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
