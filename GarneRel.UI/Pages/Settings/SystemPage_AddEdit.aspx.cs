/*
 * Creates or edits a system page record: class, parent page, alias, .aspx file, title,
 * description, icon, sort order and hidden flag. On first load LoadControls fills the lists before
 * LoadData selects the stored values. The parent list shows each page as its alias path and, when
 * editing, hides the page and its descendants. Submit checks required fields and alias uniqueness,
 * creates the record if needed, saves, reloads sitemaps and closes the window; a save error
 * appears in an alert.
 */
using GarneRel.Core;
using GarneRel.Core.DAL;
using GarneRel.Core.UI;
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Web.UI.WebControls;
using Telerik.Web.UI;

namespace GarneRel.UI.Pages.Settings
{
   public class SystemPage_AddEdit : BaseDialog
   {
      protected Label LabelID;
      protected DropDownList DropDownListSystemClassId;
      protected TextBox TextBoxTitle;
      protected TextBox TextBoxDescription;
      protected DropDownList DropDownListIcon;
      protected TextBox TextBoxAlias;
      protected DropDownList DropDownListSysFile;
      protected RadComboBox DropDownListParentPageId;
      protected TextBox TextBoxSortIndex;
      protected CheckBox CheckBoxHidden;
      protected RadButton ButtonSubmit;
      protected RadButton RadButtonCancel;

      /// <summary>
      /// Zero means create; int.TryParse leaves it 0 when the id is absent or not numeric.
      /// </summary>
      private int itemId = 0;

      protected void Page_Load(object sender, EventArgs e)
      {
         HeaderTitle = "Create System Page";

         int.TryParse(Request.QueryString["id"], out itemId);

         if (!Page.IsPostBack)
         {
            LoadControls();
            LoadData();
         }
      }

      private void LoadControls()
      {
         DropDownListSystemClassId.DataSource = Core.DAL.SystemClass.GetAll(SystemClassItem.Field.Name);
         DropDownListSystemClassId.DataValueField = SystemClassItem.Field.ID.ToString();
         DropDownListSystemClassId.DataTextField = SystemClassItem.Field.Name.ToString();
         DropDownListSystemClassId.DataBind();

         // Only the pages returned by GetAll(0, 100) are offered as parents.
         DropDownListParentPageId.DataSource = Core.DAL.SystemPage.GetAll(0, 100);
         DropDownListParentPageId.DataValueField = SystemPageItem.Field.ID.ToString();
         DropDownListParentPageId.DataTextField = SystemPageItem.Field.Title.ToString();
         DropDownListParentPageId.DataBind();

         // Each entry's text and tooltip become its alias path from FormatName, such as
         // 'root\child'; every entry looks up its own ancestor chain again.
         foreach (RadComboBoxItem item in DropDownListParentPageId.Items)
         {
            string path = FormatName(int.Parse(item.Value), "");
            item.Text = path;
            item.ToolTip = path;
         }

         // Empty entry with value 0 lets a page sit at the root.
         DropDownListParentPageId.Items.Insert(0, new RadComboBoxItem("-none-", "0"));

         // Every .aspx file in any folder below the application path is offered; GetFiles supplies
         // lower-cased paths relative to that root.
         DirectoryInfo di = new DirectoryInfo(GlobalSettings.AppPath);
         FileInfo[] files = di.GetFiles("*.aspx", SearchOption.AllDirectories);

         DropDownListSysFile.DataSource = GetFiles(files);
         DropDownListSysFile.DataValueField = "Path";
         DropDownListSysFile.DataTextField = "Path";
         DropDownListSysFile.DataBind();

         // The blank-valued '-choose-' entry makes ButtonSubmit_Click report a missing system file
         // if it stays selected.
         DropDownListSysFile.Items.Insert(0, new System.Web.UI.WebControls.ListItem("-choose-", ""));

         // All files under gfx\icons\16x16 are offered, shown by file name with the relative path
         // as the value.
         di = new DirectoryInfo(GlobalSettings.AppPath + "\\gfx\\icons\\16x16");
         files = di.GetFiles("*", SearchOption.AllDirectories);

         DropDownListIcon.DataSource = GetFiles(files);
         DropDownListIcon.DataValueField = "Path";
         DropDownListIcon.DataTextField = "Name";
         DropDownListIcon.DataBind();

         DropDownListIcon.Items.Insert(0, new System.Web.UI.WebControls.ListItem("-choose-", ""));
      }

