// Stands in for Telerik UI for ASP.NET AJAX (Telerik.Web.UI): windows, notifications, AJAX containers (full postbacks), script and layout shells.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    [Flags]
    public enum WindowBehaviors { None = 0, Resize = 1, Minimize = 2, Close = 4, Pin = 8, Maximize = 16, Move = 32, Reload = 64, Default = 127 }
    [Flags]
    public enum WindowAutoSizeBehaviors { Default = 0, Width = 1, WidthProportional = 2, Height = 4, HeightProportional = 8 }
    public enum NotificationPosition { TopLeft, TopCenter, TopRight, MiddleLeft, Center, MiddleRight, BottomLeft, BottomCenter, BottomRight }
    public enum NotificationScrolling { Default, None, Auto, X, Y, Both }
    public enum SplitterPaneScrolling { Both, X, Y, None }

    /// <summary>Client helpers the window stand-ins share: a floating frame per window, alert and confirm.</summary>
    internal static class WindowScript
    {
        /// <summary>
        /// center, setSize, autoSize and add_close are empty here, and the modal argument is never
        /// read, so no overlay covers the page; Telerik's client window centers itself, resizes,
        /// attaches close handlers and, when modal, blocks the page behind it. radalert and
        /// radconfirm here use the browser's plain alert and confirm with tags stripped and sizes
        /// ignored, unlike Telerik's styled dialogs that show HTML.
        /// </summary>
        internal const string Helpers =
            "if(!window.__radWin){window.__radWin=function(id,url,title,w,h,modal,onClose){" +
            "var d=document.createElement('div');d.id=id;d.style.cssText='position:fixed;left:50%;top:40px;z-index:10000;background:#fff;border:1px solid #888;box-shadow:0 2px 12px #888;'+" +
            "'width:'+w+';margin-left:calc(-'+w+'/2)';" +
            "var bar=document.createElement('div');bar.style.cssText='background:#ddd;padding:4px;font-weight:bold';bar.textContent=title||'';" +
            "var x=document.createElement('a');x.href='#';x.textContent=' \\u2715';x.style.float='right';bar.appendChild(x);d.appendChild(bar);" +
            "var f=document.createElement('iframe');f.src=url;f.style.cssText='border:0;width:100%;height:'+h;d.appendChild(f);" +
            "var win={BrowserWindow:window,argument:null,get_contentFrame:function(){return f;},get_navigateUrl:function(){return f.src;},get_title:function(){return title;}," +
            "setUrl:function(u){f.src=u;},show:function(){d.style.display='';},center:function(){},setSize:function(){},autoSize:function(){},add_close:function(){}," +
            "close:function(a){d.style.display='none';var fn=onClose&&window[onClose];if(fn)fn(win,{get_argument:function(){return a;}});}};" +
            "f.radWindow=win;x.onclick=function(){win.close();return false;};document.body.appendChild(d);return win;};" +
            "window.radopen=window.radopen||function(u,n){var d=(window.__radWinDefs||{})[n]||{};return __radWin(n||'radopen',u,d.title||'',d.w||'700px',d.h||'500px',true,d.onClose||null);};" +
            "window.radalert=window.radalert||function(m,w,h,t,cb){alert((t?t+'\\n\\n':'')+String(m).replace(/<[^>]*>/g,''));if(typeof cb=='function')cb();};" +
            "window.radconfirm=window.radconfirm||function(m,cb,w,h,o,t){var r=confirm((t?t+'\\n\\n':'')+String(m).replace(/<[^>]*>/g,''));var fn=typeof cb=='function'?cb:window[cb];if(fn)fn(r);};}";

        internal static void Register(Page page)
        {
            page.ClientScript.RegisterClientScriptBlock(typeof(WindowScript), "helpers", Helpers, true);
        }

        internal static string Js(string s) { return "'" + HttpUtility.JavaScriptStringEncode(s ?? "") + "'"; }
    }

    /// <summary>A dialog window: a floating frame showing NavigateUrl, opened when the page loads if VisibleOnPageLoad.</summary>
    public class RadWindow : WebControl
    {
        public string NavigateUrl { get; set; }
        public string Title { get; set; }
        public bool Modal { get; set; }
        /// <summary>
        /// Behaviors, AutoSizeBehaviors, AutoSize, EnableShadow, KeepInScreenBounds,
        /// ShowContentDuringLoad and VisibleStatusbar are stored but never read in this stub,
        /// whereas Telerik applies them to the window.
        /// </summary>
        public WindowBehaviors Behaviors { get; set; } = WindowBehaviors.Default;
        public WindowAutoSizeBehaviors AutoSizeBehaviors { get; set; }
        public bool AutoSize { get; set; }
        public bool EnableShadow { get; set; }
        public bool KeepInScreenBounds { get; set; }
        public bool ShowContentDuringLoad { get; set; } = true;
        public bool VisibleOnPageLoad { get; set; }
        public bool VisibleStatusbar { get; set; } = true;
        public string OnClientClose { get; set; }
        public Unit MinWidth { get; set; }
        public Unit MinHeight { get; set; }

        internal string OpenScript()
        {
            Unit w = Width.IsEmpty ? (MinWidth.IsEmpty ? Unit.Pixel(700) : MinWidth) : Width;
            Unit h = Height.IsEmpty ? (MinHeight.IsEmpty ? Unit.Pixel(500) : MinHeight) : Height;
            return "__radWin(" + WindowScript.Js(ClientID) + "," + WindowScript.Js(ResolveClientUrl(NavigateUrl ?? "about:blank")) + "," + WindowScript.Js(Title) + "," +
                WindowScript.Js(w.ToString()) + "," + WindowScript.Js(h.ToString()) + "," + (Modal ? "true" : "false") + "," + WindowScript.Js(OnClientClose) + ");";
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            WindowScript.Register(Page);
            // radopen(url, ID) opens a declared window with its own title, size and close handler.
            Page.ClientScript.RegisterStartupScript(typeof(RadWindow), "def" + ClientID, "(window.__radWinDefs=window.__radWinDefs||{})[" + WindowScript.Js(ID) + "]={title:" + WindowScript.Js(Title) +
                ",w:" + WindowScript.Js(Width.IsEmpty ? "" : Width.ToString()) + ",h:" + WindowScript.Js(Height.IsEmpty ? "" : Height.ToString()) + ",onClose:" + WindowScript.Js(OnClientClose) + "};", true);
            if (VisibleOnPageLoad && !string.IsNullOrEmpty(NavigateUrl))
                Page.ClientScript.RegisterStartupScript(typeof(RadWindow), ClientID, "window.addEventListener('load',function(){" + OpenScript() + "});", true);
        }

        protected override void Render(HtmlTextWriter writer) { }
    }

    /// <summary>Holds the page's windows and raises alert and confirm boxes on the client.</summary>
    [ParseChildren(true)]
    [PersistChildren(false)]
    public class RadWindowManager : WebControl, INamingContainer
    {
        readonly List<string> _scripts = new List<string>();
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public List<RadWindow> Windows { get; } = new List<RadWindow>();
        /// <summary>The close handler of the windows that name none themselves.</summary>
        public string OnClientClose { get; set; }

        public void RadConfirm(string text, string clientCallBackFunction, int? width, int? height, object callerObj, string title)
        {
            // callerObj is dropped, and width and height go to a client function that ignores
            // them.
            _scripts.Add("radconfirm(" + WindowScript.Js(text) + "," + WindowScript.Js(clientCallBackFunction) + "," + (width ?? 0) + "," + (height ?? 0) + ",null," + WindowScript.Js(title) + ");");
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            WindowScript.Register(Page);
            foreach (var w in Windows)
            {
                if (string.IsNullOrEmpty(w.OnClientClose)) w.OnClientClose = OnClientClose;
                if (w.Parent == null) Controls.Add(w);
            }
            if (_scripts.Count > 0)
                Page.ClientScript.RegisterStartupScript(typeof(RadWindowManager), ClientID, "window.addEventListener('load',function(){" + string.Concat(_scripts) + "});", true);
        }

        protected override void Render(HtmlTextWriter writer) { RenderChildren(writer); }
    }

    public class RadNotificationEventArgs : EventArgs
    {
    }
    public delegate void RadNotificationEventHandler(object sender, RadNotificationEventArgs e);

    /// <summary>A toast box rendered when Show() was called on this request (or VisibleOnPageLoad), closing itself after AutoCloseDelay.</summary>
    public class RadNotification : WebControl, INamingContainer
    {
        bool _show;
        readonly Panel _content = new Panel();

        public string Text { get; set; }
        public string Title { get; set; }
        public string TitleIcon { get; set; }
        public string ContentIcon { get; set; }
        public string Value { get; set; }
        public bool ShowCloseButton { get; set; } = true;
        public bool EnableRoundedCorners { get; set; }
        public bool VisibleOnPageLoad { get; set; }
        public int AutoCloseDelay { get; set; } = 3000;
        /// <summary>
        /// ShowInterval, TitleIcon, ContentIcon and EnableRoundedCorners are never read and
        /// CallbackUpdate is never raised in this stub, whereas Telerik shows the notification
        /// again every ShowInterval milliseconds and draws the icons.
        /// </summary>
        public int ShowInterval { get; set; }
        public NotificationScrolling ContentScrolling { get; set; }
        public NotificationPosition Position { get; set; } = NotificationPosition.BottomRight;
        public Panel ContentContainer { get { return _content; } }
        public event RadNotificationEventHandler CallbackUpdate;
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [TemplateInstance(TemplateInstance.Single)]
        public ITemplate ContentTemplate { get; set; }

        public void Show() { _show = true; }

        protected override void CreateChildControls()
        {
            Controls.Add(_content);
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            EnsureChildControls();
            if (ContentTemplate != null) ContentTemplate.InstantiateIn(_content);
        }

        protected override void Render(HtmlTextWriter w)
        {
            if (!_show && !VisibleOnPageLoad) return;
            string pos = Position.ToString();
            w.AddStyleAttribute("position", "fixed");
            w.AddStyleAttribute("z-index", "10001");
            w.AddStyleAttribute(pos.StartsWith("Top") ? "top" : pos.StartsWith("Bottom") ? "bottom" : "top", pos.StartsWith("Middle") || pos == "Center" ? "40%" : "10px");
            w.AddStyleAttribute(pos.EndsWith("Left") ? "left" : pos.EndsWith("Right") ? "right" : "left", pos.EndsWith("Left") || pos.EndsWith("Right") ? "10px" : "35%");
            w.AddStyleAttribute("background", "#fff");
            w.AddStyleAttribute("border", "1px solid #888");
            w.AddStyleAttribute("padding", "6px");
            w.AddStyleAttribute(HtmlTextWriterStyle.Width, Width.IsEmpty ? "300px" : Width.ToString());
            w.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            if (!string.IsNullOrEmpty(CssClass)) w.AddAttribute(HtmlTextWriterAttribute.Class, CssClass);
            w.RenderBeginTag(HtmlTextWriterTag.Div);
            w.RenderBeginTag(HtmlTextWriterTag.Strong);
            w.WriteEncodedText(Title ?? "");
            w.RenderEndTag();
            if (ShowCloseButton)
            {
                w.AddAttribute(HtmlTextWriterAttribute.Href, "#");
                w.AddAttribute(HtmlTextWriterAttribute.Onclick, "this.parentNode.style.display='none';return false;");
                w.AddStyleAttribute("float", "right");
                w.RenderBeginTag(HtmlTextWriterTag.A);
                w.Write("&#x2715;");
                w.RenderEndTag();
            }
            if (!_content.Height.IsEmpty) w.AddStyleAttribute(HtmlTextWriterStyle.Height, _content.Height.ToString());
            string overflow = ContentScrolling == NotificationScrolling.Auto ? "auto" : ContentScrolling == NotificationScrolling.Y ? "hidden auto" :
                ContentScrolling == NotificationScrolling.X ? "auto hidden" : ContentScrolling == NotificationScrolling.Both ? "scroll" : null;
            if (overflow != null) w.AddStyleAttribute(HtmlTextWriterStyle.Overflow, overflow);
            w.RenderBeginTag(HtmlTextWriterTag.Div);
            w.Write(Text ?? "");
            foreach (Control c in _content.Controls) c.RenderControl(w);
            w.RenderEndTag();
            w.RenderEndTag();
            if (AutoCloseDelay > 0)
                w.Write("<script type=\"text/javascript\">setTimeout(function(){var n=document.getElementById('" + ClientID + "');if(n)n.style.display='none';}," + AutoCloseDelay + ");</script>");
        }
    }

    public class AjaxRequestEventArgs : EventArgs
    {
        public AjaxRequestEventArgs(string argument) { Argument = argument; }
        public string Argument { get; private set; }
    }
    public delegate void RadAjaxControlAjaxRequestEventHandler(object sender, AjaxRequestEventArgs e);

    /// <summary>
    /// Ajax manager: requests are full postbacks here. The client call ajaxRequest(arg) (on the
    /// object window.__radAjax[clientId]) posts back and raises AjaxRequest.
    /// </summary>
    [ParseChildren(true)]
    [PersistChildren(false)]
    public class RadAjaxManager : Control, IPostBackEventHandler
    {
        public event RadAjaxControlAjaxRequestEventHandler AjaxRequest;

        public void RaisePostBackEvent(string eventArgument)
        {
            if (AjaxRequest != null) AjaxRequest(this, new AjaxRequestEventArgs(eventArgument));
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            string call = Page.ClientScript.GetPostBackEventReference(this, "__ARG__").Replace("'__ARG__'", "a");
            Page.ClientScript.RegisterStartupScript(typeof(RadAjaxManager), ClientID,
                "window.__radAjax=window.__radAjax||{};window.__radAjax['" + ClientID + "']={ajaxRequest:function(a){" + call + ";}};", true);
        }
    }

    public class RadAjaxManagerProxy : Control
    {
    }

    /// <summary>A plain panel; its requests are full postbacks.</summary>
    public class RadAjaxPanel : Panel
    {
        public string LoadingPanelID { get; set; }
    }

    /// <summary>Shown only during AJAX requests, so never shown here.</summary>
    public class RadAjaxLoadingPanel : Panel
    {
        protected override void Render(HtmlTextWriter writer) { }
    }

    /// <summary>Container of script or code blocks; renders its content.</summary>
    public class RadCodeBlock : Control { }
    public class RadScriptBlock : Control { }

    public class RadScriptManager : ScriptManager
    {
    }

    /// <summary>Style shells that add nothing to the page.</summary>
    public class RadFormDecorator : WebControl
    {
        protected override void Render(HtmlTextWriter writer) { }
    }

    public class RadSkinManager : WebControl
    {
        protected override void Render(HtmlTextWriter writer) { }
    }

    public class RadStyleSheetManager : WebControl
    {
        protected override void Render(HtmlTextWriter writer) { }
    }

    /// <summary>Tip text shown as a box when Show() was called or VisibleOnPageLoad, else as its target's title.</summary>
    public class RadToolTip : WebControl
    {
        bool _show;
        public string Text { get; set; }
        public string Title { get; set; }
        public string TargetControlID { get; set; }
        public bool VisibleOnPageLoad { get; set; }
        public void Show() { _show = true; }

        protected override void Render(HtmlTextWriter w)
        {
            if (!_show && !VisibleOnPageLoad)
            {
                Control target = string.IsNullOrEmpty(TargetControlID) ? null : DataHelper.Find(this, TargetControlID);
                string id = target != null ? target.ClientID : TargetControlID;
                if (!string.IsNullOrEmpty(id) && !string.IsNullOrEmpty(Text))
                    w.Write("<script type=\"text/javascript\">(function(){var t=document.getElementById('" + HttpUtility.JavaScriptStringEncode(id) +
                        "');if(t)t.title='" + HttpUtility.JavaScriptStringEncode(Text) + "';})();</script>");
                return;
            }
            w.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            w.AddStyleAttribute("border", "1px solid #888");
            w.AddStyleAttribute("padding", "4px");
            w.RenderBeginTag(HtmlTextWriterTag.Div);
            if (!string.IsNullOrEmpty(Title)) { w.RenderBeginTag(HtmlTextWriterTag.Strong); w.WriteEncodedText(Title); w.RenderEndTag(); w.WriteBreak(); }
            w.Write(Text ?? "");
            RenderChildren(w);
            w.RenderEndTag();
        }
    }

    public class RadToolTipManager : WebControl
    {
        /// <summary>
        /// Renders nothing, so this manager gives no element a tooltip, unlike Telerik, which
        /// attaches tooltips to its targets.
        /// </summary>
        protected override void Render(HtmlTextWriter writer) { }
    }

    /// <summary>Layout container of panes.</summary>
    [ParseChildren(false)]
    [PersistChildren(true)]
    public class RadSplitter : WebControl
    {
        public RadSplitter() : base(HtmlTextWriterTag.Div) { }
        public bool VisibleDuringInit { get; set; } = true;
        public Orientation Orientation { get; set; }
    }

    public class RadPane : Panel
    {
        public SplitterPaneScrolling Scrolling { get; set; }
        public string ContentUrl { get; set; }
        public bool Collapsed { get; set; }

        protected override void AddAttributesToRender(HtmlTextWriter w)
        {
            base.AddAttributesToRender(w);
            w.AddStyleAttribute(HtmlTextWriterStyle.Overflow, Scrolling == SplitterPaneScrolling.None ? "hidden" : "auto");
            if (Collapsed) w.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
        }

        protected override void RenderContents(HtmlTextWriter w)
        {
            if (!string.IsNullOrEmpty(ContentUrl))
                w.Write("<iframe src=\"" + HttpUtility.HtmlAttributeEncode(ResolveClientUrl(ContentUrl)) + "\" style=\"border:0;width:100%;height:100%\"></iframe>");
            base.RenderContents(w);
        }
    }

    public class RadSplitBar : WebControl
    {
        /// <summary>
        /// Renders nothing, so panes cannot be resized by dragging, unlike Telerik's split bar.
        /// </summary>
        protected override void Render(HtmlTextWriter writer) { }
    }
}
