/*
 * Declares three grant status values, numbered 0, 1 and 2.
 */
namespace ZalmeTra.App.Grants 
{
    public enum GrantStatus
    {
        All = 0,
        Active = 1,
        Inactive = 2
    };
}
