/*
 * Creates or edits an OSD template in a dialog. On the first request it fills the number-series,
 * site, OU and role controls, resets them to defaults, and then loads the stored template when the
 * query string carries a nonzero id. The device-collection search box is rebound on every request
 * from a name-to-ID dictionary kept in ViewState, and the search handler stores the chosen
 * collection in ViewState for the save. On save the input is validated, the template is loaded or
 * created, its fields are set from the controls, it is saved, the naming-template cache is cleared
 * and the window is closed. OU and MDT role controls are filled and read only when MDT is enabled;
 * otherwise they are hidden.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using GarneRel.Core;
using GarneRel.Core.DAL;
using GarneRel.Core.UI;
using GarneRel.ConfigMgr;
using Telerik.Web.UI;

namespace GarneRel.UI.Pages.Settings
{
    using Query = GarneRel.ConfigMgr.Query;
    public class OSDTemplate_AddEdit : BaseDialog
    {
        /// <summary>
        /// Set from the "id" query string on the first request only, and left at 0 when the id is
        /// missing or not a number, which means create mode. It is not kept across postbacks, so
        /// saving reads the id back from LabelID instead.
        /// </summary>
        int itemId = 0;
 
        protected RadLabel LabelNameDesc;
        protected RadTextBox RadTextBoxName;
        protected RadLabel LabelSiteDesc;
        protected RadComboBox ComboBoxListSite;
        protected RadLabel LabelSeriesDesc;
        protected RadComboBox ComboBoxNumberSerieID;
        protected RadLabel LabelOSImageDesc;
        protected RadSearchBox RadSearchBoxCollection;
        protected HiddenField HiddenFieldCollectionID;
        protected RadLabel LabelNamingFormatDesc;
        protected RadTextBox RadTextBoxNamingTemplate;
        protected RadLabel LabelOUDesc;
        protected RadComboBox RadComboBoxOU;
        protected RadLabel LabelNamingFormatExampleDesc;
        protected RadLabel LabelAvailRolesDesc;
        protected RadLabel LabelSelRolesDesc;
        protected RadListBox RadListBoxRoles;
        protected RadListBox RadListBoxSelectedRoles;
        protected RadButton ButtonSave;
        protected RadButton btnCancel;
        /// <summary>
        /// Holds the template id as text, "0" for a new template. ValidateInput and
        /// ButtonSave_Click parse it back.
        /// </summary>
        protected Label LabelID;       

        protected void Page_Load(object sender, EventArgs e)
        {                    
            // Filling and defaulting run only on the first request, so values the user entered
            // survive postbacks through the controls' own state.
            if (!IsPostBack)
            {
                // LoadControls must come first because LoadData and FillControlsForEdit select
                // items by index or value in the lists it binds.
                LoadControls();
                LoadData();

                HeaderTitle = "Create Template";
                int.TryParse(Request.QueryString["id"], out itemId);
                if (itemId != 0)
                {
                    FillControlsForEdit(itemId);
                }
                Session["Category"] = "Settings";
            }

            // Runs on postbacks too, because the search box is bound in code. Query.GetCollections
            // is queried only while the ViewState entry is missing.
            LoadSearchBox();
        }

        private void ToggleMDTControls()
        {
            if (GarneRel.Core.Settings.MDT_Enabled == true)
            {
                LabelOUDesc.Visible = false;
                LabelAvailRolesDesc.Visible = false;
                LabelSelRolesDesc.Visible = false;
                RadComboBoxOU.Visible = false;
                RadListBoxRoles.Visible = false;
                RadListBoxSelectedRoles.Visible = false;
            }
        }

        private void LoadSearchBox()
        {
            // Keeps only collections whose CollID is in the user's RBAC set and whose
            // CollectionType is "2". The dictionary is keyed by name, so when two collections
            // share a name only the first one found is listed.
            if (ViewState["DeviceCollections"] == null)
            {
                Dictionary<string, string> DeviceCollections = new Dictionary<string, string>();
                DataTable dtCollections = Query.GetCollections();
                foreach (DataRow dr in dtCollections.Rows)
                {
                    // int.Parse throws if a CollID value is not numeric.
                    if (GlobalSettings.RBACCollections().Contains(int.Parse(dr["CollID"].ToString())))
                    {
                        if (dr["CollectionType"].ToString() == "2") //device
                        {
                            if (!DeviceCollections.ContainsKey(dr["Name"].ToString())) //sometimes there are duplicate collection names
                                DeviceCollections.Add(dr["Name"].ToString(), dr["CollectionID"].ToString());
                        }
                    }
                }
                ViewState["DeviceCollections"] = DeviceCollections;
            }

            if (ViewState["DeviceCollections"] != null)
            {
                // Key is the text shown to the user, and Value is the CollectionID that the search
                // event hands back.
                RadSearchBoxCollection.DataSource = (Dictionary<string, string>)ViewState["DeviceCollections"];
                RadSearchBoxCollection.DataTextField = "Key";
                RadSearchBoxCollection.DataValueField = "Value";
                RadSearchBoxCollection.DataBind();
            }
        }

        private void LoadControls()
        {
            // A series is removed when the user's map has an entry for it whose first element is
            // 0. Series with no entry or an empty list stay. For example, an entry 5→[0] drops
            // series 5, while 7→[1] keeps series 7.
            List<Core.DAL.OSDNumberSerie> lstNumberSeries = OSDNumberSeries.GetAll().ToList<Core.DAL.OSDNumberSerie>();
            Dictionary<int, List<int>> userNumSeries = GlobalSettings.UserOSDNumberSerie();
            List<int> allowedId = new List<int>();
            // Iterates over a copy so that Remove on lstNumberSeries does not change the
            // collection being enumerated.
            foreach (Core.DAL.OSDNumberSerie item in lstNumberSeries.ToList())
            {
                if (userNumSeries.ContainsKey(item.Id))
                {
                    userNumSeries.TryGetValue(item.Id,out allowedId);
                    if (allowedId.Count > 0)
                    {
                        if (allowedId[0] == 0)
                        {
                            lstNumberSeries.Remove(item);
                        }
                    }
                }
                allowedId.Clear();
            }

            ComboBoxNumberSerieID.DataSource = lstNumberSeries;
            ComboBoxNumberSerieID.DataValueField = "ID";
            ComboBoxNumberSerieID.DataTextField = "Name";
            ComboBoxNumberSerieID.DataBind();
            // The placeholder is inserted after binding with value "0", which ValidateInput treats
            // as "nothing selected".
            ComboBoxNumberSerieID.Items.Insert(0, new RadComboBoxItem("-select-", "0"));

            DataTable listSite = Query.GetSites();
            foreach (DataRow row in listSite.Rows)
            {
                // Rows for servers listed in DisabledSiteServers are marked deleted. AcceptChanges
                // below commits the removal before the table is bound.
                if (GarneRel.Core.Settings.DisabledSiteServers.Contains(row["ServerName"].ToString())) row.Delete();
            }
            listSite.AcceptChanges();
            ComboBoxListSite.DataSource = listSite;
            ComboBoxListSite.DataValueField = "ServerName";
            ComboBoxListSite.DataTextField = "SiteCode";
            ComboBoxListSite.DataBind();
            // The empty value marks "no site", which ValidateInput rejects.
            ComboBoxListSite.Items.Insert(0, new RadComboBoxItem("-select-", ""));

            // The OU list uses the LDAP path as its value, so an edited template's OUPath can be
            // matched against it later.
            if (GarneRel.Core.Settings.MDT_Enabled == true)
            {
                RadComboBoxOU.DataSource = OrganizationalUnits.GetAll();
                RadComboBoxOU.DataValueField = "LDAPPath";
                RadComboBoxOU.DataTextField = "Name";
                RadComboBoxOU.DataBind();
                RadComboBoxOU.Items.Insert(0, new RadComboBoxItem("-select-", ""));

                RadListBoxRoles.DataSource = GarneRel.MDT.Query.GetRoles();
                RadListBoxRoles.DataValueField = "ID";
                RadListBoxRoles.DataTextField = "Role";
                RadListBoxRoles.DataBind();
            }
            else
            {
                LabelOUDesc.Visible = false;
                LabelAvailRolesDesc.Visible = false;
                LabelSelRolesDesc.Visible = false;
                RadComboBoxOU.Visible = false;
                RadListBoxRoles.Visible = false;
                RadListBoxSelectedRoles.Visible = false;
            }
        }

        private void LoadData()
        {
            LabelID.Text = "0";
            RadTextBoxName.Text = "";
            // Index 0 is the -select- placeholder, so a list of exactly two items holds one real
            // series.
            ComboBoxNumberSerieID.SelectedIndex = 0;
            //if only one number serie accosiated to the ODS template, set it as default
            if (ComboBoxNumberSerieID.Items.Count == 2) ComboBoxNumberSerieID.SelectedIndex = 1;
            RadTextBoxNamingTemplate.Text = "";
            ComboBoxListSite.SelectedIndex = 0;

            if (GarneRel.Core.Settings.MDT_Enabled == true)
            {                
                // Matching roles are collected first and removed afterwards, because
                // RadListBoxRoles.Items is being enumerated in the inner loop.
                List<RadListBoxItem> removeItems = new List<RadListBoxItem>();
                foreach (RadListBoxItem item in RadListBoxSelectedRoles.Items)
                {
                    foreach (RadListBoxItem role in RadListBoxRoles.Items)
                    {
                        if (role.Text.Equals(item.Text))
                        {
                            removeItems.Add(role);
                        }
                    }
                }

                foreach (RadListBoxItem role in removeItems)
                {
                    RadListBoxRoles.Items.Remove(role);
                }

                // Moves any item marked Selected in the selected-roles list back to the available
                // list.
                this.MoveListBoxItem(RadListBoxSelectedRoles, RadListBoxRoles);
            }
        }

        /// <summary>
        /// Collects every failure into one message and shows it as a single warning. A name
        /// conflicts only when GetItemID returns a nonzero id different from this template's. For
        /// example, editing template 4 with its own name gives 4 == 4 and passes, while a new
        /// template (id 0) with that name fails.
        /// </summary>
        protected bool ValidateInput()
        {
            int id;
            if (!int.TryParse(LabelID.Text, out id)) id = 0;

            string name = RadTextBoxName.Text;                        
            // The placeholder's value "0" parses to 0 and is rejected below.
            int numSeriesID = int.Parse(ComboBoxNumberSerieID.SelectedValue);            
            string site = ComboBoxListSite.SelectedValue;

            string error = "";
            if (name == "")
            {
                error = error + "Name must be specified." + Environment.NewLine;
            }
            else
            {
                int existingID = Core.DAL.OSDTemplate.GetItemID(name);
                if (existingID != id && existingID != 0)
                {
                    error = error + "Template '" + name + "' already exists.";
                }
            }

            if (numSeriesID == 0)
            {
                error += "Number Sequencing must be selected.";
            }
                       
            if (site == "")
            {
                error += "Site must be selected.";
            }

            if (error != "")
            {
                gui.ShowNotification(error, GUI.RadAlertIconType.Warning, this.Page);
                return false;
            }

            return true;
        }

        protected void RadComboBoxOU_ItemDataBound(object sender, RadComboBoxItemEventArgs e)
        {
            //add a tooltip to each item to show full LDAP path
            e.Item.ToolTip = e.Item.Value;
        }

        /// <summary>
        /// Returns early without closing the window when validation fails, so the user can correct
        /// the input.
        /// </summary>
        protected void ButtonSave_Click(object sender, EventArgs e)
        {
            if (!ValidateInput()) return;
            int id;
            // Read from LabelID because itemId is 0 again on every postback.
            if (!int.TryParse(LabelID.Text, out id)) id = 0;

            string name = RadTextBoxName.Text;            
            int numSeries = int.Parse(ComboBoxNumberSerieID.SelectedValue);           
            string namingTemplate = RadTextBoxNamingTemplate.Text;
            string ouName = string.Empty;
            string site = ComboBoxListSite.SelectedValue;
            // Prefers the collection chosen through the search event. Otherwise it falls back to
            // the hidden field, which FillControlsForEdit sets from the stored template.
            string collectionID = (ViewState["selectedCollectionID"] != null) ? ViewState["selectedCollectionID"].ToString() : HiddenFieldCollectionID.Value;            
            List<int> mdtRolesID = new List<int>();

            // With MDT disabled, an empty OU path and an empty role list are saved.
            if (GarneRel.Core.Settings.MDT_Enabled == true)
            {
                ouName = RadComboBoxOU.SelectedValue;

                foreach (RadListBoxItem item in RadListBoxSelectedRoles.Items)
                {                    
                    int roleID = int.Parse(item.Value);
                    mdtRolesID.Add(roleID);
                }
            }
          
            try
            {
                // When no template exists for id, including id 0, a new one is created with id 0,
                // the current time and the current user as owner.
                OSDTemplateItem template = Core.DAL.OSDTemplate.GetItem(id);
                if (template == null)
                {
                    template = new OSDTemplateItem(0, DateTime.Now);
                    template.Owner = User.Identity.Name;
                }

                template.Name = name;           
                template.NumberSerieID = numSeries;
                template.NamingTemplate = namingTemplate;
                template.OUPath = ouName;
                template.SiteServerName = site;
                template.CollectionID = collectionID;
                template.MDTRoles = mdtRolesID;

                template.Save();

                // Clears cached naming templates so that later reads load the saved values.
                Caching.RemoveAll(Caching.OBJECT_TYPE.NamingTemplate);
            }
            catch (Exception ex)
            {
                gui.ShowNotification(ex.Message, GUI.RadAlertIconType.Warning, this.Page);
            }
            // Reached both after a successful save and after the error notification, so the dialog
            // closes in either case.
            GUI.CloseRadWindow(Page);
        }

        protected void btnCancel_Click(object sender, EventArgs e)
        {
            GUI.CloseRadWindow(Page);
        }

        /// <summary>
        /// If the template is not found, the method returns after changing the title and leaves the
        /// defaults from LoadData in place.
        /// </summary>
        protected void FillControlsForEdit(int id)
        {
            HeaderTitle = "Edit Template";
            OSDTemplateItem template = Core.DAL.OSDTemplate.GetItem(id);            
            if (template == null) return;

            LabelID.Text = template.Id.ToString();
            RadTextBoxName.Text = template.Name;            
            // The stored series is selected only if it is still in the filtered list; otherwise
            // the placeholder stays selected.
            if (ComboBoxNumberSerieID.Items.FindItemByValue(template.NumberSerieID.ToString()) != null) ComboBoxNumberSerieID.SelectedValue = template.NumberSerieID.ToString();
            RadTextBoxNamingTemplate.Text = template.NamingTemplate;
            ComboBoxListSite.SelectedValue = template.SiteServerName;

            // The hidden field holds the ID that ButtonSave_Click uses when no new search happens,
            // while the search box only shows the collection's name.
            if (template.CollectionID != string.Empty)
            {
                HiddenFieldCollectionID.Value = template.CollectionID;
                RadSearchBoxCollection.Text = Query.GetCollectionName(template.CollectionID);
            }

            if (GarneRel.Core.Settings.MDT_Enabled == true)
            {
                RadComboBoxItem ou = RadComboBoxOU.Items.FindItemByValue(template.OUPath);
                if (ou != null)
                    ou.Selected = true;

                // Marks every item in the selected-roles list and moves it back to the available
                // list, then marks the available roles whose value is in template.MDTRoles and
                // moves them across. For example, MDTRoles [2, 5] leaves the items with values "2"
                // and "5" in the selected list.
                foreach (RadListBoxItem item in RadListBoxSelectedRoles.Items)
                {
                    item.Selected = true;
                }

                MoveListBoxItem(RadListBoxSelectedRoles, RadListBoxRoles);

                foreach (RadListBoxItem listItem in RadListBoxRoles.Items)
                {
                    foreach (int roleID in template.MDTRoles)
                    {
                        if (listItem.Value.ToString() == roleID.ToString())
                        {
                            listItem.Selected = true;
                            break;
                        }
                    }
                }

                MoveListBoxItem(RadListBoxRoles, RadListBoxSelectedRoles);
            }
        }

        /// <summary>
        /// Selected items of FromListBox are collected and deselected, then added to ToListBox.
        /// After that, items found selected in ToListBox are deselected and removed from
        /// FromListBox. Collecting into lists first keeps the Items collections from changing while
        /// they are enumerated.
        /// </summary>
        private void MoveListBoxItem(RadListBox FromListBox, RadListBox ToListBox)
        {
            List<RadListBoxItem> itemsToMove = new List<RadListBoxItem>();
            List<RadListBoxItem> itemsToRemove = new List<RadListBoxItem>();

            foreach (RadListBoxItem item in FromListBox.Items)
            {
                if (item.Selected == true)
                {
                    itemsToMove.Add(item);
                    item.Selected = false;
                }
            }
            foreach (RadListBoxItem item in itemsToMove)
            {
                ToListBox.Items.Add(item);
            }

            foreach (RadListBoxItem item in ToListBox.Items)
            {
                if (item.Selected == true)
                {
                    itemsToRemove.Add(item);
                    item.Selected = false;
                }
            }
            foreach (RadListBoxItem item in itemsToRemove)
            {
                FromListBox.Items.Remove(item);
            }
        }

        protected void RadSearchBoxCollection_Search(object sender, SearchBoxEventArgs e)
        {
            // e.Value is the CollectionID, per the search box's DataValueField. ButtonSave_Click
            // reads it back from ViewState ahead of the hidden field.
            ViewState["selectedCollectionID"] = e.Value;
        }
    }
}
