/*
 * Builds a partial view of one user's grant submission history. It loads the user and every
 * submission created for them, fetching each submission's form and grant in the same query. It
 * then sorts the submissions and copies the user's profile fields plus one grant name and overall
 * status per submission into the view model.
 */
using System.Linq;
using System.Web.Mvc;

using ZalmeTra.App.Helpers;
using ZalmeTra.App.Models;
using ZalmeTra.App.ViewModels;
using NHibernate.Criterion;

namespace ZalmeTra.App.Controllers {
    public class HistoryController : GmController {
        public ActionResult Show(int userId) {
            HistoryVm viewModel = new HistoryVm();

            User user = DbSession.Get<User>(userId);
            var submissions = DbSession.CreateCriteria<Submission>()
                .Add(Restrictions.Eq("CreatedFor.Id", userId))
                .SetFetchMode("Form", NHibernate.FetchMode.Join)
                .SetFetchMode("Form.Grant", NHibernate.FetchMode.Join)
                .List<Submission>().ToList();

            // Submissions for grants with the latest Open value come first, and within the same
            // Open value the newest submission comes first.
            var sortedHistoryItems = submissions.OrderByDescending(s => s.Form.Grant.Open).ThenByDescending(s => s.CreatedAt);

            viewModel.FirstName = user.FirstName;
            viewModel.LastName = user.LastName;
            viewModel.Degrees = user.Degrees;
            viewModel.AcademicRank = user.AcademicRank;
            // A user without a department gets an empty string instead of a name.
            viewModel.Department = user.Department != null ? user.Department.Name : string.Empty;

            foreach (Submission submission in sortedHistoryItems) {
                HistoryItemVm history = new HistoryItemVm();
                history.GrantName = submission.Form.Grant.Name;
                history.SubmissionStatus = submission.OverallStatus;
                viewModel.HistoryItems.Add(history);

            }

            return PartialView(viewModel);
        }
    }
}
