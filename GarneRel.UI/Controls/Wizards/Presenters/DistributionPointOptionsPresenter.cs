using GarneRel.ConfigMgr;
using GarneRel.Core.DAL;
using GarneRel.Core.DAL.Interfaces;
using GarneRel.UI.Controls.Wizards.Views.Interfaces;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Telerik.Web.UI;

namespace GarneRel.UI.Controls.Wizards.Presenters
{
    /// <summary>
    /// Moves values between an ApplicationTemplateItem or PackageTemplateItem and the distribution
    /// point options view.
    /// </summary>
    public class DistributionPointOptionsPresenter
    {
        private readonly IDistributionPointOptions _view;
        private readonly ITemplate _dalTemplate;

        public DistributionPointOptionsPresenter(IDistributionPointOptions view)
        {
            _view = view;
            // The template is captured once here, so a later change to the view's CurrentTemplate
            // is not seen.
            _dalTemplate = _view.CurrentTemplate;
        }

        public void InitView()
        {
            var distributionPointResult = Query.GetDistributionPointsEx();
            var groupResult = Query.GetGroups(false);

            var distributionPoints =
                distributionPointResult.Rows.Cast<DataRow>().Select(row => row["ServerName"].ToString()).ToList();
            var distributionPointGroups = groupResult.Rows.Cast<DataRow>().Select(row => row["Name"].ToString()).ToList();

            _view.DistributionPoints = distributionPoints;
            _view.DistributionPointGroups = distributionPointGroups;

            // A missing template or a template load counts as a software package view; a stored
            // package template opened directly is marked as a template view further down.
            if (_dalTemplate == null || _view.IsLoadTemplate) _view.IsSwPackageView = true;

            if (_dalTemplate is ApplicationTemplateItem)
            {
                var template = (ApplicationTemplateItem) _dalTemplate;
                // Lists are shown as text joined with ';'; UpdateModel splits on the same
                // character, so the separator has to match in both places.
                _view.AdminCategories = template.ApplicationAdministrativeCategories == null
                    ? string.Empty
                    : string.Join(";", template.ApplicationAdministrativeCategories.ToArray());
                _view.Contacts = template.ApplicationSupportContact;
                _view.EnablePreferedDistributionPoint = template.ApplicationDistributeToPreferredDPEnabled;
                _view.OptionalReference = template.ApplicationOptionalReference;
                _view.Owners = template.ApplicationOwners == null
                    ? string.Empty
                    : string.Join(";", template.ApplicationOwners.ToArray());
                _view.PrestageContent = template.ApplicationPrestagedContent;
                _view.Priority = template.ApplicationPriority.ToString();
            }
            else if (_dalTemplate is PackageTemplateItem)
            {
                // This relies on IsSwPackageView having been set above.
                if (!_view.IsSwPackageView)
                    _view.IsPackageTemplateView = true;
                var template = (PackageTemplateItem) _dalTemplate;

                _view.IsPackageUpdateDpOnSchedule = template.PackageUpdateDPOnSchedule;
                _view.IsPersistContent = template.PackagePersistContent;
                _view.IsBinaryReplication = template.PackageBinaryReplication;
                _view.IsCopyToShare = template.PackageCopyToShare;
                _view.HasCustomShareName = template.PackageCustomShareNameEnabled;
                _view.CustomShareName = template.PackageCustomShareName;
                _view.IsDisconnectUser = template.PackageDisconnectUsers;
                _view.DisconnectRetires = template.PackageDisconnectRetries;
                _view.DisconnectInterval = template.PackageDisconnectInterval;
                _view.Priority = template.PackagePriority.ToString();
                _view.EnablePreferedDistributionPoint = template.PackageDistributeToPreferredDPEnabled;
                _view.PrestageContent = template.PackagePrestagedContent;


                _view.IsWinPeMulticast = template.PackageWinPEMulticast;
                _view.IsWinPeEncrypt = template.PackageWinPEEncrypt;
                _view.IsWinPeTransferMutlicastOnly = template.PackageWinPETranferMulticastOnly;
            }

            // Binding has to come before the selections below, because items can only be checked
            // once they exist.
            _view.DataBind();

            // With no template, empty lists leave nothing checked.
            _view.SelectedDistributionPointGroups = _dalTemplate?.DistributionGroups ?? new List<string>();
            _view.SelectedDistributionPoints = _dalTemplate?.DistributionPoints ?? new List<string>();
        }

        public List<string> GetSelectedOptions(IEnumerable<RadComboBoxItem> items)
        {
            return items.Select(item => item.Value).ToList();
        }

        public ITemplate UpdateModel(ITemplate template)
        {
            if (template is ApplicationTemplateItem)
            {
                var tmp = (ApplicationTemplateItem) template;

                // An empty text box gives a list with one empty string rather than an empty list,
                // for example "" becomes [""].
                tmp.ApplicationAdministrativeCategories =
                    _view.AdminCategories.Split(';').ToList();
                tmp.ApplicationSupportContact = _view.Contacts;
                tmp.ApplicationDistributeToPreferredDPEnabled = _view.EnablePreferedDistributionPoint;
                tmp.ApplicationOptionalReference = _view.OptionalReference;
                tmp.ApplicationOwners = _view.Owners.Split(';').ToList();
                // int.Parse throws if no priority is selected.
                tmp.ApplicationPriority = int.Parse(_view.Priority);
                tmp.ApplicationPrestagedContent = _view.PrestageContent;
            }
            else if (template is PackageTemplateItem)
            {
                var tmp = (PackageTemplateItem) template;

                // The schedule is written only in the software package view; for a package
                // template the stored value is kept.
                if (_view.IsSwPackageView) tmp.PackageDPSchedule = _view.DPSchedule;

                tmp.PackageUpdateDPOnSchedule = _view.IsPackageUpdateDpOnSchedule;
                tmp.PackagePersistContent = _view.IsPersistContent;
                tmp.PackageBinaryReplication = _view.IsBinaryReplication;
                tmp.PackageCopyToShare = _view.IsCopyToShare;
                tmp.PackageCustomShareNameEnabled = _view.HasCustomShareName;
                tmp.PackageCustomShareName = _view.CustomShareName;
                tmp.PackageDisconnectUsers = _view.IsDisconnectUser;
                tmp.PackageDisconnectRetries = _view.DisconnectRetires;
                tmp.PackageDisconnectInterval = _view.DisconnectInterval;
                tmp.PackagePriority = int.Parse(_view.Priority);
                tmp.PackageDistributeToPreferredDPEnabled = _view.EnablePreferedDistributionPoint;
                tmp.PackagePrestagedContent = _view.PrestageContent;

                tmp.PackageWinPEMulticast = _view.IsWinPeMulticast;
                tmp.PackageWinPEEncrypt = _view.IsWinPeEncrypt;
                tmp.PackageWinPETranferMulticastOnly = _view.IsWinPeTransferMutlicastOnly;
            }

            // Runs for every template type, including types that neither branch handles.
            template.DistributionGroups = _view.SelectedDistributionPointGroups;
            template.DistributionPoints = _view.SelectedDistributionPoints;

            return template;
        }
    }
}
