/*
 * A persistent model for one field of a form object, holding its type, key, name, position,
 * submission values and audit stamps. Every member is a virtual property over a private field, as
 * NHibernate proxies require. The references to other entities (FormObject, Values, Value,
 * CreatedBy, UpdatedBy) carry JsonIgnore, so JSON output holds only the field's own scalar data.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Iesi.Collections.Generic;
using Newtonsoft.Json;
using ZalmeTra.App.Helpers;

namespace ZalmeTra.App.Models
{
    public class FormFieldBase : IHaveAuditInformation
    {
        private int _id;
        private FormObjectBase _formObject;
        private String _fieldType;
        private String _key;
        private String _name;
        private int _position;
        /// <summary>
        /// Holds the SubmissionValue objects recorded for this field. Because it is an Iesi ISet,
        /// an equal value is not stored twice.
        /// </summary>
        private ISet<SubmissionValue> _values;
        /// <summary>
        /// A single SubmissionValue held apart from the Values set; nothing in this class keeps the
        /// two consistent.
        /// </summary>
        private SubmissionValue _value;
        private DateTime _createdAt;
        private User _createdBy;
        private DateTime _updatedAt;
        private User _updatedBy;

        public virtual int Id
        {
            get { return this._id; }
            set { this._id = value; }
        }

        /// <summary>
        /// Excluded from JSON, so a serialized field carries no copy of its owning form object.
        /// </summary>
        [JsonIgnore]
        public virtual FormObjectBase FormObject
        {
            get { return this._formObject; }
            set { this._formObject = value; }
        }

        public virtual String FieldType
        {
            get { return this._fieldType; }
            set { this._fieldType = value; }
        }

        public virtual String Key
        {
            get { return this._key; }
            set { this._key = value; }
        }

        public virtual String Name
        {
            get { return this._name; }
            set { this._name = value; }
        }

        public virtual int Position
        {
            get { return this._position; }
            set { this._position = value; }
        }

        [JsonIgnore]
        public virtual ISet<SubmissionValue> Values
        {
            get { return this._values; }
            set { this._values = value; }
        }

        [JsonIgnore]
        public virtual SubmissionValue Value
        {
            get { return this._value; }
            set { this._value = value; }
        }

        /// <summary>
        /// Of the audit members, only the two timestamps reach JSON; CreatedBy and UpdatedBy are
        /// ignored.
        /// </summary>
        public virtual DateTime CreatedAt
        {
            get { return this._createdAt; }
            set { this._createdAt = value; }
        }

        [JsonIgnore]
        public virtual User CreatedBy
        {
            get { return this._createdBy; }
            set { this._createdBy = value; }
        }

        public virtual DateTime UpdatedAt
        {
            get { return this._updatedAt; }
            set { this._updatedAt = value; }
        }

        [JsonIgnore]
        public virtual User UpdatedBy
        {
            get { return this._updatedBy; }
            set { this._updatedBy = value; }
        }
    }
}
