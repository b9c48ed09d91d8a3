/*
 * Department record with chief and finance-admin contacts. It forms a tree through Parent and
 * Children, and Position and Active are kept as plain values.
 */
using System.Collections.Generic;

namespace ZalmeTra.App.Models
{
    public class Department
    {
        public virtual int Id { get; set; }
        public virtual string Name { get; set; }
        public virtual string Code { get; set; }
        public virtual string ChiefFirstName { get; set; }
        public virtual string ChiefLastName { get; set; }
        public virtual string ChiefEmail { get; set; }
        public virtual string FinanceAdminFirstName { get; set; }
        public virtual string FinanceAdminLastName { get; set; }
        public virtual string FinanceAdminEmail { get; set; }
        public virtual bool Active { get; set; }
        public virtual int Position { get; set; }
        public virtual Department Parent { get; set; }
        public virtual IList<Department> Children { get; set; }

        /// <summary>
        /// Gives "Last, First". A null part becomes empty, so a missing first name leaves the
        /// result ending in ", ".
        /// </summary>
        public virtual string ChiefFullName
        {
            get { return ChiefLastName + ", " + ChiefFirstName; }
        }
    }
}
