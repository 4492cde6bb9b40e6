using System;
using System.Globalization;

namespace dorvevia.basic
{
    /// <summary>Date and time conversions shared by CResult.ToJson and the remote service.</summary>
    public class CConvert
    {
        /// <summary>Date-time text as SQL takes it, e.g. 2024-01-31 13:05:00.</summary>
        public const string DateTimeFormat = "yyyy-MM-dd HH:mm:ss";

        public static DateTime GetUtcDateTime(DateTime dt)
        {
            return dt.ToUniversalTime();
        }

        public static string GetDateTimeToString(DateTime dt, string sFormat = DateTimeFormat)
        {
            return dt.ToString(sFormat, CultureInfo.InvariantCulture);
        }
    }
}
