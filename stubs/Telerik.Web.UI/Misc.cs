// Stands in for Telerik UI for ASP.NET AJAX (Telerik.Web.UI): tab strip, multi-page, wizard, persistence, file explorer and its content provider base and chart series.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml.Linq;
using Telerik.Web.UI.PersistenceFramework;
using Telerik.Web.UI.Widgets;

namespace Telerik.Web.UI
{
    public class RadTab : ControlItem
    {
        public RadTab() { }
        public RadTab(string text) { Text = text; }
        public RadTab(string text, string value) { Text = text; Value = value; }
        public bool Selected { get { return (bool?)ViewState["Selected"] ?? false; } set { ViewState["Selected"] = value; } }
        public string PageViewID { get { return (string)ViewState["PageViewID"] ?? ""; } set { ViewState["PageViewID"] = value; } }
    }

    public class RadTabCollection : ControlItemCollection<RadTab>
    {
        public RadTabCollection(Control owner) : base(owner) { }
        public RadTab FindTabByValue(string value) { return FindItemByValue(value); }
        public RadTab FindTabByValue(string value, bool ignoreCase) { return FindItemByValue(value, ignoreCase); }
    }

    public class RadTabStripEventArgs : EventArgs
    {
        public RadTabStripEventArgs(RadTab tab) { Tab = tab; }
        public RadTab Tab { get; private set; }
    }
    public delegate void RadTabStripEventHandler(object sender, RadTabStripEventArgs e);

    /// <summary>Row of tabs; a click posts back, selects the tab (and the page view of MultiPageID) and raises TabClick.</summary>
    public class RadTabStrip : RadNavigationControl
    {
        readonly RadTabCollection _tabs;

        public RadTabStrip() { _tabs = new RadTabCollection(this); }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public RadTabCollection Tabs { get { return _tabs; } }
        internal override IList RootItems { get { return _tabs; } }
        internal override ControlItem NewItem() { return new RadTab(); }
        public string MultiPageID { get; set; }
        public event RadTabStripEventHandler TabClick;

        /// <summary>An index set before the tabs exist (markup) applies once they do.</summary>
        public int SelectedIndex
        {
            get { var t = SelectedTab; return t == null ? -1 : _tabs.IndexOf(t); }
            set
            {
                ViewState["SelectedIndex"] = value;
                for (int i = 0; i < _tabs.Count; i++) _tabs[i].Selected = i == value;
                SyncPage();
            }
        }
        public RadTab SelectedTab
        {
            get
            {
                var t = _tabs.FirstOrDefault(x => x.Selected);
                int i = (int?)ViewState["SelectedIndex"] ?? -1;
                if (t == null && i >= 0 && i < _tabs.Count) (t = _tabs[i]).Selected = true;
                return t;
            }
        }
        public RadTab FindTabByValue(string value) { return _tabs.FindTabByValue(value); }

        RadMultiPage MultiPage { get { return string.IsNullOrEmpty(MultiPageID) ? null : DataHelper.Find(this, MultiPageID) as RadMultiPage; } }

        void SyncPage()
        {
            var page = MultiPage;
            var tab = SelectedTab;
            if (page == null || tab == null) return;
            var view = tab.PageViewID != "" ? page.FindPageViewByID(tab.PageViewID) : null;
            page.SelectedIndex = view != null ? page.PageViews.IndexOf(view) : _tabs.IndexOf(tab);
        }

        internal override void OnItemEvent(string action, ControlItem item, string extra)
        {
            SelectedIndex = _tabs.IndexOf((RadTab)item);
            if (TabClick != null) TabClick(this, new RadTabStripEventArgs((RadTab)item));
        }

        /// <summary>
        /// Tabs render as plain inline spans, bold when selected, and each enabled tab's link posts
        /// back. Telerik instead renders a skinned list and switches tabs on the client, posting
        /// back only when AutoPostBack is set.
        /// </summary>
        protected override void RenderContents(HtmlTextWriter w)
        {
            _ = SelectedTab;
            foreach (RadTab tab in _tabs)
            {
                if (!tab.Visible) continue;
                w.AddStyleAttribute("display", "inline-block");
                w.AddStyleAttribute("padding", "2px 8px");
                if (tab.Selected) w.AddStyleAttribute("font-weight", "bold");
                w.RenderBeginTag(HtmlTextWriterTag.Span);
                tab.RenderLink(w, Enabled && tab.Enabled ? ItemScript("click", tab) : null);
                w.RenderEndTag();
            }
        }
    }

