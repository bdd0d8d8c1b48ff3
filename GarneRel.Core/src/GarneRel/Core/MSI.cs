/*
 * Reads one property value from the Property table of an MSI file through the Windows Installer
 * COM automation object. It returns an empty string when the file does not exist or the property
 * has no row.
 */
using System;
using System.IO;
using WindowsInstaller;

namespace GarneRel.Core
{
    public class MSI
    {
        public static string GetMsiProperty(string msiFile, string property)
        {
            string ret = string.Empty;
            if (File.Exists(msiFile))
            {
                // requires installed MSI on machine
                Type type = Type.GetTypeFromProgID("WindowsInstaller.Installer");
                object installerAsObject = Activator.CreateInstance(type);
                // instance of Installer object
                Installer installer = installerAsObject as Installer;

                // open msi file in ReadOnly mode
                Database database = installer.OpenDatabase(msiFile, 0);

                // read for a specific property
                string sql = "SELECT Value FROM Property WHERE Property=?";
                var view = database.OpenView(sql);
                // Installer records are 1-based. Field 1 supplies the value for the single "?"
                // placeholder in the query.
                Record parameters = installer.CreateRecord(1);
                parameters[1] = property;
                view.Execute(parameters);
                Record record = view.Fetch();
                if (record != null) ret = record[1];

            }
            return ret;
        }
    }
}
