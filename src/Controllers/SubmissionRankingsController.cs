/*
 * Lets a reviewer, or an administrator acting as one, rank the submissions assigned to a review
 * group within a round, through partial views and JSON replies. GET actions load the round, the
 * group's submissions and any saved rankings, then build a view model with the rank choices. POST
 * actions write SubmissionRanking rows through the NHibernate session. Single-ranking saves are
 * followed by AdjustRankings, which renumbers the same reviewer's other rankings in that round and
 * group so ranks stay unique when ties are not allowed. Bulk saves instead reject duplicate ranks
 * before writing anything, and they do no renumbering.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using ZalmeTra.App.Helpers;
using ZalmeTra.App.Models;
using ZalmeTra.App.ViewModels;
using NHibernate;
using NHibernate.Criterion;

namespace ZalmeTra.App.Controllers
{
    /// <summary>
    /// Only users in the Administrator or Reviewer roles reach these actions, and the inherited
    /// CurrentUser and DbSession supply the caller and the NHibernate session.
    /// </summary>
    [MvcAuthorize(Roles = "Administrator,Reviewer")]
    public class SubmissionRankingsController : GmController
    {
        #region Rank Individual Submissions
        /// <summary>
        /// Builds the form for ranking one submission. The ids are copied into the view model as
        /// strings so they come back unchanged in the POST.
        /// </summary>
        public ActionResult New(int roundId, int groupId, int submissionId, int? actsAsUserId)
        {
            User reviewer = CurrentUser;
            // The actsAsUserId value only takes effect for administrators. For anyone else it is
            // ignored, and the reviewer stays the signed-in user.
            if (CurrentUser.Administrator && actsAsUserId != null)
            {
                // Impersonate user.
                reviewer = DbSession.Get<User>(actsAsUserId);
            }

            var vm = new NewSubmissionRankingVm();
            vm.RoundId = roundId.ToString();
            vm.GroupId = groupId.ToString();
            vm.SubmissionId = submissionId.ToString();
            // Stores the id of the reviewer actually chosen, which may be an impersonated one,
            // rather than whatever was passed in.
            vm.ActsAsUserId = reviewer.Id.ToString();
            var round = DbSession.Get<Round>(roundId);
            vm.RankBasedReview = round.RankBasedReview;
            var assignment = DbSession.CreateCriteria<RoundSubmission>()
                .CreateAlias("Groups", "g")
                .Add(Restrictions.Eq("Round.Id", roundId))
                .Add(Restrictions.Eq("g.Id", groupId))
                .Add(Restrictions.Eq("Submission.Id", submissionId))
                .UniqueResult<RoundSubmission>();

            var saved = DbSession.CreateCriteria<SubmissionRanking>()
                .Add(Restrictions.Eq("Round.Id", roundId))
                .Add(Restrictions.Eq("Reviewer.Id", reviewer.Id))
                .SetFetchMode("Round", FetchMode.Eager)
                .SetFetchMode("Reviewer", FetchMode.Eager)
                .SetFetchMode("Submission", FetchMode.Eager)
                .List<SubmissionRanking>().ToList();
            // Counts every submission linked to the group, across all its rounds. In rank-based
            // review this count sets how many numeric ranks are offered.
            var otherAssignments = DbSession.CreateCriteria<RoundSubmission>()
                .CreateAlias("Groups", "g")
                .Add(Restrictions.Eq("g.Id", groupId))
                .List<RoundSubmission>().ToList();

            // "Conflict" is always the first choice. A posted "Conflict" sets the Conflict flag
            // instead of choosing a number.
            vm.AvailableRanks.Add(new SelectListItem { Text = "Conflict", Value = "Conflict" });

            // For a rank-based round whose group has 5 submissions, the choices are Conflict, 1,
            // 2, 3, 4 and 5. For other rounds they are Conflict and 1 to 9.
            int numRanks = round.RankBasedReview ? otherAssignments.Count : 9;
            for (int i = 0; i < numRanks; i++)
            {
                int value = i + 1;
                vm.AvailableRanks.Add(new SelectListItem { Text = value.ToString(), Value = value.ToString() });
            }

            return PartialView(vm);
        }

        [HttpPost]
        public ActionResult New(int? actsAsUserId, NewSubmissionRankingVm model)
        {
            User reviewer = CurrentUser;
            if (CurrentUser.Administrator && actsAsUserId != null)
            {
                // Impersonate user.
                reviewer = DbSession.Get<User>(actsAsUserId);
            }

            var ranking = new SubmissionRanking();
            ranking.Round = DbSession.Get<Round>(model.RoundId.ToInt());
            ranking.Group = DbSession.Get<Group>(model.GroupId.ToInt());
            ranking.Submission = DbSession.Get<Submission>(model.SubmissionId.ToInt());
            ranking.Reviewer = reviewer;
            ranking.Rank = model.SelectedRank.ToNullableInt();
            // Conflict is derived only from the exact string "Conflict", separately from the
            // numeric parse on the line above.
            ranking.Conflict = model.SelectedRank == "Conflict";
            ranking.Comment = model.Comment;

            // The row must be committed before AdjustRankings runs, because that method reloads
            // this reviewer's rankings and compares ids against the saved row.
            using (var tx = DbSession.BeginTransaction())
            {
                DbSession.SaveOrUpdate(ranking);
                tx.Commit();
            }

            AdjustRankings(reviewer.Id, ranking.Round, ranking.Group, ranking, null);

            return Json(null);
        }

        /// <summary>
        /// Loads an existing ranking for editing and returns 404 unless it belongs to the effective
        /// reviewer. This means an administrator can edit another reviewer's rankings only while
        /// acting as that reviewer.
        /// </summary>
        public ActionResult Edit(int id, int? actsAsUserId)
        {
            User reviewer = CurrentUser;
            if (CurrentUser.Administrator && actsAsUserId != null)
            {
                // Impersonate user.
                reviewer = DbSession.Get<User>(actsAsUserId);
            }

            var vm = new EditSubmissionRankingVm();
            var ranking = DbSession.Get<SubmissionRanking>(id);
            if (ranking == null || ranking.Reviewer == null || ranking.Reviewer.Id != reviewer.Id)
            {
                return HttpNotFound();
            }
            vm.Id = ranking.Id.ToString();
            vm.RoundId = ranking.Round.Id.ToString();
            vm.GroupId = ranking.Group.Id.ToString();
            vm.SubmissionId = ranking.Submission.Id.ToString();
            vm.ActsAsUserId = reviewer.Id.ToString();
            // If Rank has no value and Conflict is false, the nullable ToString gives an empty
            // string, so no numeric rank is preselected.
            vm.SelectedRank = ranking.Conflict ? "Conflict" : ranking.Rank.ToString();
            vm.Comment = ranking.Comment;
            var round = DbSession.Get<Round>(ranking.Round.Id);
            vm.RankBasedReview = round.RankBasedReview;
            var assignment = DbSession.CreateCriteria<RoundSubmission>()
                .Add(Restrictions.Eq("Round.Id", ranking.Round.Id))
                .Add(Restrictions.Eq("Submission.Id", ranking.Submission.Id))
                .UniqueResult<RoundSubmission>();

            var saved = DbSession.CreateCriteria<SubmissionRanking>()
                .Add(Restrictions.Eq("Round.Id", ranking.Round.Id))
                .Add(Restrictions.Eq("Group.Id", ranking.Group.Id))
                .Add(Restrictions.Eq("Reviewer.Id", reviewer.Id))
                .Add(Restrictions.Not(Restrictions.Eq("Id", id)))
                .List<SubmissionRanking>().ToList();
            var otherAssignments = DbSession.CreateCriteria<RoundSubmission>()
                .CreateAlias("Groups", "g")
                .Add(Restrictions.Eq("g.Id", ranking.Group.Id))
                .List<RoundSubmission>().ToList();

            vm.AvailableRanks.Add(new SelectListItem { Text = "Conflict", Value = "Conflict" });

            // Uses the same rank-count rule as New, based on the ranking's own group.
            int numRanks = round.RankBasedReview ? otherAssignments.Count : 9;
            for (int i = 0; i < numRanks; i++)
            {
                int value = i + 1;
                vm.AvailableRanks.Add(new SelectListItem { Text = value.ToString(), Value = value.ToString() });
            }

            return PartialView(vm);
        }

        [HttpPost]
        public ActionResult Edit(int id, int? actsAsUserId, EditSubmissionRankingVm model)
        {
            User reviewer = CurrentUser;
            if (CurrentUser.Administrator && actsAsUserId != null)
            {
                // Impersonate user.
                reviewer = DbSession.Get<User>(actsAsUserId);
            }

            var ranking = DbSession.Get<SubmissionRanking>(id);
            if (ranking == null || ranking.Reviewer == null || ranking.Reviewer.Id != reviewer.Id)
            {
                return HttpNotFound();
            }
            // The old rank has to be captured before the overwrite, because AdjustRankings needs
            // it to move up the rankings that were below it.
            var prevRank = ranking.Rank;
            ranking.Rank = model.SelectedRank.ToNullableInt();
            ranking.Conflict = model.SelectedRank == "Conflict";
            ranking.Comment = model.Comment;

            using (var tx = DbSession.BeginTransaction())
            {
                DbSession.SaveOrUpdate(ranking);
                tx.Commit();
            }

            AdjustRankings(reviewer.Id, ranking.Round, ranking.Group, ranking, prevRank);

            return Json(null);
        }
        #endregion

        #region Bulk Rank Submissions
        /// <summary>
        /// Shows every submission in the group in one form, each prefilled with this reviewer's
        /// saved rank and comment for that group if one exists.
        /// </summary>
        public ActionResult BulkRank(int groupId, int? actsAsUserId)
        {
            User user = CurrentUser;
            if (CurrentUser.Administrator && actsAsUserId != null)
            {
                // Impersonate user.
                user = DbSession.Get<User>(actsAsUserId);
            }

            var vm = new BulkRankSubmissionRankingsVm();
            vm.GroupId = groupId.ToString();
            vm.ActsAsUserId = user.Id.ToString();
            // The round is taken from the group, so the group id alone decides which round's
            // settings (ties, rank-based or score-based) apply.
            var group = DbSession.CreateCriteria<Group>().Add(Restrictions.Eq("Id", groupId)).UniqueResult<Group>();
            var round = DbSession.Get<Round>(group.Round.Id);
            vm.AllowTies = round.AllowTies;
            vm.RankBasedReview = round.RankBasedReview;
            vm.ScoreBasedReview = round.ScoreBasedReview;
            var assignments = DbSession.CreateCriteria<RoundSubmission>()
                .CreateAlias("Groups", "g")
                .SetFetchMode("Submission", FetchMode.Eager)
                .Add(Restrictions.Eq("g.Id", group.Id))
                .List<RoundSubmission>().ToList();
            var otherRankings = DbSession.CreateCriteria<SubmissionRanking>()
                .Add(Restrictions.In("Submission.Id", assignments.Select(s => s.Submission.Id).ToArray()))
                .Add(Restrictions.Eq("Reviewer.Id", user.Id))
                .Add(Restrictions.Eq("Group.Id", group.Id))
                .List<SubmissionRanking>().ToList();

            var availableRanks = new List<SelectListItem>();
            availableRanks.Add(new SelectListItem { Text = "Conflict", Value = "Conflict" });
            int numRanks = round.RankBasedReview ? assignments.Count : 9;
            for (int i = 0; i < numRanks; i++)
            {
                int value = i + 1;
                availableRanks.Add(new SelectListItem { Text = value.ToString(), Value = value.ToString() });
            }

            foreach (var submission in assignments)
            {
                var item = new BulkRankSubmissionRankingItemVm();
                // Saved rankings are matched to submissions by submission id. Submissions with no
                // ranking yet leave Id, SelectedRank and Comment unset.
                var ranking = otherRankings.FirstOrDefault(sr => sr.Submission.Id == submission.Submission.Id);
                if (ranking != null)
                {
                    item.Id = ranking.Id.ToString();
                    item.SelectedRank = ranking.Conflict ? "Conflict" : ranking.Rank.ToString();
                    item.Comment = ranking.Comment;
                }
                item.SubmissionId = submission.Submission.Id.ToString();
                item.CreatedForFullName = submission.Submission.CreatedFor.FullNameAndDegrees;
                // Each row gets its own SelectList so the row's saved value is selected when the
                // page renders.
                item.AvailableRanks = new SelectList(availableRanks, "Value", "Text", item.SelectedRank);
                item.RankBasedReview = round.RankBasedReview;

                vm.Rankings.Add(item);
            }

            return PartialView(vm);
        }

        [HttpPost]
        public ActionResult BulkRank(int groupId, int? actsAsUserId, BulkRankSubmissionRankingsVm model)
        {
            User user = CurrentUser;
            if (CurrentUser.Administrator && actsAsUserId != null)
            {
                // Impersonate user.
                user = DbSession.Get<User>(actsAsUserId);
            }

            // The posted model is refilled from the server, both the identity and the round
            // settings, because the error path renders this model back into the partial view.
            model.GroupId = groupId.ToString();
            model.ActsAsUserId = user.Id.ToString();
            var group = DbSession.CreateCriteria<Group>().Add(Restrictions.Eq("Id", groupId)).UniqueResult<Group>();
            var round = DbSession.Get<Round>(group.Round.Id);
            model.AllowTies = round.AllowTies;
            model.RankBasedReview = round.RankBasedReview;
            model.ScoreBasedReview = round.ScoreBasedReview;
            var assignments = DbSession.CreateCriteria<RoundSubmission>()
                .CreateAlias("Groups", "g")
                .SetFetchMode("Submission", FetchMode.Eager)
                .Add(Restrictions.Eq("g.Id", group.Id))
                .List<RoundSubmission>().ToList();
            var otherRankings = DbSession.CreateCriteria<SubmissionRanking>()
                .Add(Restrictions.In("Submission.Id", assignments.Select(s => s.Submission.Id).ToArray()))
                .Add(Restrictions.Eq("Reviewer.Id", user.Id))
                .Add(Restrictions.Eq("Group.Id", group.Id))
                .List<SubmissionRanking>().ToList();

            var availableRanks = new List<SelectListItem>();
            availableRanks.Add(new SelectListItem { Text = "Conflict", Value = "Conflict" });
            int numRanks = round.RankBasedReview ? assignments.Count : 9;
            for (int i = 0; i < numRanks; i++)
            {
                int value = i + 1;
                availableRanks.Add(new SelectListItem { Text = value.ToString(), Value = value.ToString() });
            }

            // Checks for duplicate ranks across the posted rows. For example, the posted ranks 1,
            // 1, Conflict, Conflict fail because "1" appears twice, while several Conflict or null
            // selections are allowed. When ties are allowed, the check never triggers.
            if (model.Rankings.GroupBy(r => r.SelectedRank).Any(r => r.Count() > 1 && r.Key != null && r.Key != "Conflict") && !group.Round.AllowTies)
            {
                ModelState.AddModelError("Rankings", "No two applications can have the same rank.");
                // Nothing is saved on this path. The display-only fields that the form does not
                // post back are rebuilt so the partial view can render again.
                foreach (var submission in assignments)
                {
                    var item = model.Rankings.FirstOrDefault(im => im.SubmissionId == submission.Submission.Id.ToString());
                    if (item == null) continue;
                    item.CreatedForFullName = submission.Submission.CreatedFor.FullNameAndDegrees;
                    item.AvailableRanks = new SelectList(availableRanks, "Value", "Text", item.SelectedRank);
                    item.RankBasedReview = round.RankBasedReview;
                }
            }
            else
            {
                foreach (var submission in assignments)
                {
                    // Posted rows are matched by submission id string. Assignments with no posted
                    // row are skipped, and posted rows for submissions outside the group are never
                    // read.
                    var item = model.Rankings.FirstOrDefault(im => im.SubmissionId == submission.Submission.Id.ToString());
                    if (item == null) continue;
                    var ranking = otherRankings.FirstOrDefault(sr => sr.Submission.Id == submission.Submission.Id);
                    // A new row is created only when this reviewer has no ranking for the
                    // submission in this group. Otherwise the existing row is overwritten.
                    if (ranking == null)
                    {
                        ranking = new SubmissionRanking();
                        ranking.Round = group.Round;
                        ranking.Group = group;
                        ranking.Submission = submission.Submission;
                        ranking.Reviewer = user;
                    }
                    ranking.Rank = item.SelectedRank.ToNullableInt();
                    ranking.Conflict = item.SelectedRank == "Conflict";
                    ranking.Comment = item.Comment;

                    // Each row is committed in its own transaction, so an exception partway
                    // through leaves the earlier rows saved.
                    using (var tx = DbSession.BeginTransaction())
                    {
                        DbSession.SaveOrUpdate(ranking);
                        tx.Commit();
                    }
                }

                return JsonResponse("ok");
            }

            // Reached only from the duplicate-rank branch, because the success branch returns
            // earlier. The re-rendered grid is returned inside an error JSON response.
            return JsonResponse("error", string.Empty, RenderPartialViewToString(null, model));
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Renumbers the reviewer's rankings in one round and group after savedRanking has been
        /// committed. It first closes the gap left by previousRank, then shifts any ranking that
        /// collides with the new rank. With ranks A1 B2 C3 D4, moving B to 4 gives C2 D3 B4. Moving
        /// D from 4 to 1 gives D1 A2 B3 C4. When ties are allowed and a rank is set, nothing
        /// changes.
        /// </summary>
        private void AdjustRankings(int actsAsUserId, Round round, Group group, SubmissionRanking savedRanking, int? previousRank)
        {
            var assignment = DbSession.CreateCriteria<RoundSubmission>()
                .Add(Restrictions.Eq("Round.Id", round.Id))
                .Add(Restrictions.Eq("Submission.Id", savedRanking.Submission.Id))
                .UniqueResult<RoundSubmission>();

            // This list includes savedRanking itself with its new rank, so each later filter
            // excludes it by Id.
            var savedRankings = DbSession.CreateCriteria<SubmissionRanking>()
                .Add(Restrictions.Eq("Round.Id", round.Id))
                .Add(Restrictions.Eq("Group.Id", group.Id))
                .Add(Restrictions.Eq("Reviewer.Id", actsAsUserId))
                .List<SubmissionRanking>().ToList();
            // The group's submission count is the highest rank a shifted ranking may take before
            // it is cleared.
            var assignments = DbSession.CreateCriteria<RoundSubmission>()
                .CreateAlias("Groups", "g")
                .Add(Restrictions.Eq("g.Id", group.Id))
                .List<RoundSubmission>().ToList();

            // The branch runs only when the saved ranking has a number and the round forbids ties.
            // Conflict or blank rankings fall through to the else branch.
            if (savedRanking.Rank.HasValue && !round.AllowTies)
            {
                // Comparisons against a null Rank are false, so unranked rows are never
                // decremented.
                if (previousRank.HasValue)
                {
                    // Update rank for submissions previously ranked lower.
                    var lowerRankings = savedRankings.Where(r => r.Rank > previousRank && r.Id != savedRanking.Id);
                    using (var tx = DbSession.BeginTransaction())
                    {
                        foreach (var currRank in lowerRankings)
                        {
                            // Move lower rankings up.
                            currRank.Rank = currRank.Rank - 1;
                            DbSession.SaveOrUpdate(currRank);
                        }
                        tx.Commit();
                    }
                }

                // The entities changed by the decrement above are the same instances in
                // savedRankings, so this tie check sees their new ranks.
                if (savedRankings.Any(r => r.Rank == savedRanking.Rank && r.Id != savedRanking.Id))
                {
                    // Have to adjust ranks here as will be breaking a tie.
                    var sameAndHigherRankings = savedRankings.Where(r => r.Rank >= savedRanking.Rank && r.Id != savedRanking.Id).OrderBy(r => r.Rank);
                    using (var tx = DbSession.BeginTransaction())
                    {
                        SubmissionRanking highestTaken = null;
                        foreach (var currRank in sameAndHigherRankings)
                        {
                            // highestTaken holds the rank just given to the previous row. If the
                            // current row's rank is greater, there is a gap and the shifting can
                            // stop. For example, with B moved to 3 and the next row at 5, nothing
                            // more moves.
                            if (highestTaken != null && highestTaken.Rank < currRank.Rank)
                            {
                                // No need to update any additional rankings since the ranks are not being duplicated.
                                break;
                            }
                            // A row already at the group's submission count cannot move down, so
                            // its rank is cleared instead of exceeding the number of choices.
                            if (currRank.Rank < assignments.Count)
                            {
                                // Move dup rankings down 1
                                currRank.Rank = currRank.Rank + 1;
                            }
                            else
                            {
                                // Already last rank, just leave empty. End of line.
                                currRank.Rank = null;
                            }

                            // Update DB
                            DbSession.SaveOrUpdate(currRank);
                            highestTaken = currRank;
                        }
                        tx.Commit();
                    }
                }
            }
            else if (!savedRanking.Rank.HasValue && previousRank.HasValue)
            {
                // Just update rank for submissions previously ranked lower.
                var lowerRankings = savedRankings.Where(r => r.Rank > previousRank && r.Id != savedRanking.Id);
                using (var tx = DbSession.BeginTransaction())
                {
                    foreach (var currRank in lowerRankings)
                    {
                        // Move lower rankings up.
                        currRank.Rank = currRank.Rank - 1;
                        DbSession.SaveOrUpdate(currRank);
                    }
                    tx.Commit();
                }
            }
        }
        #endregion
    }
}