    /// <summary>A page of a RadMultiPage; with a ContentUrl it shows that page in a frame.</summary>
    public class RadPageView : Panel
    {
        protected override void RenderContents(HtmlTextWriter w)
        {
            if (!string.IsNullOrEmpty(ContentUrl))
                w.Write("<iframe src=\"" + HttpUtility.HtmlAttributeEncode(ResolveClientUrl(ContentUrl)) + "\" style=\"border:0;width:100%;height:600px\"></iframe>");
            base.RenderContents(w);
        }

        public bool Selected
        {
            get { var mp = Parent as RadMultiPage; return mp != null && mp.SelectedIndex == mp.PageViews.IndexOf(this); }
            set { var mp = Parent as RadMultiPage; if (mp != null && value) mp.SelectedIndex = mp.PageViews.IndexOf(this); }
        }
        public string ContentUrl { get; set; }
    }

    public class RadPageViewCollection : IEnumerable<RadPageView>
    {
        readonly RadMultiPage _owner;
        internal RadPageViewCollection(RadMultiPage owner) { _owner = owner; }
        List<RadPageView> Views { get { return _owner.Controls.OfType<RadPageView>().ToList(); } }
        public int Count { get { return Views.Count; } }
        public RadPageView this[int index] { get { return Views[index]; } }
        public int IndexOf(RadPageView view) { return Views.IndexOf(view); }
        public void Add(RadPageView view) { _owner.Controls.Add(view); }
        public IEnumerator<RadPageView> GetEnumerator() { return Views.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class RadMultiPageEventArgs : EventArgs
    {
        public RadMultiPageEventArgs(RadPageView pageView) { PageView = pageView; }
        public RadPageView PageView { get; private set; }
    }
    public delegate void RadMultiPageEventHandler(object sender, RadMultiPageEventArgs e);

    /// <summary>
    /// Stack of page views showing the selected one. Page views added after Init are recreated on
    /// postback (by ID) and raise PageViewCreated so their content can be added again.
    /// </summary>
    [ParseChildren(false)]
    [PersistChildren(true)]
    public class RadMultiPage : WebControl
    {
        List<string> _dynamic = new List<string>();
        public RadMultiPage() : base(HtmlTextWriterTag.Div) { }

        public RadPageViewCollection PageViews { get { return new RadPageViewCollection(this); } }
        public int SelectedIndex { get { return (int?)ViewState["SelectedIndex"] ?? -1; } set { ViewState["SelectedIndex"] = value; } }
        public event RadMultiPageEventHandler PageViewCreated;

        public RadPageView FindPageViewByID(string id) { return PageViews.FirstOrDefault(p => p.ID == id); }

        protected override void AddedControl(Control control, int index)
        {
            base.AddedControl(control, index);
            var view = control as RadPageView;
            if (view == null || !IsTrackingViewState) return;
            if (string.IsNullOrEmpty(view.ID)) view.ID = "pv" + Controls.Count;
            if (!_dynamic.Contains(view.ID)) _dynamic.Add(view.ID);
            if (PageViewCreated != null) PageViewCreated(this, new RadMultiPageEventArgs(view));
        }

        protected override object SaveViewState() { return new Pair(base.SaveViewState(), _dynamic.ToArray()); }

        protected override void LoadViewState(object savedState)
        {
            var p = (Pair)savedState;
            base.LoadViewState(p.First);
            foreach (string id in (string[])p.Second)
                if (FindPageViewByID(id) == null) Controls.Add(new RadPageView { ID = id });
        }

        protected override void RenderContents(HtmlTextWriter w)
        {
            var views = PageViews.ToList();
            for (int i = 0; i < views.Count; i++)
            {
                if (i != SelectedIndex)
                    views[i].Style["display"] = "none";
                else views[i].Style.Remove("display");
                views[i].RenderControl(w);
            }
        }
    }

    public class RadWizardStep : Panel
    {
        public string Title { get; set; }
        public bool CausesValidation { get; set; } = true;
        public string ValidationGroup { get; set; }
        public RadWizard Wizard { get { return Parent as RadWizard; } }
        public int Index { get { return Wizard == null ? -1 : Wizard.WizardSteps.IndexOf(this); } }
    }

    public class RadWizardStepCollection : Collection<RadWizardStep>
    {
        readonly RadWizard _owner;
        internal RadWizardStepCollection(RadWizard owner) { _owner = owner; }
        protected override void InsertItem(int index, RadWizardStep item) { base.InsertItem(index, item); _owner.Controls.AddAt(index, item); }
        protected override void RemoveItem(int index) { _owner.Controls.Remove(this[index]); base.RemoveItem(index); }
        protected override void ClearItems() { foreach (var s in this) _owner.Controls.Remove(s); base.ClearItems(); }
    }

    public class WizardEventArgs : EventArgs
    {
        public WizardEventArgs(int currentStepIndex, int nextStepIndex) { CurrentStepIndex = currentStepIndex; NextStepIndex = nextStepIndex; }
        public int CurrentStepIndex { get; private set; }
        public int NextStepIndex { get; set; }
        public bool Cancel { get; set; }
    }
    public delegate void WizardEventHandler(object sender, WizardEventArgs e);

    /// <summary>Step-by-step container: shows the active step and Previous/Next/Finish/Cancel buttons that post back.</summary>
    [ParseChildren(true)]
    [PersistChildren(false)]
    public class RadWizard : WebControl, INamingContainer, IPostBackEventHandler
    {
        readonly RadWizardStepCollection _steps;
        public RadWizard() : base(HtmlTextWriterTag.Div) { _steps = new RadWizardStepCollection(this); }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public RadWizardStepCollection WizardSteps { get { return _steps; } }
        public int ActiveStepIndex { get { return (int?)ViewState["ActiveStepIndex"] ?? 0; } set { ViewState["ActiveStepIndex"] = value; } }
        public RadWizardStep ActiveStep { get { int i = ActiveStepIndex; return i >= 0 && i < _steps.Count ? _steps[i] : null; } }
        public bool DisplayCancelButton { get; set; }

        public event WizardEventHandler NextButtonClick;
        public event WizardEventHandler PreviousButtonClick;
        public event WizardEventHandler FinishButtonClick;
        public event WizardEventHandler CancelButtonClick;
        public event EventHandler ActiveStepChanged;

        int? _leaving;

        /// <summary>
        /// The real wizard moves between steps on the client, so on a Previous, Next or step click the step it
        /// moves to is active from the start of the postback; the events then come as usual.
        /// </summary>
        protected override void LoadViewState(object savedState)
        {
            base.LoadViewState(savedState);
            if (Page == null || Page.Request.Form["__EVENTTARGET"] != UniqueID) return;
            string a = Page.Request.Form["__EVENTARGUMENT"];
            int n, current = ActiveStepIndex, next = a == "next" ? current + 1 : a == "prev" ? current - 1 : int.TryParse(a, out n) ? n : current;
            next = Math.Max(0, Math.Min(next, _steps.Count - 1));
            if (next == current) return;
            _leaving = current;
            ActiveStepIndex = next;
        }

        public void RaisePostBackEvent(string argument)
        {
            int current = _leaving ?? ActiveStepIndex, next = current;
            WizardEventHandler handler = null;
            switch (argument)
            {
                case "next": next = current + 1; handler = NextButtonClick; break;
                case "prev": next = current - 1; handler = PreviousButtonClick; break;
                case "finish": handler = FinishButtonClick; break;
                case "cancel": handler = CancelButtonClick; break;
                default:
                    int n;
                    if (!int.TryParse(argument, out n)) return;
                    next = n;
                    break;
            }
            var leaving = current < _steps.Count ? _steps[current] : null;
            if ((argument == "next" || argument == "finish") && leaving != null && leaving.CausesValidation && Page != null)
            {
                Page.Validate(leaving.ValidationGroup);
                if (!Page.IsValid) { ActiveStepIndex = current; return; }
            }
            next = Math.Max(0, Math.Min(next, _steps.Count - 1));
            var e = new WizardEventArgs(current, next);
            if (handler != null) handler(this, e);
            if (argument == "finish" || argument == "cancel") return;
            // A handler may cancel, name another step, or set ActiveStepIndex itself; the last wins.
            if (e.Cancel) ActiveStepIndex = current;
            else if (ActiveStepIndex == (_leaving == null ? current : next)) ActiveStepIndex = Math.Max(0, Math.Min(e.NextStepIndex, _steps.Count - 1));
            if (ActiveStepIndex != current && ActiveStepChanged != null) ActiveStepChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Titles, steps and buttons render as plain markup with inline styles, and every button
        /// posts back. Telerik renders a skinned navigation bar and button area instead.
        /// </summary>
        protected override void RenderContents(HtmlTextWriter w)
        {
            string Post(string a) { return Page.ClientScript.GetPostBackEventReference(this, a); }
            w.RenderBeginTag(HtmlTextWriterTag.Div);
            for (int i = 0; i < _steps.Count; i++)
            {
                if (!_steps[i].Visible) continue;
                if (i == ActiveStepIndex) w.AddStyleAttribute(HtmlTextWriterStyle.FontWeight, "bold");
                w.AddStyleAttribute("margin-right", "12px");
                w.RenderBeginTag(HtmlTextWriterTag.Span);
                w.WriteEncodedText(_steps[i].Title ?? ("Step " + (i + 1)));
                w.RenderEndTag();
            }
            w.RenderEndTag();
            // Every step is on the page, as with the real wizard, so the inputs of the other steps post back too.
            foreach (var s in _steps)
            {
                if (s == ActiveStep) s.Style.Remove("display"); else s.Style["display"] = "none";
                s.RenderControl(w);
            }
            w.RenderBeginTag(HtmlTextWriterTag.Div);
            Action<string, string, bool> button = (text, arg, on) =>
            {
                if (!on) return;
                w.AddAttribute(HtmlTextWriterAttribute.Type, "button");
                w.AddAttribute(HtmlTextWriterAttribute.Value, text);
                w.AddAttribute(HtmlTextWriterAttribute.Onclick, Post(arg));
                if (!Enabled || ActiveStep != null && !ActiveStep.Enabled) w.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
                w.RenderBeginTag(HtmlTextWriterTag.Input);
                w.RenderEndTag();
                w.Write(" ");
            };
            bool last = ActiveStepIndex >= _steps.Count - 1;
            button("Previous", "prev", ActiveStepIndex > 0);
            button("Next", "next", !last);
            button("Finish", "finish", last);
            button("Cancel", "cancel", DisplayCancelButton || CancelButtonClick != null);
            w.RenderEndTag();
        }
    }

    /// <summary>Where each control's saved settings go.</summary>
    public class PersistenceSetting
    {
        public PersistenceSetting() { }
        public PersistenceSetting(string controlID) { ControlID = controlID; }
        public string ControlID { get; set; }
    }

    public class ControlSetting
    {
        public string Name { get; set; }
        public object Value { get; set; }
    }

    public class RadControlState
    {
        public string UniqueId { get; set; }
        public List<ControlSetting> ControlSettings { get; } = new List<ControlSetting>();
    }

    public class PersistenceManagerLoadAllStateEventArgs : EventArgs
    {
        public PersistenceManagerLoadAllStateEventArgs(List<RadControlState> settings) { Settings = settings; }
        public List<RadControlState> Settings { get; private set; }
    }
    public delegate void PersistenceManagerLoadAllStateEventHandler(object sender, PersistenceManagerLoadAllStateEventArgs e);

    /// <summary>
    /// Saves and restores chosen controls' settings (grid columns, sort, filter and page size;
    /// list selections; texts) as XML through the storage provider under StorageProviderKey.
    /// </summary>
    [ParseChildren(true)]
    [PersistChildren(false)]
    public class RadPersistenceManager : Control
    {
        const string Columns = "MasterTableView.ColumnSettings";

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public List<PersistenceSetting> PersistenceSettings { get; } = new List<PersistenceSetting>();
        public IStateStorageProvider StorageProvider { get; set; }
        public string StorageProviderKey { get; set; }
        public event PersistenceManagerLoadAllStateEventHandler LoadSettings;

        IEnumerable<Control> Targets
        {
            get { return PersistenceSettings.Select(s => DataHelper.Find(this, s.ControlID)).Where(c => c != null); }
        }

        public void SaveState()
        {
            var root = new XElement("RadControlStates");
            foreach (Control c in Targets)
            {
                var state = new RadControlState { UniqueId = c.UniqueID };
                Capture(c, state.ControlSettings);
                root.Add(new XElement("RadControlState", new XElement("UniqueId", state.UniqueId),
                    new XElement("ControlSettings", state.ControlSettings.Select(s =>
                        new XElement("ControlSetting", new XElement("Name", s.Name), new XElement("Value", new XAttribute("Type", "System.String"), Convert.ToString(s.Value)))))));
            }
            // When no StorageProvider is set, this line throws a NullReferenceException, and so
            // does the matching call in LoadState. Telerik falls back to its default file storage
            // under App_Data when no provider is given.
            StorageProvider.SaveStateToStorage(StorageProviderKey, root.ToString(SaveOptions.DisableFormatting));
        }

        public void LoadState()
        {
            string xml = StorageProvider.LoadStateFromStorage(StorageProviderKey);
            if (string.IsNullOrEmpty(xml)) return;
            var states = XElement.Parse(xml).Elements("RadControlState").Select(e =>
            {
                var s = new RadControlState { UniqueId = (string)e.Element("UniqueId") };
                foreach (var cs in e.Descendants("ControlSetting"))
                    s.ControlSettings.Add(new ControlSetting { Name = (string)cs.Element("Name"), Value = (string)cs.Element("Value") });
                return s;
            }).ToList();
            if (LoadSettings != null) LoadSettings(this, new PersistenceManagerLoadAllStateEventArgs(states));
            foreach (Control c in Targets)
            {
                var s = states.FirstOrDefault(x => x.UniqueId == c.UniqueID);
                if (s != null) Apply(c, s.ControlSettings.ToDictionary(x => x.Name, x => Convert.ToString(x.Value)));
            }
        }

        static void Capture(Control c, List<ControlSetting> settings)
        {
            Action<string, object> add = (n, v) => settings.Add(new ControlSetting { Name = n, Value = v });
            var grid = c as RadGrid;
            if (grid != null)
            {
                var t = grid.MasterTableView;
                add(Columns, string.Join(";", t.Columns.Select(col => string.Join("|", col.UniqueName, col.Display, col.Visible, col.OrderIndex,
                    col.HeaderStyle.Width, col.CurrentFilterFunction, HttpUtility.UrlEncode(col.CurrentFilterValue)))));
                add("MasterTableView.FilterExpression", t.FilterExpression);
                add("MasterTableView.SortExpressions", t.SortExpressions.GetSortString());
                add("MasterTableView.PageSize", t.PageSize);
                return;
            }
            if (c is RadComboBox) add("SelectedValue", ((RadComboBox)c).SelectedValue);
            else if (c is ListControl) add("SelectedValue", ((ListControl)c).SelectedValue);
            else if (c is ICheckBoxControl) add("Checked", ((ICheckBoxControl)c).Checked);
            else if (c is ITextControl) add("Text", ((ITextControl)c).Text);
        }

        static void Apply(Control c, Dictionary<string, string> s)
        {
            string v;
            var grid = c as RadGrid;
            if (grid != null)
            {
                var t = grid.MasterTableView;
                if (s.TryGetValue(Columns, out v))
                    foreach (string[] p in v.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Split('|')))
                    {
                        var col = t.Columns.FindByUniqueNameSafe(p[0]);
                        if (col == null || p.Length < 7) continue;
                        col.Display = bool.Parse(p[1]);
                        col.Visible = bool.Parse(p[2]);
                        col.OrderIndex = int.Parse(p[3]);
                        col.HeaderStyle.Width = Unit.Parse(p[4]);
                        col.CurrentFilterFunction = (GridKnownFunction)Enum.Parse(typeof(GridKnownFunction), p[5]);
                        col.CurrentFilterValue = HttpUtility.UrlDecode(p[6]);
                    }
                if (s.TryGetValue("MasterTableView.FilterExpression", out v)) t.FilterExpression = v;
                if (s.TryGetValue("MasterTableView.SortExpressions", out v))
                {
                    t.SortExpressions.Clear();
                    foreach (string part in v.Split(new[] { ", " }, StringSplitOptions.RemoveEmptyEntries)) t.SortExpressions.AddSortExpression(part);
                }
                int n;
                if (s.TryGetValue("MasterTableView.PageSize", out v) && int.TryParse(v, out n)) t.PageSize = n;
                return;
            }
            if (s.TryGetValue("SelectedValue", out v))
            {
                if (c is RadComboBox) ((RadComboBox)c).SelectedValue = v;
                else if (c is ListControl) ((ListControl)c).SelectedValue = v;
            }
            if (s.TryGetValue("Checked", out v) && c is ICheckBoxControl) ((ICheckBoxControl)c).Checked = bool.Parse(v);
            if (s.TryGetValue("Text", out v) && c is ITextControl) ((ITextControl)c).Text = v;
        }
    }

    public class FileManagerDialogConfiguration
    {
        public string ContentProviderTypeName { get; set; }
        public string[] ViewPaths { get; set; } = new string[0];
        public string[] UploadPaths { get; set; } = new string[0];
        public string[] DeletePaths { get; set; } = new string[0];
        public string[] SearchPatterns { get; set; } = new[] { "*.*" };
    }

    /// <summary>
    /// Folder browser over the first view path, through the content provider that
    /// Configuration.ContentProviderTypeName names: folders post back to open them; a file click calls
    /// the client function OnClientItemSelected with an item exposing get_path() and get_name().
    /// Where the provider grants Upload, a file input stores into the folder; items it grants Delete
    /// get a delete link. CurrentFolder reads "/root/sub/".
    /// </summary>
    public class RadFileExplorer : WebControl, IPostBackEventHandler
    {
        FileBrowserContentProvider _provider;
        DirectoryItem _folders, _files;
        public FileManagerDialogConfiguration Configuration { get; } = new FileManagerDialogConfiguration();
        public string OnClientItemSelected { get; set; }
        string Relative { get { return (string)ViewState["Relative"] ?? ""; } set { ViewState["Relative"] = value; } }
        string Root { get { return Configuration.ViewPaths.FirstOrDefault() ?? ""; } }
        string Folder { get { return Path.Combine(Root, Relative.Replace('/', Path.DirectorySeparatorChar)); } }

        public string CurrentFolder
        {
            get
            {
                string name = Root.TrimEnd('\\', '/').Split('\\', '/').LastOrDefault() ?? "";
                return "/" + name + "/" + (Relative == "" ? "" : Relative.Replace('\\', '/') + "/");
            }
        }

        FileBrowserContentProvider Provider
        {
            get
            {
                // An unset ContentProviderTypeName makes Type.GetType throw here. Telerik uses its
                // FileSystemContentProvider when no provider type is named.
                return _provider ?? (_provider = (FileBrowserContentProvider)Activator.CreateInstance(Type.GetType(Configuration.ContentProviderTypeName, true),
                    Context, Configuration.SearchPatterns, Configuration.ViewPaths, Configuration.UploadPaths, Configuration.DeletePaths, "", ""));
            }
        }

        static bool Allows(PathPermissions granted, PathPermissions wanted) { return (granted & wanted) == wanted; }

        public void RaisePostBackEvent(string argument)
        {
            if (argument == "upload")
            {
                HttpPostedFile posted = Context.Request.Files[UniqueID + "$file"];
                if (posted != null && posted.ContentLength > 0)
                {
                    var file = new UploadedFile(posted);
                    Provider.StoreFile(file, Folder, file.GetName());
                }
                return;
            }
            if (argument.StartsWith("delete:"))
            {
                string name = argument.Substring(7);
                DirectoryItem folders = Provider.ResolveRootDirectoryAsTree(Folder), files = Provider.ResolveDirectory(Folder);
                if (folders != null && folders.Directories.Any(d => d.Name == name)) Provider.DeleteDirectory(Path.Combine(Folder, name));
                else if (files != null && files.Files.Any(f => f.Name == name)) Provider.DeleteFile(Path.Combine(Folder, name));
                return;
            }
            string next = argument == ".." ? (Relative.Contains("/") ? Relative.Substring(0, Relative.LastIndexOf('/')) : "") : (Relative == "" ? argument : Relative + "/" + argument);
            if (next.Split('/').Any(p => p == ".." || p == ".")) return;
            Relative = next;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (Root == "") return;
            _folders = Provider.ResolveRootDirectoryAsTree(Folder);
            _files = Provider.ResolveDirectory(Folder);
            if (_folders != null && Allows(_folders.Permissions, PathPermissions.Upload) && Page.Form != null) Page.Form.Enctype = "multipart/form-data";
        }

        /// <summary>
        /// The explorer renders as a plain list of links that post back. Telerik renders a folder
        /// tree, a file grid and a toolbar.
        /// </summary>
        protected override void RenderContents(HtmlTextWriter w)
        {
            w.WriteEncodedText(CurrentFolder);
            if (_folders == null || _files == null) return;
            Action<string, string> a = (text, href) =>
            {
                w.AddAttribute(HtmlTextWriterAttribute.Href, href);
                w.RenderBeginTag(HtmlTextWriterTag.A);
                w.WriteEncodedText(text);
                w.RenderEndTag();
            };
            Action<string, string, string> li = (text, href, deletable) =>
            {
                w.RenderBeginTag(HtmlTextWriterTag.Li);
                a(text, href);
                if (deletable != null) a(" [delete]", "javascript:" + Page.ClientScript.GetPostBackEventReference(this, "delete:" + deletable));
                w.RenderEndTag();
            };
            w.RenderBeginTag(HtmlTextWriterTag.Ul);
            if (Relative != "") li("..", "javascript:" + Page.ClientScript.GetPostBackEventReference(this, ".."), null);
            foreach (DirectoryItem d in _folders.Directories)
                li(d.Name + "/", "javascript:" + Page.ClientScript.GetPostBackEventReference(this, d.Name), Allows(d.Permissions, PathPermissions.Delete) ? d.Name : null);
            foreach (FileItem f in _files.Files)
            {
                string item = "{get_path:function(){return '" + HttpUtility.JavaScriptStringEncode(CurrentFolder + f.Name) + "';},get_name:function(){return '" + HttpUtility.JavaScriptStringEncode(f.Name) + "';}}";
                li(f.Name, "javascript:void((window['" + HttpUtility.JavaScriptStringEncode(OnClientItemSelected ?? "") + "']||function(){})(null,{get_item:function(){return " + item + ";}}))",
                    Allows(f.Permissions, PathPermissions.Delete) ? f.Name : null);
            }
            w.RenderEndTag();
            if (!Allows(_folders.Permissions, PathPermissions.Upload)) return;
            w.AddAttribute(HtmlTextWriterAttribute.Type, "file");
            w.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID + "$file");
            w.RenderBeginTag(HtmlTextWriterTag.Input);
            w.RenderEndTag();
            w.AddAttribute(HtmlTextWriterAttribute.Type, "button");
            w.AddAttribute(HtmlTextWriterAttribute.Value, "Upload");
            w.AddAttribute(HtmlTextWriterAttribute.Onclick, Page.ClientScript.GetPostBackEventReference(this, "upload"));
            w.RenderBeginTag(HtmlTextWriterTag.Input);
            w.RenderEndTag();
        }
    }

