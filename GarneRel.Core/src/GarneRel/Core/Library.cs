/*
 * Maps between system class aliases and numeric IDs by handing each lookup to SystemClass.
 */
using System.Management;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.SessionState;
using GarneRel.Core.DAL;

namespace GarneRel.Core {
    public class Library {
        public static int GetSystemClassID(string alias) {
            return SystemClass.GetItemID(alias);
        }

        public static string GetSystemClassAlias(int id) {
            var systemClassItem = SystemClass.GetItem(id);
            if (systemClassItem != null) return systemClassItem.Alias;

            // An id with no matching item yields an empty string instead of null.
            return "";
        }
    }
}
