/*
 * Declares the contract for a named, described template that holds lists of distribution points
 * and distribution groups and can save itself.
 */
using System.Collections.Generic;

namespace GarneRel.Core.DAL.Interfaces
{
    /// <summary>
    /// Interface ITemplate
    /// </summary>
    public interface ITemplate
    {
        string TemplateName { get; set; }

        string TemplateDescription { get; set; }

        List<string> DistributionPoints { get; set; }

        List<string> DistributionGroups { get; set; }

        void Save();
    }
}