    public class SeriesItem
    {
        public string Name { get; set; }
        public decimal? YValue { get; set; }
    }

    public class SeriesAppearance
    {
        public string DataFormatString { get; set; }
    }

    /// <summary>Pie chart series data: named slices with values.</summary>
    public class PieSeries
    {
        public List<SeriesItem> Items { get; } = new List<SeriesItem>();
        public SeriesAppearance LabelsAppearance { get; } = new SeriesAppearance();
        public SeriesAppearance TooltipsAppearance { get; } = new SeriesAppearance();
    }

    public class TargetInput
    {
        public TargetInput() { }
        public TargetInput(string controlID, bool enabled) { ControlID = controlID; Enabled = enabled; }
        public string ControlID { get; set; }
        public bool Enabled { get; set; }
    }

    public class InputSettingValidation
    {
        public bool IsRequired { get; set; }
    }

    /// <summary>Validation setting for text boxes of an input manager (settings only; no manager here applies it).</summary>
    public class RegExpTextBoxSetting
    {
        public string BehaviorID { get; set; }
        public string ValidationExpression { get; set; }
        public InputSettingValidation Validation { get; } = new InputSettingValidation();
        public List<TargetInput> TargetControls { get; } = new List<TargetInput>();
    }
}

namespace Telerik.Web.UI.Widgets
{
    [Flags]
    public enum PathPermissions { Read = 1, Upload = 2, Delete = 4 }

