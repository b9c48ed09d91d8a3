/*
 * Runs the administrator dialogs for one competition group. Each GET action loads the group
 * through the shared DbSession and fills a view model for a partial view. Each matching POST
 * action applies the posted form to the group, saves it inside a transaction and returns an empty
 * JSON result. The applicant and reviewer posts also collect this group's rankings that no longer
 * fit the edited membership, and delete them in the same transaction as the save. Rank weights are
 * stored per position, with one position for each submission in the group.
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
using NHibernate.SqlCommand;

namespace ZalmeTra.App.Controllers
{
	[MvcAuthorize(Roles = "Administrator")]
	public class GroupsController : GmController
	{
		public ActionResult Edit(int id)
		{
			// Only Id, Number and Name are filled here; the dialog posts back only the name.
			var model = new GroupVm();
			var g = DbSession.Get<Group>(id);
			model.Id = g.Id.ToString();
			model.Number = g.Number.ToString();
			model.Name = g.Name;
			return PartialView(model);
		}

		[HttpPost]
		public ActionResult Edit(
			int id,
			GroupVm model)
		{
			var g = DbSession.Get<Group>(id);
			// Only the name is taken from the form, so the group's number never changes through
			// this action.
			g.Name = model.Name;
			using (var tran = DbSession.BeginTransaction())
			{
				DbSession.SaveOrUpdate(g);
				tran.Commit();
			}
			return Json(null);
		}

		public ActionResult Submissions(int id)
		{
			var model = new GroupSubmissionsVm();

			var competitionGroup = DbSession.Get<Group>(id);
			model.Id = competitionGroup.Id.ToString();

			// Select only submitted or resubmitted.
			var eitherOr = new Disjunction();
			eitherOr.Add(Restrictions.Eq("Submission.SubmissionStatus", SubmissionStatus.Submitted));
			eitherOr.Add(Restrictions.Eq("Submission.SubmissionStatus", SubmissionStatus.Resubmitted));
			// The query covers every submitted or resubmitted entry in the group's whole round,
			// not only this group's entries, so the dialog can offer all of them. The joined
			// fetches load each submission, its applicant and its reviewers in the same query.
			var roundSubmissions = DbSession.CreateCriteria<RoundSubmission>()
				.CreateAlias("Submission", "Submission")
				.CreateAlias("Submission.CreatedFor", "CreatedFor")
				.Add(Restrictions.Eq("Round.Id", competitionGroup.Round.Id))
				.Add(eitherOr)  // Submission status is either submitted or resubmitted.
				.AddOrder(Order.Asc("CreatedFor.LastName"))
				.AddOrder(Order.Asc("CreatedFor.FirstName"))
				.SetFetchMode("Submission", FetchMode.Join)
				.SetFetchMode("Submission.CreatedFor", FetchMode.Join)
				.SetFetchMode("Reviewers", FetchMode.Join)
				.List<RoundSubmission>()
				.ToList();
			var grantType = competitionGroup.Round.Grant.GrantType;
			// The grant type name is matched case-insensitively under the current culture, and a
			// null grant type leaves the flag false. When it matches, the list below is ordered by
			// research category instead of by name.
			if (grantType != null && grantType.Name.Equals("Scholars", StringComparison.CurrentCultureIgnoreCase))
			{
				model.ShowResearchCategory = true;
			}

			// LINQ OrderBy is stable, so entries that tie keep the database order of last name,
			// then first name. For example, two Scholars applicants in the same category stay in
			// surname order.
			model.Submissions = roundSubmissions
				.Select(s => new GroupSubmissionVm
				{
					Selected = s.Groups.Any(g => g.Id == competitionGroup.Id),
					Id = s.Id.ToString(),
					Name = s.Submission.CreatedFor.FullNameAndDegrees,
					ResearchCategory = s.Submission.ResearchCategory
				})
				.OrderBy(s => model.ShowResearchCategory ? s.ResearchCategory : s.Name)
				.ToList();

			return PartialView(model);
		}

		[HttpPost]
		public ActionResult Submissions(
			int id,
			GroupSubmissionsVm model)
		{
			var group = DbSession.CreateCriteria<Group>()
				.Add(Restrictions.Eq("Id", id))
				.SetFetchMode("Submissions", FetchMode.Join)
				.SetFetchMode("Submissions.Submission", FetchMode.Join)
				.UniqueResult<Group>();

			// Remove existing research submissions that are removed.
			foreach (var roundSubmission in group.Submissions.ToList())
			{
				// A submission stays only if the posted list has its id with Selected set; ids are
				// compared as strings. The loop walks a copy of the collection, so removing from
				// the group while looping is allowed.
				if (!model.Submissions.Any(rs => rs.Id == roundSubmission.Id.ToString() && rs.Selected))
					group.Submissions.Remove(roundSubmission);
			}

			// Add newly selected research submissions.
			foreach (var roundSubmission in model.Submissions.Where(rs => rs.Selected))
			{
				// A posted id that is already in the group is skipped. Because of this, an id
				// posted twice is added only once.
				if (!group.Submissions.Any(rs => rs.Id.ToString() == roundSubmission.Id))
					group.Submissions.Add(DbSession.Get<RoundSubmission>(roundSubmission.Id.ToInt()));
			}

			// Fetch submission rankings in round with either now-unassigned or newly-assigned submissions, since this particular competition group changed.
			var removeCompetitionGroupUserIds = group.Members.Select(m => m.Id).ToArray();
			// Despite the names, these are the ids that remain after the edit. The query takes this
			// group's rankings by its members for submissions no longer in the group.
			var removeSubmissionIds = group.Submissions.Select(s => s.Submission.Id).ToArray();
			// The removeSubmissionIds array holds Submission ids, not RoundSubmission ids. For
			// example, if the group keeps A and B but C was taken out, a member's ranking of C in
			// this group is deleted. Rankings made by people outside the group are not touched
			// here.
			var rankings = DbSession.CreateCriteria<SubmissionRanking>()
				.Add(Restrictions.Eq("Round.Id", group.Round.Id))
				.Add(Restrictions.Eq("Group.Id", group.Id))
				.Add(Restrictions.Not(Restrictions.In("Submission.Id", removeSubmissionIds)))
				.Add(Restrictions.In("Reviewer.Id", removeCompetitionGroupUserIds))
				.List<SubmissionRanking>();
			// The save and the deletions share one transaction. If Commit is not reached,
			// disposing the transaction commits neither.
			using (var tran = DbSession.BeginTransaction())
			{
				DbSession.SaveOrUpdate(group);
				// Remove affected rankings.
				foreach (var ranking in rankings)
				{
					DbSession.Delete(ranking);
				}
				tran.Commit();
			}

			return Json(null);
		}

		public ActionResult Reviewers(int id)
		{
			var model = new GroupVm();

			var g = DbSession.Get<Group>(id);
			model.Id = g.Id.ToString();
			model.Number = g.Number.ToString();
			// Every user flagged as a reviewer is listed, in last-name then first-name order.
			// Selected marks the users who are already members of the group.
			model.Members = DbSession.CreateCriteria<User>()
				.Add(Restrictions.Eq("Reviewer", true))
				.AddOrder(Order.Asc("LastName"))
				.AddOrder(Order.Asc("FirstName"))
				.List<User>()
				.Select(u => new GroupMemberVm
				{
					Selected = g.Members.Contains(u),
					Id = u.Id.ToString(),
					Name = u.FullNameAndDegrees
				})
				.ToList();

			return PartialView(model);
		}

		[HttpPost]
		public ActionResult Reviewers(
			int id,
			GroupVm model)
		{
			var group = DbSession.CreateCriteria<Group>()
				.Add(Restrictions.Eq("Id", id))
				.SetFetchMode("Submissions", FetchMode.Join)
				.SetFetchMode("Submissions.Submission", FetchMode.Join)
				.UniqueResult<Group>();

			// Remove existing reviewers that are removed.
			foreach (var user in group.Members.ToList())
			{
				// A member stays if its id appears anywhere in the posted list; the Selected flag
				// is not read here. The loop below adds every posted id that is not yet a member.
				if (!model.Members.Any(u => u.Id == user.Id.ToString()))
					group.Members.Remove(user);
			}

			foreach (var member in model.Members)
			{
				if (!group.Members.Any(u => u.Id.ToString() == member.Id))
				{
					group.Members.Add(DbSession.Get<User>(member.Id.ToInt()));
				}
			}

			// Fetch submission rankings in round with either now-unassigned or newly-assigned users.
			var removeSubmissionIds = group.Submissions.Select(s => s.Submission.Id).ToArray();
			// Holds the remaining members. This group's rankings of its submissions by anyone outside
			// the group are deleted, including rankings from reviewers who were never members.
			var removeCompetitionGroupUserIds = group.Members.Select(m => m.Id).ToArray();
			// For example, if reviewer R leaves while the group keeps submission A, R's ranking of
			// A in this group is deleted.
			var rankings = DbSession.CreateCriteria<SubmissionRanking>()
				.Add(Restrictions.Eq("Round.Id", group.Round.Id))
				.Add(Restrictions.Eq("Group.Id", group.Id))
				.Add(Restrictions.In("Submission.Id", removeSubmissionIds))
				.Add(Restrictions.Not(Restrictions.In("Reviewer.Id", removeCompetitionGroupUserIds)))
				.List<SubmissionRanking>();
			using (var tran = DbSession.BeginTransaction())
			{
				DbSession.SaveOrUpdate(group);
				// Remove affected rankings.
				foreach (var ranking in rankings)
				{
					DbSession.Delete(ranking);
				}
				tran.Commit();
			}

			return Json(null);
		}

		public ActionResult RankWeights(int id)
		{
			var model = new RankWeightsVm();

			// The left outer joins keep the group in the result even when it has no submissions
			// yet.
			var g = DbSession.CreateCriteria<Group>()
				.CreateAlias("Submissions", "Submissions", JoinType.LeftOuterJoin)
				.CreateAlias("Submissions.Submission", "Submission", JoinType.LeftOuterJoin)
				.Add(Restrictions.Eq("Id", id))
				.SetFetchMode("Submissions", FetchMode.Join)
				.SetFetchMode("Submission", FetchMode.Join)
				.SetFetchMode("Ranks", FetchMode.Join)
				.UniqueResult<Group>();
			model.GroupId = g.Id;
			model.WeightedRanking = g.WeightedRanking;
			// One row is built for each submission position. For example, with 3 submissions and
			// only position 2 stored with weight 5, the rows read 1→1, 2→5 and 3→3. The Id is left
			// blank for each position that has no stored weight.
			for (var rank = 0; rank < g.Submissions.Count; rank++)
			{
				var weight = new RankWeightVm();
				var w = g.Ranks.FirstOrDefault(r => r.Position == (rank + 1));
				weight.Id = w != null ? w.Id.ToString() : string.Empty;
				weight.Position = (rank + 1).ToString();
				weight.Weight = w != null ? w.Weight.ToString() : (rank + 1).ToString();
				model.Weights.Add(weight);
			}

			return PartialView(model);
		}

		[HttpPost]
		public ActionResult RankWeights(
			int id,
			RankWeightsVm model)
		{
			// The group is loaded the same way as in the GET, so Submissions.Count matches the
			// rows the form showed unless the group's applicants changed in between.
			var group = DbSession.CreateCriteria<Group>()
				.CreateAlias("Submissions", "Submissions", JoinType.LeftOuterJoin)
				.CreateAlias("Submissions.Submission", "Submission", JoinType.LeftOuterJoin)
				.Add(Restrictions.Eq("Id", id))
				.SetFetchMode("Submissions", FetchMode.Join)
				.SetFetchMode("Submission", FetchMode.Join)
				.SetFetchMode("Ranks", FetchMode.Join)
				.UniqueResult<Group>();
			// The WeightedRanking flag is copied from the form as it was posted.
			group.WeightedRanking = model.WeightedRanking;
			// All existing weights are replaced by the posted ones, for positions 1 to
			// Submissions.Count.
			group.Ranks.Clear();
			for (var rank = 0; rank < group.Submissions.Count; rank++)
			{
				// A position missing from the posted weights (a submission added after the form was
				// loaded) gets no weight, so it counts as its own number, as the form offers it.
				var w = model.Weights.FirstOrDefault(r => r.Position.ToInt() == (rank + 1));
				if (w == null) continue;
				var weight = new RankWeight();
				weight.Group = group;
				weight.Position = w.Position.ToInt();
				weight.Weight = w.Weight.ToInt();
				group.Ranks.Add(weight);
			}
			// The save persists the group together with its rebuilt Ranks collection.
			using (var tran = DbSession.BeginTransaction())
			{
				DbSession.SaveOrUpdate(group);
				tran.Commit();
			}
			return Json(null);
		}
	}
}
