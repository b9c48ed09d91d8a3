/*
 * Maps departments to Gm_Departments, including chief and finance admin contact columns.
 * ParentDepartmentId links each department to its parent, so departments form a tree.
 */
using FluentNHibernate.Mapping;

namespace ZalmeTra.App.Models.Mappings
{
    public class DepartmentMap : ClassMap<Department>
    {
        public DepartmentMap()
        {
            Table("Gm_Departments");

            Id(x => x.Id).Column("DepartmentId");

            Map(x => x.Name);
            Map(x => x.Code);
            Map(x => x.ChiefFirstName);
            Map(x => x.ChiefLastName);
            Map(x => x.ChiefEmail);
            Map(x => x.FinanceAdminFirstName);
            Map(x => x.FinanceAdminLastName);
            Map(x => x.FinanceAdminEmail);
            Map(x => x.Active);
            Map(x => x.Position);

            References(x => x.Parent).Column("ParentDepartmentId");

            // Because the collection is Inverse, the child's Parent reference writes
            // ParentDepartmentId, so set Parent to move a department.
            HasMany(x => x.Children).KeyColumn("ParentDepartmentId").Inverse();
        }
    }
}