      private void LoadData()
      {
         if (itemId == 0)
            return;

         SystemPageItem s = Core.DAL.SystemPage.GetItem(itemId);

         if (s != null)
         {
            HeaderTitle = "Edit System Page";

            //remove the current sp from the list
            foreach (RadComboBoxItem sp in DropDownListParentPageId.Items)
            {
               // Hides the page itself and its descendants from the parent list so none of them
               // can be chosen as its parent.
               if (sp.Value == s.Id.ToString() || IsDescendantOf(int.Parse(sp.Value), s.Id))
                  sp.Visible = false;
            }

            LabelID.Text = s.Id.ToString();

            // A stored value that no longer matches any entry leaves the control's default
            // selection in place.
            var ddlValue = DropDownListSystemClassId.Items.FindByValue(s.SystemClassId.ToString());

            if (ddlValue != null)
               ddlValue.Selected = true;

            var parentPageItem = DropDownListParentPageId.Items.FindItemByValue(s.ParentPageId.ToString());

            if (parentPageItem != null)
               parentPageItem.Selected = true;

            TextBoxAlias.Text = s.Alias;

            ddlValue = DropDownListSysFile.Items.FindByValue(s.SysFile);

            if (ddlValue != null)
               ddlValue.Selected = true;

            TextBoxTitle.Text = s.Title;
            TextBoxDescription.Text = s.Description;

            ddlValue = DropDownListIcon.Items.FindByValue(s.Icon);

            if (ddlValue != null)
               ddlValue.Selected = true;

            TextBoxSortIndex.Text = s.SortIndex.ToString();
            CheckBoxHidden.Checked = s.Hidden;
         }
      }

      protected void ButtonSubmit_Click(object sender, EventArgs e)
      {
         string statusMessage = "";

         //get the selected system class and convert it to an int to save to the db
         int systemClassId = 0;
         // If the selected value is not numeric the id stays 0; for the parent list 0 is the
         // '-none-' root entry.
         int.TryParse(DropDownListSystemClassId.SelectedItem.Value, out systemClassId);

         //get the selected parent page and convert it to an int to save to the db
         int parentPageId = 0;
         int.TryParse(DropDownListParentPageId.SelectedItem.Value, out parentPageId);

         string aliasPage = TextBoxAlias.Text;
         string sysFile = DropDownListSysFile.SelectedValue;
         string pageTitle = TextBoxTitle.Text;
         string description = TextBoxDescription.Text;
         string icon = DropDownListIcon.SelectedValue;

         int sortIndex = 0;
         // An empty or non-numeric sort index is saved as 0.
         int.TryParse(TextBoxSortIndex.Text, out sortIndex);

         if (aliasPage == "")
         {
            statusMessage += "- Alias is missing!\n";
         }
         else
         {
            // An alias held by another page is rejected, while keeping this page's own alias
            // passes; messages accumulate so every problem shows in one notification.
            int itmId = Core.DAL.SystemPage.GetItemID(aliasPage);

            if (itmId != 0)
            {
               if (itmId != itemId)
               {
                  statusMessage += "- System Page with same name already exists!\n";
               }
            }
         }

         if (sysFile == "")
         {
            statusMessage += "- System File is missing!\n";
         }

         if (pageTitle == "")
         {
            statusMessage += "- Title is missing!\n";
         }

         if (statusMessage != "")
         {
            gui.ShowNotification(statusMessage, GUI.RadAlertIconType.Warning, Page);
         }
         else
         {
            SystemPageItem sp = Core.DAL.SystemPage.GetItem(itemId);

            // AddNew creates the record when creating or when the edited id no longer exists; all
            // fields are then assigned and saved in both cases.
            if (sp == null)
            {
               sp = Core.DAL.SystemPage.AddNew(systemClassId, parentPageId, aliasPage, sysFile);
            }

            sp.SystemClassId = systemClassId;
            sp.ParentPageId = parentPageId;
            sp.Alias = aliasPage;
            sp.SysFile = sysFile;
            sp.Title = pageTitle;
            sp.Description = description;
            sp.Icon = icon;
            sp.SortIndex = sortIndex;
            sp.Hidden = CheckBoxHidden.Checked;

            try
            {
               sp.Save();
               // Sitemaps are reloaded only after a successful save; an exception from either call
               // is shown and the window stays open.
               ReloadSitemaps();

               GUI.CloseRadWindow(Page);
            }
            catch (Exception exc)
            {
               gui.ShowRadAlert("Error!", exc.Message, GUI.RadAlertIconType.Error);
            }
         }
      }

