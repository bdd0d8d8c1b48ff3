/*
 * A web user control that implements the distribution-point options view. Its properties read and
 * write check boxes, text boxes, combo boxes and a radio list, and a
 * DistributionPointOptionsPresenter maps them to and from a template. On the first load, or when
 * the request carries an IsLoadTemplate context item, Page_Load takes the template from the
 * request's context items, keeps it in ViewState and lets the presenter fill the controls. The
 * hosting page later calls UpdateModel to copy the edited values back into a template.
 */
using GarneRel.Core.DAL;
using GarneRel.Core.DAL.Interfaces;
using GarneRel.UI.Controls.Wizards.Presenters;
using GarneRel.UI.Controls.Wizards.Views.Interfaces;
using GarneRel.UI.Pages.Packages;
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using Telerik.Web.UI;

namespace GarneRel.UI.Controls.Wizards.Views
{
    public partial class DistributionPointOptions : System.Web.UI.UserControl, IDistributionPointOptions
    {
        #region Private Members
        /// <summary>
        /// Created in Page_Load only when the view is initialised; on a plain postback it stays
        /// null until UpdateModel creates it, and the selection getters need it.
        /// </summary>
        private DistributionPointOptionsPresenter _presenter;
        #endregion

        #region Private Properties
        public ITemplate CurrentTemplate
        {
            // Kept in ViewState so the template survives postbacks; the as cast gives null when
            // nothing is stored.
            get { return ViewState["CurrentTemplate"] as ITemplate; }
            private set { ViewState["CurrentTemplate"] = value; }
        }
        #endregion

        #region Properties
        public string OptionalReference
        {
            get { return RadTextBoxOptionalRef.Text; }
            set { RadTextBoxOptionalRef.Text = value; }
        }

        public string AdminCategories
        {
            get { return RadTextBoxAdminCategories.Text; }
            set { RadTextBoxAdminCategories.Text = value; }
        }

        public string Owners
        {
            get { return RadTextBoxOwners.Text; }
            set { RadTextBoxOwners.Text = value; }
        }

        public string Contacts
        {
            get { return RadTextBoxContacts.Text; }
            set { RadTextBoxContacts.Text = value; }
        }

        public bool EnablePreferedDistributionPoint
        {
            get { return CheckBoxPackageDistributeToPreferredDP.Checked; }
            set { CheckBoxPackageDistributeToPreferredDP.Checked = value; }
        }

        public int PrestageContent
        {
            // SelectedValue must be an integer string; with no item selected it is empty and
            // int.Parse throws.
            get { return int.Parse(RadioButtonListPackagePrestagedContent.SelectedValue); }
            set
            {
                // A value with no matching item leaves the current selection untouched; a match
                // clears the list first so that only that item is selected.
                var item = RadioButtonListPackagePrestagedContent.Items.FindByValue(value.ToString());
                if (item != null) { RadioButtonListPackagePrestagedContent.ClearSelection(); item.Selected = true; }
            }
        }

        public string Priority
        {
            get { return RadComboBoxPackagePriority.SelectedValue; }
            set
            {
                // An unknown value is ignored, and the combo keeps its current selection.
                var item = RadComboBoxPackagePriority.FindItemByValue(value);
                if (item != null) item.Selected = true;
            }
        }

        public List<string> SelectedDistributionPoints
        {
            // Returns the values of the checked entries, read through the presenter.
            get { return _presenter.GetSelectedOptions(RadComboBoxDP.CheckedItems); }
            set
            {
                // Run this only after DataBind; FindItemByValue returns null for a name that is
                // not in the bound list, and that name is then skipped.
                value.ForEach(delegate(string s)
                {
                    if (!string.IsNullOrEmpty(s) && RadComboBoxDP.FindItemByValue(s) != null)
                        RadComboBoxDP.FindItemByValue(s).Checked = true;
                });
            }
        }

        public List<string> SelectedDistributionPointGroups
        {
            get { return _presenter.GetSelectedOptions(RadComboBoxDPGroups.CheckedItems); }
            set
            {
                // Follows the same rule as SelectedDistributionPoints: empty names and names not
                // in the bound group list are skipped.
                value.ForEach(delegate(string s)
                {
                    if (!string.IsNullOrEmpty(s) && RadComboBoxDPGroups.FindItemByValue(s) != null)
                        RadComboBoxDPGroups.FindItemByValue(s).Checked = true;
                });
            }
        }

        /// <summary>
        /// Only sets the data source; the entries appear once DataBind runs on this control.
        /// </summary>
        public List<string> DistributionPoints { set { RadComboBoxDP.DataSource = value; } }

        public List<string> DistributionPointGroups { set { RadComboBoxDPGroups.DataSource = value; } }

        #region IPackageTemplateDistributionOptionsView

        public bool IsPackageUpdateDpOnSchedule
        {
            get { return CheckBoxPackageUpdateDPOnSchedule.Checked; }
            set { CheckBoxPackageUpdateDPOnSchedule.Checked = value; }
        }


