/*
 * Turns a DateTime, or a string parsed as one, into the fixed text form yyyy-MM-dd HH:mm:ss. On
 * any exception it writes the exception to the console and returns DateTime.MinValue in that form
 * or an empty string, whichever the caller chose.
 */
using System;
using System.Globalization;

namespace GarneRel.Core.Utilities
{
    public class DateTimeConverter
    {
        public static string DatetimeValueToDatabaseString(DateTime datetime, bool failoverToMinDateTime = false, CultureInfo culture = null)
        {
            // Without a culture, one built from LCID 1033 is used; the culture decides how the ':'
            // separators in the pattern are written.
            CultureInfo cultureInfo = culture ?? new System.Globalization.CultureInfo(1033);

            try
            {
                return datetime.ToString("yyyy-MM-dd HH:mm:ss", cultureInfo);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex);

                if (failoverToMinDateTime)
                    return DateTime.MinValue.ToString("yyyy-MM-dd HH:mm:ss", cultureInfo);
                else
                    return String.Empty;
            }
        }

        public static string DatetimeStringToDatabaseString(string datetimeString, bool failoverToMinDateTime = false, CultureInfo culture = null)
        {
            CultureInfo cultureInfo = culture ?? new System.Globalization.CultureInfo(1033);

            DateTime result;

            try
            {
                // Parsing uses the current thread culture, not cultureInfo, which only shapes the
                // output; a null or unreadable string ends up in the catch.
                result = DateTime.Parse(datetimeString);
                return result.ToString("yyyy-MM-dd HH:mm:ss", cultureInfo);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex);

                if (failoverToMinDateTime)
                    return DateTime.MinValue.ToString("yyyy-MM-dd HH:mm:ss", cultureInfo);
                else
                    return String.Empty;
            }
        }
    }
}
