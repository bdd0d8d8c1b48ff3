// Stands in for Telerik UI for ASP.NET AJAX (Telerik.Web.UI): RadGrid and its table view (binding, paging, sorting, filtering, commands, export).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    /// <summary>The rows' table; a naming container between the rows and their table view.</summary>
    internal class GridTable : Table, INamingContainer { }

    /// <summary>Hidden structure column in front of the data columns; holds the row check box when rows are selectable.</summary>
    public class GridRowIndicatorColumn : GridColumn
    {
        public GridRowIndicatorColumn() { UniqueName = "RowIndicator"; }
        public override bool SupportsFiltering() { return false; }

        public override void InitializeCell(TableCell cell, int columnIndex, GridItem inItem)
        {
            var row = inItem as GridDataItem;
            if (row == null || !Display) return;
            var grid = Owner.OwnerGrid;
            if (grid.ClientSettings.Selecting.AllowRowSelect && !Owner.Columns.OfType<GridClientSelectColumn>().Any()) cell.Controls.Add(new RowSelectBox(row));
            if (grid.ClientSettings.AllowRowsDragDrop && Owner == grid.MasterTableView) cell.Controls.Add(new RowMoveLinks(row));
        }
    }

    /// <summary>Up and down links that stand in for dragging a row: they raise RowDrop on the row above or below.</summary>
    internal class RowMoveLinks : Control
    {
        readonly GridDataItem _item;
        public RowMoveLinks(GridDataItem item) { _item = item; }

        protected override void Render(HtmlTextWriter w)
        {
            var grid = _item.OwnerTableView.OwnerGrid;
            int i = _item.ItemIndex, count = _item.OwnerTableView.Items.Count;
            if (i > 0) Link(w, grid, "drop:" + i + ":" + (i - 1) + ":Above", "\u25B2");
            if (i < count - 1) Link(w, grid, "drop:" + i + ":" + (i + 1) + ":Below", "\u25BC");
        }

        static void Link(HtmlTextWriter w, RadGrid grid, string arg, string text)
        {
            w.AddAttribute(HtmlTextWriterAttribute.Href, "javascript:" + grid.Page.ClientScript.GetPostBackEventReference(grid, arg));
            w.RenderBeginTag(HtmlTextWriterTag.A);
            w.Write(text);
            w.RenderEndTag();
        }
    }

    /// <summary>
    /// One level of a grid: its columns, rows and data keys. Binding filters (FilterExpression, in
    /// DataView row-filter syntax), sorts and pages the data; on postback the rows are rebuilt
    /// from view state so that their controls and commands work without the data.
    /// </summary>
    public abstract class GridTableViewBase : WebControl, INamingContainer
    {
        protected GridTableViewBase() : base(HtmlTextWriterTag.Div) { }
        public RadGrid OwnerGrid { get; internal set; }
    }

    [ParseChildren(true)]
    [PersistChildren(false)]
    public class GridTableView : GridTableViewBase
    {
        readonly GridTable _table = new GridTable();
        readonly GridColumnCollection _columns;
        readonly List<GridColumn> _autoColumns = new List<GridColumn>();
        readonly GridExpandColumn _expandColumn = new GridExpandColumn();
        readonly GridRowIndicatorColumn _indicatorColumn = new GridRowIndicatorColumn();
        readonly List<GridItem> _rows = new List<GridItem>();
        readonly List<Hashtable> _keys = new List<Hashtable>();
        readonly GridSortExpressionCollection _sort = new GridSortExpressionCollection();
        bool? _allowPaging, _allowSorting, _allowFiltering, _autoGenerate;

        public GridTableView() : this(null) { }

        public GridTableView(RadGrid owner)
        {
            OwnerGrid = owner;
            _columns = new GridColumnCollection(this);
            _expandColumn.Owner = this;
            _indicatorColumn.Owner = this;
            Controls.Add(_table);
        }

        internal bool Tracking { get { return IsTrackingViewState; } }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public GridColumnCollection Columns { get { return _columns; } }
        /// <summary>
        /// Always false in this stub, unlike Telerik, where HasDetailTables is true when the view
        /// has detail tables; so the expand column here shows only when a NestedViewTemplate is
        /// set.
        /// </summary>
        public bool HasDetailTables { get { return false; } }
        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(GridNestedViewItem))]
        public ITemplate NestedViewTemplate { get; set; }
        public GridDataItem ParentItem { get; internal set; }
        public GridCommandItemSettings CommandItemSettings { get; } = new GridCommandItemSettings();
        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(GridCommandItem))]
        public ITemplate CommandItemTemplate { get; set; }
        public GridSortExpressionCollection SortExpressions { get { return _sort; } }

        public string[] DataKeyNames { get; set; } = new string[0];
        public string[] ClientDataKeyNames { get; set; }
        public string NoMasterRecordsText { get; set; } = "No records to display.";
        public GridCommandItemDisplay CommandItemDisplay { get; set; }
        public GridEditMode EditMode { get; set; }
        public GridChildLoadMode HierarchyLoadMode { get; set; }
        public bool ShowHeader { get; set; } = true;
        public bool AllowCustomPaging { get; set; }
        public int CellPadding { get { return _table.CellPadding; } set { _table.CellPadding = value; } }

        public bool AllowPaging { get { return _allowPaging ?? (OwnerGrid != null && OwnerGrid.AllowPaging); } set { _allowPaging = value; } }
        public bool AllowSorting { get { return _allowSorting ?? (OwnerGrid == null || OwnerGrid.AllowSorting); } set { _allowSorting = value; } }
        public bool AllowFilteringByColumn { get { return _allowFiltering ?? (OwnerGrid != null && OwnerGrid.AllowFilteringByColumn); } set { _allowFiltering = value; } }
        public bool AutoGenerateColumns { get { return _autoGenerate ?? (OwnerGrid == null || OwnerGrid.AutoGenerateColumns); } set { _autoGenerate = value; } }
        public int PageSize { get { return (int?)ViewState["PageSize"] ?? (OwnerGrid == null ? 10 : OwnerGrid.PageSize); } set { ViewState["PageSize"] = value; } }
        public int CurrentPageIndex { get { return (int?)ViewState["PageIndex"] ?? 0; } set { ViewState["PageIndex"] = value; } }
        public int VirtualItemCount { get { return (int?)ViewState["VirtualItemCount"] ?? 0; } set { ViewState["VirtualItemCount"] = value; } }
        public string FilterExpression { get { return (string)ViewState["FilterExpression"] ?? ""; } set { ViewState["FilterExpression"] = value; } }
        int TotalCount { get { return (int?)ViewState["TotalCount"] ?? 0; } set { ViewState["TotalCount"] = value; } }
        public int PageCount { get { return AllowPaging && PageSize > 0 ? Math.Max(1, (TotalCount + PageSize - 1) / PageSize) : 1; } }

        public GridColumn[] RenderColumns
        {
            get
            {
                var data = _columns.Concat(_autoColumns).OrderBy(c => c.OrderIndex < 0 ? int.MaxValue : c.OrderIndex).ToList();
                _indicatorColumn.Display = OwnerGrid != null && (OwnerGrid.ClientSettings.Selecting.AllowRowSelect && !data.OfType<GridClientSelectColumn>().Any()
                    || OwnerGrid.ClientSettings.AllowRowsDragDrop && ParentItem == null);
                return new GridColumn[] { _expandColumn, _indicatorColumn }.Concat(data).ToArray();
            }
        }

        public GridDataItemCollection Items { get { return new GridDataItemCollection(DataRows.ToList()); } }
        internal IEnumerable<GridDataItem> DataRows { get { return _rows.OfType<GridDataItem>(); } }
        public GridDataKeyArray DataKeyValues { get { return new GridDataKeyArray(_keys); } }

        public GridItem[] GetItems(params GridItemType[] types)
        {
            return _rows.Where(r => types.Contains(r.ItemType) || types.Contains(GridItemType.Item) && r.ItemType == GridItemType.EditItem).ToArray();
        }

        public GridColumn GetColumnSafe(string uniqueName) { return RenderColumns.FirstOrDefault(c => c.UniqueName == uniqueName); }

        public GridColumn GetColumn(string uniqueName)
        {
            var c = GetColumnSafe(uniqueName);
            if (c == null) throw new GridException("Cannot find a column with UniqueName '" + uniqueName + "'");
            return c;
        }

        public GridDataItem FindItemByKeyValue(string keyName, object keyValue)
        {
            return DataRows.FirstOrDefault(i => i.ItemIndex < _keys.Count && Equals(Convert.ToString(_keys[i.ItemIndex][keyName]), Convert.ToString(keyValue)));
        }

        public void Rebind() { if (OwnerGrid != null) OwnerGrid.Rebind(); }
        public override void DataBind() { if (OwnerGrid != null) OwnerGrid.DataBind(); }
        public void ClearEditItems() { foreach (var i in _rows) i.IsInEditMode = false; }
        public void ClearSelectedItems() { foreach (var i in _rows) i.Selected = false; }

        /// <summary>Reads the edit controls of a row in edit mode: a text box, check box or list per bound column.</summary>
        public void ExtractValuesFromItem(IDictionary newValues, GridEditableItem editedItem)
        {
            foreach (GridColumn col in RenderColumns)
            {
                string field = col.FilterField;
                TableCell cell;
                if (string.IsNullOrEmpty(field) || !editedItem.CellsByName.TryGetValue(col.UniqueName, out cell)) continue;
                if (col is GridBoundColumn && ((GridBoundColumn)col).ReadOnly) continue;
                Control input = cell.Controls.Cast<Control>().FirstOrDefault(c => c is ITextControl || c is ICheckBoxControl);
                if (input is ICheckBoxControl) newValues[field] = ((ICheckBoxControl)input).Checked;
                else if (input is ListControl) newValues[field] = ((ListControl)input).SelectedValue;
                else if (input is ITextControl) newValues[field] = ((ITextControl)input).Text;
            }
        }

        public void ExportToCSV() { OwnerGrid.Export("csv"); }
        public void ExportToExcel() { OwnerGrid.Export("xls"); }
        public void ExportToPdf() { OwnerGrid.Export("pdf"); }

        internal IEnumerable<GridItem> AllRows { get { return _rows; } }

        /// <summary>Shows or hides the cells of each column as the column's Display stands when the grid renders.</summary>
        internal void ApplyColumnDisplay()
        {
            foreach (GridColumn col in RenderColumns)
            {
                if (col == _expandColumn) continue;
                foreach (GridItem row in _rows)
                {
                    TableCell cell;
                    if (!row.CellsByName.TryGetValue(col.UniqueName, out cell)) continue;
                    if (col.Display) cell.Style.Remove("display");
                    else cell.Style["display"] = "none";
                }
            }
        }

        /// <summary>Filters, sorts and pages the data, then builds the rows.</summary>
        internal void Bind(IEnumerable data, bool allPages)
        {
            var source = data == null ? new List<object>() : data.Cast<object>().ToList();
            var state = _rows.OfType<GridDataItem>().ToDictionary(i => i.ItemIndex, i => new[] { i.Selected, i.Expanded, i.IsInEditMode });
            DataTable table = ToTable(source);
            foreach (DataColumn dc in table.Columns)
            {
                if (dc.ColumnName == "__i") continue;
                foreach (var c in _columns.Where(c => c.FilterField == dc.ColumnName && c.State["DataType"] == null)) c.DataType = dc.DataType;
            }
            if (OwnerGrid != null) OwnerGrid.OnColumnCreated(new GridColumnCreatedEventArgs(_expandColumn, this));
            _autoColumns.Clear();
            if (AutoGenerateColumns)
                foreach (DataColumn dc in table.Columns)
                    if (dc.ColumnName != "__i" && !_columns.Any(c => c.FilterField == dc.ColumnName))
                        AddAutoColumn(dc.ColumnName, dc.DataType);

            var view = new DataView(table);
            if (FilterExpression != "")
            {
                try { view.RowFilter = FilterExpression; }
                catch (Exception) { view.RowFilter = ""; }
            }
            string sort = _sort.GetSortString();
            if (sort != "")
            {
                try { view.Sort = sort; }
                catch (Exception) { view.Sort = ""; }
            }
            var rows = view.Cast<DataRowView>().Select(r => source[(int)r["__i"]]).ToList();
            TotalCount = AllowCustomPaging ? VirtualItemCount : rows.Count;
            if (CurrentPageIndex >= PageCount) CurrentPageIndex = PageCount - 1;
            if (CurrentPageIndex < 0) CurrentPageIndex = 0;
            int start = 0;
            if (AllowPaging && !allPages && !AllowCustomPaging)
            {
                start = CurrentPageIndex * PageSize;
                rows = rows.Skip(start).Take(PageSize).ToList();
            }
            CreateRows(rows, null, start, state);
        }

        void AddAutoColumn(string field, Type type)
        {
            var col = new GridBoundColumn { DataField = field, HeaderText = field, DataType = type };
            col.Owner = this;
            col.AutoGenerated = true;
            _autoColumns.Add(col);
            if (OwnerGrid != null) OwnerGrid.OnColumnCreated(new GridColumnCreatedEventArgs(col, this));
        }

        /// <summary>A table of the rows' fields (the column "__i" holds each row's position) for row filters and sorting.</summary>
        static DataTable ToTable(IList<object> source)
        {
            var table = new DataTable { Locale = CultureInfo.InvariantCulture };
            var first = source.FirstOrDefault(r => r != null);
            PropertyDescriptorCollection props = first == null ? new PropertyDescriptorCollection(null) : TypeDescriptor.GetProperties(first);
            var used = new List<PropertyDescriptor>();
            foreach (PropertyDescriptor p in props)
            {
                if (table.Columns.Contains(p.Name)) continue;
                Type t = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
                bool simple = t.IsPrimitive || t == typeof(string) || t == typeof(DateTime) || t == typeof(decimal) || t == typeof(Guid) || t == typeof(TimeSpan);
                table.Columns.Add(p.Name, simple && !t.IsEnum ? t : typeof(string));
                used.Add(p);
            }
            table.Columns.Add("__i", typeof(int));
            table.BeginLoadData();
            for (int i = 0; i < source.Count; i++)
            {
                var values = new object[used.Count + 1];
                for (int c = 0; c < used.Count; c++)
                {
                    object v = source[i] == null ? null : used[c].GetValue(source[i]);
                    if (v != null && table.Columns[c].DataType == typeof(string) && !(v is string)) v = Convert.ToString(v);
                    values[c] = v ?? DBNull.Value;
                }
                values[used.Count] = i;
                table.LoadDataRow(values, true);
            }
            table.EndLoadData();
            return table;
        }

        /// <summary>Builds header, filter, data, nested, no-records and pager rows, from data or from saved row state.</summary>
        void CreateRows(IList<object> data, object[] saved, int start, Dictionary<int, bool[]> flags)
        {
            _table.Rows.Clear();
            _rows.Clear();
            bool binding = data != null;
            if (binding) _keys.Clear();
            GridColumn[] cols = RenderColumns;
            RadGrid grid = OwnerGrid;

            if (CommandItemDisplay == GridCommandItemDisplay.Top || CommandItemDisplay == GridCommandItemDisplay.TopAndBottom)
                AddCommandItem(cols.Length, "ct");
            if (ShowHeader)
            {
                var header = new GridHeaderItem(this) { ID = "h" };
                FillCells(header, cols, () => new TableHeaderCell());
                AddRow(header);
            }
            if (AllowFilteringByColumn)
            {
                var filter = new GridFilteringItem(this) { ID = "f" };
                foreach (var c in cols)
                {
                    var cell = new TableCell();
                    filter.Cells.Add(cell);
                    filter.CellsByName[c.UniqueName] = cell;
                    Style(cell, c);
                }
                AddRow(filter);
                foreach (var c in cols)
                {
                    if (!c.SupportsFiltering() || !c.AllowFiltering) continue;
                    c.SetupFilter(filter.CellsByName[c.UniqueName]);
                    c.PutFilterValue(filter.CellsByName[c.UniqueName]);
                }
            }

            int count = binding ? data.Count : saved.Length;
            for (int i = 0; i < count; i++)
            {
                var item = new GridDataItem(this, i, start + i) { ID = "r" + i };
                object[] s = binding ? null : (object[])saved[i];
                bool[] f;
                if (binding && flags.TryGetValue(i, out f)) { item.Selected = f[0]; item.Expanded = f[1]; item.IsInEditMode = f[2]; }
                if (!binding) { item.Selected = (bool)s[1]; item.Expanded = (bool)s[2]; item.IsInEditMode = (bool)s[3]; }
                if (item.IsInEditMode) item.ItemType = GridItemType.EditItem;
                if (binding) item.DataItem = data[i];
                FillCells(item, cols, () => new TableCell());
                if (!binding)
                {
                    var texts = (string[])s[0];
                    for (int c = 0; c < cols.Length && c < texts.Length; c++)
                        if (texts[c] != null) item.Cells[c].Text = texts[c];
                    item.Display = (bool)s[4];
                    foreach (Pair p in (Pair[])s[5]) item.SavedOldValues[p.First] = p.Second;
                }
                AddRow(item);
                if (binding)
                {
                    var keys = new Hashtable();
                    foreach (string k in DataKeyNames ?? new string[0]) keys[k] = DataHelper.Raw(data[i], k);
                    _keys.Add(keys);
                    for (int c = 0; c < cols.Length; c++) cols[c].BindCell(item.Cells[c], item);
                    item.DataBind();
                    if (item.IsInEditMode) ExtractValuesFromItem(item.SavedOldValues, item);
                    if (grid != null) grid.OnItemDataBound(new GridItemEventArgs(item, new GridItemEventInfo("ItemDataBound")));
                }
                if (NestedViewTemplate != null)
                {
                    var nested = new GridNestedViewItem(this, item) { ID = "n" + i };
                    var cell = new TableCell { ColumnSpan = cols.Length };
                    nested.Cells.Add(cell);
                    nested.NestedViewCell = cell;
                    NestedViewTemplate.InstantiateIn(cell);
                    nested.Visible = item.Expanded;
                    item.ChildItem = nested;
                    AddRow(nested);
                    if (binding)
                    {
                        nested.DataItem = data[i];
                        nested.DataBind();
                        if (grid != null) grid.OnItemDataBound(new GridItemEventArgs(nested, new GridItemEventInfo("ItemDataBound")));
                    }
                }
            }
            if (count == 0)
            {
                var none = new GridNoRecordsItem(this) { ID = "e" };
                none.Cells.Add(new TableCell { ColumnSpan = cols.Length, Text = HttpUtility.HtmlEncode(NoMasterRecordsText ?? "") });
                AddRow(none);
            }
            if (CommandItemDisplay == GridCommandItemDisplay.Bottom || CommandItemDisplay == GridCommandItemDisplay.TopAndBottom)
                AddCommandItem(cols.Length, "cb");
            if (AllowPaging && PageCount > 1) AddPager(cols.Length);
        }

        void FillCells(GridItem item, GridColumn[] cols, Func<TableCell> newCell)
        {
            for (int c = 0; c < cols.Length; c++)
            {
                TableCell cell = newCell();
                item.Cells.Add(cell);
                item.CellsByName[cols[c].UniqueName] = cell;
                Style(cell, cols[c]);
                if (item is GridHeaderItem) cell.ApplyStyle(cols[c].HeaderStyle);
                else cell.ApplyStyle(cols[c].ItemStyle);
                cols[c].InitializeCell(cell, c, item);
            }
        }

        void Style(TableCell cell, GridColumn col)
        {
            if (!col.Visible) cell.Visible = false;
            if (!col.Display || col == _expandColumn && NestedViewTemplate == null && !HasDetailTables) cell.Style["display"] = "none";
        }

        void AddRow(GridItem item)
        {
            _table.Rows.Add(item);
            _rows.Add(item);
            if (OwnerGrid != null) OwnerGrid.OnItemCreated(new GridItemEventArgs(item, new GridItemEventInfo("ItemCreated")));
        }

        void AddCommandItem(int span, string id)
        {
            var item = new GridCommandItem(this) { ID = id };
            var cell = new TableCell { ColumnSpan = span };
            item.Cells.Add(cell);
            CommandItemTemplate?.InstantiateIn(cell);
            if (CommandItemTemplate == null && CommandItemSettings.ShowAddNewRecordButton)
                cell.Controls.Add(new LinkButton { Text = CommandItemSettings.AddNewRecordText, CommandName = RadGrid.InitInsertCommandName, CausesValidation = false });
            if (CommandItemTemplate == null && CommandItemSettings.ShowRefreshButton)
            {
                cell.Controls.Add(new LiteralControl(" "));
                cell.Controls.Add(new LinkButton { Text = "Refresh", CommandName = RadGrid.RebindGridCommandName, CausesValidation = false });
            }
            AddRow(item);
        }

        void AddPager(int span)
        {
            var pager = new GridPagerItem(this) { ID = "p" };
            var cell = new TableCell { ColumnSpan = span };
            pager.Cells.Add(cell);
            Action<string, string> link = (text, arg) =>
            {
                cell.Controls.Add(new LinkButton { Text = text, CommandName = RadGrid.PageCommandName, CommandArgument = arg, CausesValidation = false });
                cell.Controls.Add(new LiteralControl(" "));
            };
            link("&laquo;", "First");
            link("&lsaquo;", "Prev");
            int from = Math.Max(0, CurrentPageIndex - 5), to = Math.Min(PageCount - 1, from + 9);
            for (int p = from; p <= to; p++)
            {
                if (p == CurrentPageIndex) cell.Controls.Add(new LiteralControl("<strong>" + (p + 1) + "</strong> "));
                else link((p + 1).ToString(), (p + 1).ToString());
            }
            link("&rsaquo;", "Next");
            link("&raquo;", "Last");
            cell.Controls.Add(new LiteralControl(string.Format("Page {0} of {1}, {2} items", CurrentPageIndex + 1, PageCount, TotalCount)));
            AddRow(pager);
        }

        /// <summary>Builds the filter expression from the columns' current filters.</summary>
        internal void RebuildFilterExpression()
        {
            var parts = new List<string>();
            foreach (var c in RenderColumns)
            {
                string field = c.FilterField;
                if (string.IsNullOrEmpty(field) || c.CurrentFilterFunction == GridKnownFunction.NoFilter) continue;
                string part = FilterText(field, c.DataType, c.CurrentFilterFunction, c.CurrentFilterValue);
                if (part != null) parts.Add("(" + part + ")");
            }
            // The filter expression here is always in DataView row-filter syntax, whatever
            // EnableLinqExpressions is set to; Telerik builds LINQ-style expressions when that
            // setting is on.
            FilterExpression = string.Join(" AND ", parts);
        }

        internal static string FilterText(string field, Type type, GridKnownFunction fn, string value)
        {
            string f = "[" + field + "]";
            bool text = type == null || type == typeof(string);
            string likeField = text ? f : "Convert(" + f + ", 'System.String')";
            string lit = Literal(value, type);
            string like = (value ?? "").Replace("[", "[[]").Replace("]", "[]]").Replace("[[[]", "[[]").Replace("*", "[*]").Replace("%", "[%]").Replace("'", "''");
            switch (fn)
            {
                case GridKnownFunction.Contains: return likeField + " LIKE '%" + like + "%'";
                case GridKnownFunction.DoesNotContain: return "NOT (" + likeField + " LIKE '%" + like + "%')";
                case GridKnownFunction.StartsWith: return likeField + " LIKE '" + like + "%'";
                case GridKnownFunction.EndsWith: return likeField + " LIKE '%" + like + "'";
                case GridKnownFunction.EqualTo: return f + " = " + lit;
                case GridKnownFunction.NotEqualTo: return f + " <> " + lit;
                case GridKnownFunction.GreaterThan: return f + " > " + lit;
                case GridKnownFunction.LessThan: return f + " < " + lit;
                case GridKnownFunction.GreaterThanOrEqualTo: return f + " >= " + lit;
                case GridKnownFunction.LessThanOrEqualTo: return f + " <= " + lit;
                case GridKnownFunction.Between:
                case GridKnownFunction.NotBetween:
                    string[] ends = (value ?? "").Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
                    if (ends.Length < 2) return null;
                    string between = "(" + f + " >= " + Literal(ends[0], type) + ") AND (" + f + " <= " + Literal(ends[1], type) + ")";
                    return fn == GridKnownFunction.Between ? between : "NOT (" + between + ")";
                case GridKnownFunction.IsEmpty: return f + " = ''";
                case GridKnownFunction.NotIsEmpty: return f + " <> ''";
                case GridKnownFunction.IsNull: return f + " IS NULL";
                case GridKnownFunction.NotIsNull: return "NOT (" + f + " IS NULL)";
                default: return null;
            }
        }

        static string Literal(string value, Type type)
        {
            value = value ?? "";
            double d;
            if (type != null && type != typeof(string) && type != typeof(DateTime) && type != typeof(Guid) &&
                double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out d)) return d.ToString(CultureInfo.InvariantCulture);
            if (type == typeof(DateTime)) return "#" + value.Replace("#", "") + "#";
            return "'" + value.Replace("'", "''") + "'";
        }

        protected override object SaveViewState()
        {
            var cols = new ArrayList();
            foreach (var c in _columns)
            {
                var bag = new ArrayList();
                foreach (string k in c.State.Keys)
                {
                    object v = c.State[k];
                    bag.Add(new Pair(k, v is Type ? (object)("type:" + ((Type)v).AssemblyQualifiedName) : v));
                }
                cols.Add(new Triplet(c.Dynamic ? c.GetType().AssemblyQualifiedName : null, c.UniqueName, bag));
            }
            var autos = _autoColumns.Select(c => new Pair(c.FilterField, c.DataType.FullName)).ToArray();
            GridColumn[] render = RenderColumns;
            var rows = _rows.OfType<GridDataItem>().Select(i => (object)new object[]
            {
                i.Cells.Cast<TableCell>().Select(cell => cell.HasControls() ? null : cell.Text).ToArray(),
                i.Selected, i.Expanded, i.IsInEditMode, i.Display,
                i.SavedOldValues.Keys.Cast<object>().Select(k => new Pair(k, i.SavedOldValues[k])).ToArray()
            }).ToArray();
            var keys = _keys.Select(h => (object)h.Keys.Cast<object>().Select(k => new Pair(k, h[k])).ToArray()).ToArray();
            return new object[] { base.SaveViewState(), cols, autos, rows, keys, _sort.GetSortString() };
        }

        protected override void LoadViewState(object savedState)
        {
            var s = (object[])savedState;
            base.LoadViewState(s[0]);
            foreach (Triplet t in (ArrayList)s[1])
            {
                GridColumn col = _columns.FindByUniqueNameSafe((string)t.Second);
                if (col == null && t.First != null)
                {
                    Type type = Type.GetType((string)t.First);
                    var e = new GridColumnCreatingEventArgs(type == null ? "" : type.Name, this);
                    if (OwnerGrid != null) OwnerGrid.OnColumnCreating(e);
                    col = e.Column ?? (type == null ? null : (GridColumn)Activator.CreateInstance(type));
                    if (col == null) continue;
                    _columns.Add(col);
                    col.Dynamic = true;
                }
                if (col == null) continue;
                foreach (Pair p in (ArrayList)t.Third)
                {
                    string text = p.Second as string;
                    col.State[(string)p.First] = text != null && text.StartsWith("type:") ? Type.GetType(text.Substring(5)) : p.Second;
                }
            }
            if (OwnerGrid != null) OwnerGrid.OnColumnCreated(new GridColumnCreatedEventArgs(_expandColumn, this));
            _autoColumns.Clear();
            foreach (Pair p in (Pair[])s[2]) AddAutoColumn((string)p.First, Type.GetType((string)p.Second) ?? typeof(string));
            _keys.Clear();
            foreach (Pair[] k in (object[])s[4])
            {
                var h = new Hashtable();
                foreach (Pair p in k) h[p.First] = p.Second;
                _keys.Add(h);
            }
            _sort.Clear();
            foreach (string part in ((string)s[5]).Split(new[] { ", " }, StringSplitOptions.RemoveEmptyEntries)) _sort.AddSortExpression(part);
            CreateRows(null, (object[])s[3], CurrentPageIndex * (AllowPaging ? PageSize : 0), null);
            Restored = true;
        }

        internal bool Restored;
    }

    /// <summary>
    /// Data grid. NeedDataSource is raised on first load and whenever a command (sort, page,
    /// filter, edit, rebind) needs fresh data; ItemCreated, ItemDataBound and ItemCommand are
    /// raised as the rows are built and their buttons clicked.
    /// </summary>
    [ParseChildren(true)]
    [PersistChildren(false)]
    public class RadGrid : WebControl, INamingContainer, IPostBackDataHandler, IPostBackEventHandler
    {
        public const string SortCommandName = "Sort";
        public const string PageCommandName = "Page";
        public const string FilterCommandName = "Filter";
        public const string EditCommandName = "Edit";
        public const string UpdateCommandName = "Update";
        public const string CancelCommandName = "Cancel";
        public const string DeleteCommandName = "Delete";
        public const string InitInsertCommandName = "InitInsert";
        public const string PerformInsertCommandName = "PerformInsert";
        public const string SelectCommandName = "Select";
        public const string DeselectCommandName = "Deselect";
        public const string ExpandCollapseCommandName = "ExpandCollapse";
        public const string RebindGridCommandName = "RebindGrid";
        public const string ExportToExcelCommandName = "ExportToExcel";
        public const string ExportToCsvCommandName = "ExportToCsv";
        public const string ExportToPdfCommandName = "ExportToPdf";

        readonly GridTableView _master;
        bool _bound, _asking;

        public RadGrid() : base(HtmlTextWriterTag.Div)
        {
            _master = new GridTableView(this) { ID = "ctl00" };
            Controls.Add(_master);
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public GridTableView MasterTableView { get { return _master; } }
        public GridColumnCollection Columns { get { return _master.Columns; } }
        public GridDataItemCollection Items { get { return _master.Items; } }
        public GridItemCollection SelectedItems { get { return new GridItemCollection(_master.DataRows.Where(i => i.Selected).ToList()); } }
        public GridIndexCollection SelectedIndexes { get { return new GridIndexCollection(this); } }

        /// <summary>Data key values of the first selected row.</summary>
        public IDictionary SelectedValues
        {
            get
            {
                var item = _master.DataRows.FirstOrDefault(i => i.Selected);
                var keys = _master.DataKeyValues;
                return item == null || item.ItemIndex >= keys.Count ? new Hashtable() : new Hashtable(keys[item.ItemIndex]);
            }
        }

        public object DataSource { get; set; }
        public string DataSourceID { get; set; }
        public bool AllowPaging { get; set; }
        public int PageSize { get; set; } = 10;
        public bool AllowSorting { get; set; }
        public bool AllowFilteringByColumn { get; set; }
        public bool AllowMultiRowSelection { get; set; }
        public bool AutoGenerateColumns { get; set; } = true;
        public bool EnableLinqExpressions { get; set; }
        public GridClientSettings ClientSettings { get; } = new GridClientSettings();
        public GridExportSettings ExportSettings { get; } = new GridExportSettings();
        public GridSortingSettings SortingSettings { get; } = new GridSortingSettings();
        public GridHeaderContextMenu HeaderContextMenu { get; } = new GridHeaderContextMenu();
        public TableItemStyle HeaderStyle { get; } = new TableItemStyle();
        public TableItemStyle ItemStyle { get; } = new TableItemStyle();

        public event GridNeedDataSourceEventHandler NeedDataSource;
        public event GridCommandEventHandler ItemCommand;
        public event GridCommandEventHandler UpdateCommand;
        public event GridCommandEventHandler DeleteCommand;
        public event GridCommandEventHandler InsertCommand;
        public event GridCommandEventHandler EditCommand;
        public event GridCommandEventHandler CancelCommand;
        public event GridSortCommandEventHandler SortCommand;
        public event GridPageChangedEventHandler PageIndexChanged;
        public event GridItemEventHandler ItemCreated;
        public event GridItemEventHandler ItemDataBound;
        public event GridColumnCreatedEventHandler ColumnCreated;
        public event GridColumnCreatingEventHandler ColumnCreating;
        public event GridDragDropEventHandler RowDrop;
        public event EventHandler SelectedIndexChanged;
        public event EventHandler DataBound;

        internal void OnItemCreated(GridItemEventArgs e) { if (ItemCreated != null) ItemCreated(this, e); }
        internal void OnItemDataBound(GridItemEventArgs e) { if (ItemDataBound != null) ItemDataBound(this, e); }
        internal void OnColumnCreated(GridColumnCreatedEventArgs e) { if (ColumnCreated != null) ColumnCreated(this, e); }
        internal void OnColumnCreating(GridColumnCreatingEventArgs e) { if (ColumnCreating != null) ColumnCreating(this, e); }

        /// <summary>Asks for fresh data through NeedDataSource and binds it.</summary>
        public void Rebind() { Rebind(_bound || (Page != null && Page.IsPostBack) ? GridRebindReason.ExplicitRebind : GridRebindReason.InitialLoad, false); }

        void Rebind(GridRebindReason reason, bool allPages)
        {
            if (_asking) return;
            _asking = true;
            try { if (NeedDataSource != null) NeedDataSource(this, new GridNeedDataSourceEventArgs(reason)); }
            finally { _asking = false; }
            if (NeedDataSource == null && DataSource == null && string.IsNullOrEmpty(DataSourceID) && ClientSettings.DataBinding.SelectMethod != "" && Page != null) BindPageMethods();
            if (NeedDataSource == null && DataSource == null && string.IsNullOrEmpty(DataSourceID)) return;
            Bind(allPages);
        }

        public override void DataBind() { OnDataBinding(EventArgs.Empty); Bind(false); }

        /// <summary>
        /// Client-side binding: the browser asks the page's static SelectMethod for the rows of the current page and
        /// SelectCountMethod for their number; here the grid calls them while it binds, one page at a time.
        /// </summary>
        void BindPageMethods()
        {
            var b = ClientSettings.DataBinding;
            const System.Reflection.BindingFlags Static = System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.FlattenHierarchy;
            var count = string.IsNullOrEmpty(b.SelectCountMethod) ? null : Page.GetType().GetMethod(b.SelectCountMethod, Static);
            var select = Page.GetType().GetMethod(b.SelectMethod, Static);
            if (select == null) return;
            _master.AllowCustomPaging = true;
            _master.VirtualItemCount = count == null ? 0 : Convert.ToInt32(count.Invoke(null, null));
            int start = _master.CurrentPageIndex * _master.PageSize;
            DataSource = select.Invoke(null, select.GetParameters().Select(p => (object)(p.Name == b.MaximumRowsParameterName ? _master.PageSize : p.Name == b.StartRowIndexParameterName ? start : 0)).ToArray());
        }

        void Bind(bool allPages)
        {
            _master.Bind(DataHelper.Resolve(this, DataSource, DataSourceID), allPages);
            _bound = true;
            if (DataBound != null) DataBound(this, EventArgs.Empty);
        }

        protected override void OnPreRender(EventArgs e)
        {
            if (!_bound && (Page == null || !Page.IsPostBack || !_master.Restored)) Rebind(GridRebindReason.InitialLoad, false);
            base.OnPreRender(e);
            if (Page != null) Page.RegisterRequiresPostBack(this);
        }

        protected override bool OnBubbleEvent(object source, EventArgs args)
        {
            var e = args as GridCommandEventArgs;
            if (e == null) return false;
            HandleCommand(e);
            return true;
        }

        internal void HandleCommand(GridCommandEventArgs e)
        {
            if (e.CommandName == FilterCommandName && e.CommandArgument is string && ((string)e.CommandArgument).Contains("|"))
            {
                string[] parts = ((string)e.CommandArgument).Split('|');
                e = new GridCommandEventArgs(e.Item, e.CommandSource, new CommandEventArgs(FilterCommandName, new Pair(parts[0], parts[1])));
            }
            if (ItemCommand != null) ItemCommand(this, e);
            if (e.Canceled) return;
            var data = e.Item as GridDataItem;
            switch (e.CommandName)
            {
                case SortCommandName: Sort(e); break;
                case PageCommandName: Page_(e); break;
                case FilterCommandName: Filter(e); break;
                case EditCommandName:
                    if (EditCommand != null) EditCommand(this, e);
                    if (e.Canceled || data == null) return;
                    _master.ClearEditItems();
                    data.IsInEditMode = true;
                    Rebind(GridRebindReason.PostBackEvent, false);
                    break;
                case CancelCommandName:
                    if (CancelCommand != null) CancelCommand(this, e);
                    if (e.Canceled) return;
                    if (data != null) data.IsInEditMode = false;
                    Rebind(GridRebindReason.PostBackEvent, false);
                    break;
                case UpdateCommandName:
                    if (UpdateCommand != null) UpdateCommand(this, e);
                    if (e.Canceled) return;
                    if (data != null) data.IsInEditMode = false;
                    Rebind(GridRebindReason.PostBackEvent, false);
                    break;
                case DeleteCommandName:
                    if (DeleteCommand != null) DeleteCommand(this, e);
                    if (!e.Canceled) Rebind(GridRebindReason.PostBackEvent, false);
                    break;
                case PerformInsertCommandName:
                    if (InsertCommand != null) InsertCommand(this, e);
                    if (!e.Canceled) Rebind(GridRebindReason.PostBackEvent, false);
                    break;
                case ExpandCollapseCommandName:
                    if (data == null) return;
                    data.Expanded = !data.Expanded;
                    if (data.ChildItem != null) data.ChildItem.Visible = data.Expanded;
                    foreach (LinkButton b in data.Cells[0].Controls.OfType<LinkButton>()) b.Text = data.Expanded ? "-" : "+";
                    break;
                case SelectCommandName:
                    if (data == null) return;
                    if (!AllowMultiRowSelection) _master.ClearSelectedItems();
                    data.Selected = true;
                    if (SelectedIndexChanged != null) SelectedIndexChanged(this, EventArgs.Empty);
                    break;
                case DeselectCommandName:
                    if (data != null) data.Selected = false;
                    break;
                case RebindGridCommandName: Rebind(GridRebindReason.PostBackEvent, false); break;
                case ExportToExcelCommandName: Export("xls"); break;
                case ExportToCsvCommandName: Export("csv"); break;
                case ExportToPdfCommandName: Export("pdf"); break;
            }
        }

        void Sort(GridCommandEventArgs e)
        {
            string field = Convert.ToString(e.CommandArgument);
            var current = _master.SortExpressions.FirstOrDefault(s => s.FieldName == field);
            GridSortOrder old = current == null ? GridSortOrder.None : current.SortOrder;
            GridSortOrder next = old == GridSortOrder.None ? GridSortOrder.Ascending
                : old == GridSortOrder.Ascending ? GridSortOrder.Descending : GridSortOrder.None;
            var se = new GridSortCommandEventArgs(e.Item, e.CommandSource, e);
            if (SortCommand != null) SortCommand(this, se);
            if (se.Canceled) return;
            // Only one sort expression is kept here, so sorting a column drops the sort on any
            // other column; Telerik keeps several when AllowMultiColumnSorting is on, a setting
            // this stub lacks.
            _master.SortExpressions.Clear();
            if (next != GridSortOrder.None) _master.SortExpressions.Add(new GridSortExpression { FieldName = field, SortOrder = next });
            Rebind(GridRebindReason.PostBackEvent, false);
        }

        void Page_(GridCommandEventArgs e)
        {
            int index = _master.CurrentPageIndex;
            string arg = Convert.ToString(e.CommandArgument);
            switch (arg)
            {
                case "First": index = 0; break;
                case "Prev": index--; break;
                case "Next": index++; break;
                case "Last": index = _master.PageCount - 1; break;
                default: int n; if (int.TryParse(arg, out n)) index = n - 1; break;
            }
            index = Math.Max(0, Math.Min(index, _master.PageCount - 1));
            var pe = new GridPageChangedEventArgs(e.Item, e.CommandSource, e, index);
            if (PageIndexChanged != null) PageIndexChanged(this, pe);
            if (pe.Canceled) return;
            _master.CurrentPageIndex = index;
            Rebind(GridRebindReason.PostBackEvent, false);
        }

        void Filter(GridCommandEventArgs e)
        {
            var arg = e.CommandArgument as Pair;
            var item = _master.GetItems(GridItemType.FilteringItem).FirstOrDefault();
            if (arg == null || item == null) return;
            GridColumn col = _master.GetColumnSafe((string)arg.Second);
            if (col == null) return;
            string value = col.TakeFilterValue(item.CellsByName[col.UniqueName]);
            GridKnownFunction fn;
            if (!Enum.TryParse(Convert.ToString(arg.First), out fn)) fn = col.DefaultFunction;
            bool needsValue = fn != GridKnownFunction.IsNull && fn != GridKnownFunction.NotIsNull && fn != GridKnownFunction.IsEmpty && fn != GridKnownFunction.NotIsEmpty;
            col.CurrentFilterFunction = needsValue && string.IsNullOrEmpty(value) ? GridKnownFunction.NoFilter : fn;
            col.CurrentFilterValue = value ?? "";
            _master.RebuildFilterExpression();
            _master.CurrentPageIndex = 0;
            Rebind(GridRebindReason.PostBackEvent, false);
        }

        /// <summary>
        /// A row moved with its up/down link: the moved row becomes the selection and RowDrop is raised. The client's
        /// fireCommand(name, argument) posts "FireCommand:tableView;name;argument", raised as a command of the view's first row.
        /// </summary>
        void IPostBackEventHandler.RaisePostBackEvent(string argument)
        {
            if (argument.StartsWith("FireCommand:"))
            {
                string[] f = argument.Substring(12).Split(new[] { ';' }, 3);
                HandleCommand(new GridCommandEventArgs(_master.AllRows.FirstOrDefault(), this, new CommandEventArgs(f.Length > 1 ? f[1] : "", f.Length > 2 ? f[2] : "")));
                return;
            }
            string[] p = argument.Split(':');
            var rows = _master.DataRows.ToList();
            int from, to;
            if (p.Length != 4 || p[0] != "drop" || !int.TryParse(p[1], out from) || !int.TryParse(p[2], out to) ||
                from < 0 || to < 0 || from >= rows.Count || to >= rows.Count) return;
            if (!AllowMultiRowSelection || !rows[from].Selected) _master.ClearSelectedItems();
            rows[from].Selected = true;
            var position = p[3] == "Above" ? GridItemDropPosition.Above : GridItemDropPosition.Below;
            if (RowDrop != null) RowDrop(this, new GridDragDropEventArgs(new List<GridDataItem> { rows[from] }, rows[to], this, position, ""));
        }

        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection post)
        {
            if (post[UniqueID + "$selp"] == null) return false;
            var chosen = new HashSet<string>(post.GetValues(UniqueID + "$sel") ?? new string[0]);
            bool changed = false;
            foreach (var i in _master.DataRows)
            {
                bool on = chosen.Contains(i.ItemIndexHierarchical);
                if (on != i.Selected) { i.Selected = on; changed = true; }
                RowSelectBox.Sync(i);
            }
            return changed;
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent()
        {
            if (SelectedIndexChanged != null) SelectedIndexChanged(this, EventArgs.Empty);
        }

        protected override void RenderContents(HtmlTextWriter w)
        {
            var cols = _master.RenderColumns;
            if (cols.OfType<GridClientSelectColumn>().Any() || cols[1].Display && ClientSettings.Selecting.AllowRowSelect)
            {
                w.AddAttribute(HtmlTextWriterAttribute.Type, "hidden");
                w.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID + "$selp");
                w.AddAttribute(HtmlTextWriterAttribute.Value, "1");
                w.RenderBeginTag(HtmlTextWriterTag.Input);
                w.RenderEndTag();
            }
            foreach (GridItem row in _master.AllRows)
            {
                if (row is GridHeaderItem) row.ApplyStyle(HeaderStyle);
                else if (row.ItemType == GridItemType.Item) row.ApplyStyle(ItemStyle);
            }
            _master.ApplyColumnDisplay();
            base.RenderContents(w);
        }

        /// <summary>Writes the grid's rows (all pages when IgnorePaging) to the response as CSV, an Excel HTML table or PDF.</summary>
        internal void Export(string format)
        {
            if (ExportSettings.IgnorePaging) Rebind(GridRebindReason.PostBackEvent, true);
            var cols = _master.RenderColumns.Where(c => c.Visible && c.Display && c.Exportable &&
                !(c is GridExpandColumn || c is GridRowIndicatorColumn || c is GridClientSelectColumn || ExportSettings.ExportOnlyData && (c is GridButtonColumn || c is GridEditCommandColumn))).ToList();
            var rows = _master.DataRows.Where(i => i.Visible).Select(i => cols.Select(c => c.CellText(i[c.UniqueName])).ToList()).ToList();
            var headers = cols.Select(c => c.HeaderText).ToList();
            byte[] body;
            string type;
            if (format == "csv")
            {
                var sb = new StringBuilder();
                // The column delimiter is always a comma and rows always end with the platform's
                // line break, while Telerik takes both from the CSV export settings.
                string d = ",";
                Func<string, string> q = s => ExportSettings.Csv.EncloseDataWithQuotes ? "\"" + s.Replace("\"", "\"\"") + "\"" : s;
                sb.AppendLine(string.Join(d, headers.Select(q)));
                foreach (var r in rows) sb.AppendLine(string.Join(d, r.Select(q)));
                body = Encoding.UTF8.GetPreamble().Concat(Encoding.UTF8.GetBytes(sb.ToString())).ToArray();
                type = "text/csv";
            }
            else if (format == "pdf")
            {
                // The PDF here holds only plain text lines, with cells joined by " | ", rather
                // than the grid's table layout and styles that Telerik's PDF export renders.
                body = PdfWriter.Write(ExportSettings.Pdf.Title ?? ExportSettings.FileName,
                    new[] { string.Join(" | ", headers) }.Concat(rows.Select(r => string.Join(" | ", r))));
                type = "application/pdf";
            }
            else
            {
                var sb = new StringBuilder("<html><head><meta charset=\"utf-8\"></head><body><table border=\"1\"><tr>");
                foreach (var h in headers) sb.Append("<th>").Append(HttpUtility.HtmlEncode(h)).Append("</th>");
                sb.Append("</tr>");
                foreach (var r in rows)
                {
                    sb.Append("<tr>");
                    foreach (var c in r) sb.Append("<td>").Append(HttpUtility.HtmlEncode(c)).Append("</td>");
                    sb.Append("</tr>");
                }
                sb.Append("</table></body></html>");
                body = Encoding.UTF8.GetBytes(sb.ToString());
                type = "application/vnd.ms-excel";
            }
            HttpResponse response = HttpContext.Current.Response;
            response.Clear();
            response.ContentType = type;
            response.AddHeader("Content-Disposition", (ExportSettings.OpenInNewWindow ? "attachment" : "inline") + "; filename=\"" + ExportSettings.FileName + "." + format + "\"");
            response.BinaryWrite(body);
            response.End();
        }
    }

    /// <summary>A plain one-font PDF of text lines, one or more pages.</summary>
    internal static class PdfWriter
    {
        internal static byte[] Write(string title, IEnumerable<string> lines)
        {
            var all = new[] { title ?? "", "" }.Concat(lines).ToList();
            var pages = new List<List<string>>();
            for (int i = 0; i < all.Count; i += 60) pages.Add(all.Skip(i).Take(60).ToList());
            var objects = new List<string> { "<< /Type /Catalog /Pages 2 0 R >>", null, "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>" };
            var kids = new List<string>();
            foreach (var page in pages)
            {
                var text = new StringBuilder("BT /F1 8 Tf 30 810 Td 11 TL\n");
                foreach (var l in page)
                    text.Append("(").Append(l.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)").Replace("\r", " ").Replace("\n", " ")).Append(") '\n");
                text.Append("ET");
                objects.Add("<< /Length " + Encoding.GetEncoding(1252).GetByteCount(text.ToString()) + " >>\nstream\n" + text + "\nendstream");
                objects.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents " + (objects.Count) + " 0 R >>");
                kids.Add(objects.Count + " 0 R");
            }
            objects[1] = "<< /Type /Pages /Kids [" + string.Join(" ", kids) + "] /Count " + pages.Count + " >>";
            var enc = Encoding.GetEncoding(1252);
            var ms = new System.IO.MemoryStream();
            var offsets = new List<long>();
            Action<string> put = s => { var b = enc.GetBytes(s); ms.Write(b, 0, b.Length); };
            put("%PDF-1.4\n");
            for (int i = 0; i < objects.Count; i++)
            {
                offsets.Add(ms.Length);
                put((i + 1) + " 0 obj\n" + objects[i] + "\nendobj\n");
            }
            long xref = ms.Length;
            put("xref\n0 " + (objects.Count + 1) + "\n0000000000 65535 f \n");
            foreach (long o in offsets) put(o.ToString("D10") + " 00000 n \n");
            put("trailer\n<< /Size " + (objects.Count + 1) + " /Root 1 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
            return ms.ToArray();
        }
    }
}
