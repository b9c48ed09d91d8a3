/*
 * Builds an Excel download of a grant's rank or score sheets for administrators. OnInit reads the
 * grant, round, group, sort and mode from the query string. OnLoad loads the grant's application
 * form objects and rounds, then binds the rounds repeater. Each round item adds an
 * unassigned-submissions control and binds a nested group repeater, and each group item adds a
 * reviewer-columns control that shares the same object list and sort. Render then captures the
 * finished page as HTML and sends it as an .xls attachment, unless debug mode asks for the plain
 * page.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZalmeTra.App.Models;
using ZalmeTra.App.Controls;
using ZalmeTra.App.Helpers;
using NHibernate;
using NHibernate.Criterion;

namespace ZalmeTra.App.Rounds
{
	[AspAuthorize(UserRole.Administrator)]
	public partial class Export : GmPage
	{
		#region Fields
		/// <summary>
		/// These defaults of 0 stand when the query omits a value. A roundId or groupId of 0 or
		/// null applies no filter, because the code only filters when the value is above 0.
		/// </summary>
		private int? grantId = 0;
		private int? roundId = 0;
		private int? groupId = 0;

		private Grant grant = null;
		private Form form = null;
		private List<FormObjectBase> objects = null;
		private List<Round> rounds = null;

		/// <summary>
		/// Only "debug" changes this; any other mode value keeps the spreadsheet download.
		/// </summary>
		private string mode = "xls";

		/// <summary>
		/// Passed straight to each GroupReviewerColumns control, which cannot re-sort because
		/// AllowSorting is false.
		/// </summary>
		private string sortColumn = "overall";
		private SortDirection sortDirection = SortDirection.Ascending;
		#endregion //Fields

		#region Event Handlers
		protected override void OnInit(EventArgs e) {
			if (Request.QueryString["grantId"].IsNotNullOrEmpty())
				grantId = Request.QueryString["grantId"].ToNullableInt();
			if (Request.QueryString["roundId"].IsNotNullOrEmpty())
				roundId = Request.QueryString["roundId"].ToNullableInt();
			if (Request.QueryString["groupId"].IsNotNullOrEmpty())
				groupId = Request.QueryString["groupId"].ToNullableInt();
			if (Request.QueryString["mode"] != null && Request.QueryString["mode"] == "debug")
				mode = "debug";
			if (Request.QueryString["sortColumn"].IsNotNullOrEmpty())
				sortColumn = Request.QueryString["sortColumn"];
			if (Request.QueryString["sortDirection"].IsNotNullOrEmpty()) {
				// Only an exact lowercase "asc" gives ascending; any other non-empty value, such
				// as "ASC", gives descending.
				if (Request.QueryString["sortDirection"] == "asc")
					sortDirection = SortDirection.Ascending;
				else
					sortDirection = SortDirection.Descending;
			}
		}

		protected override void OnLoad(EventArgs e) {
			LoadTables();
		}

		protected override void Render(HtmlTextWriter writer) {
			// Debug mode renders the ordinary HTML page so the markup can be viewed in a browser.
			if (mode == "debug") {
				base.Render(writer);
				return;
			}
			// The page is rendered into memory first so the response can be cleared and headers
			// set before any markup is sent.
			var stringWriter = new StringWriter();
			var htmlTextWriter = new HtmlTextWriter(stringWriter);

			base.Render(htmlTextWriter);

			// Clearing drops anything already buffered, so the download holds only this page's
			// markup.
			Response.Clear();
			Response.Buffer = true;
			Response.AddHeader("Content-Disposition", "attachment; filename=Rounds.xls");
			Response.ContentEncoding = System.Text.Encoding.UTF8;
			// The .xls file name and ms-excel type make the client open the HTML table as a
			// spreadsheet.
			Response.ContentType = "application/ms-excel";
			Response.Write(stringWriter.ToString());
			Response.Flush();
			// Ending the response stops the request here, so nothing is appended after the markup.
			Response.End();
		}
		#endregion //Event Handlers

		#region Methods
		protected void LoadTables() {
			grant = DbSession.Get<Grant>(grantId);
			// UniqueResult expects at most one Application form per grant; join-fetching Objects
			// loads the form's objects in the same query.
			form = DbSession.CreateCriteria<Form>()
				.Add(Restrictions.Eq("Grant.Id", grantId))
				.Add(Restrictions.Eq("FormType", "Application"))
				.SetFetchMode("Objects", FetchMode.Join)
				.UniqueResult<Form>();
			// Sorting by Position gives every child control its columns in form order.
			objects = form.Objects.OrderBy(o => o.Position).ToList();

			var criteria = DbSession.CreateCriteria<Round>()
				.Add(Restrictions.Eq("Grant.Id", grantId));
			// With roundId 3, only round 3 of the grant is exported; with 0 or null, every round
			// is.
			if (roundId > 0)
				criteria.Add(Restrictions.Eq("Id", roundId));
			rounds = criteria.List<Round>().ToList();

			ltrGrantName.Text = grant.Name;

			rptRounds.DataSource = rounds;
			rptRounds.DataBind();
		}

		protected void RoundsItemDataBound(object sender, RepeaterItemEventArgs e) {
			var round = e.Item.DataItem as Round;

			var phUnassigned = e.Item.FindControl("phUnassigned") as PlaceHolder;
			// Each round gets its own control instance loaded from the .ascx file.
			var unassignedControl = (UnassignedSubmissions)LoadControl("~/Controls/UnassignedSubmissions.ascx");
			unassignedControl.Objects = objects;
			unassignedControl.Round = round;
			unassignedControl.ShowRankSheetColumns = true;
			phUnassigned.Controls.Add(unassignedControl);

			var rptGroups = e.Item.FindControl("rptGroups") as Repeater;

			// With groupId 7, each round keeps only group 7, so rounds without it show no groups.
			if (groupId > 0)
				rptGroups.DataSource = round.Groups.Where(g => g.Id == groupId);
			else
				rptGroups.DataSource = round.Groups;
			rptGroups.DataBind();
		}

		protected void GroupsItemDataBound(object sender, RepeaterItemEventArgs e) {
			var group = e.Item.DataItem as Group;

			var phGroup = (PlaceHolder)e.Item.FindControl("phGroup");

			var columnsControl = (GroupReviewerColumns)LoadControl("~/Controls/GroupReviewerColumns.ascx");
			columnsControl.Objects = objects;
			// The round is taken from the list loaded in LoadTables, matched by id.
			columnsControl.Round = rounds.FirstOrDefault(r => r.Id == group.Round.Id);
			columnsControl.Group = group;
			columnsControl.SortColumn = sortColumn;
			columnsControl.SortDirection = sortDirection;
			columnsControl.AllowSorting = false;
			columnsControl.ShowRankSheetColumns = true;
			columnsControl.ShowComments = true;
			phGroup.Controls.Add(columnsControl);
		}

		protected string RoundName(object item) {
			var round = item as Round;
			return string.Format("Round {0}", round.Number);
		}

		protected string GroupName(object item) {
			var group = item as Group;
			return string.Format("Group {0}", group.Number);
		}
		#endregion //Methods
	}
}
