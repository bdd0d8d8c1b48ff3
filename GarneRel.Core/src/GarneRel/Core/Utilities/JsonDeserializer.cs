/*
 * Turns JSON text into a PlatformScheduleToken or a PlatformException, using a new
 * JavaScriptSerializer on each call that fills the object's properties from the matching JSON
 * keys; malformed text is not caught here.
 */
using System.Web.Script.Serialization;

namespace GarneRel.Core.Utilities
{
    public class JsonDeserializer
    {
        public static PlatformScheduleToken DeserializePlatformScheduleToken(string jsonArrayString)
        {
            var serializer = new JavaScriptSerializer();
            return serializer.Deserialize<PlatformScheduleToken>(jsonArrayString);
        }

        public static PlatformException DeserializePlatformException(string jsonArrayString)
        {
            var serializer = new JavaScriptSerializer();
            return serializer.Deserialize<PlatformException>(jsonArrayString);
        }
    }
}
