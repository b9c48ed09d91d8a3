/*
 * Maps ReviewersPoolRow as read-only, so NHibernate loads these rows but never writes changes
 * back. Each property, including the many Review flags, maps to a column of the same name by
 * convention.
 */
using FluentNHibernate.Mapping;

namespace ZalmeTra.App.Models.Mappings
{
	public class ReviewersPoolRowMap : ClassMap<ReviewersPoolRow>
	{
		public ReviewersPoolRowMap()
		{
			ReadOnly();

			// Identity needs both keys, so one user can appear once for each grant.
			CompositeId()
				.KeyProperty(u => u.UserId)
				.KeyProperty(u => u.GrantId);

			Map(x => x.FirstName);
			Map(x => x.LastName);
			Map(x => x.Degrees);
			Map(x => x.Email);
			Map(x => x.AcademicRank);
			Map(x => x.DepartmentName);
			Map(x => x.ThematicCenters);
			Map(x => x.ReviewClaflin);
			Map(x => x.ReviewGoodman);
			Map(x => x.ReviewMartin);
			Map(x => x.ReviewMaoPsda);
			Map(x => x.ReviewMghMit);
			Map(x => x.ReviewScholars);
			Map(x => x.ReviewFmd);
			Map(x => x.ReviewTosteson);
			Map(x => x.ReviewCarreras);
			Map(x => x.ReviewEllison);
			Map(x => x.ReviewPew);
			Map(x => x.ReviewSmith);
			Map(x => x.ReviewDeliberative);
			Map(x => x.ReviewSacAbstracts);
			Map(x => x.ReviewPathways);
			Map(x => x.ReviewHood);
			Map(x => x.ReviewLandenberger);
			Map(x => x.ReviewMallinckrodt);
			Map(x => x.ReviewNih);
			Map(x => x.CommentsAboutReviewer);
			Map(x => x.GrantName);
		}
	}
}
