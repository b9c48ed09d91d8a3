/*
 * NHibernate entity for a key/value display setting tied to a Grant and a User; members are
 * virtual so NHibernate can proxy it.
 */
using System;
using NHibernate;

namespace ZalmeTra.App.Models
{
    public class DisplaySetting
    {
        #region Class Member Declarations

        public virtual int Id { get; set; }

        public virtual String Key { get; set; }

        public virtual String Value { get; set; }

        public virtual Grant Grant { get; set; }

        public virtual User User { get; set; }
	
        #endregion
    }
}
