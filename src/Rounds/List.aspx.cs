/*
 * Lists a grant's review rounds and their groups for administrators, with links to edit, manage
 * and export each one, and postback buttons to add or delete rounds and groups. OnInit reads the
 * grant, layout and sort from the query string. OnLoad's LoadTables loads the rounds with their
 * groups, builds the jump-to options and binds the rounds repeater, whose item handlers fill in
 * links and add the unassigned and reviewer controls. The add and delete handlers run after
 * OnLoad, so they work on the rounds already loaded, commit in a transaction, then call LoadTables
 * again to rebind with the change. OnPreRender sets the layout and export links last, once grant
 * is loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZalmeTra.App.Helpers;
using NHibernate;
using NHibernate.Criterion;
using ZalmeTra.App.Models;

namespace ZalmeTra.App.Rounds
{
	[AspAuthorize(UserRole.Administrator)]
	public partial class List : GmPage
	{
		#region Fields
		private int? grantId = 0;
		private Grant grant = null;
		private List<Round> rounds = null;
		/// <summary>
		/// False means column layout; only layout=row, in any letter case, selects rows.
		/// </summary>
		private bool rowLayout = false;

		/// <summary>
		/// This stays null until the query supplies a value or LoadTables picks a default from the
		/// grant type.
		/// </summary>
		private string sortColumn = null;
		private SortDirection sortDirection = SortDirection.Ascending;
		#endregion //Fields

		#region Event Handlers
		protected override void OnInit(EventArgs e) {
			if (!String.IsNullOrEmpty(Request.QueryString["grantId"]))
				grantId = Request.QueryString["grantId"].ToNullableInt();
			if (!String.IsNullOrEmpty(Request.QueryString["layout"]) && Request.QueryString["layout"].ToLower() == "row") {
				rowLayout = true;
			}

			if (Request.QueryString["sortColumn"].IsNotNullOrEmpty())
				sortColumn = Request.QueryString["sortColumn"].ToLower();
			if (Request.QueryString["sortDirection"].IsNotNullOrEmpty()) {
				if (Request.QueryString["sortDirection"].ToLower() == "asc")
					sortDirection = SortDirection.Ascending;
				else
					sortDirection = SortDirection.Descending;
			}
		}

		protected override void OnLoad(EventArgs e) {
			LoadTables();
		}

		protected override void OnPreRender(EventArgs e) {
			// This runs after LoadTables has set grant. ExportUrl is called here without a round
			// or group, so this link exports every round.
			hlGoToManageApplications.NavigateUrl = "~/Applications/List.aspx?formId=" + grant.ApplicationForm.Id;
			hlRowLayout.CssClass = rowLayout ? "btn active" : "btn";
			// The layout links carry only grantId, so switching layout drops the current sort and
			// falls back to the default.
			hlRowLayout.NavigateUrl = String.Format("~/Rounds/List.aspx?grantId={0}&layout=row", grantId);
			hlColumnLayout.CssClass = !rowLayout ? "btn active" : "btn";
			hlColumnLayout.NavigateUrl = String.Format("~/Rounds/List.aspx?grantId={0}&layout=column", grantId);

			hlExport.NavigateUrl = ExportUrl();
		}
		#endregion //Event Handlers

		#region Methods
		protected void LoadTables() {
			grant = DbSession.Get<Grant>(grantId);
			// Join-fetching Groups returns one row per group; DistinctRootEntity folds these back
			// into one Round each, with the highest number first.
			rounds = DbSession.CreateCriteria<Round>()
				.Add(Restrictions.Eq("Grant.Id", grantId))
				.AddOrder(Order.Desc("Number"))
				.SetFetchMode("Groups", FetchMode.Join)
				.SetResultTransformer(NHibernate.Transform.Transformers.DistinctRootEntity)
				.List<Round>().ToList();

			// A grant whose type is named "scholars" (case ignored) defaults to researchcategory;
			// a grant with no type, or any other type, gets overallranking.
			if (sortColumn.IsNullOrEmpty()) {
				if (grant.GrantType != null && grant.GrantType.Name.Equals("Scholars", StringComparison.CurrentCultureIgnoreCase))
					sortColumn = "researchcategory";
				else
					sortColumn = "overallranking";
			}

			ltrGrantName.Text = grant.Name;
			ltrJumpTo.Text = String.Empty;
			// The options are built as raw HTML text. Their values use the same round{id} and
			// group{id} form that RoundBookmark and GroupBookmark return.
			foreach (Round round in rounds) {
				ltrJumpTo.Text += "<option value=\"round" + round.Id.ToString() + "\">" + "Round " + round.Number + "</option>";
				foreach (Group group in round.Groups)
					ltrJumpTo.Text += "<option value=\"group" + group.Id.ToString() + "\">" + "&nbsp;&nbsp;&nbsp;&nbsp;Group " + group.Number + "</option>";
			}
			if (rounds.Count == 0)
				pnlJumpTo.Visible = false;
			else
				pnlJumpTo.Visible = true;
			rptRounds.DataSource = rounds;
			rptRounds.DataBind();
		}

		protected void AddRoundHandler(Object sender, EventArgs e) {
			var round = new Round();

			round.Grant = grant;
			// The new number is one past the highest, so rounds 1, 2 and 4 give 5 and gaps left by
			// deletes are not refilled; with no rounds, the number is 1.
			round.Number = rounds.Count > 0 ? rounds.Max(r => r.Number) + 1 : 1;
			round.Active = true;

			using (var transaction = DbSession.BeginTransaction()) {
				DbSession.Save(round);
				transaction.Commit();
			}

			// Reloading rebinds the repeater so the new round appears in this response.
			LoadTables();
		}

		protected void DeleteRoundHandler(Object sender, EventArgs e) {
			// CommandArgument holds the round id set in RoundsItemDataBound, and the round is
			// looked up in the list loaded during OnLoad.
			var round = rounds.Find(x => x.Id == ((LinkButton)sender).CommandArgument.ToInt());
			using (var transaction = DbSession.BeginTransaction()) {
				DbSession.Delete(round);
				transaction.Commit();
			}

			LoadTables();
		}

		protected void AddGroupHandler(Object sender, EventArgs e) {
			var round = rounds.Find(x => x.Id == ((LinkButton)sender).CommandArgument.ToInt());
			var group = new Group();

			group.Round = round;
			// Groups 1 and 2 give 3. DeleteGroupHandler renumbers the remaining groups, which
			// keeps this count-based number in step.
			group.Number = round.Groups.Count + 1;
			group.WeightedRanking = false;
			group.Active = true;

			// The group is also added to the loaded round's collection, so the in-memory round
			// includes it before the reload.
			round.Groups.Add(group);

			using (var transaction = DbSession.BeginTransaction()) {
				DbSession.SaveOrUpdate(group);
				transaction.Commit();
			}

			LoadTables();
		}

		protected void DeleteGroupHandler(Object sender, EventArgs e) {
			var group = DbSession.Get<Group>(((LinkButton)sender).CommandArgument.ToInt());
			// The round is found by checking which loaded round's Groups collection contains the
			// group fetched by id.
			var round = rounds.FirstOrDefault(r => r.Groups.Contains(group));
			round.Groups.Remove(group);
			// The group's rankings and locks refer to it, so they go with it.
			foreach (var ranking in round.Rankings.Where(r => r.Group == group).ToList()) round.Rankings.Remove(ranking);
			foreach (var rankingLock in round.Locks.Where(l => l.Group == group).ToList()) round.Locks.Remove(rankingLock);

			// Renumber the remaining groups
			int i = 1;
			// Groups are renumbered in collection order: after group 2 is deleted, groups 1, 3 and
			// 4 become 1, 2 and 3.
			foreach (var g in round.Groups) {
				g.Number = i;
				i++;
			}

			using (var transaction = DbSession.BeginTransaction()) {
				// The removals and renumbering are saved through the round, not the group.
				DbSession.Save(round);
				transaction.Commit();
			}

			LoadTables();
		}

		protected void RoundsItemDataBound(object sender, RepeaterItemEventArgs e) {
			var round = e.Item.DataItem as Round;

			var hlCollectApplicants = (HyperLink)e.Item.FindControl("hlManageApplicants");
			hlCollectApplicants.Text = "Applicants";
			hlCollectApplicants.NavigateUrl = "~/mvc/Rounds/EligibleSubmissions/" + round.Id;
			// The data attributes put the round number on the element, next to the link.
			hlCollectApplicants.Attributes.Add("data-round-number", round.Number.ToString());

			var btnAddGroup = (LinkButton)e.Item.FindControl("btnAddGroup");
			// Suffixing the id with the round id gives each repeater item's button a distinct ID.
			btnAddGroup.ID = "btnAddGroup_" + round.Id.ToString();
			btnAddGroup.Text = "Add Group";
			btnAddGroup.CommandArgument = round.Id.ToString();

			var hlEditRound = (HyperLink)e.Item.FindControl("hlEditRound");
			hlEditRound.Text = "Edit";
			hlEditRound.NavigateUrl = "~/mvc/Rounds/Edit/" + round.Id;
			hlEditRound.Attributes.Add("data-round-number", round.Number.ToString());
			var hlExportApplications = (HyperLink)e.Item.FindControl("hlExportApplications");
			hlExportApplications.Text = "Export Applications";
			hlExportApplications.NavigateUrl = ExportApplicationsUrl(round.Id);
			var hlExportRound = (HyperLink)e.Item.FindControl("hlExportRound");
			// RankBasedReview chooses the wording only; both labels link to the same Export page.
			hlExportRound.Text = round.RankBasedReview ? "Export Rank Sheet" : "Export Score Sheet";
			hlExportRound.NavigateUrl = ExportUrl(round.Id);
			var btnDeleteRound = (LinkButton)e.Item.FindControl("btnDeleteRound");
			btnDeleteRound.ID = "btnDeleteRound_" + round.Id.ToString();
			btnDeleteRound.Text = "Delete";
			btnDeleteRound.CommandArgument = round.Id.ToString();

			var phUnassigned = (PlaceHolder)e.Item.FindControl("phUnassigned");
			// The unassigned list uses the page's current sort.
			var unassignedControl = (Controls.UnassignedSubmissions)LoadControl("~/Controls/UnassignedSubmissions.ascx");
			unassignedControl.Round = round;
			unassignedControl.SortColumn = sortColumn;
			unassignedControl.SortDirection = sortDirection;
			phUnassigned.Controls.Add(unassignedControl);
		}

		protected void GroupsItemDataBound(object sender, RepeaterItemEventArgs e) {
			var group = e.Item.DataItem as Group;

			var hlEditGroup = (HyperLink)e.Item.FindControl("hlEditGroup");
			hlEditGroup.Text = "Edit";
			hlEditGroup.NavigateUrl = "~/mvc/Groups/Edit/" + group.Id;
			hlEditGroup.Attributes.Add("data-round-number", group.Round.Number.ToString());
			hlEditGroup.Attributes.Add("data-group-number", group.Number.ToString());

			var hlApplicants = (HyperLink)e.Item.FindControl("hlApplicants");
			hlApplicants.Text = "Applicants";
			hlApplicants.NavigateUrl = "~/mvc/Groups/Submissions/" + group.Id;
			hlApplicants.Attributes.Add("data-round-number", group.Round.Number.ToString());
			hlApplicants.Attributes.Add("data-group-number", group.Number.ToString());

			var hlReviewers = (HyperLink)e.Item.FindControl("hlReviewers");
			hlReviewers.Text = "Reviewers";
			hlReviewers.NavigateUrl = "~/mvc/Groups/Reviewers/" + group.Id;
			hlReviewers.Attributes.Add("data-round-number", group.Round.Number.ToString());
			hlReviewers.Attributes.Add("data-group-number", group.Number.ToString());

			var hlRankWeights = (HyperLink)e.Item.FindControl("hlRankWeights");
			hlRankWeights.Text = group.Round.RankBasedReview ? "Rank Weights" : "Score Weights";
			hlRankWeights.NavigateUrl = "~/mvc/Groups/RankWeights/" + group.Id;
			hlRankWeights.Attributes.Add("data-round-number", group.Round.Number.ToString());
			hlRankWeights.Attributes.Add("data-group-number", group.Number.ToString());

			var hlExportApplications = (HyperLink)e.Item.FindControl("hlExportApplications");
			hlExportApplications.Text = "Export Applications";
			hlExportApplications.NavigateUrl = ExportApplicationsUrl(group.Round.Id, group.Id);
			var hlExportGroup = (HyperLink)e.Item.FindControl("hlExportGroup");
			hlExportGroup.Text = group.Round.RankBasedReview ? "Export Rank Sheet" : "Export Score Sheet";
			hlExportGroup.NavigateUrl = ExportUrl(group.Round.Id, group.Id);
			var btnDeleteGroup = (LinkButton)e.Item.FindControl("btnDeleteGroup");
			btnDeleteGroup.ID = "btnDeleteGroup_" + group.Id.ToString();
			btnDeleteGroup.Text = "Delete";
			btnDeleteGroup.CommandArgument = group.Id.ToString();
			btnDeleteGroup.Attributes.Add("data-round-number", group.Round.Number.ToString());
			btnDeleteGroup.Attributes.Add("data-group-number", group.Number.ToString());

			var phGroup = (PlaceHolder)e.Item.FindControl("phGroup");

			// rowLayout chooses between the rows and columns controls; both get the same round,
			// group and sort.
			if (rowLayout) {
				var rowsControl = (Controls.GroupReviewerRows)LoadControl("~/Controls/GroupReviewerRows.ascx");
				rowsControl.Round = rounds.FirstOrDefault(r => r.Id == group.Round.Id);
				rowsControl.Group = group;
				rowsControl.SortColumn = sortColumn;
				rowsControl.SortDirection = sortDirection;
				phGroup.Controls.Add(rowsControl);
			}
			else {
				var columnsControl = (Controls.GroupReviewerColumns)LoadControl("~/Controls/GroupReviewerColumns.ascx");
				columnsControl.Round = rounds.FirstOrDefault(r => r.Id == group.Round.Id);
				columnsControl.Group = group;
				columnsControl.SortColumn = sortColumn;
				columnsControl.SortDirection = sortDirection;
				phGroup.Controls.Add(columnsControl);
			}
		}

		protected string RoundBookmark(object item) {
			var round = item as Round;
			return string.Format("round{0}", round.Id);
		}

		protected string RoundName(object item) {
			var round = item as Round;
			// A round numbered 2 with 15 submissions shows "Round 2 (15)", followed by " - Due: "
			// and the date in MM/dd/yyyy form when a due date is set.
			if (round.DueDate.HasValue)
				return string.Format("Round {0} ({1}) - Due: {2}", round.Number, round.Submissions.Count, round.DueDate.Value.ToString("MM/dd/yyyy"));
			else
				return string.Format("Round {0} ({1})", round.Number, round.Submissions.Count);
		}

		protected string GroupBookmark(object item) {
			var group = item as Group;
			return string.Format("group{0}", group.Id);
		}

		protected string GroupName(object item) {
			var group = item as Group;
			// When a group has a name, it replaces the number, giving "Group {name} (count)".
			if (StringExtensions.IsNullOrEmpty(group.Name))
				return string.Format("Group {0} ({1})", group.Number, group.Submissions.Count);
			else
				return string.Format("Group {0} ({1})", group.Name, group.Submissions.Count);
		}

		protected string ExportApplicationsUrl(int? roundId = null, int? groupId = null) {
			var args = new List<String>();

			args.Add("grantId=" + grantId.ToString());

			if (roundId.HasValue)
				args.Add("roundId=" + roundId.Value);
			if (groupId.HasValue)
				args.Add("groupId=" + groupId.Value);

			// With grantId 5 and roundId 3, this gives
			// ~/Applications/Print.aspx?direct=true&grantId=5&roundId=3.
			return "~/Applications/Print.aspx?direct=true&" + String.Join("&", args.ToArray());
		}

		protected string ExportUrl(int? roundId = null, int? groupId = null) {
			var args = new List<String>();

			args.Add("grantId=" + grantId.ToString());

			if (roundId.HasValue)
				args.Add("roundId=" + roundId.Value);
			if (groupId.HasValue)
				args.Add("groupId=" + groupId.Value);

			// The sort is carried along so the export uses the list's order; the lowercase "asc"
			// matches the check in Export's OnInit.
			args.Add("sortColumn=" + sortColumn);
			args.Add("sortDirection=" + (sortDirection == SortDirection.Ascending ? "asc" : "desc"));

			return "~/Rounds/Export.aspx?" + String.Join("&", args.ToArray());
		}
		#endregion //Methods
	}
}
