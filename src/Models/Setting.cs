/*
 * Setting entity pairing a Key with one nullable value field per type: bool, int, string and
 * date-time.
 */
using System;

namespace ZalmeTra.App.Models {
    public class Setting {
        public virtual int Id { get; set; }

        public virtual string Key { get; set; }

        public virtual bool? BoolValue { get; set; }

        public virtual int? IntValue { get; set; }

        public virtual string StringValue { get; set; }

        public virtual DateTime? DateTimeValue { get; set; }
    }
}
