/*
 * Represents a form that belongs to a grant, with audit stamps, an ordered set of form objects and
 * its submissions. Clone first copies the form's mapped members onto a new instance through
 * AutoMapper, then clones each form object one by one. Each object clone is pointed at the new
 * form before it is added, so the copy's objects refer back to the copy and not to the source.
 */
using System;
using ZalmeTra.App.Helpers;
using System.Collections.Generic;
using Iesi.Collections.Generic;
using Newtonsoft.Json;

namespace ZalmeTra.App.Models
{
    public class Form : IHaveAuditInformation
    {
        private int id;
        private int lastFormScopeUniqueId;
        private Grant grant;
        private string formType;
        private DateTime createdAt;
        private User createdBy;
        private DateTime updatedAt;
        private User updatedBy;
        private ISet<FormObjectBase> objects;
        private ISet<Submission> submissions;

        public virtual int Id
        {
            get { return id; }
            set { id = value; }
        }

        public virtual int LastFormScopeUniqueId
        {
            get { return lastFormScopeUniqueId; }
            set { lastFormScopeUniqueId = value; }
        }

        /// <summary>
        /// Newtonsoft.Json skips this property, so a serialized form carries no grant data.
        /// </summary>
        [JsonIgnore]
        public virtual Grant Grant
        {
            get { return grant; }
            set { grant = value; }
        }

        public virtual string FormType
        {
            get { return formType; }
            set { formType = value; }
        }

        public virtual DateTime CreatedAt
        {
            get { return createdAt; }
            set { createdAt = value; }
        }

        public virtual User CreatedBy
        {
            get { return createdBy; }
            set { createdBy = value; }
        }

        public virtual DateTime UpdatedAt
        {
            get { return updatedAt; }
            set { updatedAt = value; }
        }

        public virtual User UpdatedBy
        {
            get { return updatedBy; }
            set { updatedBy = value; }
        }

        public virtual ISet<FormObjectBase> Objects
        {
            get { return objects; }
            set { objects = value; }
        }

        public virtual ISet<Submission> Submissions
        {
            get { return submissions; }
            set { submissions = value; }
        }

        /// <summary>
        /// LinkedHashSet keeps insertion order, so objects enumerate in the order they were added;
        /// Clone adds the copies in that order, so the clone keeps the source's object order.
        /// </summary>
        public Form()
        {
            Objects = new LinkedHashSet<FormObjectBase>();
        }

        public virtual Form Clone()
        {
            var clone = new Form();

            // This copies the form's own mapped members; the object set is filled by the loop
            // below rather than by this call.
            AutoMapper.Mapper.Map(this, clone);

            foreach (var formObject in this.Objects)
            {
                // Each object must implement IFormObject to be cloned and must be a FormObjectBase
                // to be added back; the cast throws InvalidCastException otherwise. The clone's
                // Form is set to the new form so it does not point back to the source form.
                var formObjectClone = ((IFormObject)formObject).Clone();
                formObjectClone.Form = clone;
                clone.Objects.Add((FormObjectBase)formObjectClone);
            }

            return clone;
        }
    }
}
