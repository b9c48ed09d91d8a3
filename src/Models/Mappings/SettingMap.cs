/*
 * Maps Setting to the Gm_Settings table, keyed by SettingId. Each row has a SettingKey and
 * separate bool, int, string and date-time value columns.
 */
using NHibernate.Type;
using FluentNHibernate.Mapping;

namespace ZalmeTra.App.Models.Mappings
{
    public class SettingMap: ClassMap<Setting>
    {
        public SettingMap()
        {
            Table("Gm_Settings");
            Id(x => x.Id).Column("SettingId");
            Map(x => x.Key).Column("SettingKey");
            Map(x => x.BoolValue);
            Map(x => x.IntValue);
            Map(x => x.StringValue).CustomType(typeof(StringClobType));
            Map(x => x.DateTimeValue);
        }
    }
}
