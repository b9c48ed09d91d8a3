/*
 * Turns an int into its English ordinal form by looking at the last two digits, then the last
 * digit.
 */
namespace ZalmeTra.App.Helpers
{
    public static class IntegerExtensions
    {
        // Converts an integer like 12 to 12th, 1 to 1st, etc
        public static string ToOrdinal(this int num)
        {
            // The teens are checked first so that 11, 12, 13, 111 or 212 end in "th", e.g. 112
            // gives 112th, not 112nd.
            switch (num % 100)
            {
                case 11:
                case 12:
                case 13:
                    return num + "th";
            }

            // Negative numbers give negative remainders here, so they fall to the default, e.g. -1
            // gives -1th.
            switch (num % 10)
            {
                case 1:
                    return num + "st";
                case 2:
                    return num + "nd";
                case 3:
                    return num + "rd";
                default:
                    return num + "th";
            } 
        } 
    }
}
