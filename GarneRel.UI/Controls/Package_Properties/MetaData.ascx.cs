/*
 * Lists the metadata entries of the session's package in a Telerik grid, and wires client scripts
 * that open add and edit forms with the package id and row id. The grid pulls its rows through
 * RadGridMeta_NeedDataSoure, and each bound data row gets its edit script in
 * RadGridMeta_ItemDataBound. A delete command unlinks and deletes one entry and then rebinds,
 * which runs the data-source handler again. When the stored package has SoftwareOrder set, the
 * main table is marked disabled on every request.
 */
using System;
using System.Collections.Generic;
using GarneRel.Core.DAL;
using Telerik.Web.UI;

namespace GarneRel.UI.Controls.Package_Properties
{
    public partial class MetaData : System.Web.UI.UserControl
    {
        #region Variables

        private int packageId = 0;
        /// <summary>
        /// Held per control instance, so each request keeps its own list.
        /// </summary>
        private IList<MetaDataItem> linkedMeta = null;

        #endregion Variables

        #region Page Event Handling

        protected void Page_Load(object sender, EventArgs e)
        {
            int.TryParse((string)Session["PackagePropertyID"], out packageId);

            // Only a nonzero id is looked up; a package that is not found leaves the table
            // enabled.
            if (packageId != 0)
            {
                var item = Software.GetItem(packageId);
                if (item != null && item.SoftwareOrder)
                {
                    tableMain.Attributes.Add("disabled", "true");
                }
            }

            if (!IsPostBack)
            {
                // The script's return value decides whether the button's own postback goes ahead;
                // for package 12 the handler reads return ShowAddMetaDataForm('12');.
                RadButtonAddNew.Attributes["onclick"] =
                    string.Format("return ShowAddMetaDataForm('{0}');", packageId.ToString());
                // The Description and ValidationExpression columns are looked up by unique name
                // and set not to display; this is done on the first load only.
                RadGridMeta.MasterTableView.GetColumnSafe("Description").Display = false;
                RadGridMeta.MasterTableView.GetColumnSafe("ValidationExpression").Display = false;
            }
        }

        protected void RadGridMeta_NeedDataSoure(object sender, GridNeedDataSourceEventArgs e)
        {
            // With no package, DataSource stays unset and this handler supplies no rows.
            if (packageId == 0) return;
            linkedMeta = GarneRel.Core.DAL.MetaData.GetAll(packageId);

            // An empty list is replaced by an empty string array, so the grid still gets a data
            // source and shows no rows.
            if (linkedMeta.Count > 0)
                RadGridMeta.DataSource = linkedMeta;
            else
                RadGridMeta.DataSource = new string[] { };
        }

        protected void RadGridMeta_ItemDataBound(object sender, GridItemEventArgs e)
        {
            if (e.Item is GridDataItem)
            {
                var item = e.Item as GridDataItem;
                // Controls[0] of the EditPackageColumn cell is cast to ImageButton; the cast
                // throws if that cell holds any other control first.
                System.Web.UI.WebControls.ImageButton imgBtn =
                   (System.Web.UI.WebControls.ImageButton)item["EditPackageColumn"].Controls[0];

                // The row id comes from the text of the id cell; for example, package 12 and row 5
                // give return ShowEditMetaDataForm('12','5');.
                imgBtn.Attributes["onclick"] =
                    string.Format("return ShowEditMetaDataForm('{0}','{1}');",
                    packageId.ToString(), item["id"].Text);
            }
        }

        protected void RadGridMeta_ItemCommand(object sender, GridCommandEventArgs e)
        {
            var item = e.Item as GridDataItem;
            // ToLower makes the command match case-insensitive, so Delete and DELETE both take the
            // delete branch.
            switch (e.CommandName.ToLower())
            {
                case "delete":
                    // The id cell text must parse as an int; otherwise int.Parse throws
                    // FormatException.
                    var metaItem = GarneRel.Core.DAL.MetaData.GetItem(int.Parse(item["id"].Text));
                    if (metaItem != null)
                    {
                        if (metaItem.Id == int.Parse(item["id"].Text))
                        {
                            var swPackage = Software.GetItem(packageId);
                            if (swPackage != null)
                            {
                                // The entry is unlinked from the package before it is deleted, and
                                // only when the package is found; Rebind then fires NeedDataSoure
                                // so the grid reloads without the removed row.
                                metaItem.RemoveFromPackage(swPackage);
                                metaItem.Delete();
                                RadGridMeta.Rebind();
                            }
                        }
                    }
                    break;
            }
        }

        #endregion Page Event Handling
    }
}
