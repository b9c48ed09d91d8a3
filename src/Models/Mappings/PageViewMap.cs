/*
 * Maps PageView to Gm_PageViews, keyed by PageViewId. User is a many-to-one reference through the
 * UserId column.
 */
using FluentNHibernate.Mapping;

namespace ZalmeTra.App.Models.Mappings
{
    public class PageViewMap : ClassMap<PageView>
    {
        public PageViewMap()
        {
            Table("Gm_PageViews");
            Id(x => x.Id).Column("PageViewId");
            Map(x => x.Url);
            Map(x => x.Query);
            Map(x => x.IpAddress);
            References(x => x.User).Column("UserId");
            Map(x => x.Timestamp);
        }
    }
}
