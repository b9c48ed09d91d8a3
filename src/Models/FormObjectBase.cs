using System;
using System.Text.RegularExpressions;
using ZalmeTra.App.Helpers;
using Newtonsoft.Json;

namespace ZalmeTra.App.Models
{
    /// <summary>
    /// Shared base for every form object kind; each subclass sets ObjectType in its constructor so
    /// the display name and type checks work.
    /// </summary>
    public abstract class FormObjectBase : IHaveAuditInformation, IFormObject
    {
        /// <summary>
        /// Unique identifier for the form object
        /// </summary>
        public virtual int Id { get; set; }
        /// <summary>
        /// The type name of this form object
        /// </summary>
        public virtual string ObjectType { get; set; }
        /// <summary>
        /// The type name split into words, without the "Object" suffix
        /// </summary>
        public virtual string ObjectTypeDisplay
        {
            // Inserts a space before each capital, then strips "Object" and trims, e.g.
            // "SingleLineTextObject" becomes "Single Line Text". Throws if ObjectType is null.
            get { return Regex.Replace(ObjectType, "([A-Z])", " $1", RegexOptions.Compiled).Replace("Object", string.Empty).Trim(); }
        }
        /// <summary>
        /// The name of this form object
        /// </summary>
        public virtual string Name { get; set; }
        /// <summary>
        /// The position relative to other objects on the same form
        /// </summary>
        public virtual int Position { get; set; }
        /// <summary>
        /// The form this object belongs to
        /// </summary>
        [JsonIgnore]
        public virtual Form Form { get; set; }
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
        /// Each object type clones itself through its own IFormObject implementation.
        /// </summary>
        IFormObject IFormObject.Clone()
        {
            throw new NotSupportedException(GetType().Name + " does not implement Clone.");
        }
    }
}
