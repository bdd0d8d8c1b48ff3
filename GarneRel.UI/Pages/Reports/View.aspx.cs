/*
 * Shows a report from a reporting server in a ReportViewer dialog. On first load only, Page_Load
 * reads the report id from the query string and calls LoadReport when the user is a system admin,
 * has view permission on the "reports" class, or has the id in their own report list. LoadReport
 * looks up the report's path, takes the first registered reporting server, and attaches stored
 * credentials when that server uses Custom authentication. It then sets the server URL and the
 * report path and binds the viewer.
 */
using System;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using Microsoft.Reporting.WebForms;
using GarneRel.Reporting;
using System.Net;
using System.Security.Principal;
using GarneRel.Core.DAL;
using System.Linq;
using GarneRel.Core;

namespace GarneRel.UI.Pages.Reports
{
    public class View : Core.UI.BaseDialog
    {
        protected Microsoft.Reporting.WebForms.ReportViewer ReportViewerCM;

        private int itemId = 0;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // TryParse leaves itemId at 0 for a missing or non-numeric id, so the > 0 check
                // stops anything from loading.
                int.TryParse(Request.QueryString["id"], out itemId);
                if (itemId > 0 && (IsSystemAdmin || HasClassPermission(SystemClass.GetItem("reports").Id, Security.PermissionType.view) || GlobalSettings.UserReports().Contains(itemId)))
                {
                    LoadReport(itemId);
                }
            }
        }

        private void LoadReport(int reportID)
        {
            ReportItem ri = GarneRel.Core.DAL.Report.GetItem(reportID);
            // An unknown report id leaves the viewer empty and shows no message.
            if (ri != null)
            {
                ReportViewerCM.ProcessingMode = ProcessingMode.Remote;
                // Only the first registered server is used. With no servers, the else branch shows
                // an error.
                ReportingServerItem rsi = ReportingServer.GetAll().FirstOrDefault();

                if (rsi != null)
                {
                    // The mode is compared by enum name. Any other mode sets no credentials.
                    if (rsi.AuthenticationMode == ReportingServer.AuthenticationMode.Custom.ToString())
                    {
                        CustomReportCredentials CrCredentials = new CustomReportCredentials(rsi.UserName, DPAPICrypt.Decrypt(rsi.UserPwd));
                        ReportViewerCM.ServerReport.ReportServerCredentials = CrCredentials;
                    }
                    // The credentials are set before the URL and path, so they are in place when
                    // DataBind loads the report.
                    ReportViewerCM.ServerReport.ReportServerUrl = new System.Uri(rsi.ServerURL);
                    ReportViewerCM.ServerReport.ReportPath = ri.Path;
                    ReportViewerCM.DataBind();
                }
                else
                {
                    gui.ShowNotification("Reporting Server is not registered, cannot load report", GUI.RadAlertIconType.Error, Page);
                }
            }
        }


        private class CustomReportCredentials : Microsoft.Reporting.WebForms.IReportServerCredentials
        {

            private string _UserName;
            private string _PassWord;
            private string _DomainName;


            public CustomReportCredentials(string UserName, string PassWord)
            {
                _UserName = UserName;
                _PassWord = PassWord;
            }


            public WindowsIdentity ImpersonationUser
            {

                get
                {

                    // Use default identity.
                    return null;
                }
            }


            public ICredentials NetworkCredentials
            {

                get
                {
                    // Builds a user name and password credential with no domain part.
                    return new NetworkCredential(_UserName, _PassWord);
                }
            }

            public bool GetFormsCredentials(out Cookie authCookie, out string user, out string password, out string authority)
            {

                // Do not use forms credentials to authenticate.
                authCookie = null;
                user = password = authority = null;
                return false;
            }
        }
    }
}
