// Stands in for Telerik UI for ASP.NET AJAX (Telerik.Web.UI): shared item, collection and data helpers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    /// <summary>An item of a list, menu, tree or strip: a WebControl whose state its owner keeps.</summary>
    [ParseChildren(true)]
    [PersistChildren(false)]
    public abstract class ControlItem : WebControl, INamingContainer
    {
        protected ControlItem() : base(HtmlTextWriterTag.Li) { }

        public virtual string Text { get { return (string)ViewState["Text"] ?? ""; } set { ViewState["Text"] = value; } }
        public virtual string Value { get { return (string)ViewState["Value"] ?? ""; } set { ViewState["Value"] = value; } }
        public string NavigateUrl { get { return (string)ViewState["NavigateUrl"] ?? ""; } set { ViewState["NavigateUrl"] = value; } }
        public string ImageUrl { get { return (string)ViewState["ImageUrl"] ?? ""; } set { ViewState["ImageUrl"] = value; } }
        public object DataItem { get; set; }

        internal IList OwnerList;
        internal ControlItem ParentItem;
        Control _ownerControl;
        internal Control OwnerControl
        {
            get { return _ownerControl ?? (ParentItem == null ? null : ParentItem.OwnerControl); }
            set { _ownerControl = value; }
        }

        string Url(string url) { return OwnerControl == null ? url : OwnerControl.ResolveClientUrl(url); }

        public int Index { get { return OwnerList == null ? -1 : OwnerList.IndexOf(this); } }

        public void Remove()
        {
            if (OwnerList != null) OwnerList.Remove(this);
        }

        /// <summary>The items under this one, when the item can hold any.</summary>
        internal virtual IList SubItems { get { return null; } }
        internal virtual ControlItem NewSubItem() { return null; }

        internal IEnumerable<ControlItem> Descendants()
        {
            if (SubItems == null) yield break;
            foreach (ControlItem c in SubItems)
            {
                yield return c;
                foreach (ControlItem d in c.Descendants()) yield return d;
            }
        }

        internal object SaveItem()
        {
            var bag = new ArrayList();
            foreach (string key in ViewState.Keys) if (!key.StartsWith("_!")) bag.Add(new Pair(key, ViewState[key]));
            var attrs = new ArrayList();
            foreach (string key in Attributes.Keys) attrs.Add(new Pair(key, Attributes[key]));
            object style = ControlStyleCreated ? new object[] { CssClass, ForeColor, BackColor, Font.Bold } : null;
            return new object[] { bag, Visible, Enabled, style, attrs, SubItems == null ? null : Items.Save(SubItems) };
        }

        internal void LoadItem(object state)
        {
            var a = (object[])state;
            foreach (Pair p in (ArrayList)a[0]) ViewState[(string)p.First] = p.Second;
            Visible = (bool)a[1];
            Enabled = (bool)a[2];
            var style = (object[])a[3];
            if (style != null)
            {
                CssClass = (string)style[0];
                ForeColor = (System.Drawing.Color)style[1];
                BackColor = (System.Drawing.Color)style[2];
                Font.Bold = (bool)style[3];
            }
            foreach (Pair p in (ArrayList)a[4]) Attributes[(string)p.First] = (string)p.Second;
            if (SubItems != null && a[5] != null) Items.Load(SubItems, a[5], NewSubItem);
        }

        internal void RenderChildControls(HtmlTextWriter w) { RenderChildren(w); }

        /// <summary>Anchor text with image and link, as menus, trees and strips show an item.</summary>
        internal void RenderLink(HtmlTextWriter w, string postBackScript)
        {
            if (!string.IsNullOrEmpty(ToolTip)) w.AddAttribute(HtmlTextWriterAttribute.Title, ToolTip);
            if (!string.IsNullOrEmpty(CssClass)) w.AddAttribute(HtmlTextWriterAttribute.Class, CssClass);
            if (!Enabled) w.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
            else if (!string.IsNullOrEmpty(NavigateUrl)) w.AddAttribute(HtmlTextWriterAttribute.Href, Url(NavigateUrl));
            else if (postBackScript != null) w.AddAttribute(HtmlTextWriterAttribute.Href, "javascript:" + postBackScript);
            foreach (string key in Attributes.Keys) w.AddAttribute(key, Attributes[key]);
            w.RenderBeginTag(HtmlTextWriterTag.A);
            if (!string.IsNullOrEmpty(ImageUrl))
            {
                w.AddAttribute(HtmlTextWriterAttribute.Src, Url(ImageUrl));
                w.AddAttribute(HtmlTextWriterAttribute.Alt, "");
                w.RenderBeginTag(HtmlTextWriterTag.Img);
                w.RenderEndTag();
            }
            w.WriteEncodedText(Text);
            w.RenderEndTag();
        }
    }

    /// <summary>Typed item list that keeps each item's owner and place.</summary>
    public class ControlItemCollection<T> : Collection<T> where T : ControlItem
    {
        internal readonly Control Owner;
        internal readonly ControlItem ParentItem;

        public ControlItemCollection(Control owner) : this(owner, null) { }
        internal ControlItemCollection(Control owner, ControlItem parent) { Owner = owner; ParentItem = parent; }

        protected override void InsertItem(int index, T item)
        {
            // An item belongs to one collection: adding it again moves it.
            if (item.OwnerList != null && item.OwnerList.Contains(item))
            {
                int old = item.OwnerList.IndexOf(item);
                item.OwnerList.Remove(item);
                if (item.OwnerList == this && old < index) index--;
            }
            item.OwnerList = this;
            item.ParentItem = ParentItem;
            item.OwnerControl = Owner;
            base.InsertItem(index, item);
        }

        public void AddRange(IEnumerable<T> items)
        {
            foreach (T i in items.ToList()) Add(i);
        }

        public T FindItemByText(string text) { return FindItemByText(text, false); }
        public T FindItemByText(string text, bool ignoreCase)
        {
            return this.FirstOrDefault(i => string.Equals(i.Text, text, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal));
        }
        public T FindItemByValue(string value) { return FindItemByValue(value, false); }
        public T FindItemByValue(string value, bool ignoreCase)
        {
            return this.FirstOrDefault(i => string.Equals(i.Value, value, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal));
        }
    }

    internal static class Items
    {
        internal static object Save(IList list)
        {
            var a = new object[list.Count];
            for (int i = 0; i < a.Length; i++) a[i] = ((ControlItem)list[i]).SaveItem();
            return a;
        }

        /// <summary>Restores items in place when the same number stands (declared items keep their controls), else rebuilds the list.</summary>
        internal static void Load(IList list, object state, Func<ControlItem> factory)
        {
            var saved = (object[])state;
            if (list.Count != saved.Length)
            {
                list.Clear();
                foreach (object s in saved) list.Add(factory());
            }
            for (int i = 0; i < saved.Length; i++) ((ControlItem)list[i]).LoadItem(saved[i]);
        }

        internal static IEnumerable<T> Flatten<T>(IEnumerable<T> roots) where T : ControlItem
        {
            foreach (T r in roots)
            {
                yield return r;
                foreach (ControlItem d in r.Descendants()) yield return (T)d;
            }
        }
    }

    /// <summary>Turns a data source (DataTable, DataSet, IListSource, IEnumerable or a DataSourceID) into rows.</summary>
    internal static class DataHelper
    {
        internal static IEnumerable Resolve(Control owner, object source, string sourceId)
        {
            if (source == null && !string.IsNullOrEmpty(sourceId))
            {
                Control c = Find(owner, sourceId);
                var ds = c as IDataSource;
                if (ds == null) return null;
                IEnumerable result = null;
                ds.GetView("").Select(DataSourceSelectArguments.Empty, data => result = data);
                return result;
            }
            if (source is DataSet) source = ((DataSet)source).Tables.Count > 0 ? ((DataSet)source).Tables[0] : null;
            if (source is DataTable) return ((DataTable)source).DefaultView;
            if (source is IListSource) return ((IListSource)source).GetList();
            return source as IEnumerable;
        }

        internal static Control Find(Control owner, string id)
        {
            for (Control nc = owner.NamingContainer ?? owner; nc != null; nc = nc.NamingContainer)
            {
                Control c = nc.FindControl(id);
                if (c != null) return c;
                if (nc.NamingContainer == null) break;
            }
            return owner.Page == null ? null : owner.Page.FindControl(id);
        }

        internal static string Field(object item, string field)
        {
            if (item == null) return "";
            if (string.IsNullOrEmpty(field)) return Convert.ToString(item);
            object v = DataBinder.GetPropertyValue(item, field);
            return v == null || v == DBNull.Value ? "" : Convert.ToString(v);
        }

        internal static object Raw(object item, string field)
        {
            if (item == null || string.IsNullOrEmpty(field)) return null;
            object v = DataBinder.Eval(item, field);
            return v == DBNull.Value ? null : v;
        }
    }

    /// <summary>Lets markup give a Type by name (DataType="System.String").</summary>
    public class TypeNameConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) { return sourceType == typeof(string); }
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) { return destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor) || destinationType == typeof(string); }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            return Type.GetType((string)value, true);
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            var t = (Type)value;
            if (destinationType == typeof(string)) return t.AssemblyQualifiedName;
            return new System.ComponentModel.Design.Serialization.InstanceDescriptor(typeof(Type).GetMethod("GetType", new[] { typeof(string) }), new object[] { t.AssemblyQualifiedName });
        }
    }

    /// <summary>Base of the data-bound list controls: binds DataSource or DataSourceID.</summary>
    public abstract class RadDataBoundControl : DataBoundControl, IPostBackDataHandler
    {
        public string DataTextField { get { return (string)ViewState["DataTextField"] ?? ""; } set { ViewState["DataTextField"] = value; } }
        public string DataValueField { get { return (string)ViewState["DataValueField"] ?? ""; } set { ViewState["DataValueField"] = value; } }

        public override void DataBind()
        {
            OnDataBinding(EventArgs.Empty);
            PerformDataBinding(DataHelper.Resolve(this, DataSource, DataSourceID));
            OnDataBound(EventArgs.Empty);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (Page != null) Page.RegisterRequiresPostBack(this);
        }

        protected virtual bool LoadPostData(string postDataKey, System.Collections.Specialized.NameValueCollection postCollection) { return false; }
        protected virtual void RaisePostDataChangedEvent() { }
        bool IPostBackDataHandler.LoadPostData(string k, System.Collections.Specialized.NameValueCollection c) { return LoadPostData(k, c); }
        void IPostBackDataHandler.RaisePostDataChangedEvent() { RaisePostDataChangedEvent(); }

        internal string PostBackScript(string arg)
        {
            return Page == null ? "" : Page.ClientScript.GetPostBackEventReference(this, arg);
        }
    }
}
