/*
 * Lets administrators configure a review round: Edit shows and saves its ranking settings and due
 * date, EligibleSubmissions lists the submissions that may enter the round with those already in
 * it checked, and IncludedSubmissions applies the posted checkboxes to the round's membership.
 * Each action loads the Round through DbSession by id. Both POST actions write inside a
 * transaction and answer with an empty JSON result. Rounds chain: round 1 draws from accepted
 * submissions of the grant, and each later round draws from the round numbered one lower.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalmeTra.App.Helpers;
using ZalmeTra.App.Models;
using ZalmeTra.App.ViewModels;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Transform;

namespace ZalmeTra.App.Controllers
{
	/// <summary>
	/// Every action below is marked for the Administrator role.
	/// </summary>
	[MvcAuthorize(Roles = "Administrator")]
    public class RoundsController : GmController
    {
        public ActionResult Edit(int id)
        {
            var model = new RoundVm();
            var round = DbSession.Get<Round>(id);
            model.Id = round.Id.ToString();
            model.RankingMethod = round.RankingMethod.ToString();
            model.RankingMinimum = round.RankingMinimum.ToString();
            model.AllowTies = round.AllowTies;
            // A missing due date becomes an empty string; a set one is written as month/day/year
            // with two-digit month and day.
            model.DueDate = round.DueDate.HasValue ? round.DueDate.Value.ToString("MM/dd/yyyy") : string.Empty;
            // One option per RankingMethod member, labelled by Wordify and valued by the enum
            // name, so the POST action can turn the posted value back into the enum with
            // Enum.Parse.
            foreach (RankingMethod method in Enum.GetValues(typeof(RankingMethod)))
            {
                model.RankingMethods.Add(new SelectListItem()
                {
                    Text = method.Wordify(),
                    Value = method.ToString(),
                    Selected = round.RankingMethod == method
                });
            }
            // Exactly one of the Yes/No options is selected, mirroring the stored bool.
            model.AllowTiesOptions.Add(new SelectListItem()
            {
                Text = "Yes",
                Value = "true",
                Selected = round.AllowTies
            });
            model.AllowTiesOptions.Add(new SelectListItem()
            {
                Text = "No",
                Value = "false",
                Selected = round.AllowTies == false
            });
            return PartialView(model);
        }

        [HttpPost]
        public ActionResult Edit(int id, RoundVm model)
        {
            var round = DbSession.Get<Round>(id);
            // The posted string must be a RankingMethod name; Enum.Parse throws otherwise.
            round.RankingMethod =
                (RankingMethod)Enum.Parse(typeof(RankingMethod), model.RankingMethod);
            round.RankingMinimum = model.RankingMinimum.ToInt();
            round.AllowTies = model.AllowTies;
            round.DueDate = model.DueDate.ToNullableDateTime();
            // The round is already attached to the session, so committing is what writes the
            // changed fields.
            using (var transaction = DbSession.BeginTransaction())
            {
                DbSession.SaveOrUpdate(round);
                transaction.Commit();
            }            
            return Json(null);
        }

        public ActionResult EligibleSubmissions(int id)
        {
            var model = new EligibleSubmissionsVm();
            var round = DbSession.Get<Round>(id);
            model.Id = round.Id.ToString();
            // Submissions already linked to this round; they decide the Selected flag of each
            // candidate listed below.
            var submittedToRound = DbSession.CreateCriteria<RoundSubmission>()
                .Add(Restrictions.Eq("Round.Id", id))
                .SetFetchMode("Submission", FetchMode.Join)
                .SetResultTransformer(Transformers.DistinctRootEntity)
                .List<RoundSubmission>().Select(x => x.Submission).ToList();
            List<Submission> included = null;
            // Round 1 takes candidates from the grant's own submissions; any later round takes
            // only those placed in the previous round, e.g. round 3 lists round 2's entries.
            if (round.Number == 1)
            {
                var junction = new Disjunction();
                // Either Submitted or Resubmitted qualifies; the other restrictions are ANDed with
                // this OR.
                junction.Add(Restrictions.Eq("SubmissionStatus", SubmissionStatus.Submitted));
                junction.Add(Restrictions.Eq("SubmissionStatus", SubmissionStatus.Resubmitted));
                // DistinctRootEntity collapses the duplicate rows that the joined Values
                // collection produces, so each submission appears once.
                included = DbSession.CreateCriteria<Submission>()
                    .CreateAlias("CreatedFor", "CreatedFor")
                    .CreateAlias("Form", "Form")
                    .Add(Restrictions.Eq("Form.Grant.Id", round.Grant.Id))
                    .Add(junction)
                    .Add(Restrictions.Eq("ReviewStatus", ReviewStatus.Accepted))
                    .Add(Restrictions.Eq("Active", true))
                    .AddOrder(Order.Asc("CreatedFor.LastName"))
                    .AddOrder(Order.Asc("CreatedFor.FirstName"))
                    .SetFetchMode("CreatedFor", FetchMode.Join)
                    .SetFetchMode("Values", FetchMode.Join)
                    .SetResultTransformer(Transformers.DistinctRootEntity)
                    .List<Submission>().ToList();
            }
            else
            {
                // Round number minus one within the same grant selects the prior round's links.
                included = DbSession.CreateCriteria<RoundSubmission>()
                    .CreateAlias("Round", "Round")
                    .CreateAlias("Submission", "Submission")
                    .CreateAlias("Submission.CreatedFor", "CreatedFor")
                    .Add(Restrictions.Eq("Round.Number", round.Number - 1))
                    .Add(Restrictions.Eq("Round.Grant.Id", round.Grant.Id))
                    .AddOrder(Order.Asc("CreatedFor.LastName"))
                    .AddOrder(Order.Asc("CreatedFor.FirstName"))
                    .SetFetchMode("Submission", FetchMode.Join)
                    .SetFetchMode("Submission.Values", FetchMode.Join)
                    .SetResultTransformer(Transformers.DistinctRootEntity)
                    .List<RoundSubmission>().Select(x => x.Submission).ToList();
            }

            // Grants whose type is named Scholars, in any letter case, show research category and
            // sort by it.
            if (round.Grant.GrantType != null && round.Grant.GrantType.Name.Equals("Scholars", StringComparison.CurrentCultureIgnoreCase))
            {
                model.ShowResearchCategory = true;
            }

            // OrderBy is stable, so entries with the same research category or name keep the
            // last-name, first-name order from the query.
            model.Submissions = included.Select(s => new EligibleSubmissionVm()
            {
                Selected = submittedToRound.Any(x => x.Id == s.Id),
                Id = s.Id.ToString(),
                Name = s.CreatedFor.FullNameAndDegrees,
                ResearchCategory = s.ResearchCategory
            }).OrderBy(s => (model.ShowResearchCategory ? s.ResearchCategory : s.Name)).ToList();
            return PartialView(model);
        }

        [HttpPost]
        public ActionResult IncludedSubmissions(int id, EligibleSubmissionsVm model)
        {
            var round = DbSession.CreateCriteria<Round>()
                .Add(Restrictions.Eq("Id", id))
                .SetFetchMode("Submissions", FetchMode.Join)
                .SetFetchMode("Submissions.Submission", FetchMode.Join)
                .UniqueResult<Round>();
            // Iterates a copy because the loop removes from round.Submissions. A link is dropped
            // when its submission is missing from the posted list or was posted unchecked.
            foreach (var submission in round.Submissions.ToList())
            {
                var included = model.Submissions.FirstOrDefault(u => u.Id == submission.Submission.Id.ToString());
                if (included == null || included.Selected == false)
                {
                    round.Submissions.Remove(submission);
                }
            }
            foreach (var submission in model.Submissions.Where(s => s.Selected))
            {
                // Ids are compared as text because the view model carries them as strings; an
                // already linked submission is not added twice.
                if (!round.Submissions.Any(s => s.Submission.Id.ToString() == submission.Id))
                {
                    var roundSubmission = new RoundSubmission();
                    roundSubmission.Round = round;
                    roundSubmission.Submission = DbSession.Get<Submission>(submission.Id.ToInt());
                    round.Submissions.Add(roundSubmission);
                }
            }
            // Taken after the remove and add steps, so it reflects the final membership; rankings
            // in this round for any other submission are deleted.
            var submissionIds = round.Submissions.Select(s => s.Submission.Id).ToArray();
            var rankingsToDelete = DbSession.CreateCriteria<SubmissionRanking>()
                .Add(Restrictions.Eq("Round.Id", round.Id))
                .Add(Restrictions.Not(Restrictions.In("Submission.Id", submissionIds)))
                .List<SubmissionRanking>();
            // Saving the round and deleting its stale rankings commit together in one transaction.
            using (var transaction = DbSession.BeginTransaction())
            {
                DbSession.SaveOrUpdate(round);
                foreach (var ranking in rankingsToDelete)
                {
                    DbSession.Delete(ranking);
                }
                transaction.Commit();
            }
            return Json(null);
        }
    }
}
