// Stands in for Telerik UI for ASP.NET AJAX (Telerik.Web.UI): grid rows, grid event arguments and settings.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    /// <summary>
    /// Rows reach their table and grid through OwnerTableView, and find cells by column unique name
    /// (ignoring case) in CellsByName. A button command that bubbles up from a row is wrapped once
    /// in GridCommandEventArgs and passed upward, while FireCommandEvent hands such arguments
    /// straight to the grid's HandleCommand. Editable rows read their keys from the owner table's
    /// DataKeyValues at ItemIndex, and read their edited values through the table's
    /// ExtractValuesFromItem. Selection is kept on each row, and GridIndexCollection reads it from
    /// the master table's data rows.
    /// </summary>
    public enum GridItemType
    {
        Item, AlternatingItem, Header, Footer, Pager, CommandItem, FilteringItem, EditItem, SelectedItem,
        GroupHeader, GroupFooter, NestedView, NoRecordsItem, EditFormItem, Separator, Unknown
    }
    public enum GridRebindReason { InitialLoad, PostBackEvent, PostbackViewStateNotPersisted, ExplicitRebind, DetailTableBinding }
    public enum GridChildLoadMode { ServerBind, ServerOnDemand, Client, Conditional }
    public enum GridItemDropPosition { Above, Below }
    public enum GridSortOrder { None, Ascending, Descending }
    public enum GridCommandItemDisplay { None, Top, Bottom, TopAndBottom }
    public enum GridEditMode { InPlace, EditForms, PopUp, Batch }
    public enum GridExcelExportFormat { Html, ExcelML, Biff, Xlsx }

    /// <summary>A grid row. It is a naming container and the data item container of its templates.</summary>
    public class GridItem : TableRow, INamingContainer, IDataItemContainer
    {
        internal readonly Dictionary<string, TableCell> CellsByName = new Dictionary<string, TableCell>(StringComparer.OrdinalIgnoreCase);
        bool _selected;

        public GridItem(GridTableView ownerTableView, int itemIndex, int dataSetIndex, GridItemType itemType)
        {
            OwnerTableView = ownerTableView;
            ItemIndex = itemIndex;
            DataSetIndex = dataSetIndex;
            ItemType = itemType;
        }

        public GridTableView OwnerTableView { get; private set; }
        public int ItemIndex { get; private set; }
        public int DataSetIndex { get; private set; }
        public GridItemType ItemType { get; internal set; }
        public object DataItem { get; set; }
        public string ItemIndexHierarchical
        {
            get { return OwnerTableView.ParentItem == null ? ItemIndex.ToString() : OwnerTableView.ParentItem.ItemIndexHierarchical + ":" + ItemIndex; }
        }
        public virtual bool IsInEditMode { get; internal set; }
        public bool Expanded { get; set; }
        public string OwnerGridID { get { return OwnerTableView.OwnerGrid.ClientID; } }
        /// <summary>The row's place in its table; -1 for the rows that carry no data (command bar, header, pager).</summary>
        public int RowIndex { get { return Parent == null || !(this is GridDataItem) ? -1 : Parent.Controls.IndexOf(this); } }

        public virtual bool Selected
        {
            get { return _selected; }
            set { _selected = value; }
        }

        public bool Display
        {
            get { return Style["display"] != "none"; }
            set { if (value) Style.Remove("display"); else Style["display"] = "none"; }
        }

        public TableCell this[string columnUniqueName]
        {
            get
            {
                TableCell c;
                if (CellsByName.TryGetValue(columnUniqueName, out c)) return c;
                throw new GridException("Cannot find a cell bound to column name '" + columnUniqueName + "'");
            }
        }

        public TableCell this[GridColumn column] { get { return this[column.UniqueName]; } }

        /// <summary>Raises a command as if a button in this row had been clicked.</summary>
        public void FireCommandEvent(string commandName, object commandArgument)
        {
            OwnerTableView.OwnerGrid.HandleCommand(new GridCommandEventArgs(this, this, new CommandEventArgs(commandName, commandArgument)));
        }

        protected override bool OnBubbleEvent(object source, EventArgs args)
        {
            var ce = args as CommandEventArgs;
            if (ce == null || args is GridCommandEventArgs) return false;
            RaiseBubbleEvent(this, new GridCommandEventArgs(this, source, ce));
            return true;
        }

        int IDataItemContainer.DataItemIndex { get { return DataSetIndex; } }
        int IDataItemContainer.DisplayIndex { get { return ItemIndex; } }
    }

    public class GridEditableItem : GridItem
    {
        public GridEditableItem(GridTableView ownerTableView, int itemIndex, int dataSetIndex, GridItemType itemType)
            : base(ownerTableView, itemIndex, dataSetIndex, itemType) { }

        public IDictionary SavedOldValues { get; internal set; } = new Hashtable();

        public object GetDataKeyValue(string keyName)
        {
            var keys = OwnerTableView.DataKeyValues;
            return ItemIndex >= 0 && ItemIndex < keys.Count ? keys[ItemIndex][keyName] : null;
        }

        public string KeyValues
        {
            get
            {
                var keys = OwnerTableView.DataKeyValues;
                if (ItemIndex < 0 || ItemIndex >= keys.Count) return "{}";
                return "{" + string.Join(",", keys[ItemIndex].Keys.Cast<object>().Select(k => k + ":\"" + keys[ItemIndex][k] + "\"")) + "}";
            }
        }

        public void ExtractValues(IDictionary newValues) { OwnerTableView.ExtractValuesFromItem(newValues, this); }

        /// <summary>Copies the edited values onto an object's properties of the same names.</summary>
        public void UpdateValues(object objectToUpdate)
        {
            var values = new Hashtable();
            ExtractValues(values);
            foreach (DictionaryEntry e in values)
            {
                var p = System.ComponentModel.TypeDescriptor.GetProperties(objectToUpdate)[(string)e.Key];
                if (p == null || p.IsReadOnly) continue;
                Type t = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
                object v = e.Value == null || (e.Value as string) == "" && t != typeof(string) ? null : Convert.ChangeType(e.Value, t);
                p.SetValue(objectToUpdate, v);
            }
        }
    }

    /// <summary>A data row. Kept in page state (view state), it keeps its index and its cells' texts by column.</summary>
    [Serializable]
    public class GridDataItem : GridEditableItem, System.Runtime.Serialization.ISerializable
    {
        public GridDataItem(GridTableView ownerTableView, int itemIndex, int dataSetIndex)
            : base(ownerTableView, itemIndex, dataSetIndex, itemIndex % 2 == 0 ? GridItemType.Item : GridItemType.AlternatingItem) { }

        protected GridDataItem(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(null, info.GetInt32("ItemIndex"), info.GetInt32("DataSetIndex"), GridItemType.Item)
        {
            foreach (System.Runtime.Serialization.SerializationEntry e in info)
            {
                if (!e.Name.StartsWith("Cell:")) continue;
                var cell = new TableCell { Text = (string)e.Value };
                Cells.Add(cell);
                CellsByName[e.Name.Substring(5)] = cell;
            }
        }

        void System.Runtime.Serialization.ISerializable.GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            info.AddValue("ItemIndex", ItemIndex);
            info.AddValue("DataSetIndex", DataSetIndex);
            foreach (var c in CellsByName) info.AddValue("Cell:" + c.Key, c.Value.Text);
        }

        public GridNestedViewItem ChildItem { get; internal set; }
        public override bool Selected
        {
            get { return base.Selected; }
            set { base.Selected = value; }
        }
    }

    public class GridHeaderItem : GridItem
    {
        public GridHeaderItem(GridTableView ownerTableView) : base(ownerTableView, -1, -1, GridItemType.Header) { }
    }

    public class GridFilteringItem : GridItem
    {
        public GridFilteringItem(GridTableView ownerTableView) : base(ownerTableView, -1, -1, GridItemType.FilteringItem) { }
    }

    public class GridPagerItem : GridItem
    {
        public GridPagerItem(GridTableView ownerTableView) : base(ownerTableView, -1, -1, GridItemType.Pager) { }
    }

    public class GridCommandItem : GridItem
    {
        public GridCommandItem(GridTableView ownerTableView) : base(ownerTableView, -1, -1, GridItemType.CommandItem) { }
    }

    public class GridNoRecordsItem : GridItem
    {
        public GridNoRecordsItem(GridTableView ownerTableView) : base(ownerTableView, -1, -1, GridItemType.NoRecordsItem) { }
    }

    public class GridGroupHeaderItem : GridItem
    {
        public GridGroupHeaderItem(GridTableView ownerTableView) : base(ownerTableView, -1, -1, GridItemType.GroupHeader) { }
        public TableCell DataCell { get; internal set; }
    }

    /// <summary>Row under a data row that holds the table's nested view template, shown while the parent is expanded.</summary>
    public class GridNestedViewItem : GridItem
    {
        public GridNestedViewItem(GridTableView ownerTableView, GridDataItem parent)
            : base(ownerTableView, parent.ItemIndex, parent.DataSetIndex, GridItemType.NestedView) { ParentItem = parent; }
        public GridDataItem ParentItem { get; private set; }
        public TableCell NestedViewCell { get; internal set; }
        internal GridTableView[] Views;
        public GridTableView[] NestedTableViews { get { return Views ?? new GridTableView[0]; } }
    }

    public class GridItemCollection : ICollection
    {
        readonly IList _items;
        public GridItemCollection(IList items) { _items = items; }
        public int Count { get { return _items.Count; } }
        public GridItem this[int index] { get { return (GridItem)_items[index]; } }
        public IEnumerator GetEnumerator() { return _items.GetEnumerator(); }
        public void CopyTo(Array array, int index) { _items.CopyTo(array, index); }
        public object SyncRoot { get { return this; } }
        public bool IsSynchronized { get { return false; } }
    }

    public class GridDataItemCollection : GridItemCollection
    {
        public GridDataItemCollection(IList items) : base(items) { }
        public new GridDataItem this[int index] { get { return (GridDataItem)base[index]; } }
    }

    /// <summary>Key values of each data row, by row index.</summary>
    public class GridDataKeyArray : ReadOnlyCollection<Hashtable>
    {
        public GridDataKeyArray(IList<Hashtable> keys) : base(keys) { }
    }

    /// <summary>The selected rows' hierarchical indexes; clearing it clears the selection.</summary>
    public class GridIndexCollection : IEnumerable<string>
    {
        readonly RadGrid _grid;
        internal GridIndexCollection(RadGrid grid) { _grid = grid; }
        IEnumerable<GridDataItem> Rows { get { return _grid.MasterTableView.DataRows.Where(i => i.Selected); } }
        public int Count { get { return Rows.Count(); } }
        public string this[int index] { get { return Rows.ElementAt(index).ItemIndexHierarchical; } }
        public void Clear() { foreach (var i in _grid.MasterTableView.DataRows) i.Selected = false; }
        public IEnumerator<string> GetEnumerator() { return Rows.Select(i => i.ItemIndexHierarchical).GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class GridSortExpression
    {
        public string FieldName { get; set; }
        public GridSortOrder SortOrder { get; set; }
        public override string ToString() { return "[" + FieldName + "] " + (SortOrder == GridSortOrder.Descending ? "DESC" : "ASC"); }
    }

    public class GridSortExpressionCollection : Collection<GridSortExpression>
    {
        public void AddSortExpression(string expression)
        {
            string[] parts = expression.Trim().Split(' ');
            Add(new GridSortExpression
            {
                FieldName = parts[0].Trim('[', ']'),
                SortOrder = parts.Length > 1 && parts[1].Equals("DESC", StringComparison.OrdinalIgnoreCase) ? GridSortOrder.Descending : GridSortOrder.Ascending
            });
        }
        public void AddSortExpression(GridSortExpression expression) { Add(expression); }
        public string GetSortString() { return string.Join(", ", this.Where(s => s.SortOrder != GridSortOrder.None).Select(s => s.ToString())); }
    }

    public class GridCommandEventArgs : CommandEventArgs
    {
        public GridCommandEventArgs(GridItem item, object commandSource, CommandEventArgs originalArgs) : base(originalArgs)
        {
            Item = item;
            CommandSource = commandSource;
        }
        public GridItem Item { get; private set; }
        public object CommandSource { get; private set; }
        public bool Canceled { get; set; }
    }
    public delegate void GridCommandEventHandler(object sender, GridCommandEventArgs e);

    public class GridSortCommandEventArgs : GridCommandEventArgs
    {
        public GridSortCommandEventArgs(GridItem item, object source, CommandEventArgs args)
            : base(item, source, args) { }
    }
    public delegate void GridSortCommandEventHandler(object sender, GridSortCommandEventArgs e);

    public class GridPageChangedEventArgs : GridCommandEventArgs
    {
        public GridPageChangedEventArgs(GridItem item, object source, CommandEventArgs args, int newPageIndex) : base(item, source, args) { NewPageIndex = newPageIndex; }
        public int NewPageIndex { get; private set; }
    }
    public delegate void GridPageChangedEventHandler(object sender, GridPageChangedEventArgs e);

    public class GridItemEventInfo
    {
        public GridItemEventInfo(string eventName) { EventName = eventName; }
        public string EventName { get; private set; }
    }

    public class GridItemEventArgs : EventArgs
    {
        public GridItemEventArgs(GridItem item) : this(item, null) { }
        public GridItemEventArgs(GridItem item, GridItemEventInfo info) { Item = item; EventInfo = info; }
        public GridItem Item { get; private set; }
        public GridItemEventInfo EventInfo { get; private set; }
    }
    public delegate void GridItemEventHandler(object sender, GridItemEventArgs e);

    public class GridNeedDataSourceEventArgs : EventArgs
    {
        public GridNeedDataSourceEventArgs(GridRebindReason reason) { RebindReason = reason; }
        public GridRebindReason RebindReason { get; private set; }
    }
    public delegate void GridNeedDataSourceEventHandler(object sender, GridNeedDataSourceEventArgs e);

    public class GridColumnCreatedEventArgs : EventArgs
    {
        public GridColumnCreatedEventArgs(GridColumn column, GridTableView owner) { Column = column; OwnerTableView = owner; }
        public GridColumn Column { get; private set; }
        public GridTableView OwnerTableView { get; private set; }
    }
    public delegate void GridColumnCreatedEventHandler(object sender, GridColumnCreatedEventArgs e);

    public class GridColumnCreatingEventArgs : EventArgs
    {
        public GridColumnCreatingEventArgs(string columnType, GridTableView owner) { ColumnType = columnType; OwnerTableView = owner; }
        public string ColumnType { get; private set; }
        public GridColumn Column { get; set; }
        public GridTableView OwnerTableView { get; private set; }
    }
    public delegate void GridColumnCreatingEventHandler(object sender, GridColumnCreatingEventArgs e);

    public class GridDragDropEventArgs : EventArgs
    {
        public GridDragDropEventArgs(IList<GridDataItem> draggedItems, GridDataItem destDataItem, RadGrid destinationGrid, GridItemDropPosition position, string htmlElement)
        {
            DraggedItems = draggedItems; DestDataItem = destDataItem; DestinationGrid = destinationGrid; DropPosition = position; HtmlElement = htmlElement;
        }
        public IList<GridDataItem> DraggedItems { get; private set; }
        public GridDataItem DestDataItem { get; private set; }
        public RadGrid DestinationGrid { get; private set; }
        public GridItemDropPosition DropPosition { get; private set; }
        public string HtmlElement { get; private set; }
    }
    public delegate void GridDragDropEventHandler(object sender, GridDragDropEventArgs e);

    public class GridCommandItemSettings
    {
        public bool ShowAddNewRecordButton { get; set; } = true;
        public bool ShowRefreshButton { get; set; } = true;
        public string AddNewRecordText { get; set; } = "Add new record";
    }

    public class GridPdfSettings
    {
        public enum GridPdfBorderStyle { None, Solid, Dashed, Dotted, Double }
        public enum GridPdfBorderType { AllBorders, Single, SingleBorder, NoBorder }
        public bool AllowPrinting { get; set; } = true;
        public string Author { get; set; }
        public string Creator { get; set; }
        public string Title { get; set; }
        public string PageTitle { get; set; }
        public Unit PageHeight { get; set; }
        public Unit PageWidth { get; set; }
        public Unit PageLeftMargin { get; set; }
        public GridPdfBorderStyle BorderStyle { get; set; }
        public GridPdfBorderType BorderType { get; set; }
    }

    public class GridCsvSettings
    {
        public bool EncloseDataWithQuotes { get; set; } = true;
    }

    public class GridExcelSettings
    {
        public GridExcelExportFormat Format { get; set; }
    }

    public class GridExportSettings
    {
        public GridCsvSettings Csv { get; } = new GridCsvSettings();
        public GridExcelSettings Excel { get; } = new GridExcelSettings();
        public GridPdfSettings Pdf { get; } = new GridPdfSettings();
        public string FileName { get; set; } = "RadGridExport";
        public bool ExportOnlyData { get; set; }
        public bool IgnorePaging { get; set; }
        public bool OpenInNewWindow { get; set; }
    }

    public class GridSelectingSettings
    {
        public bool AllowRowSelect { get; set; }
    }

    public class GridVirtualizationSettings
    {
        public int ItemsPerView { get; set; }
    }

    public class GridClientSettings
    {
        public GridSelectingSettings Selecting { get; } = new GridSelectingSettings();
        public GridVirtualizationSettings Virtualization { get; } = new GridVirtualizationSettings();
        public bool AllowRowsDragDrop { get; set; }
        public GridClientDataBindingSettings DataBinding { get; } = new GridClientDataBindingSettings();
    }

    /// <summary>Binding through the page's static methods (page methods): the rows of one page and their number.</summary>
    public class GridClientDataBindingSettings
    {
        public string SelectMethod { get; set; } = "";
        public string SelectCountMethod { get; set; } = "";
        public string StartRowIndexParameterName { get; set; } = "startRowIndex";
        public string MaximumRowsParameterName { get; set; } = "maximumRows";
    }

    public class GridSortingSettings
    {
        public bool EnableSkinSortStyles { get; set; } = true;
        public System.Drawing.Color SortedBackColor { get; set; }
    }

    /// <summary>The grid's column menu; it is not shown here, its items only carry the events.</summary>
    public class GridHeaderContextMenu : RadContextMenu { }
}
