/*
 * Declares three department status values, numbered 0, 1 and 2.
 */
namespace ZalmeTra.App.Departments 
{
    public enum DepartmentStatus
    {
        All = 0,
        Active = 1,
        Inactive = 2
    };
}
