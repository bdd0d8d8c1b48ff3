/*
 * Shows two Telerik list boxes for assigning categories to the package whose id is read from
 * session state. Every category starts in the source box, and those already linked to the package
 * are moved into the destination box. Page_Load parses the id on each request but fills the boxes
 * only on the first load, so postbacks keep whatever the boxes already hold. The hosting page can
 * call SetControlHeight to give both boxes the same height for the context it names.
 */
using System;
using System.Collections.Generic;
using GarneRel.Core.DAL;
using Telerik.Web.UI;

namespace GarneRel.UI.Controls.Package_Properties
{
    public partial class Categories : System.Web.UI.UserControl
    {
        #region Variables

        /// <summary>
        /// Stays 0 when the session value is missing or not a whole number, because TryParse writes
        /// 0 on failure; that 0 is then passed on as the package id.
        /// </summary>
        private int packageId = 0;

        #endregion Variables

        #region Page Events

        protected void Page_Load(object sender, EventArgs e)
        {
            int.TryParse((string)Session["PackagePropertyID"], out packageId);

            if (!IsPostBack)
            {
                PopulateCategories(packageId);
            }
        }

        #endregion Page Events

        /// <summary>
        /// Set the control height depending on the context. The package properties have more room.
        /// </summary>
        public void SetControlHeight(Caller callerSite)
        {
            // Any Caller value not handled below keeps this 145-pixel default; for example,
            // PublishWizard gives both boxes 125 pixels.
            int newheight = 145;

            switch (callerSite)
            {
                case Caller.PackageProperties:
                    newheight = 145;
                    break;
                case Caller.PublishWizard:
                    newheight = 125;
                    break;
            }

            RadListBoxSourceCategories.Height = new System.Web.UI.WebControls.Unit(newheight, System.Web.UI.WebControls.UnitType.Pixel);
            RadListBoxDestinationCategories.Height = new System.Web.UI.WebControls.Unit(newheight, System.Web.UI.WebControls.UnitType.Pixel);
        }

        private void PopulateCategories(int itemId)
        {
            // Loads all categories ordered by the Name field, plus the link rows whose software
            // key equals the given id.
            IList<CategoryItem> dataSource = Category.GetAll(CategoryItem.Field.Name);
            IList<SoftwareToCategoryItem> linked = SoftwareToCategory.GetByField(SoftwareToCategoryItem.Field.FK_SoftwareID, CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, itemId);

            RadListBoxSourceCategories.DataSource = dataSource;
            RadListBoxSourceCategories.DataTextField = "Path";
            RadListBoxSourceCategories.DataValueField = "ID";
            RadListBoxSourceCategories.DataBind();
            // Sorting after binding puts the source box in ascending order of the displayed Path
            // text.
            RadListBoxSourceCategories.Sort = RadListBoxSort.Ascending;

            RadListBoxSourceCategories.SortItems();

            // Each link row is resolved to its category; a link whose category lookup returns null
            // is skipped, so it appears in neither box.
            List<CategoryItem> linkedCategories = new List<CategoryItem>();
            foreach (SoftwareToCategoryItem item in linked)
            {
                CategoryItem tmp = Category.GetItem(item.CategoryId);
                if (tmp != null)
                {
                    linkedCategories.Add(tmp);

                    //Check if the source already has the category, and remove it before populating the list box.
                    RadListBoxItem foundItem = RadListBoxSourceCategories.FindItemByText(tmp.Path);
                    // The match is on Path text rather than id, so categories need distinct paths
                    // for the right source item to be removed and shown only in the destination.
                    if (foundItem != null) foundItem.Remove();
                }
            }

            // The destination keeps the order of the link rows, not the sorted order of the source
            // box.
            RadListBoxDestinationCategories.DataSource = linkedCategories;
            RadListBoxDestinationCategories.DataTextField = "Path";
            RadListBoxDestinationCategories.DataValueField = "Id";
            RadListBoxDestinationCategories.DataBind();
        }

        #region Enumeration

        public enum Caller
        {
            PackageProperties,
            PublishWizard,
        }

        #endregion Enumeration
    }
}