    public class FileItem
    {
        public FileItem(string name, string extension, long length, string location, string url, string tag, PathPermissions permissions)
        {
            Name = name; Extension = extension; Length = length; Location = location; Url = url; Tag = tag; Permissions = permissions;
        }
        public string Name { get; private set; }
        public string Extension { get; private set; }
        public long Length { get; private set; }
        public string Location { get; private set; }
        public string Url { get; private set; }
        public string Tag { get; private set; }
        public PathPermissions Permissions { get; private set; }
    }

    public class DirectoryItem
    {
        public DirectoryItem(string name, string location, string fullPath, string tag, PathPermissions permissions, FileItem[] files, DirectoryItem[] directories)
        {
            Name = name; Location = location; FullPath = fullPath; Tag = tag; Permissions = permissions;
            Files = files ?? new FileItem[0];
            Directories = directories ?? new DirectoryItem[0];
        }
        public string Name { get; private set; }
        public string Location { get; private set; }
        public string FullPath { get; private set; }
        public string Tag { get; private set; }
        public PathPermissions Permissions { get; private set; }
        public FileItem[] Files { get; private set; }
        public DirectoryItem[] Directories { get; private set; }
    }

    /// <summary>
    /// Storage behind RadFileExplorer, made from Configuration.ContentProviderTypeName with the
    /// configuration's paths; the explorer passes folder paths as the view path spells them.
    /// </summary>
    public abstract class FileBrowserContentProvider
    {
        protected FileBrowserContentProvider(HttpContext context, string[] searchPatterns, string[] viewPaths, string[] uploadPaths, string[] deletePaths, string selectedUrl, string selectedItemTag)
        {
            Context = context; SearchPatterns = searchPatterns; ViewPaths = viewPaths; UploadPaths = uploadPaths; DeletePaths = deletePaths; SelectedUrl = selectedUrl;
        }
        protected HttpContext Context { get; private set; }
        protected string[] SearchPatterns { get; private set; }
        protected string[] ViewPaths { get; private set; }
        protected string[] UploadPaths { get; private set; }
        protected string[] DeletePaths { get; private set; }
        protected string SelectedUrl { get; set; }
        /// <summary>The folder at path with its sub folders in Directories.</summary>
        public abstract DirectoryItem ResolveRootDirectoryAsTree(string path);
        /// <summary>The folder at path with its files in Files.</summary>
        public abstract DirectoryItem ResolveDirectory(string path);
        public abstract string StoreFile(UploadedFile file, string path, string name, params string[] arguments);
        public abstract string DeleteFile(string path);
        public abstract string DeleteDirectory(string path);
    }
}

namespace Telerik.Web.UI.PersistenceFramework
{
    public interface IStateStorageProvider
    {
        void SaveStateToStorage(string key, string serializedState);
        string LoadStateFromStorage(string key);
    }
}

namespace Telerik.Web.UI.Upload
{
    [Flags]
    public enum ProgressIndicators { None = 0, TotalProgressBar = 1, TotalProgress = 2, TotalProgressPercent = 4, RequestSize = 8, FilesCountBar = 16, FilesCount = 32, FilesCountPercent = 64, SelectedFilesCount = 128, CurrentFileName = 256, TimeElapsed = 512, TimeEstimated = 1024, TransferSpeed = 2048, All = 4095 }
}
