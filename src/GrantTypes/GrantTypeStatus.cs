/*
 * Declares three grant type status values, numbered 0, 1 and 2.
 */
namespace ZalmeTra.App.GrantTypes 
{
    public enum GrantTypeStatus
    {
        All = 0,
        Active = 1,
        Inactive = 2
    };
}
