/*
 * Hosts a file-browser dialog that reports the chosen file and folder back to whatever opened it.
 * On load, query-string values set the browsable root, a caller ID and an optional search pattern,
 * and the explorer is pointed at the file-system content provider. Close shuts the window with no
 * result; Save trims the current folder path and closes with the combined result.
 */
using System;
using System.Web.UI;
using System.Drawing.Design;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using Telerik.Web.UI;

using Microsoft.ConfigurationManagement.ManagementProvider;

using GarneRel.Core;
using GarneRel.Core.UI;
using GarneRel.Core.Providers;

namespace GarneRel.UI.Dialogs
{
    public partial class FileExplorer : BaseDialog
    {
        #region Properties

        /// <summary>
        /// Both fields stay empty unless the query string supplies them; callerID is returned
        /// unchanged as the last part of the save result.
        /// </summary>
        private string callerID = String.Empty;
        private string rootFolder = String.Empty;

        #endregion

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!String.IsNullOrEmpty(this.Request.QueryString["rootFolder"]))
            {
                this.rootFolder = this.Request.QueryString["rootFolder"].ToString();
            }

            // The root folder is browsed only where it lies inside a repository folder of the portal.
            if (!String.IsNullOrEmpty(this.rootFolder) && !FileSystemProvider.IsInsideAny(this.rootFolder, GarneRel.Core.DAL.Repository.GetAll(null).ConvertAll(r => r.RepPath).ToArray()))
                this.rootFolder = String.Empty;

            // The explorer gets exactly one view path, which is the empty string when rootFolder
            // was absent or cleared.
            string[] viewPaths = { this.rootFolder };

            this.RadFileExplorerMain.Configuration.ContentProviderTypeName = typeof(FileSystemProvider).AssemblyQualifiedName;
            this.RadFileExplorerMain.Configuration.ViewPaths = viewPaths;

            if (!String.IsNullOrEmpty(this.Request.QueryString["callerid"]))
            {
                this.callerID = this.Request.QueryString["callerid"].ToString();
            }

            if (!String.IsNullOrEmpty(this.Request.QueryString["pattern"]))
            {

                string[] SearchPatterns = { this.Request.QueryString["pattern"].ToString() };
                this.RadFileExplorerMain.Configuration.SearchPatterns = SearchPatterns;
            }
        
        }

        protected void RadButtonClose_Click(object sender, EventArgs e)
        {
            GUI.CloseRadWindow(this.Page);
        }

        protected void RadButtonSave_Click(object sender, EventArgs e)
        {
            string currentFolder = this.RadFileExplorerMain.CurrentFolder;

            // Strips text up to the first slash twice, then one trailing slash: "/A/B/C/" becomes
            // "A/B/C/", then "B/C/", then "B/C". A one-character result counts as no folder.
            if (this.RadFileExplorerMain.CurrentFolder.Contains("/"))
            {
                currentFolder = this.RadFileExplorerMain.CurrentFolder.Substring(this.RadFileExplorerMain.CurrentFolder.IndexOf("/") + 1);
                if (currentFolder.Contains("/")) currentFolder = currentFolder.Substring(currentFolder.IndexOf("/") + 1);
                if (currentFolder.EndsWith("/")) currentFolder = currentFolder.Substring(0, currentFolder.Length - 1);
                if (currentFolder.Length == 1) currentFolder = String.Empty;
            }
            // File name, folder and caller ID are joined by "$$" in that order; an empty part
            // still keeps its separators.
            GUI.CloseRadWindow(this.Page, this.HiddenFieldFileName.Value + "$$" + currentFolder + "$$" + callerID);
        }
    }
}
