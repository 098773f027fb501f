using System;

namespace ruff.droid.Strings
{
    public class str_Time
    {
        /// <summary>The time in lower case, e.g. "9:05 pm"</summary>
        public static string time(DateTime date)
        {
            return date.ToString("h:mm tt").ToLower();
        }
    }
}