      /// <summary>
      /// Walks up the parent chain from pageId, one lookup per level, and returns true when any
      /// parent on the way is ancestorId. It stops at a root (parent 0) or a missing page, and the
      /// page itself does not count. Example: 7 under 5 under 3 under 0 gives IsDescendantOf(7, 3)
      /// true and IsDescendantOf(3, 7) false.
      /// </summary>
      private bool IsDescendantOf(int pageId, int ancestorId)
      {
         SystemPageItem p = Core.DAL.SystemPage.GetItem(pageId);

         while (p != null && p.ParentPageId != 0)
         {
            if (p.ParentPageId == ancestorId)
               return true;

            p = Core.DAL.SystemPage.GetItem(p.ParentPageId);
         }

         return false;
      }

      /// <summary>
      /// Puts the page's alias in front of text and, if the page has a parent, a backslash before
      /// that, then recurses on the parent. Example: page 7 'c' under 5 'b' under 3 'a': 'c', then
      /// '\c', then 'b\c', then '\b\c', then 'a\b\c'. An unknown id returns text unchanged.
      /// </summary>
      private string FormatName(int pageId, string text)
      {
         StringBuilder fName = new StringBuilder(text);
         SystemPageItem sp = Core.DAL.SystemPage.GetItem(pageId);

         if (sp != null)
         {
            fName.Insert(0, sp.Alias);

            if (sp.ParentPageId != 0)
            {
               fName.Insert(0, "\\");
               fName = new StringBuilder(FormatName(sp.ParentPageId, fName.ToString()));
            }
         }

         return fName.ToString();
      }

      /// <summary>
      /// Turns files into a two-column table. Path is the full name, lower-cased, with every
      /// occurrence of the lower-cased application path removed and a backslash put in front. Name
      /// is the file name unchanged. The returned view is sorted by Path ascending.
      /// </summary>
      private DataView GetFiles(FileInfo[] files)
      {
         DataTable dt = new DataTable();
         dt.Columns.Add("Path", typeof(string));
         dt.Columns.Add("Name", typeof(string));
         dt.AcceptChanges();

         foreach (FileInfo file in files)
         {
            DataRow newRow = dt.NewRow();

            newRow["Path"] = "\\" + file.FullName.ToLower().Replace(GlobalSettings.AppPath.ToLower(), "");
            newRow["Name"] = file.Name;

            dt.Rows.Add(newRow);
         }

         dt.AcceptChanges();

         DataView dv = dt.DefaultView;
         dv.Sort = "Path Asc";

         return dv;
      }

      protected void RadButtonCancel_Click(object sender, EventArgs e)
      {
         GUI.CloseRadWindow(Page);
      }
   }
}
