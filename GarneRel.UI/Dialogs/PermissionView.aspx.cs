/*
 * Read-only page that lists every security group with the class-level and page-level permissions
 * it holds for one system page. The page id comes from the query string. On the first request
 * LoadData looks up the page, keeps its class id, and binds all groups, sorted by name, to the
 * grid. During that bind RadGridDefault_ItemDataBound fills the two permission columns for each
 * row, so the class id must be set before DataBind is called.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using Telerik.Web.UI;

using GarneRel.Core.DAL;
using System.Collections.Generic;

namespace GarneRel.UI.Dialogs
{
    public partial class PermissionView : System.Web.UI.Page
    {
        /// <summary>
        /// Set in LoadData and read by RadGridDefault_ItemDataBound during the same bind. It stays
        /// 0 on any request where LoadData does not reach that assignment.
        /// </summary>
        private Int32 classId = 0; 
        private Int32 pageId = 0;

        protected void Page_Load(object sender, EventArgs e)
        {
            // A missing or non-numeric id leaves pageId at 0.
            Int32.TryParse(Request.QueryString["id"], out pageId);

            if (!this.Page.IsPostBack)
            {
                this.LoadData();
            }
        }

        private void LoadData()
        {
            SystemPageItem systemPage = SystemPage.GetItem(pageId);

            // An unknown page returns before binding, which leaves the grid empty.
            if (systemPage == null) return;

            this.classId = systemPage.SystemClassId;

            IList<SecurityGroupItem> groups = SecurityGroup.GetAll(SecurityGroupItem.Field.Name);

            this.RadGridDefault.DataSource = groups;
            this.RadGridDefault.DataBind();

            // Cells with no roles render as the &nbsp; placeholder and are left unchanged. In
            // other cells "a;b" becomes "a, b".
            foreach (Telerik.Web.UI.GridDataItem item in this.RadGridDefault.Items)
            {
                if (item["Roles"].Text != "&nbsp;")
                    item["Roles"].Text = item["Roles"].Text.Replace(";", ", ");
            }
        }
        protected void RadGridDefault_ItemDataBound(object sender, GridItemEventArgs e)
        {
            if (e.Item is GridDataItem)
            {
                GridDataItem item = (GridDataItem)e.Item;
                
                SecurityGroupItem security = (SecurityGroupItem)item.DataItem;

                if (security != null)
                {
                    string value = "";

                    SecurityClassPermissionItem classPermission = SecurityClassPermission.GetItem(this.classId, security.Id);

                    if (classPermission != null)
                    {
                        // Joins the permission names with ", ", so names A and B become "A, B".
                        // When no permission record exists, the cell keeps its default text.
                        foreach (string s in classPermission.GetPermissions().Values)
                        {
                            if (value != "") value += ", ";
                            value += s;
                        }

                        item["ClassPermissions"].Text = value;
                    }
                    
                    // Reset so the page permissions do not carry on from the class permissions
                    // text.
                    value = "";

                    SecurityPagePermissionItem pagePermission = SecurityPagePermission.GetItem(this.pageId, security.Id);

                    if (pagePermission != null)
                    {
                        foreach (string s in pagePermission.GetPermissions().Values)
                        {
                            if (value != "") value += ", ";
                            value += s;
                        }

                        item["PagePermissions"].Text = value;
                    }
                }
            }
        }
    }
}
