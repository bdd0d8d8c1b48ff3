// Stands in for Telerik UI for ASP.NET AJAX (Telerik.Web.UI): combo box, list box, drop-down tree, search and autocomplete boxes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    public enum RadComboBoxDropDownAutoWidth { Disabled, Enabled }
    public enum RadListBoxSort { None, Ascending, Descending }

    /// <summary>
    /// Client object of the combo and list boxes, found with $find(ClientID): get_items() (add, remove, getItem,
    /// get_count), get_selectedItem, and new Telerik.Web.UI.RadComboBoxItem / RadListBoxItem with set_text, set_value
    /// and select (which posts back as picking the option does). Items added or removed between trackChanges and
    /// commitChanges are written as a log to the hidden client state field, which the control applies to its Items
    /// when it loads the post data.
    /// </summary>
    internal static class ListScript
    {
        const string Helpers =
            "if(!window.__radList)(function(){window.Telerik=window.Telerik||{};Telerik.Web=Telerik.Web||{};Telerik.Web.UI=Telerik.Web.UI||{};" +
            "var P={get_text:function(){return this._t;},set_text:function(t){this._t=t;},get_value:function(){return this._v;},set_value:function(v){this._v=v;}," +
            "select:function(){if(this._o)this._o._select(this);}};" +
            "Telerik.Web.UI.RadComboBoxItem=function(){this._t='';this._v='';};Telerik.Web.UI.RadComboBoxItem.prototype=P;" +
            "Telerik.Web.UI.RadListBoxItem=function(){this._t='';this._v='';};Telerik.Web.UI.RadListBoxItem.prototype=P;" +
            "window.__radList=function(id,name,items){var all=[],log=null,done=[],c;" +
            "function box(){var e=document.getElementsByName(name);for(var i=0;i<e.length;i++)if(e[i].tagName=='SELECT')return e[i];return null;}" +
            "function draw(){var s=box();if(!s)return;while(s.options.length)s.remove(0);for(var i=0;i<all.length;i++)if(!all[i]._h){var o=document.createElement('option');o.value=i;o.text=all[i]._t;o.selected=!!all[i]._s;s.appendChild(o);}}" +
            "var coll={get_count:function(){return all.length;},getItem:function(i){return all[i]||null;}," +
            "add:function(it){it._o=c;all.push(it);if(log)log.push({Type:'Insert',Index:all.length-1,Text:it._t,Value:it._v});draw();}," +
            "remove:function(it){var i=all.indexOf(it);if(i<0)return;all.splice(i,1);it._o=null;if(log)log.push({Type:'Remove',Index:i});draw();}};" +
            "c={get_id:function(){return id;},get_element:function(){return document.getElementById(id);},get_items:function(){return coll;}," +
            "get_selectedItem:function(){for(var i=0;i<all.length;i++)if(all[i]._s)return all[i];return null;}," +
            "trackChanges:function(){log=log||[];}," +
            "commitChanges:function(){if(log)done=done.concat(log);log=null;document.getElementById(id+'_ClientState').value=JSON.stringify({logEntries:done});}," +
            "_select:function(it){for(var i=0;i<all.length;i++)all[i]._s=all[i]==it;draw();var s=box();if(s&&s.onchange)s.onchange();}};" +
            "for(var i=0;i<items.length;i++){var it=new Telerik.Web.UI.RadComboBoxItem();it._t=items[i][0];it._v=items[i][1];it._s=items[i][2];it._h=items[i][3];it._o=c;all.push(it);}" +
            "if(window.Sys&&Sys.Application){try{Sys.Application.addComponent(c);}catch(e){Sys.Application._components[id]=c;}}};})();";

        /// <summary>Registers the client object of a list control with its items (text, value, selected, hidden).</summary>
        internal static void Register<T>(Control owner, IList<T> items, Func<T, bool> selected) where T : ControlItem
        {
            owner.Page.ClientScript.RegisterClientScriptBlock(typeof(ListScript), "helpers", Helpers, true);
            var data = items.Select(i => "[" + Js(i.Text) + "," + Js(i.Value) + "," + (selected(i) ? "1" : "0") + "," + (i.Visible ? "0" : "1") + "]");
            owner.Page.ClientScript.RegisterStartupScript(typeof(ListScript), owner.ClientID,
                "__radList(" + Js(owner.ClientID) + "," + Js(owner.UniqueID) + ",[" + string.Join(",", data) + "]);", true);
        }

        /// <summary>The hidden client state field commitChanges writes.</summary>
        internal static void RenderState(Control owner, HtmlTextWriter w)
        {
            w.AddAttribute(HtmlTextWriterAttribute.Type, "hidden");
            w.AddAttribute(HtmlTextWriterAttribute.Id, owner.ClientID + "_ClientState");
            w.AddAttribute(HtmlTextWriterAttribute.Name, owner.UniqueID + "$ClientState");
            w.RenderBeginTag(HtmlTextWriterTag.Input);
            w.RenderEndTag();
        }

        /// <summary>Applies the posted log of client-side inserts and removals to the items, in order.</summary>
        internal static void Apply<T>(ControlItemCollection<T> items, string state, Func<string, string, T> make) where T : ControlItem
        {
            if (string.IsNullOrEmpty(state)) return;
            var log = new System.Web.Script.Serialization.JavaScriptSerializer().Deserialize<Dictionary<string, List<Dictionary<string, object>>>>(state);
            List<Dictionary<string, object>> entries;
            if (!log.TryGetValue("logEntries", out entries)) return;
            foreach (var entry in entries)
            {
                int index = Convert.ToInt32(entry["Index"]);
                if ((string)entry["Type"] == "Insert") items.Insert(Math.Min(index, items.Count), make((string)entry["Text"], (string)entry["Value"]));
                else if ((string)entry["Type"] == "Remove" && index < items.Count) items.RemoveAt(index);
            }
        }

        static string Js(string s) { return "'" + System.Web.HttpUtility.JavaScriptStringEncode(s ?? "") + "'"; }
    }

    public class RadComboBoxItem : ControlItem
    {
        public RadComboBoxItem() { }
        public RadComboBoxItem(string text) { Text = text; }
        public RadComboBoxItem(string text, string value) { Text = text; Value = value; }
        /// <summary>Selecting an item of a combo without check boxes unselects its other items, as the combo holds one selection.</summary>
        public bool Selected
        {
            get { return (bool?)ViewState["Selected"] ?? false; }
            set
            {
                if (value && ComboBoxParent != null && !ComboBoxParent.CheckBoxes) foreach (var i in ComboBoxParent.Items.Where(i => i != this)) i.Selected = false;
                ViewState["Selected"] = value;
            }
        }
        public bool Checked { get { return (bool?)ViewState["Checked"] ?? false; } set { ViewState["Checked"] = value; } }
        public RadComboBox ComboBoxParent { get { return OwnerControl as RadComboBox; } }
    }

    public class RadComboBoxItemCollection : ControlItemCollection<RadComboBoxItem>
    {
        public RadComboBoxItemCollection(Control owner) : base(owner) { }
        public void Add(string text) { Add(new RadComboBoxItem(text)); }
        public void Insert(int index, string text) { Insert(index, new RadComboBoxItem(text)); }
    }

    public class RadComboBoxSelectedIndexChangedEventArgs : EventArgs
    {
        public RadComboBoxSelectedIndexChangedEventArgs(string text, string oldText, string value, string oldValue)
        {
            Text = text; OldText = oldText; Value = value; OldValue = oldValue;
        }
        public string Text { get; private set; }
        public string OldText { get; private set; }
        public string Value { get; private set; }
        public string OldValue { get; private set; }
    }
    public delegate void RadComboBoxSelectedIndexChangedEventHandler(object sender, RadComboBoxSelectedIndexChangedEventArgs e);

    public class RadComboBoxContext : Dictionary<string, object> { }

    public class RadComboBoxItemsRequestedEventArgs : EventArgs
    {
        public string Text { get; set; }
        public int NumberOfItems { get; set; }
        public bool EndOfItems { get; set; }
        public string Message { get; set; }
        public RadComboBoxContext Context { get; set; }
    }
    public delegate void RadComboBoxItemsRequestedEventHandler(object sender, RadComboBoxItemsRequestedEventArgs e);

    public class RadComboBoxItemEventArgs : EventArgs
    {
        public RadComboBoxItemEventArgs(RadComboBoxItem item) { Item = item; }
        public RadComboBoxItem Item { get; private set; }
    }
    public delegate void RadComboBoxItemEventHandler(object sender, RadComboBoxItemEventArgs e);

    public class RadComboBoxCheckAllCheckEventArgs : EventArgs
    {
        public RadComboBoxCheckAllCheckEventArgs(bool checkAllChecked) { CheckAllChecked = checkAllChecked; }
        public bool CheckAllChecked { get; private set; }
    }
    public delegate void RadComboBoxCheckAllCheckEventHandler(object sender, RadComboBoxCheckAllCheckEventArgs e);

    /// <summary>Result shape of a combo box web service method.</summary>
    public class RadComboBoxData
    {
        public string Message { get; set; }
        public bool EndOfItems { get; set; }
        public object[] Items { get; set; }
    }

    /// <summary>
    /// Drop-down list: a select element, or a text input with suggestions when custom text or
    /// load-on-demand is on (load-on-demand raises ItemsRequested with the typed text on postback),
    /// or a check box list when CheckBoxes is on.
    /// </summary>
    [ParseChildren(true)]
    [PersistChildren(false)]
    [ValidationProperty("Text")]
    public class RadComboBox : RadDataBoundControl
    {
        readonly RadComboBoxItemCollection _items;
        string _oldText, _oldValue;
        bool _itemsRequested, _checkChanged;

        public RadComboBox() { _items = new RadComboBoxItemCollection(this); }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public RadComboBoxItemCollection Items { get { return _items; } }
        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(RadComboBoxItem))]
        public ITemplate ItemTemplate { get; set; }
        public IList<RadComboBoxItem> CheckedItems { get { return _items.Where(i => i.Checked).ToList(); } }
        /// <summary>
        /// This stub never fills ClientChanges; client-side inserts and removals committed with
        /// commitChanges are only applied straight to Items through the posted log. In Telerik,
        /// ClientChanges lists those client operations for server code to read.
        /// </summary>
        public List<object> ClientChanges { get; } = new List<object>();

        public bool AutoPostBack { get; set; }
        public bool AllowCustomText { get; set; }
        public bool EnableLoadOnDemand { get; set; }
        public bool CheckBoxes { get; set; }
        /// <summary>
        /// This stub only stores MarkFirstMatch, ShowToggleImage, ItemsPerRequest, MaxHeight and
        /// DropDownAutoWidth, and nothing here reads them. Telerik applies them to its drop-down
        /// and to its item requests.
        /// </summary>
        public bool MarkFirstMatch { get; set; }
        public bool ShowToggleImage { get; set; } = true;
        public bool AppendDataBoundItems { get; set; }
        public int ItemsPerRequest { get; set; } = -1;
        public int MaxLength { get; set; }
        public Unit MaxHeight { get; set; }
        public RadComboBoxDropDownAutoWidth DropDownAutoWidth { get; set; }
        public string EmptyMessage { get; set; }

        public event RadComboBoxSelectedIndexChangedEventHandler SelectedIndexChanged;
        public event RadComboBoxItemsRequestedEventHandler ItemsRequested;
        public event RadComboBoxItemEventHandler ItemDataBound;
        public event RadComboBoxItemEventHandler ItemChecked;
        public event RadComboBoxCheckAllCheckEventHandler CheckAllCheck;
        public event EventHandler TextChanged;

        bool TextMode { get { return (AllowCustomText || EnableLoadOnDemand) && !CheckBoxes; } }

        public RadComboBoxItem SelectedItem
        {
            get
            {
                var item = _items.FirstOrDefault(i => i.Selected);
                if (item == null && !TextMode && !CheckBoxes && string.IsNullOrEmpty(EmptyMessage)) item = _items.FirstOrDefault();
                return item;
            }
        }

        public int SelectedIndex
        {
            get { var i = SelectedItem; return i == null ? -1 : _items.IndexOf(i); }
            set { Select(value >= 0 && value < _items.Count ? _items[value] : null); }
        }

        public string SelectedValue
        {
            get { var i = SelectedItem; return i == null ? "" : i.Value; }
            set
            {
                var item = _items.FindItemByValue(value);
                if (item != null || _items.Count > 0) Select(item);
                ViewState["PendingValue"] = item == null && _items.Count == 0 ? value : null;
            }
        }

        public string Text
        {
            get
            {
                string t = (string)ViewState["Text"];
                if (TextMode && t != null) return t;
                var i = SelectedItem;
                return i != null ? i.Text : t ?? "";
            }
            set
            {
                ViewState["Text"] = value;
                var item = _items.FindItemByText(value);
                if (item != null) Select(item);
                else if (TextMode) foreach (var i in _items) i.Selected = false;
            }
        }

        public RadComboBoxItem FindItemByText(string text) { return _items.FindItemByText(text); }
        public RadComboBoxItem FindItemByText(string text, bool ignoreCase) { return _items.FindItemByText(text, ignoreCase); }
        public RadComboBoxItem FindItemByValue(string value) { return _items.FindItemByValue(value); }
        public RadComboBoxItem FindItemByValue(string value, bool ignoreCase) { return _items.FindItemByValue(value, ignoreCase); }

        public void ClearSelection()
        {
            foreach (var i in _items) i.Selected = false;
            ViewState["Text"] = null;
        }

        void Select(RadComboBoxItem item)
        {
            foreach (var i in _items) i.Selected = i == item;
            ViewState["Text"] = item == null ? null : item.Text;
        }

        protected override void PerformDataBinding(IEnumerable data)
        {
            if (!AppendDataBoundItems && data != null) _items.Clear();
            if (data != null)
                foreach (object row in data)
                {
                    var item = new RadComboBoxItem(DataHelper.Field(row, DataTextField), DataHelper.Field(row, DataValueField)) { DataItem = row };
                    _items.Add(item);
                    if (ItemDataBound != null) ItemDataBound(this, new RadComboBoxItemEventArgs(item));
                }
            string pending = (string)ViewState["PendingValue"];
            if (pending != null) SelectedValue = pending;
            RequiresDataBinding = false;
        }

        protected override object SaveViewState() { return new Pair(base.SaveViewState(), Telerik.Web.UI.Items.Save(_items)); }

        protected override void LoadViewState(object state)
        {
            var p = (Pair)state;
            base.LoadViewState(p.First);
            Telerik.Web.UI.Items.Load(_items, p.Second, () => new RadComboBoxItem());
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            EnsureChildControls();
        }

        /// <summary>Each item holds its own copy of the item template, as a child control so that its content posts back.</summary>
        protected override void CreateChildControls()
        {
            Controls.Clear();
            if (ItemTemplate == null) return;
            foreach (var item in _items)
            {
                item.Controls.Clear();
                ItemTemplate.InstantiateIn(item);
                Controls.Add(item);
            }
        }

        protected override bool LoadPostData(string key, NameValueCollection post)
        {
            _oldText = Text;
            _oldValue = SelectedValue;
            ListScript.Apply(_items, post[UniqueID + "$ClientState"], (t, v) => new RadComboBoxItem(t, v));
            if (CheckBoxes)
            {
                for (int i = 0; i < _items.Count; i++)
                {
                    bool c = post[UniqueID + "$" + i] != null;
                    if (c != _items[i].Checked) { _items[i].Checked = c; _checkChanged = true; }
                }
                return _checkChanged;
            }
            string posted = post[UniqueID];
            if (posted == null) return _oldText != Text;
            if (TextMode)
            {
                if (posted == _oldText) return false;
                ViewState["Text"] = posted;
                var match = _items.FindItemByText(posted);
                foreach (var i in _items) i.Selected = i == match;
                // Here, load-on-demand runs as a full postback, and only when the typed text
                // matches no item; ItemsRequested is then raised from RaisePostDataChangedEvent.
                // Telerik raises ItemsRequested in a callback while the user types, with no
                // postback, and shows the added items in the open drop-down.
                _itemsRequested = match == null && EnableLoadOnDemand;
                return true;
            }
            int index;
            if (int.TryParse(posted, out index) && index >= 0 && index < _items.Count && (SelectedItem != _items[index] || _oldText != Text))
            {
                Select(_items[index]);
                return _oldValue != SelectedValue || _oldText != Text;
            }
            return false;
        }

        protected override void RaisePostDataChangedEvent()
        {
            if (CheckBoxes)
            {
                // This stub raises ItemChecked once for every item, whether or not its check box
                // changed. Telerik raises it once, for the item whose check box was clicked.
                if (ItemChecked != null) foreach (var i in _items) ItemChecked(this, new RadComboBoxItemEventArgs(i));
                // This stub raises CheckAllCheck after any check change, saying whether all items
                // are now checked. Telerik raises it only when its Check All check box is clicked.
                if (CheckAllCheck != null) CheckAllCheck(this, new RadComboBoxCheckAllCheckEventArgs(_items.All(i => i.Checked)));
                return;
            }
            if (_itemsRequested)
            {
                var e = new RadComboBoxItemsRequestedEventArgs { Text = Text, NumberOfItems = _items.Count, Context = new RadComboBoxContext() };
                if (ItemsRequested != null) ItemsRequested(this, e);
                return;
            }
            if (TextChanged != null) TextChanged(this, EventArgs.Empty);
            if (SelectedIndexChanged != null)
                SelectedIndexChanged(this, new RadComboBoxSelectedIndexChangedEventArgs(Text, _oldText, SelectedValue, _oldValue));
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            var selected = SelectedItem;
            ListScript.Register(this, _items, i => i == selected);
        }

        /// <summary>
        /// This stub renders a plain select, a text input with a datalist, or a list of check
        /// boxes. Telerik renders its own input and drop-down markup with skins, so styles or
        /// scripts aimed at that markup find nothing here.
        /// </summary>
        protected override void Render(HtmlTextWriter w)
        {
            AddAttributesToRender(w);
            w.RenderBeginTag(HtmlTextWriterTag.Span);
            ListScript.RenderState(this, w);
            string submit = AutoPostBack ? PostBackScript("") : null;
            if (CheckBoxes)
            {
                for (int i = 0; i < _items.Count; i++)
                {
                    var item = _items[i];
                    if (!item.Visible) continue;
                    w.RenderBeginTag(HtmlTextWriterTag.Label);
                    w.AddAttribute(HtmlTextWriterAttribute.Type, "checkbox");
                    w.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID + "$" + i);
                    if (item.Checked) w.AddAttribute(HtmlTextWriterAttribute.Checked, "checked");
                    if (!item.Enabled || !Enabled) w.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
                    if (submit != null) w.AddAttribute(HtmlTextWriterAttribute.Onclick, submit);
                    w.RenderBeginTag(HtmlTextWriterTag.Input);
                    w.RenderEndTag();
                    w.WriteEncodedText(item.Text);
                    w.RenderEndTag();
                    w.WriteBreak();
                }
            }
            else if (TextMode)
            {
                string listId = ClientID + "_list";
                w.AddAttribute(HtmlTextWriterAttribute.Type, "text");
                w.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
                w.AddAttribute(HtmlTextWriterAttribute.Value, Text);
                w.AddAttribute("list", listId);
                if (!string.IsNullOrEmpty(EmptyMessage)) w.AddAttribute("placeholder", EmptyMessage);
                if (MaxLength > 0) w.AddAttribute(HtmlTextWriterAttribute.Maxlength, MaxLength.ToString());
                if (!Enabled) w.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
                if (submit != null || EnableLoadOnDemand) w.AddAttribute(HtmlTextWriterAttribute.Onchange, PostBackScript(""));
                w.RenderBeginTag(HtmlTextWriterTag.Input);
                w.RenderEndTag();
                w.AddAttribute(HtmlTextWriterAttribute.Id, listId);
                w.RenderBeginTag("datalist");
                foreach (var item in _items.Where(i => i.Visible))
                {
                    w.AddAttribute(HtmlTextWriterAttribute.Value, item.Text);
                    w.RenderBeginTag(HtmlTextWriterTag.Option);
                    w.RenderEndTag();
                }
                w.RenderEndTag();
            }
            else
            {
                w.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
                if (!Enabled) w.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
                if (submit != null) w.AddAttribute(HtmlTextWriterAttribute.Onchange, submit);
                w.RenderBeginTag(HtmlTextWriterTag.Select);
                var selected = SelectedItem;
                if (selected == null && !string.IsNullOrEmpty(EmptyMessage))
                {
                    w.AddAttribute(HtmlTextWriterAttribute.Value, "-1");
                    w.RenderBeginTag(HtmlTextWriterTag.Option);
                    w.WriteEncodedText(EmptyMessage);
                    w.RenderEndTag();
                }
                for (int i = 0; i < _items.Count; i++)
                {
                    var item = _items[i];
                    if (!item.Visible) continue;
                    w.AddAttribute(HtmlTextWriterAttribute.Value, i.ToString());
                    if (item == selected) w.AddAttribute(HtmlTextWriterAttribute.Selected, "selected");
                    if (!item.Enabled) w.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
                    if (!string.IsNullOrEmpty(item.ToolTip)) w.AddAttribute(HtmlTextWriterAttribute.Title, item.ToolTip);
                    w.RenderBeginTag(HtmlTextWriterTag.Option);
                    w.WriteEncodedText(item.Text);
                    w.RenderEndTag();
                }
                w.RenderEndTag();
            }
            w.RenderEndTag();
        }
    }

    public class RadListBoxItem : ControlItem
    {
        public RadListBoxItem() { }
        public RadListBoxItem(string text) { Text = text; }
        public RadListBoxItem(string text, string value) { Text = text; Value = value; }
        public bool Selected { get { return (bool?)ViewState["Selected"] ?? false; } set { ViewState["Selected"] = value; } }
        public bool Checked { get { return (bool?)ViewState["Checked"] ?? false; } set { ViewState["Checked"] = value; } }
    }

    public class RadListBoxItemCollection : ControlItemCollection<RadListBoxItem>
    {
        public RadListBoxItemCollection(Control owner) : base(owner) { }
        public void Add(string text) { Add(new RadListBoxItem(text)); }
    }

    /// <summary>Item shape returned by list box web service methods.</summary>
    public class RadListBoxItemData
    {
        public string Text { get; set; }
        public string Value { get; set; }
    }

    public class RadListBoxItemEventArgs : EventArgs
    {
        public RadListBoxItemEventArgs(RadListBoxItem item) { Item = item; }
        public RadListBoxItem Item { get; private set; }
    }
    public delegate void RadListBoxEventHandler(object sender, RadListBoxItemEventArgs e);

    /// <summary>List box: a multi-select list, or check boxes when CheckBoxes is on.</summary>
    [ParseChildren(true)]
    [PersistChildren(false)]
    public class RadListBox : RadDataBoundControl
    {
        readonly RadListBoxItemCollection _items;
        bool _changed;

        public RadListBox() { _items = new RadListBoxItemCollection(this); }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public RadListBoxItemCollection Items { get { return _items; } }
        public IList<RadListBoxItem> CheckedItems { get { return _items.Where(i => i.Checked).ToList(); } }
        public IList<RadListBoxItem> SelectedItems { get { return _items.Where(i => i.Selected).ToList(); } }
        public bool CheckBoxes { get; set; }
        public bool AutoPostBack { get; set; }
        public bool AppendDataBoundItems { get; set; }
        public ListSelectionMode SelectionMode { get; set; } = ListSelectionMode.Multiple;
        public string EmptyMessage { get; set; }
        public RadListBoxSort Sort { get; set; }
        /// <summary>Transfer buttons move the selected items to or from the list box TransferToID names (on postback).</summary>
        public bool AllowTransfer { get; set; }
        public string TransferToID { get; set; }
        string _transfer;

        public event RadListBoxEventHandler ItemDataBound;
        public event EventHandler SelectedIndexChanged;
        public event RadListBoxEventHandler ItemCheck;

        public RadListBoxItem FindItemByText(string text) { return _items.FindItemByText(text); }
        public RadListBoxItem FindItemByValue(string value) { return _items.FindItemByValue(value); }

        public void SortItems()
        {
            if (Sort == RadListBoxSort.None) return;
            var sorted = Sort == RadListBoxSort.Ascending
                ? _items.OrderBy(i => i.Text, StringComparer.CurrentCultureIgnoreCase).ToList()
                : _items.OrderByDescending(i => i.Text, StringComparer.CurrentCultureIgnoreCase).ToList();
            _items.Clear();
            _items.AddRange(sorted);
        }

        protected override void PerformDataBinding(IEnumerable data)
        {
            if (!AppendDataBoundItems) _items.Clear();
            if (data != null)
                foreach (object row in data)
                {
                    var item = new RadListBoxItem(DataHelper.Field(row, DataTextField), DataHelper.Field(row, DataValueField)) { DataItem = row };
                    _items.Add(item);
                    if (ItemDataBound != null) ItemDataBound(this, new RadListBoxItemEventArgs(item));
                }
            SortItems();
            RequiresDataBinding = false;
        }

        protected override object SaveViewState() { return new Pair(base.SaveViewState(), Telerik.Web.UI.Items.Save(_items)); }

        protected override void LoadViewState(object state)
        {
            var p = (Pair)state;
            base.LoadViewState(p.First);
            Telerik.Web.UI.Items.Load(_items, p.Second, () => new RadListBoxItem());
        }

        protected override bool LoadPostData(string key, NameValueCollection post)
        {
            if (post[UniqueID + "$posted"] == null) return false;
            ListScript.Apply(_items, post[UniqueID + "$ClientState"], (t, v) => new RadListBoxItem(t, v));
            _transfer = AllowTransfer ? post[UniqueID + "$transfer"] : null;
            if (_transfer != null) _changed = true;
            var chosen = new HashSet<string>((post.GetValues(UniqueID) ?? new string[0]));
            for (int i = 0; i < _items.Count; i++)
            {
                bool on = chosen.Contains(i.ToString());
                if (CheckBoxes) { if (on != _items[i].Checked) { _items[i].Checked = on; _changed = true; } }
                else if (on != _items[i].Selected) { _items[i].Selected = on; _changed = true; }
            }
            return _changed;
        }

        protected override void RaisePostDataChangedEvent()
        {
            var other = _transfer == null ? null : DataHelper.Find(this, TransferToID) as RadListBox;
            if (other != null)
            {
                // Here, items move only on a postback from the Add and Remove submit buttons, and
                // no Transferring or Transferred event is raised. Telerik moves items on the
                // client and raises those server events.
                RadListBox from = _transfer == "Add" ? this : other, to = _transfer == "Add" ? other : this;
                foreach (var i in from.SelectedItems) { from._items.Remove(i); i.Selected = false; to._items.Add(i); }
                _transfer = null;
                return;
            }
            // This stub raises ItemCheck for every item, changed or not. Telerik raises it for the
            // item whose check box was clicked.
            if (CheckBoxes) { if (ItemCheck != null) foreach (var i in _items) ItemCheck(this, new RadListBoxItemEventArgs(i)); }
            else if (SelectedIndexChanged != null) SelectedIndexChanged(this, EventArgs.Empty);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            ListScript.Register(this, _items, i => i.Selected);
        }

        protected override void Render(HtmlTextWriter w)
        {
            AddAttributesToRender(w);
            w.RenderBeginTag(HtmlTextWriterTag.Div);
            ListScript.RenderState(this, w);
            w.AddAttribute(HtmlTextWriterAttribute.Type, "hidden");
            w.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID + "$posted");
            w.AddAttribute(HtmlTextWriterAttribute.Value, "1");
            w.RenderBeginTag(HtmlTextWriterTag.Input);
            w.RenderEndTag();
            string submit = AutoPostBack ? PostBackScript("") : null;
            if (_items.Count == 0 && !string.IsNullOrEmpty(EmptyMessage)) w.WriteEncodedText(EmptyMessage);
            else if (CheckBoxes)
            {
                for (int i = 0; i < _items.Count; i++)
                {
                    if (!_items[i].Visible) continue;
                    w.RenderBeginTag(HtmlTextWriterTag.Label);
                    w.AddAttribute(HtmlTextWriterAttribute.Type, "checkbox");
                    w.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
                    w.AddAttribute(HtmlTextWriterAttribute.Value, i.ToString());
                    if (_items[i].Checked) w.AddAttribute(HtmlTextWriterAttribute.Checked, "checked");
                    if (submit != null) w.AddAttribute(HtmlTextWriterAttribute.Onclick, submit);
                    w.RenderBeginTag(HtmlTextWriterTag.Input);
                    w.RenderEndTag();
                    w.WriteEncodedText(_items[i].Text);
                    w.RenderEndTag();
                    w.WriteBreak();
                }
            }
            else
            {
                w.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
                if (SelectionMode == ListSelectionMode.Multiple) w.AddAttribute(HtmlTextWriterAttribute.Multiple, "multiple");
                w.AddAttribute(HtmlTextWriterAttribute.Size, Math.Max(2, Math.Min(_items.Count, 12)).ToString());
                if (!Enabled) w.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
                if (submit != null) w.AddAttribute(HtmlTextWriterAttribute.Onchange, submit);
                w.RenderBeginTag(HtmlTextWriterTag.Select);
                for (int i = 0; i < _items.Count; i++)
                {
                    if (!_items[i].Visible) continue;
                    w.AddAttribute(HtmlTextWriterAttribute.Value, i.ToString());
                    if (_items[i].Selected) w.AddAttribute(HtmlTextWriterAttribute.Selected, "selected");
                    w.RenderBeginTag(HtmlTextWriterTag.Option);
                    w.WriteEncodedText(_items[i].Text);
                    w.RenderEndTag();
                }
                w.RenderEndTag();
            }
            if (AllowTransfer)
                foreach (string arrow in new[] { "Add", "Remove" })
                {
                    w.AddAttribute(HtmlTextWriterAttribute.Type, "submit");
                    w.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID + "$transfer");
                    w.AddAttribute(HtmlTextWriterAttribute.Value, arrow, true);
                    w.RenderBeginTag(HtmlTextWriterTag.Input);
                    w.RenderEndTag();
                }
            w.RenderEndTag();
        }
    }

    public class DropDownTreeEntry
    {
        public DropDownTreeEntry() { }
        public DropDownTreeEntry(string text, string value) { Text = text; Value = value; }
        public string Text { get; set; }
        public string Value { get; set; }
    }

    public class DropDownTreeEntryEventArgs : EventArgs
    {
        public DropDownTreeEntryEventArgs(DropDownTreeEntry entry) { Entry = entry; }
        public DropDownTreeEntry Entry { get; private set; }
    }
    public delegate void DropDownTreeEntryEventHandler(object sender, DropDownTreeEntryEventArgs e);

    public class DropDownTreeEntriesEventArgs : EventArgs
    {
        public DropDownTreeEntriesEventArgs(IList<DropDownTreeEntry> entries) { Entries = entries; }
        public IList<DropDownTreeEntry> Entries { get; private set; }
    }
    public delegate void DropDownTreeEntriesEventHandler(object sender, DropDownTreeEntriesEventArgs e);

    /// <summary>A tree shown in a box; its selected (or checked) nodes are the entries.</summary>
    public class RadDropDownTree : WebControl, INamingContainer
    {
        readonly RadTreeView _tree = new RadTreeView { ID = "EmbeddedTree" };
        List<string> _before;

        public RadDropDownTree() : base(HtmlTextWriterTag.Div) { }

        public RadTreeView EmbeddedTree { get { EnsureChildControls(); return _tree; } }
        public object DataSource { get { return _tree.DataSource; } set { _tree.DataSource = value; } }
        public string DataTextField { get { return _tree.DataTextField; } set { _tree.DataTextField = value; } }
        public string DataValueField { get { return _tree.DataValueField; } set { _tree.DataValueField = value; } }
        public string DataFieldID { get { return _tree.DataFieldID; } set { _tree.DataFieldID = value; } }
        public string DataFieldParentID { get { return _tree.DataFieldParentID; } set { _tree.DataFieldParentID = value; } }
        public bool CheckBoxes { get { return _tree.CheckBoxes; } set { _tree.CheckBoxes = value; } }
        public string DefaultMessage { get; set; }

        IEnumerable<RadTreeNode> Chosen { get { return CheckBoxes ? (IEnumerable<RadTreeNode>)_tree.CheckedNodes : _tree.GetAllNodes().Where(n => n.Selected); } }
        public IList<DropDownTreeEntry> Entries { get { return new EntryList(this); } }
        public string SelectedText { get { return string.Join(", ", Chosen.Select(n => n.Text)); } }
        public string SelectedValue { get { return string.Join(",", Chosen.Select(n => n.Value)); } }

        public event DropDownTreeEntryEventHandler EntryAdded;
        public event DropDownTreeEntryEventHandler EntryRemoved;
        public event DropDownTreeEntriesEventHandler EntriesAdded;

        public void ExpandAllDropDownNodes() { _tree.ExpandAllNodes(); }
        public override void DataBind() { EnsureChildControls(); _tree.DataBind(); }

        protected override void CreateChildControls()
        {
            Controls.Clear();
            Controls.Add(_tree);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            _before = Chosen.Select(n => n.Value).ToList();
        }

        protected override void OnPreRender(EventArgs e)
        {
            if (Page != null && Page.IsPostBack && _before != null)
            {
                var added = Chosen.Where(n => !_before.Contains(n.Value)).Select(n => new DropDownTreeEntry(n.Text, n.Value)).ToList();
                foreach (var entry in added) if (EntryAdded != null) EntryAdded(this, new DropDownTreeEntryEventArgs(entry));
                if (added.Count > 0 && EntriesAdded != null) EntriesAdded(this, new DropDownTreeEntriesEventArgs(added));
                if (EntryRemoved != null)
                    foreach (string v in _before.Where(v => !Chosen.Any(n => n.Value == v)))
                        EntryRemoved(this, new DropDownTreeEntryEventArgs(new DropDownTreeEntry("", v)));
            }
            base.OnPreRender(e);
        }

        protected override void RenderContents(HtmlTextWriter w)
        {
            w.RenderBeginTag(HtmlTextWriterTag.Div);
            w.WriteEncodedText(Chosen.Any() ? SelectedText : DefaultMessage ?? "");
            w.RenderEndTag();
            base.RenderContents(w);
        }

        class EntryList : List<DropDownTreeEntry>
        {
            readonly RadDropDownTree _owner;
            public EntryList(RadDropDownTree owner) : base(owner.Chosen.Select(n => new DropDownTreeEntry(n.Text, n.Value))) { _owner = owner; }
            public new void Clear()
            {
                base.Clear();
                foreach (var n in _owner._tree.GetAllNodes()) { n.Selected = false; n.Checked = false; }
            }
        }
    }

    public class SearchBoxEventArgs : EventArgs
    {
        public SearchBoxEventArgs(string text, string value, object dataItem) { Text = text; Value = value; DataItem = dataItem; }
        public string Text { get; private set; }
        public string Value { get; private set; }
        public object DataItem { get; private set; }
    }
    public delegate void SearchBoxEventHandler(object sender, SearchBoxEventArgs e);

    /// <summary>Text box with suggestions from its data; the search button raises Search.</summary>
    public class RadSearchBox : RadDataBoundControl
    {
        bool _search;

        public string Text { get { return (string)ViewState["Text"] ?? ""; } set { ViewState["Text"] = value; } }
        public string EmptyMessage { get; set; }
        public event SearchBoxEventHandler Search;

        /// <summary>
        /// This stub keeps every bound row in view state and writes all of them into one datalist.
        /// Telerik fetches suggestions with requests as the user types.
        /// </summary>
        ArrayList Suggestions { get { return (ArrayList)ViewState["Suggestions"] ?? new ArrayList(); } }

        protected override void PerformDataBinding(IEnumerable data)
        {
            var list = new ArrayList();
            if (data != null)
                foreach (object row in data) list.Add(new Pair(DataHelper.Field(row, DataTextField), DataHelper.Field(row, DataValueField)));
            ViewState["Suggestions"] = list;
            RequiresDataBinding = false;
        }

        protected override bool LoadPostData(string key, NameValueCollection post)
        {
            string t = post[UniqueID];
            if (t != null) Text = t;
            _search = post[UniqueID + "$search"] != null;
            return _search;
        }

        protected override void RaisePostDataChangedEvent()
        {
            if (!_search || Search == null) return;
            var hit = Suggestions.Cast<Pair>().FirstOrDefault(p => string.Equals((string)p.First, Text, StringComparison.OrdinalIgnoreCase));
            // In this stub, DataItem is always null, and Value is set only when the text equals a
            // suggestion's text, ignoring case. Telerik passes the value and data item of the
            // suggestion the user picked.
            Search(this, new SearchBoxEventArgs(Text, hit == null ? null : (string)hit.Second, null));
        }

        protected override void Render(HtmlTextWriter w)
        {
            AddAttributesToRender(w);
            w.RenderBeginTag(HtmlTextWriterTag.Span);
            w.AddAttribute(HtmlTextWriterAttribute.Type, "text");
            w.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            w.AddAttribute(HtmlTextWriterAttribute.Value, Text);
            w.AddAttribute("list", ClientID + "_list");
            if (!string.IsNullOrEmpty(EmptyMessage)) w.AddAttribute("placeholder", EmptyMessage);
            if (!Enabled) w.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
            w.RenderBeginTag(HtmlTextWriterTag.Input);
            w.RenderEndTag();
            w.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_list");
            w.RenderBeginTag("datalist");
            foreach (Pair p in Suggestions)
            {
                w.AddAttribute(HtmlTextWriterAttribute.Value, (string)p.First);
                w.RenderBeginTag(HtmlTextWriterTag.Option);
                w.RenderEndTag();
            }
            w.RenderEndTag();
            w.AddAttribute(HtmlTextWriterAttribute.Type, "submit");
            w.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID + "$search");
            w.AddAttribute(HtmlTextWriterAttribute.Value, "Search");
            if (!Enabled) w.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
            w.RenderBeginTag(HtmlTextWriterTag.Input);
            w.RenderEndTag();
            w.RenderEndTag();
        }
    }

    public class AutoCompleteBoxEntry
    {
        public AutoCompleteBoxEntry() { }
        public AutoCompleteBoxEntry(string text, string value) { Text = text; Value = value; }
        public string Text { get; set; }
        public string Value { get; set; }
    }

    public class AutoCompleteEntryEventArgs : EventArgs
    {
        public AutoCompleteEntryEventArgs(AutoCompleteBoxEntry entry) { Entry = entry; }
        public AutoCompleteBoxEntry Entry { get; private set; }
    }
    public delegate void AutoCompleteEntryEventHandler(object sender, AutoCompleteEntryEventArgs e);

    /// <summary>Text box of ';'-separated entries with suggestions; each new entry raises EntryAdded.</summary>
    public class RadAutoCompleteBox : RadSearchBox
    {
        readonly List<AutoCompleteBoxEntry> _added = new List<AutoCompleteBoxEntry>();

        public string Delimiter { get; set; } = ";";
        public List<AutoCompleteBoxEntry> Entries
        {
            get
            {
                var map = ((ArrayList)ViewState["Suggestions"] ?? new ArrayList()).Cast<Pair>().ToList();
                return Text.Split(new[] { Delimiter }, StringSplitOptions.RemoveEmptyEntries).Select(t => t.Trim()).Where(t => t.Length > 0)
                    .Select(t => new AutoCompleteBoxEntry(t, map.Where(p => (string)p.First == t).Select(p => (string)p.Second).FirstOrDefault() ?? t)).ToList();
            }
        }
        public event AutoCompleteEntryEventHandler EntryAdded;

        protected override bool LoadPostData(string key, NameValueCollection post)
        {
            var before = Entries.Select(e => e.Text).ToList();
            base.LoadPostData(key, post);
            _added.AddRange(Entries.Where(e => !before.Contains(e.Text)));
            return _added.Count > 0;
        }

        protected override void RaisePostDataChangedEvent()
        {
            if (EntryAdded != null) foreach (var e in _added) EntryAdded(this, new AutoCompleteEntryEventArgs(e));
        }
    }
}
