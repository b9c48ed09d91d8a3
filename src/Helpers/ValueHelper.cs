using System;

namespace ZalmeTra.App.Helpers
{
    public class ValueHelper
    {
        public static string ToSqlString(int? value)
        {
            if (value != null)
            {
                return value.Value.ToString();
            }
            return "NULL";
        }

        public static string ToSqlString(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                // Doubles each single quote so the text stays one literal, e.g. O'Neil becomes
                // 'O''Neil'. An empty string gives NULL, just as null does.
                return "'" + value.Replace("'", "''") + "'";
            }
            return "NULL";
        }

        public static string ToSqlString(bool? value)
        {
            if (value != null)
            {
                return value == true ? "1" : "0";
            }
            return "NULL";
        }

        public static string ToSqlString(DateTime? value)
        {
            if (value != null)
            {
                // DateTime.ToString() uses the current thread culture's default format, so the
                // quoted text varies with culture.
                return "'" + value.Value.ToString() + "'";
            }
            return "NULL";
        }

        public static object ToDbInt(int? value)
        {
            if (value != null)
            {
                return value;
            }
            return DBNull.Value;
        }

        public static object ToDbInt(string value)
        {
            int i = 0;
            // Any text int.TryParse rejects, including null, empty or out-of-range numbers,
            // becomes DBNull.Value rather than zero.
            if (int.TryParse(value, out i))
            {
                return i;
            }
            return DBNull.Value;
        }

        public static object ToDbString(string value)
        {
            // An empty string is stored as DBNull.Value, not as an empty string.
            if (!string.IsNullOrEmpty(value))
            {
                return value;
            }
            return DBNull.Value;
        }

        public static object ToDbBool(bool? value)
        {
            if (value != null)
            {
                return value.Value;
            }
            return DBNull.Value;
        }

        public static object ToDbDateTime(DateTime? value)
        {
            if (value != null)
            {
                return value.Value;
            }
            return DBNull.Value;
        }

        public static bool ToBool(string value)
        {
            bool b = false;
            // Only "true"/"false" in any letter case parse; anything else, e.g. "1" or "yes",
            // gives false.
            if (bool.TryParse(value, out b))
            {
                return b;
            }
            return false;
        }

        public static bool? ToNullableBool(string value)
        {
            bool b = false;
            // Unparsable text yields null rather than false, so callers can tell missing input
            // from an explicit false.
            bool? result = null;
            if (bool.TryParse(value, out b))
            {
                result = b;
            }
            return result;
        }

        public static int? ToNullableInt(string value)
        {
            int i = 0;
            int? result = null;
            if (int.TryParse(value, out i))
            {
                result = i;
            }
            return result;
        }

        public static DateTime? ToNullableDateTime(string value)
        {
            DateTime d = new DateTime();
            DateTime? result = null;
            if (DateTime.TryParse(value, out d))
            {
                result = d;
            }
            return result;
        }
    }
}
