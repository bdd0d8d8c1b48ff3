// Stands in for Telerik UI for ASP.NET AJAX (Telerik.Web.UI): tree view, menus, tool bar, panel bar and their binding.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    /// <summary>
    /// The stub draws each control as nested HTML lists with javascript postback links, while the
    /// Telerik controls render their own markup and do much of their work in the browser. Here
    /// every item action is a full postback with the argument "action:path" or "action:path:extra".
    /// The path is the item's index and its ancestors' indexes joined by underscores, so "0_2" is
    /// the third child of the first root. Item state is written to view state through Items.Save
    /// and read back through Items.Load. Binding builds items from a hierarchical source, or from
    /// flat rows linked by id and parent id, where a row whose parent id is empty or unknown
    /// becomes a root.
    /// </summary>
    public enum TreeNodeExpandMode { ClientSide, ServerSide, ServerSideCallBack, WebService }
    public enum TreeNodeCheckState { Unchecked, Checked, Indeterminate }

    /// <summary>Binds items from a hierarchical source (site map) or from rows linked by id and parent id.</summary>
    internal static class NavBinder
    {
        internal static void Bind(Control owner, object source, string sourceId, string idField, string parentField,
            string textField, string valueField, IList roots, Func<ControlItem> factory, Action<ControlItem> bound)
        {
            roots.Clear();
            IHierarchicalEnumerable tree = source as IHierarchicalEnumerable;
            if (tree == null && source == null && !string.IsNullOrEmpty(sourceId))
            {
                var hds = DataHelper.Find(owner, sourceId) as IHierarchicalDataSource;
                if (hds != null) tree = hds.GetHierarchicalView("").Select();
            }
            if (tree != null) { Walk(tree, roots, factory, bound, textField, valueField); return; }
            IEnumerable rows = DataHelper.Resolve(owner, source, sourceId);
            if (rows == null) return;
            var byId = new Dictionary<string, ControlItem>();
            var pending = new List<KeyValuePair<string, ControlItem>>();
            foreach (object row in rows)
            {
                ControlItem item = factory();
                item.Text = DataHelper.Field(row, textField);
                item.Value = DataHelper.Field(row, string.IsNullOrEmpty(valueField) ? textField : valueField);
                item.DataItem = row;
                string id = string.IsNullOrEmpty(idField) ? null : DataHelper.Field(row, idField);
                if (id != null) byId[id] = item;
                pending.Add(new KeyValuePair<string, ControlItem>(string.IsNullOrEmpty(parentField) ? "" : DataHelper.Field(row, parentField), item));
            }
            foreach (var p in pending)
            {
                ControlItem parent;
                if (p.Key != "" && byId.TryGetValue(p.Key, out parent) && parent != p.Value) parent.SubItems.Add(p.Value);
                else roots.Add(p.Value);
            }
            foreach (var p in pending) bound(p.Value);
        }

        static void Walk(IHierarchicalEnumerable e, IList target, Func<ControlItem> factory, Action<ControlItem> bound, string textField, string valueField)
        {
            foreach (object o in e)
            {
                IHierarchyData hd = e.GetHierarchyData(o);
                var nav = o as INavigateUIData;
                ControlItem item = factory();
                item.Text = nav != null ? nav.Name : string.IsNullOrEmpty(textField) ? Convert.ToString(hd.Item) : DataHelper.Field(hd.Item, textField);
                item.Value = nav != null ? nav.Value : string.IsNullOrEmpty(valueField) ? item.Text : DataHelper.Field(hd.Item, valueField);
                if (nav != null)
                {
                    item.NavigateUrl = nav.NavigateUrl;
                    item.ToolTip = nav.Description;
                }
                item.DataItem = hd.Item;
                target.Add(item);
                bound(item);
                if (hd.HasChildren) Walk(hd.GetChildren(), item.SubItems, factory, bound, textField, valueField);
            }
        }

        internal static string Path(ControlItem item)
        {
            string p = item.Index.ToString();
            for (ControlItem parent = item.ParentItem; parent != null; parent = parent.ParentItem) p = parent.Index + "_" + p;
            return p;
        }

        internal static ControlItem ByPath(IList roots, string path)
        {
            ControlItem item = null;
            IList list = roots;
            foreach (string part in path.Split('_'))
            {
                int i;
                if (list == null || !int.TryParse(part, out i) || i < 0 || i >= list.Count) return null;
                item = (ControlItem)list[i];
                list = item.SubItems;
            }
            return item;
        }
    }

    /// <summary>Base of the item-holding navigation controls: keeps items in view state and posts item events back.</summary>
    [ParseChildren(true)]
    [PersistChildren(false)]
    public abstract class RadNavigationControl : WebControl, INamingContainer, IPostBackEventHandler
    {
        protected RadNavigationControl() : base(HtmlTextWriterTag.Div) { }

        internal abstract IList RootItems { get; }
        internal abstract ControlItem NewItem();
        internal abstract void OnItemEvent(string action, ControlItem item, string extra);

        public object DataSource { get; set; }
        public string DataSourceID { get; set; }
        public string DataTextField { get; set; }
        public string DataValueField { get; set; }
        public string DataFieldID { get; set; }
        public string DataFieldParentID { get; set; }
        public event EventHandler DataBound;

        public override void DataBind()
        {
            OnDataBinding(EventArgs.Empty);
            NavBinder.Bind(this, DataSource, DataSourceID, DataFieldID, DataFieldParentID, DataTextField, DataValueField,
                RootItems, NewItem, ItemBound);
            CreateChildControls();
            ChildControlsCreated = true;
            if (DataBound != null) DataBound(this, EventArgs.Empty);
        }

        internal virtual void ItemBound(ControlItem item) { }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            EnsureChildControls();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (Page != null && !Page.IsPostBack && !string.IsNullOrEmpty(DataSourceID) && RootItems.Count == 0) DataBind();
        }

        /// <summary>Items that carry templates become child controls so that their content posts back.</summary>
        protected override void CreateChildControls()
        {
            Controls.Clear();
            foreach (ControlItem item in Items.Flatten(RootItems.Cast<ControlItem>()))
            {
                ITemplate t = TemplateOf(item);
                if (t == null) continue;
                item.Controls.Clear();
                t.InstantiateIn(item);
                Controls.Add(item);
            }
        }

        internal virtual ITemplate TemplateOf(ControlItem item) { return null; }

        protected override object SaveViewState() { return new Pair(base.SaveViewState(), Items.Save(RootItems)); }

        protected override void LoadViewState(object state)
        {
            var p = (Pair)state;
            base.LoadViewState(p.First);
            int before = RootItems.Count;
            Items.Load(RootItems, p.Second, NewItem);
            if (RootItems.Count != before || Controls.Count == 0) CreateChildControls();
        }

        internal string ItemScript(string action, ControlItem item, string extra = null)
        {
            return Page == null ? "" : Page.ClientScript.GetPostBackEventReference(this, action + ":" + NavBinder.Path(item) + (extra == null ? "" : ":" + extra));
        }

        void IPostBackEventHandler.RaisePostBackEvent(string argument)
        {
            string[] parts = argument.Split(':');
            if (parts.Length < 2) return;
            ControlItem item = NavBinder.ByPath(RootItems, parts[1]);
            if (item != null) OnItemEvent(parts[0], item, parts.Length > 2 ? parts[2] : null);
        }

        internal void RenderList(HtmlTextWriter w, IList items, Action<HtmlTextWriter, ControlItem> renderItem)
        {
            if (items == null || items.Count == 0) return;
            w.RenderBeginTag(HtmlTextWriterTag.Ul);
            foreach (ControlItem item in items)
            {
                if (!item.Visible) continue;
                w.RenderBeginTag(HtmlTextWriterTag.Li);
                renderItem(w, item);
                w.RenderEndTag();
            }
            w.RenderEndTag();
        }
    }

    public class RadTreeNode : ControlItem
    {
        RadTreeNodeCollection _nodes;
        public RadTreeNode() { }
        public RadTreeNode(string text) { Text = text; }
        public RadTreeNode(string text, string value) { Text = text; Value = value; }
        public RadTreeNode(string text, string value, string navigateUrl) : this(text, value) { NavigateUrl = navigateUrl; }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public RadTreeNodeCollection Nodes { get { return _nodes ?? (_nodes = new RadTreeNodeCollection(OwnerControl, this)); } }
        internal override IList SubItems { get { return Nodes; } }
        internal override ControlItem NewSubItem() { return new RadTreeNode(); }

        public bool Selected { get { return (bool?)ViewState["Selected"] ?? false; } set { ViewState["Selected"] = value; } }
        public bool Expanded { get { return (bool?)ViewState["Expanded"] ?? false; } set { ViewState["Expanded"] = value; } }
        public bool Checked
        {
            get { return (bool?)ViewState["Checked"] ?? false; }
            set { ViewState["Checked"] = value; }
        }
        /// <summary>
        /// CheckState here is only ever Checked or Unchecked, never Indeterminate. Telerik reports
        /// Indeterminate for a parent whose children are partly checked when tri-state check boxes
        /// are on.
        /// </summary>
        public TreeNodeCheckState CheckState { get { return Checked ? TreeNodeCheckState.Checked : TreeNodeCheckState.Unchecked; } }
        public bool Checkable { get { return (bool?)ViewState["Checkable"] ?? true; } set { ViewState["Checkable"] = value; } }
        public bool AllowEdit { get { return (bool?)ViewState["AllowEdit"] ?? true; } set { ViewState["AllowEdit"] = value; } }
        public string Category { get { return (string)ViewState["Category"] ?? ""; } set { ViewState["Category"] = value; } }
        public TreeNodeExpandMode ExpandMode { get { return (TreeNodeExpandMode?)ViewState["ExpandMode"] ?? TreeNodeExpandMode.ClientSide; } set { ViewState["ExpandMode"] = value; } }
        public RadTreeNode ParentNode { get { return ParentItem as RadTreeNode; } }
        /// <summary>The node holding this one; null at the top level.</summary>
        public new RadTreeNode Parent { get { return ParentNode; } }
        public string FullPath { get { return GetFullPath("/"); } }

        public string GetFullPath(string separator)
        {
            return ParentNode == null ? Text : ParentNode.GetFullPath(separator) + separator + Text;
        }

        public void ExpandParentNodes()
        {
            for (var p = ParentNode; p != null; p = p.ParentNode) p.Expanded = true;
        }
    }

    public class RadTreeNodeCollection : ControlItemCollection<RadTreeNode>
    {
        public RadTreeNodeCollection(Control owner) : base(owner) { }
        internal RadTreeNodeCollection(Control owner, ControlItem parent) : base(owner, parent) { }
        public RadTreeNode FindNodeByText(string text) { return Telerik.Web.UI.Items.Flatten(this).FirstOrDefault(n => n.Text == text); }
        /// <summary>
        /// The ignoreCase argument is not read, so this overload always ignores case. In Telerik,
        /// passing false compares case-sensitively.
        /// </summary>
        public RadTreeNode FindNodeByText(string text, bool ignoreCase) { return Telerik.Web.UI.Items.Flatten(this).FirstOrDefault(n => string.Equals(n.Text, text, StringComparison.OrdinalIgnoreCase)); }
        public RadTreeNode FindNodeByValue(string value) { return Telerik.Web.UI.Items.Flatten(this).FirstOrDefault(n => n.Value == value); }
        /// <summary>
        /// The ignoreCase argument is not read here either, so values always match ignoring case,
        /// unlike Telerik when false is passed.
        /// </summary>
        public RadTreeNode FindNodeByValue(string value, bool ignoreCase) { return Telerik.Web.UI.Items.Flatten(this).FirstOrDefault(n => string.Equals(n.Value, value, StringComparison.OrdinalIgnoreCase)); }
    }

    public class RadTreeNodeEventArgs : EventArgs
    {
        public RadTreeNodeEventArgs(RadTreeNode node) { Node = node; }
        public RadTreeNode Node { get; private set; }
    }
    public delegate void RadTreeViewEventHandler(object sender, RadTreeNodeEventArgs e);

    public class RadTreeNodeEditEventArgs : EventArgs
    {
        public RadTreeNodeEditEventArgs(RadTreeNode node, string text) { Node = node; Text = text; }
        public RadTreeNode Node { get; private set; }
        public string Text { get; private set; }
    }
    public delegate void RadTreeViewEditEventHandler(object sender, RadTreeNodeEditEventArgs e);

    public class RadTreeViewContextMenuEventArgs : EventArgs
    {
        public RadTreeViewContextMenuEventArgs(RadTreeNode node, RadMenuItem menuItem) { Node = node; MenuItem = menuItem; }
        public RadTreeNode Node { get; private set; }
        public RadMenuItem MenuItem { get; private set; }
    }
    public delegate void RadTreeViewContextMenuEventHandler(object sender, RadTreeViewContextMenuEventArgs e);

    /// <summary>
    /// Tree of nested lists. Expanding a node with server-side expand mode posts back and raises
    /// NodeExpand; clicking a node selects it and raises NodeClick; check boxes post their state;
    /// the items of the tree's context menus are shown as links beside the selected node.
    /// </summary>
    public class RadTreeView : RadNavigationControl, IPostBackDataHandler
    {
        readonly RadTreeNodeCollection _nodes;
        readonly List<RadTreeViewContextMenu> _menus = new List<RadTreeViewContextMenu>();
        bool _checkChanged;

        public RadTreeView() { _nodes = new RadTreeNodeCollection(this); }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public RadTreeNodeCollection Nodes { get { return _nodes; } }
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public List<RadTreeViewContextMenu> ContextMenus { get { return _menus; } }
        internal override IList RootItems { get { return _nodes; } }
        internal override ControlItem NewItem() { return new RadTreeNode(); }

        public bool CheckBoxes { get; set; }
        /// <summary>
        /// LoadingMessage is stored but never read in this stub. Telerik shows it while a node's
        /// children load on demand.
        /// </summary>
        public string LoadingMessage { get; set; }
        /// <summary>The selected node shows a box for its new text and a link that raises NodeEdit.</summary>
        public bool AllowNodeEditing { get; set; }

        public event RadTreeViewEventHandler NodeClick;
        public event RadTreeViewEventHandler NodeExpand;
        public event RadTreeViewEventHandler NodeCollapse;
        public event RadTreeViewEventHandler NodeDataBound;
        public event RadTreeViewEventHandler NodeCheck;
        public event RadTreeViewEditEventHandler NodeEdit;
        public event RadTreeViewContextMenuEventHandler ContextMenuItemClick;

        public IList<RadTreeNode> GetAllNodes() { return Items.Flatten(_nodes).ToList(); }
        public IList<RadTreeNode> CheckedNodes { get { return GetAllNodes().Where(n => n.Checked).ToList(); } }
        public RadTreeNode SelectedNode { get { return GetAllNodes().FirstOrDefault(n => n.Selected); } }
        public string SelectedValue { get { var n = SelectedNode; return n == null ? "" : n.Value; } }
        public RadTreeNode FindNodeByValue(string value) { return _nodes.FindNodeByValue(value); }
        public void ExpandAllNodes() { foreach (var n in GetAllNodes()) n.Expanded = true; }
        public void UncheckAllNodes() { foreach (var n in GetAllNodes()) n.Checked = false; }
        public void UnselectAllNodes() { foreach (var n in GetAllNodes()) n.Selected = false; }

        internal override void ItemBound(ControlItem item)
        {
            if (NodeDataBound != null) NodeDataBound(this, new RadTreeNodeEventArgs((RadTreeNode)item));
        }

        internal override void OnItemEvent(string action, ControlItem item, string extra)
        {
            var node = (RadTreeNode)item;
            switch (action)
            {
                case "expand":
                    node.Expanded = true;
                    // A callback node is populated on its first expand, placeholder children or not; then it expands on the client.
                    bool callback = node.ExpandMode == TreeNodeExpandMode.ServerSideCallBack;
                    if (callback) node.ExpandMode = TreeNodeExpandMode.ClientSide;
                    if ((callback || (node.ExpandMode != TreeNodeExpandMode.ClientSide && node.Nodes.Count == 0)) && NodeExpand != null)
                        NodeExpand(this, new RadTreeNodeEventArgs(node));
                    break;
                case "collapse":
                    node.Expanded = false;
                    if (NodeCollapse != null) NodeCollapse(this, new RadTreeNodeEventArgs(node));
                    break;
                case "click":
                    UnselectAllNodes();
                    node.Selected = true;
                    if (NodeClick != null) NodeClick(this, new RadTreeNodeEventArgs(node));
                    break;
                case "edit":
                    if (NodeEdit != null) NodeEdit(this, new RadTreeNodeEditEventArgs(node, Page.Request.Form[UniqueID + "$edit"] ?? node.Text));
                    break;
                case "menu":
                    string[] ix = extra.Split('.');
                    var menuItem = _menus[int.Parse(ix[0])].GetAllItems()[int.Parse(ix[1])];
                    if (ContextMenuItemClick != null) ContextMenuItemClick(this, new RadTreeViewContextMenuEventArgs(node, menuItem));
                    break;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (CheckBoxes && Page != null) Page.RegisterRequiresPostBack(this);
            if (Page != null) Page.ClientScript.RegisterStartupScript(typeof(RadTreeView), ClientID, ClientObject(), true);
        }

        /// <summary>
        /// The tree's client object, found with $find(ClientID): get_selectedNode and findNodeByValue give nodes with
        /// get_text, get_value, get_attributes (getAttribute reads a node attribute) and startEdit (which focuses the selected node's edit box).
        /// </summary>
        string ClientObject()
        {
            var nodes = GetAllNodes().Select(n => "{t:" + Js(n.Text) + ",v:" + Js(n.Value) + ",s:" + (n.Selected ? "true" : "false") + ",a:{" + string.Join(",", n.Attributes.Keys.Cast<string>().Select(k => Js(k) + ":" + Js(n.Attributes[k]))) + "}}");
            return "(function(){var id=" + Js(ClientID) + ",all=[" + string.Join(",", nodes) + "];" +
                "function node(n){return n?{get_text:function(){return n.t;},get_value:function(){return n.v;},get_attributes:function(){return {getAttribute:function(k){return n.a[k];}};},startEdit:function(){var b=document.getElementById(id+'_edit');if(b){b.focus();b.select();}}}:null;}" +
                "var tree={get_id:function(){return id;},get_element:function(){return document.getElementById(id);}," +
                "get_selectedNode:function(){for(var i=0;i<all.length;i++)if(all[i].s)return node(all[i]);return null;}," +
                "findNodeByValue:function(v){for(var i=0;i<all.length;i++)if(all[i].v==v)return node(all[i]);return null;}};" +
                "if(window.Sys&&Sys.Application){try{Sys.Application.addComponent(tree);}catch(e){Sys.Application._components[id]=tree;}}})();";
        }

        static string Js(string s) { return "'" + System.Web.HttpUtility.JavaScriptStringEncode(s ?? "") + "'"; }

        bool IPostBackDataHandler.LoadPostData(string key, NameValueCollection post)
        {
            if (post[UniqueID + "$chk"] == null) return false;
            var on = new HashSet<string>(post.GetValues(UniqueID + "$c") ?? new string[0]);
            foreach (var n in GetAllNodes())
            {
                if (!n.Checkable || !IsShown(n)) continue;
                bool c = on.Contains(NavBinder.Path(n));
                if (c != n.Checked) { n.Checked = c; _checkChanged = true; }
            }
            return _checkChanged;
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent()
        {
            // NodeCheck is raised once for every node in the tree, checked or not and changed or
            // not. Telerik raises it for the node whose check box was changed.
            if (NodeCheck != null) foreach (var n in GetAllNodes()) NodeCheck(this, new RadTreeNodeEventArgs(n));
        }

        static bool IsShown(RadTreeNode n)
        {
            for (var p = n.ParentNode; p != null; p = p.ParentNode) if (!p.Expanded) return false;
            return true;
        }

        protected override void RenderContents(HtmlTextWriter w)
        {
            if (CheckBoxes)
            {
                w.AddAttribute(HtmlTextWriterAttribute.Type, "hidden");
                w.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID + "$chk");
                w.AddAttribute(HtmlTextWriterAttribute.Value, "1");
                w.RenderBeginTag(HtmlTextWriterTag.Input);
                w.RenderEndTag();
            }
            RenderList(w, _nodes, RenderNode);
        }

        void RenderNode(HtmlTextWriter w, ControlItem item)
        {
            var node = (RadTreeNode)item;
            bool expandable = node.Nodes.Count > 0 || node.ExpandMode != TreeNodeExpandMode.ClientSide;
            if (expandable)
            {
                // Every expand or collapse here is a full postback, even for a node in ClientSide
                // mode, which Telerik expands in the browser without posting back. A
                // ServerSideCallBack node also posts the whole page here rather than making a
                // callback.
                w.AddAttribute(HtmlTextWriterAttribute.Href, "javascript:" + ItemScript(node.Expanded ? "collapse" : "expand", node));
                w.RenderBeginTag(HtmlTextWriterTag.A);
                w.Write(node.Expanded ? "[-]" : "[+]");
                w.RenderEndTag();
                w.Write(" ");
            }
            if (CheckBoxes && node.Checkable)
            {
                w.AddAttribute(HtmlTextWriterAttribute.Type, "checkbox");
                w.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID + "$c");
                w.AddAttribute(HtmlTextWriterAttribute.Value, NavBinder.Path(node));
                if (node.Checked) w.AddAttribute(HtmlTextWriterAttribute.Checked, "checked");
                w.RenderBeginTag(HtmlTextWriterTag.Input);
                w.RenderEndTag();
            }
            if (node.Selected) w.AddStyleAttribute(HtmlTextWriterStyle.FontWeight, "bold");
            if (!node.ForeColor.IsEmpty) w.AddStyleAttribute(HtmlTextWriterStyle.Color, System.Drawing.ColorTranslator.ToHtml(node.ForeColor));
            node.RenderLink(w, Enabled ? ItemScript("click", node) : null);
            if (node.Selected && Enabled && AllowNodeEditing && node.AllowEdit)
            {
                w.Write(" ");
                w.AddAttribute(HtmlTextWriterAttribute.Type, "text");
                w.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID + "$edit");
                w.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_edit");
                w.AddAttribute(HtmlTextWriterAttribute.Value, node.Text);
                w.RenderBeginTag(HtmlTextWriterTag.Input);
                w.RenderEndTag();
                w.Write(" ");
                w.AddAttribute(HtmlTextWriterAttribute.Href, "javascript:" + ItemScript("edit", node));
                w.RenderBeginTag(HtmlTextWriterTag.A);
                w.Write("Rename");
                w.RenderEndTag();
            }
            if (node.Selected && Enabled)
            {
                for (int m = 0; m < _menus.Count; m++)
                {
                    var all = _menus[m].GetAllItems();
                    for (int i = 0; i < all.Count; i++)
                    {
                        if (!all[i].Visible || all[i].IsSeparator || all[i].Items.Count > 0) continue;
                        w.Write(" | ");
                        all[i].RenderLink(w, all[i].Enabled ? ItemScript("menu", node, m + "." + i) : null);
                    }
                }
            }
            if (node.Expanded) RenderList(w, node.Nodes, RenderNode);
        }
    }

    public class RadMenuItem : ControlItem
    {
        RadMenuItemCollection _items;
        public RadMenuItem() { }
        public RadMenuItem(string text) { Text = text; }
        public RadMenuItem(string text, string navigateUrl) { Text = text; NavigateUrl = navigateUrl; }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public RadMenuItemCollection Items { get { return _items ?? (_items = new RadMenuItemCollection(OwnerControl, this)); } }
        internal override IList SubItems { get { return Items; } }
        internal override ControlItem NewSubItem() { return new RadMenuItem(); }
        public bool IsSeparator { get { return (bool?)ViewState["IsSeparator"] ?? false; } set { ViewState["IsSeparator"] = value; } }
        public bool PostBack { get { return (bool?)ViewState["PostBack"] ?? true; } set { ViewState["PostBack"] = value; } }
        public string SpriteCssClass { get { return (string)ViewState["SpriteCssClass"] ?? ""; } set { ViewState["SpriteCssClass"] = value; } }
        public bool Selected { get { return (bool?)ViewState["Selected"] ?? false; } set { ViewState["Selected"] = value; } }
    }

    public class RadMenuItemCollection : ControlItemCollection<RadMenuItem>
    {
        public RadMenuItemCollection(Control owner) : base(owner) { }
        internal RadMenuItemCollection(Control owner, ControlItem parent) : base(owner, parent) { }
    }

    public class RadMenuEventArgs : EventArgs
    {
        public RadMenuEventArgs(RadMenuItem item) { Item = item; }
        public RadMenuItem Item { get; private set; }
    }
    public delegate void RadMenuEventHandler(object sender, RadMenuEventArgs e);

    public class MenuItemGroupSettings
    {
        public Unit Height { get; set; }
    }

    /// <summary>Menu of nested lists; clicking a posting item raises ItemClick.</summary>
    public class RadMenu : RadNavigationControl
    {
        readonly RadMenuItemCollection _items;

        public RadMenu() { _items = new RadMenuItemCollection(this); }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public RadMenuItemCollection Items { get { return _items; } }
        internal override IList RootItems { get { return _items; } }
        internal override ControlItem NewItem() { return new RadMenuItem(); }
        public MenuItemGroupSettings DefaultGroupSettings { get; } = new MenuItemGroupSettings();
        public bool EnableAutoScroll { get; set; }

        public event RadMenuEventHandler ItemClick;
        public event RadMenuEventHandler ItemCreated;
        public event RadMenuEventHandler ItemDataBound;

        public IList<RadMenuItem> GetAllItems() { return Telerik.Web.UI.Items.Flatten(_items).ToList(); }
        public RadMenuItem FindItemByValue(string value) { return GetAllItems().FirstOrDefault(i => i.Value == value); }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            if (ItemCreated != null) foreach (var i in GetAllItems()) ItemCreated(this, new RadMenuEventArgs(i));
        }

        internal override void ItemBound(ControlItem item)
        {
            if (ItemCreated != null) ItemCreated(this, new RadMenuEventArgs((RadMenuItem)item));
            if (ItemDataBound != null) ItemDataBound(this, new RadMenuEventArgs((RadMenuItem)item));
        }

        internal override void OnItemEvent(string action, ControlItem item, string extra)
        {
            foreach (var i in GetAllItems()) i.Selected = i == item;
            if (ItemClick != null) ItemClick(this, new RadMenuEventArgs((RadMenuItem)item));
        }

        protected override void RenderContents(HtmlTextWriter w) { RenderList(w, _items, RenderItem); }

        internal void RenderItem(HtmlTextWriter w, ControlItem ci)
        {
            var item = (RadMenuItem)ci;
            if (item.IsSeparator) { w.Write("<hr />"); return; }
            item.RenderLink(w, item.PostBack && Enabled ? ItemScript("click", item) : null);
            RenderList(w, item.Items, RenderItem);
        }
    }

    /// <summary>A menu the page opens on demand: rendered hidden, its items still post ItemClick.</summary>
    public class RadContextMenu : RadMenu
    {
        protected override void AddAttributesToRender(HtmlTextWriter w)
        {
            w.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
            base.AddAttributesToRender(w);
        }
    }

    public class RadTreeViewContextMenu : RadContextMenu { }

    public abstract class RadToolBarItem : ControlItem
    {
        public bool IsSeparator { get { return (bool?)ViewState["IsSeparator"] ?? false; } set { ViewState["IsSeparator"] = value; } }
        public bool PostBack { get { return (bool?)ViewState["PostBack"] ?? true; } set { ViewState["PostBack"] = value; } }
        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(RadToolBarItem))]
        public ITemplate ItemTemplate { get; set; }
    }

    public class RadToolBarButton : RadToolBarItem
    {
        public RadToolBarButton() { }
        public RadToolBarButton(string text) { Text = text; }
        public string CommandName { get { return (string)ViewState["CommandName"] ?? ""; } set { ViewState["CommandName"] = value; } }
        public string CommandArgument { get { return (string)ViewState["CommandArgument"] ?? ""; } set { ViewState["CommandArgument"] = value; } }
        public bool CheckOnClick { get { return (bool?)ViewState["CheckOnClick"] ?? false; } set { ViewState["CheckOnClick"] = value; } }
        public bool Checked { get { return (bool?)ViewState["Checked"] ?? false; } set { ViewState["Checked"] = value; } }
    }

    public class RadToolBarDropDown : RadToolBarItem
    {
        RadToolBarButtonCollection _buttons;
        public RadToolBarDropDown() { }
        public RadToolBarDropDown(string text) { Text = text; }
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public RadToolBarButtonCollection Buttons { get { return _buttons ?? (_buttons = new RadToolBarButtonCollection(OwnerControl, this)); } }
        internal override IList SubItems { get { return Buttons; } }
        internal override ControlItem NewSubItem() { return new RadToolBarButton(); }
    }

    public class RadToolBarButtonCollection : ControlItemCollection<RadToolBarButton>
    {
        internal RadToolBarButtonCollection(Control owner, ControlItem parent) : base(owner, parent) { }
    }

    public class RadToolBarItemCollection : ControlItemCollection<RadToolBarItem>
    {
        public RadToolBarItemCollection(Control owner) : base(owner) { }
    }

    public class RadToolBarEventArgs : EventArgs
    {
        public RadToolBarEventArgs(RadToolBarItem item) { Item = item; }
        public RadToolBarItem Item { get; private set; }
    }
    public delegate void RadToolBarEventHandler(object sender, RadToolBarEventArgs e);

    /// <summary>Row of buttons; a click posts back and raises ButtonClick (and bubbles a command when the button has one).</summary>
    public class RadToolBar : RadNavigationControl
    {
        readonly RadToolBarItemCollection _items;

        public RadToolBar() { _items = new RadToolBarItemCollection(this); }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public RadToolBarItemCollection Items { get { return _items; } }
        internal override IList RootItems { get { return _items; } }
        internal override ControlItem NewItem() { return new RadToolBarButton(); }
        internal override ITemplate TemplateOf(ControlItem item) { return ((RadToolBarItem)item).ItemTemplate; }
        public bool AutoPostBack { get; set; } = true;

        public event RadToolBarEventHandler ButtonClick;

        public IList<RadToolBarItem> GetAllItems() { return Telerik.Web.UI.Items.Flatten(_items).ToList(); }
        public RadToolBarItem FindItemByText(string text) { return GetAllItems().FirstOrDefault(i => i.Text == text); }
        public RadToolBarItem FindItemByValue(string value) { return GetAllItems().FirstOrDefault(i => i.Value == value); }

        internal override void OnItemEvent(string action, ControlItem item, string extra)
        {
            var button = item as RadToolBarButton;
            if (button != null && button.CheckOnClick) button.Checked = !button.Checked;
            if (ButtonClick != null) ButtonClick(this, new RadToolBarEventArgs((RadToolBarItem)item));
            if (button != null && button.CommandName != "")
                RaiseBubbleEvent(this, new CommandEventArgs(button.CommandName, button.CommandArgument));
        }

        protected override void RenderContents(HtmlTextWriter w)
        {
            foreach (RadToolBarItem item in _items) RenderItem(w, item);
        }

        void RenderItem(HtmlTextWriter w, RadToolBarItem item)
        {
            if (!item.Visible) return;
            if (item.IsSeparator) { w.Write(" | "); return; }
            w.RenderBeginTag(HtmlTextWriterTag.Span);
            var dd = item as RadToolBarDropDown;
            if (item.ItemTemplate != null) item.RenderChildControls(w);
            else if (dd != null)
            {
                w.WriteEncodedText(item.Text);
                w.Write(": ");
                // A drop-down is written as its text and a colon followed by its buttons inline.
                // In Telerik it is a button that opens a list of its buttons on click.
                foreach (RadToolBarButton b in dd.Buttons) RenderItem(w, b);
            }
            else
            {
                var b = item as RadToolBarButton;
                if (b != null && b.Checked) w.AddStyleAttribute(HtmlTextWriterStyle.FontWeight, "bold");
                item.RenderLink(w, item.PostBack && Enabled && AutoPostBack ? ItemScript("click", item) : null);
            }
            w.RenderEndTag();
            w.Write(" ");
        }
    }

    public class RadPanelItem : ControlItem
    {
        RadPanelItemCollection _items;
        public RadPanelItem() { }
        public RadPanelItem(string text) { Text = text; }
        public RadPanelItem(string text, string navigateUrl) { Text = text; NavigateUrl = navigateUrl; }
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public RadPanelItemCollection Items { get { return _items ?? (_items = new RadPanelItemCollection(OwnerControl, this)); } }
        internal override IList SubItems { get { return Items; } }
        internal override ControlItem NewSubItem() { return new RadPanelItem(); }
        public bool Expanded { get { return (bool?)ViewState["Expanded"] ?? false; } set { ViewState["Expanded"] = value; } }
        public bool Selected { get { return (bool?)ViewState["Selected"] ?? false; } set { ViewState["Selected"] = value; } }
        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(RadPanelItem))]
        public ITemplate ContentTemplate { get; set; }
        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(RadPanelItem))]
        public ITemplate ItemTemplate { get; set; }
    }

    public class RadPanelItemCollection : ControlItemCollection<RadPanelItem>
    {
        public RadPanelItemCollection(Control owner) : base(owner) { }
        internal RadPanelItemCollection(Control owner, ControlItem parent) : base(owner, parent) { }
    }

    public class RadPanelBarEventArgs : EventArgs
    {
        public RadPanelBarEventArgs(RadPanelItem item) { Item = item; }
        public RadPanelItem Item { get; private set; }
    }
    public delegate void RadPanelBarEventHandler(object sender, RadPanelBarEventArgs e);

    /// <summary>Stack of headed panels; clicking a header toggles it and raises ItemClick. Templated content always renders.</summary>
    public class RadPanelBar : RadNavigationControl
    {
        readonly RadPanelItemCollection _items;

        public RadPanelBar() { _items = new RadPanelItemCollection(this); }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public RadPanelItemCollection Items { get { return _items; } }
        internal override IList RootItems { get { return _items; } }
        internal override ControlItem NewItem() { return new RadPanelItem(); }
        internal override ITemplate TemplateOf(ControlItem item) { var p = (RadPanelItem)item; return p.ContentTemplate ?? p.ItemTemplate; }

        public event RadPanelBarEventHandler ItemClick;

        public IList<RadPanelItem> GetAllItems() { return Telerik.Web.UI.Items.Flatten(_items).ToList(); }
        public RadPanelItem FindItemByValue(string value) { return GetAllItems().FirstOrDefault(i => i.Value == value); }

        internal override void OnItemEvent(string action, ControlItem item, string extra)
        {
            var p = (RadPanelItem)item;
            p.Expanded = !p.Expanded;
            foreach (var i in GetAllItems()) i.Selected = i == p;
            if (ItemClick != null) ItemClick(this, new RadPanelBarEventArgs(p));
        }

        protected override void RenderContents(HtmlTextWriter w) { RenderList(w, _items, RenderItem); }

        void RenderItem(HtmlTextWriter w, ControlItem ci)
        {
            var item = (RadPanelItem)ci;
            if (item.ItemTemplate == null && item.Text != "")
            {
                w.RenderBeginTag(HtmlTextWriterTag.Strong);
                item.RenderLink(w, Enabled ? ItemScript("click", item) : null);
                w.RenderEndTag();
            }
            if (item.HasControls()) item.RenderChildControls(w);
            if (item.Expanded || item.Items.Any(i => i.HasControls())) RenderList(w, item.Items, RenderItem);
        }
    }
}
