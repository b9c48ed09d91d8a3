using System.Linq;
using System.Web.Mvc;
using NHibernate.Criterion;
using ZalmeTra.App.Helpers;
using ZalmeTra.App.Models;
using ZalmeTra.App.ViewModels;

namespace ZalmeTra.App.Controllers
{
	[MvcAuthorize(Roles = "Administrator")]
	public class RoundSubmissionsController : GmController
	{
		public ActionResult Edit(int id)
		{
			var model = new EditRoundSubmissionVm();
			var rs = DbSession.Get<RoundSubmission>(id);
			model.Id = rs.Id.ToString();
			// Offers every group in the submission's round, whether or not the submission is
			// already in it.
			model.GroupsInRound = rs.Round.Groups.ToList();

			return PartialView(model);
		}

		[HttpPost]
		public ActionResult Edit(
			int id,
			EditRoundSubmissionVm model)
		{
			var rs = DbSession.Get<RoundSubmission>(id);
			// A round submission belongs to one round, so its groups are all in that round.
			rs.Groups.Clear();
			rs.Groups.Add(DbSession.Get<Group>(model.SelectedGroup.Id));
			// Its rankings in the group it leaves go, as when a group's Applicants dialog takes it out.
			var rankings = DbSession.CreateCriteria<SubmissionRanking>()
				.Add(Restrictions.Eq("Round.Id", rs.Round.Id))
				.Add(Restrictions.Eq("Submission.Id", rs.Submission.Id))
				.Add(Restrictions.Not(Restrictions.Eq("Group.Id", model.SelectedGroup.Id)))
				.List<SubmissionRanking>();

			using (var tran = DbSession.BeginTransaction())
			{
				DbSession.SaveOrUpdate(rs);
				foreach (var ranking in rankings)
				{
					DbSession.Delete(ranking);
				}
				tran.Commit();
			}

			return Json(null);
		}
	}
}