        public bool IsPersistContent
        {
            get { return CheckBoxPackagePersistContent.Checked; }
            set { CheckBoxPackagePersistContent.Checked = value; }
        }

        public bool IsBinaryReplication
        {
            get { return CheckBoxPackageBinaryReplication.Checked; }
            set { CheckBoxPackageBinaryReplication.Checked = value; }
        }

        public bool IsCopyToShare
        {
            get { return CheckBoxPackageCopyToShare.Checked; }
            set { CheckBoxPackageCopyToShare.Checked = value; }
        }

        public bool HasCustomShareName
        {
            get { return CheckBoxPackageCustomShareName.Checked; }
            set { CheckBoxPackageCustomShareName.Checked = value; }
        }

        public string CustomShareName
        {
            get { return RadTextBoxPackageShareName.Text; }
            set { RadTextBoxPackageShareName.Text = value; }
        }

        public bool IsDisconnectUser
        {
            get { return CheckBoxPackageDisconnectUsers.Checked; }
            set { CheckBoxPackageDisconnectUsers.Checked = value; }
        }

        public int DisconnectRetires
        {
            // An empty box counts as 0, and the double is rounded to the nearest whole number with
            // ties to even, e.g. 2.5 becomes 2 and 3.5 becomes 4.
            get { return Convert.ToInt32(RadNumericTextBoxPackageDisconnectRetries.Value.GetValueOrDefault(0.0)); }
            set { RadNumericTextBoxPackageDisconnectRetries.Value = value; }
        }

        public int DisconnectInterval
        {
            get { return Convert.ToInt32(RadNumericTextBoxPackageDisconnectInterval.Value.GetValueOrDefault(0.0)); }
            set { RadNumericTextBoxPackageDisconnectInterval.Value = value; }
        }

        public bool IsWinPeMulticast
        {
            get { return CheckBoxPackageWinPEMulticast.Checked; }
            set { CheckBoxPackageWinPEMulticast.Checked = value; }
        }

        public bool IsWinPeEncrypt
        {
            get { return CheckBoxPackageWinPEEncrypt.Checked; }
            set { CheckBoxPackageWinPEEncrypt.Checked = value; }
        }

        public bool IsWinPeTransferMutlicastOnly
        {
            get { return CheckBoxPackageWinPETranferMulticastOnly.Checked; }
            set { CheckBoxPackageWinPETranferMulticastOnly.Checked = value; }
        }
        #endregion
        /// <summary>
        /// IsPackageTemplateView and IsLoadTemplate are plain auto-properties, not kept in
        /// ViewState, so both start as false on every request.
        /// </summary>
        public bool IsPackageTemplateView { get; set; }

        /// <summary>
        /// Kept in ViewState, so once InitView sets it the flag holds across postbacks; it reads
        /// false when nothing is stored.
        /// </summary>
        public bool IsSwPackageView { get { return ViewState["IsSwPackageView"] as bool? ?? false; } set { ViewState["IsSwPackageView"] = value; } }

        public bool IsLoadTemplate { get; set; }

        public string DPSchedule
        {
            // The schedule value lives in a hidden field, so it is posted back with the form and
            // read from there by UpdateModel.
            get { return HiddenDPScheduleUpdateValue.Value; }
            set { HiddenDPScheduleUpdateValue.Value = value; }
        }
        #endregion


        #region Page event handers

        protected void Page_Load(object sender, EventArgs e)
        {
            // Context.Items lasts for one request only, so a postback re-initialises the control
            // only when other code in the same request has put IsLoadTemplate there.
            if (!Page.IsPostBack || Context.Items["IsLoadTemplate"] != null)
            {
                CurrentTemplate = Context.Items["CurrentTemplate"] as ITemplate;
                if (Context.Items["IsLoadTemplate"] != null)
                    IsLoadTemplate = bool.Parse(Context.Items["IsLoadTemplate"].ToString());
                _presenter = new DistributionPointOptionsPresenter(this);
                // The presenter reads CurrentTemplate in its constructor, so the template must be
                // stored before the presenter is built.
                _presenter.InitView();
            }
        }

        #endregion

        #region Methods

        public ITemplate UpdateModel(ITemplate template)
        {
            // Creates the presenter on postbacks where Page_Load skipped initialisation; the
            // presenter then reads CurrentTemplate back from ViewState.
            if (_presenter == null)
            {
                _presenter = new DistributionPointOptionsPresenter(this);
            }

            return _presenter.UpdateModel(template);
        }
        #endregion

        /// <summary>
        /// Requires the control to sit on a PublishPackage page; on any other page the cast throws
        /// InvalidCastException.
        /// </summary>
        protected void RadButtonDPSchedule_Click(object sender, EventArgs e)
        {
            ((PublishPackage) Page).OpenDPSchedule();
        }
    }
}
