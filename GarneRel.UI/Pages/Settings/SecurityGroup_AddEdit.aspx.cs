/*
 * Creates or edits a security group: a name plus a list of roles stored as one semicolon-joined
 * string. The id is read from the query string on every request; with id 0 or a missing group the
 * dialog starts blank. A combo box loads portal users on demand, and its text is added to the role
 * list one entry at a time. Submit validates the name, joins the roles, creates or updates the
 * group, clears the cache and closes the window.
 */
using GarneRel.Core;
using GarneRel.Core.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using Telerik.Web.UI;
using GarneRel.Core.DAL;

namespace GarneRel.UI.Pages.Settings
{
   public class SecurityGroup_AddEdit : BaseDialog
   {
      protected Label LabelName;
      protected RadTextBox RadTextBoxName;
      protected Label LabelRole;
      protected RadComboBox RadComboBoxLogins;
      protected RadButton RadButtonAddRole;
      protected RadListBox RadListBoxRoles;
      protected RadButton ButtonSubmit;
      protected RadButton RadButtonCancel;

      /// <summary>
      /// Zero means create; int.TryParse leaves it 0 when the id is absent or not numeric.
      /// </summary>
      private int itemId = 0;
      /// <summary>
      /// Each request gets a new page instance, so this starts empty and the first items request of
      /// each callback fetches the user list again.
      /// </summary>
      private IList<UserItem> allUsers = new List<UserItem>();

      protected void Page_Load(object sender, EventArgs e)
      {
         HeaderTitle = "Create Security Group";

         int.TryParse(Request.QueryString["id"], out itemId);

         if (!Page.IsPostBack)
         {
            LoadData();
         }
      }

      private void LoadData()
      {
         if (itemId == 0)
            return;

         SecurityGroupItem g = GarneRel.Core.DAL.SecurityGroup.GetItem(itemId);

         if (g != null)
         {
            HeaderTitle = "Edit Security Group";

            RadTextBoxName.Text = g.Name;

            // Each part split on ';' becomes a list entry; an empty Roles string yields one empty
            // entry.
            var permissions = g.Roles.Split(';');

            foreach (var role in permissions)
            {
               RadListBoxRoles.Items.Add(role);
            }
         }
      }

      protected bool ValidateInput()
      {
         string grpName = RadTextBoxName.Text;
         // A name already held by another group fails; keeping this group's own name passes
         // because the ids match.
         int grpId = GarneRel.Core.DAL.SecurityGroup.GetItemID(grpName);

         string statusMessage = "";

         if (grpName == "")
         {
            statusMessage += "Name must be specified.";
         }
         else
         {
            if (grpId != 0)
            {
               if (grpId != itemId)
               {
                  statusMessage += "Security Group '" + grpName + "' already exists.";
               }
            }
         }

         if (statusMessage != "")
         {
            gui.ShowNotification(statusMessage, GUI.RadAlertIconType.Warning, Page);
            return false;
         }
         else
            return true;
      }

      protected void ButtonSubmit_Click(object sender, EventArgs e)
      {
         if (!ValidateInput())
            return;

         string newName = RadTextBoxName.Text;
         string newRole = "";

         foreach (RadListBoxItem lbItem in RadListBoxRoles.Items)
         {
            // Entries are joined with ';' in list order, so 'a' and 'b' become 'a;b', the form
            // LoadData splits.
            if (newRole != "") newRole += ";";

            newRole += lbItem.Text.ToString();
         }

         // When itemId is 0 or the group no longer exists, AddNew creates it; the name and roles
         // are then assigned and saved either way.
         SecurityGroupItem g = GarneRel.Core.DAL.SecurityGroup.GetItem(itemId);

         if (g == null)
         {
            g = GarneRel.Core.DAL.SecurityGroup.AddNew(newName, newRole);
         }

         g.Name = newName;
         g.Roles = newRole;

         g.Save();
         Caching.Clear();

         GUI.CloseRadWindow(Page);
      }

      protected void RadButtonCancel_Click(object sender, EventArgs e)
      {
         GUI.CloseRadWindow(Page);
      }

      /// <summary>
      /// Builds the combo box footer text, where offset is the end of the items shown so far: 20 of
      /// 53 gives 'Items 1-20 out of 53'.
      /// </summary>
      private static string GetStatusMessage(int offset, int total)
      {
         return total <= 0
                   ? "No matches"
                   : String.Format("Items <b>1</b>-<b>{0}</b> out of <b>{1}</b>", offset, total);
      }

      protected void RadComboBoxRoles_ItemsRequested(object sender, RadComboBoxItemsRequestedEventArgs e)
      {
         if (allUsers.Count == 0)
            allUsers = GlobalSettings.PortalUserList();

         // Case-insensitive substring match on the user name; empty search text matches every
         // user.
         var filteredUsers = allUsers.Where(x => x.Name.IndexOf(e.Text, StringComparison.InvariantCultureIgnoreCase) > -1).ToList();

         if (filteredUsers.Any())
         {
            // NumberOfItems is how many items the box already holds. With 20 loaded,
            // ItemsPerRequest 10 and 25 matches, the end is min(30, 25) = 25, so EndOfItems is
            // true.
            var itemOffset = e.NumberOfItems;
            var endOffset = Math.Min(itemOffset + ((RadComboBox)sender).ItemsPerRequest, filteredUsers.Count);
            e.EndOfItems = endOffset == filteredUsers.Count;

            for (var i = itemOffset; i < endOffset; i++)
            {
               var usrName = filteredUsers[i].Name;
               var domain = filteredUsers[i].Domain;

               var usrValue = domain + "\\" + usrName;
               // Users with an empty name are skipped; each added item shows 'domain\name' and
               // carries the user's UniqueName as its value.
               if (usrName != string.Empty)
               {
                  var item = ((RadComboBox)sender).Items.FindItemByText(usrName);
                  if (item == null)
                     ((RadComboBox)sender).Items.Add(new RadComboBoxItem(usrValue, filteredUsers[i].UniqueName));
               }
            }
            e.Message = GetStatusMessage(endOffset, filteredUsers.Count);
         }
      }

      protected void RadButtonAddRole_Click(object sender, EventArgs e)
      {
         // Whatever text the combo box holds, typed or picked, is added as is, including blank or
         // repeated text.
         RadListBoxRoles.Items.Add(RadComboBoxLogins.Text);
         RadComboBoxLogins.ClearSelection();
         RadComboBoxLogins.Text = "";
      }
   }
}
