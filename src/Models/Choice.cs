using System;
using AutoMapper;
using ZalmeTra.App.Helpers;
using Newtonsoft.Json;

namespace ZalmeTra.App.Models
{
    /// <summary>
    /// One selectable option belonging to a list field, ordered by Position and hideable through
    /// Active.
    /// </summary>
    public class Choice : IHaveAuditInformation
    {
        /// <summary>
        /// Unique identifier for the Choice
        /// </summary>
        public virtual int Id { get; set; }
        /// <summary>
        /// Excluded from JSON to avoid a loop back through the owning field.
        /// </summary>
        [JsonIgnore]
        public virtual FormFieldBase Field { get; set; }
        /// <summary>
        /// The text that will be displayed for the choice
        /// </summary>
        public virtual string Text { get; set; }
        /// <summary>
        /// The position relative to other choices in the same list
        /// </summary>
        public virtual int Position { get; set; }
        /// <summary>
        /// Whether or not the choice is active
        /// </summary>
        public virtual bool Active { get; set; }
        /// <summary>
        /// The entity Date/Time it was created
        /// </summary>
        public virtual DateTime CreatedAt { get; set; }
        /// <summary>
        /// The user who created it
        /// </summary>
        [JsonIgnore]
        public virtual User CreatedBy { get; set; }
        /// <summary>
        /// The entity Date/Time last time it was updated
        /// </summary>
        public virtual DateTime UpdatedAt { get; set; }
        /// <summary>
        /// The user who last updated it
        /// </summary>
        [JsonIgnore]
        public virtual User UpdatedBy { get; set; }

        /// <summary>
        /// Returns a clone of this object.
        /// </summary>
        /// <returns>A Choice(not persisted to the DB) with all of this objects values set in the cloned one.</returns>
        public virtual Choice Clone() 
        {
            // The result is not persisted; saving it, and setting which field it belongs to, is
            // left to the caller.
            var clone = new Choice();
            // Values copied depend on the configured AutoMapper map for Choice.
            Mapper.Map(this, clone);
            return clone;
        }
    }
}
