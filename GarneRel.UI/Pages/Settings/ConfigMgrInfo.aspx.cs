/*
 * Read-only dialog with a grid bound to the data returned by GarneRel.ConfigMgr.Query.GetSMSData.
 * The data is fetched again each time the grid asks for its data source.
 */
#region

using System;
using GarneRel.Core.UI;
using Telerik.Web.UI;

#endregion

namespace GarneRel.UI.Pages.Settings
{
    public class ConfigMgrInfo : BaseDialog
    {
        protected RadGrid RadGridDefault;

        protected void Page_Load(object sender, EventArgs e)
        {
        }


        #region RadGrid events

        protected void RadGridDefault_NeedDataSource(object source,
            GridNeedDataSourceEventArgs e)
        {            
            RadGridDefault.DataSource = GarneRel.ConfigMgr.Query.GetSMSData();            
        }

        #endregion        
    } //Class
}
