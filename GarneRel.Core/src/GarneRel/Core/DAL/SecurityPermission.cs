using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;

namespace GarneRel.Core.DAL
{
    /// <summary>
    /// Class for the GarneRel System Page Security Setting items
    /// </summary>
    public class SecurityPermission
    {
        /// <summary>
        /// Get a list with all available permissions
        /// </summary>
        public static IList<SecurityPermissionItem> GetAll()
        {
            List<SecurityPermissionItem> list = new List<SecurityPermissionItem>();

            // Lists every permission type with its numeric value as ID and enum name as Name.
            foreach (Security.PermissionType enumVar in Security.GetAllPermissionTypes())
            {
                int key = (int)enumVar;
                string value = enumVar.ToString();

                // Add the key/value to start with, this is in case no permission are selected (e.g. "No acces")
                list.Add(new SecurityPermissionItem(key, value));
            }

            return list.AsReadOnly();
        }


        /// <summary>
        /// Get a list with all available permissions based on the precreated/stored value
        /// </summary>
        public static IList<SecurityPermissionItem> GetAll(int permissionFlags)
        {
            List<SecurityPermissionItem> list = new List<SecurityPermissionItem>();

            // Get the string values from the numbers
            foreach (Security.PermissionType enumVar in Security.GetAllPermissionTypes(permissionFlags))
            {
                int key = (int)enumVar;
                string value = enumVar.ToString();

                // Add the key/value to start with, this is in case no permission are selected (e.g. "No acces")
                list.Add(new SecurityPermissionItem(key, value));
            }

            return list.AsReadOnly();
        }
    }


    /// <summary>
    /// Security permission item
    /// </summary>
    public class SecurityPermissionItem
    {
        /// <summary>
        /// Field values are used as names only, not combined as flags.
        /// </summary>
        [FlagsAttribute]
        public enum Field
        {
            ID, Name
        }

        private int _Id = 0;
        private string _Name = "";

        public int Id
        {
            get { return _Id; }
        }

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public SecurityPermissionItem(int id, string name)
        {
            _Id = id;
            _Name = name;
        }
    }
}
