/*
 * Moves distribution-point settings between a template object and the view that edits them.
 * InitView loads distribution point and group names from query results into the view's lists and
 * copies the application or package template fields into the view. It then binds the view and only
 * afterwards checks the template's saved points and groups, because the view can only check items
 * that exist after binding. UpdateModel runs the other way, writing the view's values back onto a
 * given template. GetSelectedOptions turns checked combo items into a list of their values.
 */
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
    public class DistributionPointOptionsPresenter
    {
        private readonly IDistributionPointOptions _view;
        /// <summary>
        /// The template is read from the view once, at construction, so the view's CurrentTemplate
        /// must be set before the presenter is created.
        /// </summary>
        private readonly ITemplate _dalTemplate;

        public DistributionPointOptionsPresenter(IDistributionPointOptions view)
        {
            _view = view;
            _dalTemplate = _view.CurrentTemplate;
        }

        public void InitView()
        {
            var distributionPointResult = Query.GetDistributionPointsEx();
            var groupResult = Query.GetGroups(false);

            // Each result row gives one string from its ServerName column; group rows use the Name
            // column instead.
            var distributionPoints =
                distributionPointResult.Rows.Cast<DataRow>().Select(row => row["ServerName"].ToString()).ToList();
            var distributionPointGroups = groupResult.Rows.Cast<DataRow>().Select(row => row["Name"].ToString()).ToList();

            _view.DistributionPoints = distributionPoints;
            _view.DistributionPointGroups = distributionPointGroups;

            // The flag is only set to true here, never cleared, so a view that already carries it
            // keeps it.
            if (_dalTemplate == null || _view.IsLoadTemplate) _view.IsSwPackageView = true;

            if (_dalTemplate is ApplicationTemplateItem)
            {
                var template = (ApplicationTemplateItem) _dalTemplate;
                // Lists are shown as one semicolon-joined string, e.g. ["A","B"] becomes A;B; a
                // null list becomes empty text.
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
                // The package-template flag is set only when the software-package flag from above
                // is false, so this call never sets both.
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

            // Binding must come before the two selection assignments below, because their setters
            // look items up among the bound combo entries.
            _view.DataBind();

            // A null template gives empty lists, so nothing is checked.
            _view.SelectedDistributionPointGroups = _dalTemplate?.DistributionGroups ?? new List<string>();
            _view.SelectedDistributionPoints = _dalTemplate?.DistributionPoints ?? new List<string>();
        }

        public List<string> GetSelectedOptions(IEnumerable<RadComboBoxItem> items)
        {
            // Values come back in the order the items are given; an empty sequence gives an empty
            // list.
            return items.Select(item => item.Value).ToList();
        }

        /// <summary>
        /// Changes and returns the same template instance. The template must not be null, because
        /// the distribution assignments at the end dereference it whatever its type.
        /// </summary>
        public ITemplate UpdateModel(ITemplate template)
        {
            if (template is ApplicationTemplateItem)
            {
                var applicationTemplate = (ApplicationTemplateItem) template;

                // Splitting on semicolons reverses InitView's join, e.g. A;B becomes ["A","B"].
                applicationTemplate.ApplicationAdministrativeCategories =
                    _view.AdminCategories.Split(';').ToList();
                applicationTemplate.ApplicationSupportContact = _view.Contacts;
                applicationTemplate.ApplicationDistributeToPreferredDPEnabled = _view.EnablePreferedDistributionPoint;
                applicationTemplate.ApplicationOptionalReference = _view.OptionalReference;
                applicationTemplate.ApplicationOwners = _view.Owners.Split(';').ToList();
                // Priority text must be an integer, e.g. "2" becomes 2; any other text makes
                // int.Parse throw FormatException.
                applicationTemplate.ApplicationPriority = int.Parse(_view.Priority);
                applicationTemplate.ApplicationPrestagedContent = _view.PrestageContent;
            }
            else if (template is PackageTemplateItem)
            {
                var packageTemplate = (PackageTemplateItem) template;

                // The schedule is copied only in the software-package view; otherwise the template
                // keeps the schedule it had.
                if (_view.IsSwPackageView) packageTemplate.PackageDPSchedule = _view.DPSchedule;

                packageTemplate.PackageUpdateDPOnSchedule = _view.IsPackageUpdateDpOnSchedule;
                packageTemplate.PackagePersistContent = _view.IsPersistContent;
                packageTemplate.PackageBinaryReplication = _view.IsBinaryReplication;
                packageTemplate.PackageCopyToShare = _view.IsCopyToShare;
                packageTemplate.PackageCustomShareNameEnabled = _view.HasCustomShareName;
                packageTemplate.PackageCustomShareName = _view.CustomShareName;
                packageTemplate.PackageDisconnectUsers = _view.IsDisconnectUser;
                packageTemplate.PackageDisconnectRetries = _view.DisconnectRetires;
                packageTemplate.PackageDisconnectInterval = _view.DisconnectInterval;
                packageTemplate.PackagePriority = int.Parse(_view.Priority);
                packageTemplate.PackageDistributeToPreferredDPEnabled = _view.EnablePreferedDistributionPoint;
                packageTemplate.PackagePrestagedContent = _view.PrestageContent;

                packageTemplate.PackageWinPEMulticast = _view.IsWinPeMulticast;
                packageTemplate.PackageWinPEEncrypt = _view.IsWinPeEncrypt;
                packageTemplate.PackageWinPETranferMulticastOnly = _view.IsWinPeTransferMutlicastOnly;
            }

            // Distribution selections are written for every template type, including types that
            // match neither branch above.
            template.DistributionGroups = _view.SelectedDistributionPointGroups;
            template.DistributionPoints = _view.SelectedDistributionPoints;

            return template;
        }
    }
}
