/*
 * Reports landing page on the shared base page class. Its load handler is empty, so the page adds
 * no logic of its own.
 */
using System;
using System.Management;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using GarneRel.ConfigMgr;
using GarneRel.Core.DAL;
using System.Web.UI.WebControls;
using GarneRel.Core;

namespace GarneRel.UI.Pages.Reports
{
    public class Default : Core.UI.BasePage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            
        }
    }
}
