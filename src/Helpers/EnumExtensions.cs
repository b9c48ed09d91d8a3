/*
 * Splits an enum value's name into words, so HTTPServerError becomes "HTTP Server Error".
 */
using System;
using System.Text.RegularExpressions;

namespace ZalmeTra.App.Helpers
{
    public static class EnumExtensions
    {
        public static string Wordify(this Enum input)
        {
            var regex = new Regex("(?<=[a-z])(?<x>[A-Z])|(?<=.)(?<x>[A-Z])(?=[a-z])");
            return regex.Replace(input.ToString(), " ${x}");
        }
    }
}
