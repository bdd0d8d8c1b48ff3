/*
 * Dialog that asks for a deployment name and sends it back to the opening window only when the
 * name is not already taken. Page_Load rebuilds the list of taken names on every request from the
 * comma-separated "exclude" query-string value. The OK handler checks the typed name against that
 * list and either closes with the name or shows a warning. Cancel closes without a value.
 */
using System;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using System.Collections.Generic;
using System.Linq;
using GarneRel.Core;

namespace GarneRel.UI.Pages.Packages
{
    public class Deployment_Add : Core.UI.BaseDialog
    {
        protected System.Web.UI.WebControls.Label LabelAddDeploymentDesc;
        protected Telerik.Web.UI.RadTextBox RadTextBoxName;
        protected Telerik.Web.UI.RadButton RadButtonOK;
        protected Telerik.Web.UI.RadButton RadButtonCancel;

        private List<string> excludeList = new List<string>();

        protected void Page_Load(object sender, EventArgs e)
        {
            string _excludeListCommaSeparated = !string.IsNullOrEmpty(Request.QueryString["exclude"]) ? Request.QueryString["exclude"].ToString() : string.Empty;
            // Splits on commas with no trimming, so "a, b" yields "a" and " b". A name typed as
            // "b" would then not match.
            if (_excludeListCommaSeparated != "") excludeList = _excludeListCommaSeparated.Split(',').ToList();
        }

        protected void RadButtonOK_Click(object sender, EventArgs e)
        {
            // List.Contains compares exact, case-sensitive strings, so "Prod" and "prod" count as
            // different names.
            if (!excludeList.Contains(RadTextBoxName.Text))
            {
                GUI.CloseRadWindow(Page, RadTextBoxName.Text);
            }
            else
            {
                // The dialog stays open here, so the user can edit the name and press OK again.
                gui.ShowNotification("A deployment with the name '" + RadTextBoxName.Text + "' already exists", GUI.RadAlertIconType.Warning, Page);                
            }            
        }

        protected void RadButtonCancel_Click(object sender, EventArgs e)
        {
            GUI.CloseRadWindow(Page);
        }
    }
}
