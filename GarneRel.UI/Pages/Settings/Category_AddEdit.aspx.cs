/*
 * Creates or edits one category: its parent, its name and whether it is in the default import
 * categories. The "id" query value picks the category, and 0 or a missing value means create.
 * Because itemId lives for one request only, it is read again on every request. First load fills
 * the parent list with full path names and then the existing values. On submit, the name must be
 * non-empty and unique, and the parent must not be the category or one of its descendants; the
 * item is then added or saved, the default import list is updated and the window closes.
 */
using System;
using System.Collections.Generic;
using Telerik.Web.UI;
using GarneRel.Core;
using RadAlertIconType = GarneRel.Core.GUI.RadAlertIconType;

namespace GarneRel.UI.Pages.Settings
{
	public partial class Category_AddEdit : GarneRel.Core.UI.BaseDialog
	{
		private int itemId = 0;

		protected void Page_Load(object sender, EventArgs e)
		{
			HeaderTitle = "Create Category";

			// TryParse leaves 0 for a missing or non-numeric id, which puts the dialog in create
			// mode. The query-string lookup ignores case, so the "ID=" links from the category
			// list match.
			int.TryParse(Request.QueryString["id"], out itemId);

			if (!Page.IsPostBack) 
            {
				// LoadControls must run first, because LoadData disables and selects entries in
				// the list that LoadControls fills.
				LoadControls();
				LoadData();
			}
		}

		private void LoadControls()
		{
			RadComboBoxParentCategories.DataSource = GarneRel.Core.DAL.Category.GetAll(GarneRel.Core.DAL.CategoryItem.Field.Name);
			RadComboBoxParentCategories.DataValueField = GarneRel.Core.DAL.CategoryItem.Field.ID.ToString();
			RadComboBoxParentCategories.DataTextField = GarneRel.Core.DAL.CategoryItem.Field.Name.ToString();
			RadComboBoxParentCategories.DataBind();

			foreach (RadComboBoxItem item in RadComboBoxParentCategories.Items)
			{
				// Each entry's text becomes its full path from the top, so "Child" under "Root"
				// shows as "Root\Child".
				item.Text = FormatName(int.Parse(item.Value), "");
			}

			// The no-parent entry has the value 0. It is inserted after the loop, so it is never
			// passed to FormatName.
			RadComboBoxParentCategories.Items.Insert(0, new RadComboBoxItem("-no parent-", "0"));
		}

		private void LoadData()
		{
			if (itemId == 0) return;

			GarneRel.Core.DAL.CategoryItem c = GarneRel.Core.DAL.Category.GetItem(itemId);
			if (c != null)
            {
				HeaderTitle = "Edit Category";

				// Disables the category itself and its descendants as parent choices, so no cycle
				// can be chosen.
				foreach (RadComboBoxItem item in RadComboBoxParentCategories.Items)
				{
					if (IsSelfOrDescendant(int.Parse(item.Value), c.Id)) item.Enabled = false;
				}

				LabelID.Text = c.Id.ToString();
				// A parent id of 0 selects the "-no parent-" entry, whose value is "0".
				RadComboBoxParentCategories.SelectedValue = c.ParentCategoryId.ToString();
				RadTextBoxName.Text = c.Name;

				CheckBoxImportDefault.Checked = GarneRel.Core.Settings.DefaultImportCategories.Contains(c.Id);
			}
		}

		protected void ButtonSubmit_Click(object sender, EventArgs e)
        {
			string popupErrorMessage = "";

			int parentId = 0;
			// The no-parent entry parses to 0, which saves the category with no parent.
			int.TryParse(RadComboBoxParentCategories.SelectedItem.Value, out parentId);
			string name = RadTextBoxName.Text;
                        
			if (name == "")
				popupErrorMessage += "- Name is missing!\n";
			else {
				int itemID = GarneRel.Core.DAL.Category.GetItemID(name);

				// A match equal to itemId is the category being edited, so saving without renaming
				// passes this check.
				if (itemID != 0 && itemID != itemId)
					popupErrorMessage += "- Category with same name already exists!\n";
			}

			// This runs only when editing, since a new category cannot have descendants yet.
			if (itemId != 0 && IsSelfOrDescendant(parentId, itemId))
				popupErrorMessage += "- Parent cannot be the category itself or one of its subcategories!\n";

			// All messages are collected first, so the user sees every problem in one
			// notification.
			if (popupErrorMessage != "")
			{
				gui.ShowNotification(popupErrorMessage, RadAlertIconType.Information, this.Page);
			}
			else
			{
				GarneRel.Core.DAL.CategoryItem c = GarneRel.Core.DAL.Category.GetItem(itemId);
				// A null result creates the category with AddNew; otherwise the loaded item is
				// updated and saved. Either way, c.Id is then used for the import list.
				if (c == null) {
					c = GarneRel.Core.DAL.Category.AddNew(parentId, name);
				} else {
					c.ParentCategoryId = parentId;
					c.Name = name;
					c.Save();
				}

				// The list is edited and then assigned back to the setting. The Contains checks
				// keep the id from being added twice or removed when it is absent.
				List<int> defaultImportCategories = GarneRel.Core.Settings.DefaultImportCategories;
				if (!defaultImportCategories.Contains(c.Id) && CheckBoxImportDefault.Checked) defaultImportCategories.Add(c.Id);
				if (defaultImportCategories.Contains(c.Id) && !CheckBoxImportDefault.Checked) defaultImportCategories.Remove(c.Id);
				GarneRel.Core.Settings.DefaultImportCategories = defaultImportCategories;

				GUI.CloseRadWindow(Page);
			}
		}

		/// <summary>
		/// Builds a category's path by climbing the parents and putting each name in front with a
		/// backslash. For category 3 "Child" with parent 1 "Root", the first call makes "Child",
		/// then the recursive call makes "Root\Child". If a category id is not found, the text
		/// built so far is returned.
		/// </summary>
		private string FormatName(int categoryId, string text)
		{
			string name = text;

			GarneRel.Core.DAL.CategoryItem c = GarneRel.Core.DAL.Category.GetItem(categoryId);
			if (c != null)
			{
				if (name != "") name = "\\" + name;
				name = c.Name + name;

				if (c.ParentCategoryId > 0) name = FormatName(c.ParentCategoryId, name);
			}
			return name;
		}

		/// <summary>
		/// Walks up the parent chain from categoryId and returns true if ancestorId is reached. The
		/// walk stops at a parent id of 0 or a missing category, and the visited set ends it on a
		/// parent loop. With the chain 5 -&gt; 3 -&gt; 1 -&gt; 0, ancestorId 3 returns true on the
		/// second step, while ancestorId 9 returns false.
		/// </summary>
		private bool IsSelfOrDescendant(int categoryId, int ancestorId)
		{
			HashSet<int> visited = new HashSet<int>();
			while (categoryId > 0 && visited.Add(categoryId))
			{
				if (categoryId == ancestorId) return true;
				GarneRel.Core.DAL.CategoryItem c = GarneRel.Core.DAL.Category.GetItem(categoryId);
				if (c == null) return false;
				categoryId = c.ParentCategoryId;
			}
			return false;
		}

		protected void RadButtonCancel_Click(object sender, EventArgs e)
		{
			GUI.CloseRadWindow(Page);
		}
	}
}
