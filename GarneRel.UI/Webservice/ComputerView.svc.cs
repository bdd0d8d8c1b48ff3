/*
 * Looks up the computer list cached for the current thread principal's user name and returns each
 * computer's name as list box item data, sorted by name.
 */
using System.Web;
using System.Web.UI;
using System.Web.Services;
using System.Web.Script.Services;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Activation;
using Telerik.Web.UI;
using GarneRel.Core;
using GarneRel.Core.DAL;

namespace GarneRel.UI.Webservice
{
    [ServiceKnownType(typeof(ComputerItem))]
    [ServiceContract(Namespace = "")]
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class ComputerView
    {
        [OperationContract]
        public RadListBoxItemData[] LoadComputerNames(Dictionary<string, object> context)
        {
            var computers = Caching.GetCustom("ComputerViewComputers", System.Threading.Thread.CurrentPrincipal.Identity.Name) as IList<ComputerItem>;

            // The as cast yields null both when nothing is cached under this key and user and when
            // the cached object is not an IList of ComputerItem, so either case returns null to
            // the caller.
            if (computers != null)
            {
                return computers.OrderBy(comp => comp.Name).Select( comp => new RadListBoxItemData() { Text = comp.Name }).Distinct().ToArray();
            }
            else
                return null;
        }
    }
}
