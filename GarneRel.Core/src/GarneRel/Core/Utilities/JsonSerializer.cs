/*
 * Writes a PlatformScheduleToken to JSON with JavaScriptSerializer and declares the plain property
 * types the deserializer reads back: a schedule with an interval and arrays of days, times and
 * days of month, and an error wrapper holding a code and a message.
 */
using System.Web.Script.Serialization;

namespace GarneRel.Core.Utilities
{
    public class JsonSerializer
    {
        public static string SerializePlatformSchedule(PlatformScheduleToken platformScheduleToken)
        {
            var serializer = new JavaScriptSerializer();
            return serializer.Serialize(platformScheduleToken);
        }
    }

    public class PlatformScheduleToken
    {
        public string Interval { get; set; }
        public string[] Days { get; set; }
        public string[] Times { get; set; }
        public string[] DaysOfMonth { get; set; }
    }

    public class PlatformException
    {
        public PlatformError error { get; set; }
    }

    public class PlatformError
    {
        public string code { get; set; }
        public string message { get; set; }
    }
}
