// Stand-in for Microsoft.ReportViewer.WebForms (the SQL Server Reporting Services ReportViewer web control):
// in remote mode it shows the configured report server's report as a plain link and an iframe onto the server's URL access.
using System;
using System.Net;
using System.Security.Principal;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Microsoft.Reporting.WebForms
{
    public enum ProcessingMode { Local, Remote }

    /// <summary>Credentials the viewer would present to the report server.</summary>
    public interface IReportServerCredentials
    {
        WindowsIdentity ImpersonationUser { get; }
        ICredentials NetworkCredentials { get; }
        bool GetFormsCredentials(out Cookie authCookie, out string userName, out string password, out string authority);
    }

    /// <summary>A report on a report server: server URL and report path, kept in the owning viewer's view state.</summary>
    public class ServerReport
    {
        private readonly StateBag state;

        internal ServerReport(StateBag state)
        {
            this.state = state;
        }

        public IReportServerCredentials ReportServerCredentials { get; set; }

        public Uri ReportServerUrl
        {
            get { string url = state["ReportServerUrl"] as string; return url == null ? null : new Uri(url); }
            set { state["ReportServerUrl"] = value == null ? null : value.ToString(); }
        }

        public string ReportPath
        {
            get { return state["ReportPath"] as string; }
            set { state["ReportPath"] = value; }
        }

        /// <summary>The report server's URL-access address that renders this report.</summary>
        public string GetRenderUrl()
        {
            if (ReportServerUrl == null || string.IsNullOrEmpty(ReportPath))
                return null;
            string path = ReportPath.StartsWith("/") ? ReportPath : "/" + ReportPath;
            return ReportServerUrl.ToString().TrimEnd('?') + "?" + HttpUtility.UrlPathEncode(path) + "&rs:Command=Render";
        }
    }

    public class ReportViewer : WebControl
    {
        private ServerReport serverReport;

        public ReportViewer() : base(HtmlTextWriterTag.Div)
        {
        }

        public ProcessingMode ProcessingMode
        {
            get { object mode = ViewState["ProcessingMode"]; return mode == null ? ProcessingMode.Local : (ProcessingMode)mode; }
            set { ViewState["ProcessingMode"] = value; }
        }

        public ServerReport ServerReport
        {
            get { return serverReport ?? (serverReport = new ServerReport(ViewState)); }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            string url = ProcessingMode == ProcessingMode.Remote ? ServerReport.GetRenderUrl() : null;
            if (url == null)
            {
                writer.Write("No report selected.");
                return;
            }
            writer.AddAttribute(HtmlTextWriterAttribute.Href, url);
            writer.AddAttribute(HtmlTextWriterAttribute.Target, "_blank");
            writer.RenderBeginTag(HtmlTextWriterTag.A);
            writer.WriteEncodedText(ServerReport.ReportPath);
            writer.RenderEndTag();
            writer.AddAttribute(HtmlTextWriterAttribute.Src, url);
            writer.AddStyleAttribute(HtmlTextWriterStyle.Width, "100%");
            writer.AddStyleAttribute(HtmlTextWriterStyle.Height, "100%");
            writer.RenderBeginTag(HtmlTextWriterTag.Iframe);
            writer.RenderEndTag();
        }
    }
}
