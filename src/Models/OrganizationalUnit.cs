/*
 * A node in a tree of organizational units, linked upward by Parent and downward by Children. Each
 * unit has a type, name, code, sort Position, active and editable flags, and the chief's names and
 * email. ChiefFullName builds a display name from those names.
 */
using ZalmeTra.App.Helpers;
using System;
using System.Collections.Generic;

namespace ZalmeTra.App.Models
{
    public class OrganizationalUnit
    {
        /// <summary>
        /// New units default to the department type, position 1, and active and editable.
        /// </summary>
        public OrganizationalUnit()
        {
            this.Type = OrganizationalUnitType.Department;
            this.Position = 1;
            this.Active = true;
            this.Editable = true;
        }

        public virtual int Id { get; set; }
        public virtual OrganizationalUnitType Type { get; set; }
        public virtual string Name { get; set; }
        public virtual string Code { get; set; }
        public virtual string ChiefFirstName { get; set; }
        public virtual string ChiefLastName { get; set; }
        public virtual string ChiefEmail { get; set; }
        public virtual int Position { get; set; }
        public virtual bool Active { get; set; }
        public virtual bool Editable { get; set; }
        public virtual OrganizationalUnit Parent { get; set; }
        public virtual IList<OrganizationalUnit> Children { get; set; }

        public virtual string ChiefFullName
        {
            get
            {
                // Gives "Last, First" when both names are present, the one present name otherwise,
                // and an empty string when neither is, e.g. first "A" and last "B" give "B, A".
                if (ChiefFirstName.IsNotNullOrEmpty() && ChiefLastName.IsNotNullOrEmpty())
                    return ChiefLastName + ", " + ChiefFirstName;
                else if (ChiefFirstName.IsNullOrEmpty() && ChiefLastName.IsNotNullOrEmpty())
                    return ChiefLastName;
                else if (ChiefFirstName.IsNotNullOrEmpty() && ChiefLastName.IsNullOrEmpty())
                    return ChiefFirstName;
                else
                    return string.Empty;
            }
        }
    }
}
