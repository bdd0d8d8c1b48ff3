/*
 * Reads every SMS_ImageInformation record for a package and returns each record's property list as
 * one dictionary, opening and disposing its own connection per call.
 */
using System;
using System.Collections.Generic;

namespace GarneRel.Core
{
    public class OSImage
    {
        /// <summary>
        /// Gets the image information.
        /// </summary>
        /// <param name="packageID">The package unique id.</param>
        /// <returns></returns>
        public static IList<IDictionary<string, string>> GetImageInformation(string packageID)
        {
            var ImageProperties = new List<IDictionary<string, string>>();
            IDictionary<string, string> ImageStringInfo = new Dictionary<string, string>();

            var connection = new Connection();

            try
            {
                connection.Connect();
                // Backslashes and then apostrophes in the package ID are escaped, as EscapeWql
                // does in the other classes, before the ID is quoted in WQL.
                var query = "SELECT * from SMS_ImageInformation WHERE PackageID = '" + (packageID == null ? packageID : packageID.Replace("\\", "\\\\").Replace("'", "\\'")) + "'";
                var resultObject = connection.WqlConnection.QueryProcessor.ExecuteQuery(query);

                foreach (var image in resultObject)
                {
                    // Each result contributes its own PropertyList dictionary. The empty
                    // dictionary created above is replaced on the first result and is never added
                    // itself.
                    ImageStringInfo = image.PropertyList;
                    ImageProperties.Add(ImageStringInfo);
                }

                return ImageProperties;
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Packages, "Error in OSImage.GetImageProperty. Error: " + ex.Message, LogLevel.Error);
                // On failure the list built so far is returned, so callers get an empty or partial
                // list instead of an exception.
                return ImageProperties;
            }
            finally
            {
                connection.Dispose();
            }
        }
    }
}
