/*
 * Dialog that shows Reporting Services reports as a tree and registers the chosen one in the
 * application's own report table. The tree is loaded only on first load, and only when a reporting
 * database server is configured; otherwise a warning is shown. The tree is built from flat rows
 * linked by ItemID and ParentID, with top-level nodes relabelled. OK refuses a report that is
 * already registered and otherwise copies each row from Query.GetReport into the table before
 * closing.
 */
using System;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using System.Data;
using GarneRel.Reporting;
using GarneRel.Core;

namespace GarneRel.UI.Pages.Reports
{
    using Query = GarneRel.Reporting.Query;
    public class Report_Add : Core.UI.BaseDialog
    {
        protected Telerik.Web.UI.RadCodeBlock RadCodeBlock1;
        protected System.Web.UI.WebControls.Label labelAddReport;
        protected System.Web.UI.WebControls.Panel Panel1;
        protected Telerik.Web.UI.RadTreeView RadTreeViewSSRSReports;
        protected Telerik.Web.UI.RadButton RadButtonOK;
        protected Telerik.Web.UI.RadButton RadButtonCancel;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                if (!string.IsNullOrEmpty(Core.Settings.Reporting_DBServer))
	            {
                    LoadReports();
	            }
                else
                {
                    gui.ShowNotification("Reporting Services has not been registered. Please register the Reporting Services Server in Configuration Manager Settings.", GUI.RadAlertIconType.Warning, Page);
                }
            }
        }        

        private void LoadReports()
        {
            RadTreeViewSSRSReports.DataSource = Query.GetReports();
            RadTreeViewSSRSReports.DataTextField = "Name";
            // ItemID is both the node value and the key that child rows point to through ParentID.
            // This lets the tree build its hierarchy from a flat table.
            RadTreeViewSSRSReports.DataValueField = "ItemID";            
            RadTreeViewSSRSReports.DataFieldID = "ItemID";
            RadTreeViewSSRSReports.DataFieldParentID = "ParentID";
            RadTreeViewSSRSReports.DataBind();
        }

        protected void RadButtonOK_Click(object sender, EventArgs e)
        {
            string reportName = string.Empty;
            string reportID = string.Empty;
            if (RadTreeViewSSRSReports.SelectedNode != null)
            {                
                reportName = RadTreeViewSSRSReports.SelectedNode.Text;
                reportID = RadTreeViewSSRSReports.SelectedNode.Value;

                GarneRel.Core.DAL.ReportItem item = GarneRel.Core.DAL.Report.GetItem(reportID);
                if (item != null)
                {
                    gui.ShowNotification("Selected Report is already registered in database", GUI.RadAlertIconType.Warning, Page);
                    // Returning keeps the dialog open so another report can be chosen.
                    return;
                }


                DataTable dt = Query.GetReport(reportID);
                // One report record is added per returned row, using the row's own ItemID rather
                // than the node value.
                foreach(DataRow dr in dt.Rows)
                {
                    GarneRel.Core.DAL.Report.AddNew(
                        dr["ItemID"].ToString(),
                        dr["Name"].ToString(),
                        dr["Path"].ToString(),
                        dr["ParentID"].ToString(),
                        dr["Description"].ToString());
                }
            }
            // Also reached when no node is selected, so the dialog closes without adding anything.
            GUI.CloseRadWindow(Page);
        }

        protected void RadButtonCancel_Click(object sender, EventArgs e)
        {
            GUI.CloseRadWindow(Page);
        }

        protected void RadTreeViewSSRSReports_NodeDataBound(object sender, Telerik.Web.UI.RadTreeNodeEventArgs e)
        {
            // Every node without a parent gets this label and starts expanded.
            if (e.Node.ParentNode == null)
            {
                e.Node.Text = "All Configuration Manager Reports";
                e.Node.Expanded = true;
            }
            
        }
    }
}
