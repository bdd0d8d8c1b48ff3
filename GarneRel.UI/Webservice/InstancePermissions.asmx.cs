/*
 * Stores instance permission entries in session state as one list per class, under a key built
 * from the class id, for example "ClassID_7InstancePermissions" for class 7. Adding works as an
 * upsert by instance key: an existing entry gets its Permissions overwritten, otherwise a new
 * entry is appended, and the list is written back. GetInstancePermissions returns one class's
 * list, which is null when nothing was added for that class, while GetMultipleInstancePermissions
 * concatenates the lists of several classes.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.Services;
using System.Web.Script.Services;
using System.Collections.Generic;

using GarneRel.Core;

namespace GarneRel.UI.Webservice
{
    [Serializable]
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.Web.Script.Services.ScriptService]
    [System.Xml.Serialization.XmlInclude(typeof(List<InstancePermissionItem>))]
    public class InstancePermissions : System.Web.Services.WebService
    {
        [WebMethod(EnableSession = true)]
        public void AddInstancePermissionItem(int classId, int instanceKey, int permissions)
        {
            List<InstancePermissionItem> pItems = (List<InstancePermissionItem>)HttpContext.Current.Session["ClassID_" + classId.ToString() + "InstancePermissions"];
            bool found = false;

            if (pItems == null)
                pItems = new List<InstancePermissionItem>();

            foreach (InstancePermissionItem item in pItems)
            {
                // Adding (7, 12, 3) and then (7, 12, 5) leaves a single entry for instance 12 with
                // permissions 5.
                if (item.ClassID == classId && item.InstanceKey == instanceKey)
                {
                    item.Permissions = permissions;
                    found = true;
                    break;
                }

            }
            if (!found)
            {
                InstancePermissionItem pItem = new InstancePermissionItem();
                pItem.ClassID = classId;
                pItem.InstanceKey = instanceKey;
                pItem.Permissions = permissions;
                pItems.Add(pItem);
            }

            HttpContext.Current.Session["ClassID_" + classId.ToString() + "InstancePermissions"] = pItems;
        }

        [WebMethod(EnableSession = true)]
        public IList<InstancePermissionItem> GetInstancePermissions(int classId)
        {
            return (List<InstancePermissionItem>)HttpContext.Current.Session["ClassID_" + classId.ToString() + "InstancePermissions"];
        }

        [WebMethod(EnableSession = true)]
        public IList<InstancePermissionItem> GetMultipleInstancePermissions(int[] classIDs)
        {
            IList<InstancePermissionItem> pItems = new List<InstancePermissionItem>();

            // Classes without a session entry are skipped, lists are appended in the order of
            // classIDs, and an id given twice adds its items twice.
            foreach (int cls in classIDs)
            {
                if (HttpContext.Current.Session["ClassID_" + cls.ToString() + "InstancePermissions"] != null)
                {
                    List<InstancePermissionItem> classPermissions = (List<InstancePermissionItem>)HttpContext.Current.Session["ClassID_" + cls.ToString() + "InstancePermissions"];
                    foreach(InstancePermissionItem item in classPermissions)
                    {
                        pItems.Add(item);
                    }
                }
            }

            return pItems;
        }

    }
}
