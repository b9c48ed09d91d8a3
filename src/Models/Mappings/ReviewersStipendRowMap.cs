/*
 * Maps ReviewersStipendRow as read-only, keyed by UserId, RoundId and GroupId, so each row covers
 * one user in one round and group.
 */
using FluentNHibernate.Mapping;

namespace ZalmeTra.App.Models.Mappings
{
	public class ReviewersStipendRowMap : ClassMap<ReviewersStipendRow>
	{
		public ReviewersStipendRowMap()
		{
			ReadOnly();

			CompositeId()
				.KeyProperty(u => u.UserId)
				.KeyProperty(u => u.RoundId)
				.KeyProperty(u => u.GroupId);

			Map(x => x.FirstName);
			Map(x => x.LastName);
			Map(x => x.Degrees);
			Map(x => x.DepartmentName);
			Map(x => x.SundryFundNumber);
			Map(x => x.RoundNumber);
			Map(x => x.GroupNumber);
			Map(x => x.ApplicationsAssigned);
			Map(x => x.ReviewStipendAmount);
			Map(x => x.IdcPercent);
		}
	}
}
