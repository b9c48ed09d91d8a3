/*
 * Declares three thematic center status values, numbered 0, 1 and 2.
 */
namespace ZalmeTra.App.ThematicCenters 
{
    public enum ThematicCenterStatus
    {
        All = 0,
        Active = 1,
        Inactive = 2
    };
}
