/*
 * Declares three organizational unit status values, numbered 0, 1 and 2.
 */
namespace ZalmeTra.App.OrganizationalUnits 
{
    public enum OrganizationalUnitStatus
    {
        All = 0,
        Active = 1,
        Inactive = 2
    };
}
