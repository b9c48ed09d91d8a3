using System.Linq;
using System.Web.Mvc;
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

			using (var tran = DbSession.BeginTransaction())
			{
				// The posted model is not applied, so this saves rs unchanged.
				DbSession.SaveOrUpdate(rs);
				tran.Commit();
			}

			return Json(null);
		}
	}
}
