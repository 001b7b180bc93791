// Stand-in for FSLib.Extension: the conversions the robot calls. They live in namespace System so
// every file finds them, as the original's do; a value that does not convert gives the default.
using System.Globalization;

namespace FSLib.Extension
{
    /// <summary>
    /// The namespace the robot's files import.
    /// </summary>
    public static class ExtensionInfo
    {
        public const string Name = "FSLib.Extension";
    }
}

namespace System
{
    public static class FSLibExtensions
    {
        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        public static int ToInt32(this object value)
        {
            int.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Any, CultureInfo.InvariantCulture, out int result);
            return result;
        }

        public static long ToInt64(this object value)
        {
            long.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Any, CultureInfo.InvariantCulture, out long result);
            return result;
        }

        public static float ToFloat(this object value)
        {
            float.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Any, CultureInfo.InvariantCulture, out float result);
            return result;
        }

        public static DateTime ToDateTime(this object value)
        {
            if (value is DateTime d) return d;
            DateTime.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime result);
            return result;
        }
    }
}
