using FluentNHibernate.Mapping;

namespace ZalmeTra.App.Models.Mappings {
    public class DisplaySettingMap : ClassMap<DisplaySetting> {
        public DisplaySettingMap() {
            Table("Gm_DisplaySettings");
            Id(x => x.Id).Column("DisplaySettingId");
            // Key is back-quoted, so NHibernate quotes the column name for the database as written.
            Map(x => x.Key).Column("`Key`");
            Map(x => x.Value);
            // A setting may be tied to a grant, a user, or both through these references.
            References(x => x.Grant).Column("GrantId");
            References(x => x.User).Column("UserId");
        }
    }
}
