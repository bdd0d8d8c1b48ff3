/*
 * Declares what a wizard view exposes for distribution point settings: a caller reads and writes
 * each option through these properties and then calls DataBind to refresh the view.
 */
using System.Collections.Generic;
using GarneRel.Core.DAL.Interfaces;

namespace GarneRel.UI.Controls.Wizards.Views.Interfaces
{
    public interface IDistributionPointOptions
    {
        string OptionalReference { get; set; }
        string AdminCategories { get; set; }
        string Owners { get; set; }
        string Contacts { get; set; }
        bool EnablePreferedDistributionPoint { get; set; }
        int PrestageContent { get; set; }
        string Priority { get; set; }
        List<string> SelectedDistributionPoints { get; set; }
        List<string> SelectedDistributionPointGroups { get; set; }
        /// <summary>
        /// Setter-only: the available distribution points and groups are pushed in, while the
        /// chosen ones are read back through the Selected lists above.
        /// </summary>
        List<string> DistributionPoints { set; }
        List<string> DistributionPointGroups { set; }
        bool IsPackageUpdateDpOnSchedule { get; set; }
        bool IsPersistContent { get; set; }
        bool IsBinaryReplication { get; set; }
        bool IsCopyToShare { get; set; }
        bool HasCustomShareName { get; set; }
        string CustomShareName { get; set; }
        bool IsDisconnectUser { get; set; }
        int DisconnectRetires { get; set; }
        int DisconnectInterval { get; set; }
        bool IsWinPeMulticast { get; set; }
        bool IsWinPeEncrypt { get; set; }
        bool IsWinPeTransferMutlicastOnly { get; set; }
        bool IsPackageTemplateView { get; set; }
        bool IsSwPackageView { get; set; }
        bool IsLoadTemplate { get; set; }
        string DPSchedule { get; set; }
        /// <summary>
        /// Read-only, so implementers decide which template is current.
        /// </summary>
        ITemplate CurrentTemplate { get; }
        void DataBind();
    }
}
