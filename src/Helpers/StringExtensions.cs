/*
 * Extension methods on string that convert text to numbers, dates and booleans without throwing,
 * and that read or build HTML image tags relative to the site web root. The To* parsers fall back
 * to 0 or false, while the ToNullable* variants return null, so callers can tell a failed parse
 * from a real zero.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Text.RegularExpressions;

namespace ZalmeTra.App.Helpers
{
    public static class StringExtensions
    {
        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        public static bool IsNotNullOrEmpty(this string value)
        {
            return !string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// On failure TryParse leaves 0, so "abc", "" and null all give 0, while "12" gives 12.
        /// </summary>
        public static int ToInt(this string value)
        {
            int result = 0;
            int.TryParse(value, out result);

            return result;
        }

        public static int? ToNullableInt(this string value)
        {
            int result = 0;
            if (int.TryParse(value, out result))
                return result;
            else
                return null;
        }

        public static decimal ToDecimal(this string value)
        {
            decimal result = 0;
            decimal.TryParse(value, out result);
            return result;
        }

        public static decimal? ToNullableDecimal(this string value)
        {
            decimal result = 0;
            if (decimal.TryParse(value, out result))
                return result;
            else
                return null;
        }

        public static DateTime? ToNullableDateTime(this string value)
        {
            DateTime result;
            if (DateTime.TryParse(value, out result))
                return result;
            
            return null;
        }

        /// <summary>
        /// bool.TryParse accepts "true" or "false" in any case; "yes" and "no" are then matched in
        /// any case, so "YES" gives true, and anything else gives null.
        /// </summary>
        public static bool? ToNullableBoolean(this string value)
        {
            bool result;
            if (bool.TryParse(value, out result))
                return result;
            else if (value?.ToLowerInvariant() == "yes")
                return true;
            else if (value?.ToLowerInvariant() == "no")
                return false;
            else
                return null;
        }

        /// <summary>
        /// Unlike ToNullableBoolean, "yes" and "no" are not recognised here and give false.
        /// </summary>
        public static bool ToBool(this string value)
        {
            bool result = false;
            bool.TryParse(value, out result);
            return result;
        }

        public static string ParseImagePath(this string value, HttpRequest request)
        {
            // Only the first img tag that closes with "/>" is matched; a tag without the slash, or
            // no tag, leaves the group empty and so gives null.
            string result = Regex.Match(value, @"<img[^>]*src=""(?<IMG_SRC>[^""]*)""[^>]*?/>").Groups["IMG_SRC"].Value;

            if (string.IsNullOrEmpty(result))
                return null;
            else 
            {
                if (UrlHelpers.GetWebRoot(request).Length > 0)
                    return result.Replace(UrlHelpers.GetWebRoot(request), "");
                else
                    return result;
            }                
        }

        public static string ToImageTag(this string value, HttpRequest request)
        {
            if (string.IsNullOrEmpty(value))
                return string.Empty;
            else if (UrlHelpers.GetWebRoot(request).Length > 0)
                return string.Format(@"<img src=""{0}/{1}"" />", UrlHelpers.GetWebRoot(request), value);
            else
                return string.Format(@"<img src=""{0}"" />", value);
        }

        public static string HtmlEncode(this string text)
        {
            char[] chars = HttpUtility.HtmlEncode(text).ToCharArray();
            // Capacity adds 10% to the length to leave room for entities; the builder still grows
            // past that if needed.
            var result = new System.Text.StringBuilder(text.Length + (int)(text.Length * 0.1));

            foreach (char c in chars)
            {
                int value = Convert.ToInt32(c);
                // Writes every non-ASCII character as a numeric entity, e.g. 'é' becomes "&#233;".
                if (value > 127)
                    result.AppendFormat("&#{0};", value);
                else
                    result.Append(c);
            }

            return result.ToString();
        }
    }
}
