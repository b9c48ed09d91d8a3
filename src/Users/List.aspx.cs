/*
 * Administrator-only page that lists users in a repeater, filtered by status and name and sorted
 * in memory. On the first request OnLoad reads the filters from the query string and copies them
 * into the dropdown and textbox; on postbacks it reads them back from those controls. The sort
 * settings always come from the query string. ColumnHeader and ExportUrl build links that carry
 * the current filters and sort. The activate and deactivate row buttons pass the user id as the
 * command argument, save the change and then rebuild the list.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZalmeTra.App.Helpers;
using ZalmeTra.App.Models;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.SqlCommand;

namespace ZalmeTra.App.Users
{
	[AspAuthorize(UserRole.Administrator)]
	public partial class List : GmPage
	{
		/// <summary>
		/// These are the defaults. OnLoad overwrites them before the list, the header links or the
		/// export URL are built.
		/// </summary>
		private string sortColumn = "lastname";
		private SortDirection sortDirection = SortDirection.Ascending;
		private UserStatus userStatusFilter = UserStatus.Active;
		private string userNameFilter = string.Empty;

		protected override void OnLoad(EventArgs e)
		{
			if (Page.IsPostBack)
			{
				// The match ignores case; any value other than "all" or "inactive" falls back to
				// Active.
				if (ddlStatus.SelectedValue.ToLower() == "all")
				{
					userStatusFilter = UserStatus.All;
				}
				else if (ddlStatus.SelectedValue.ToLower() == "inactive")
				{
					userStatusFilter = UserStatus.Inactive;
				}
				else
				{
					userStatusFilter = UserStatus.Active;
				}
				// An empty textbox leaves the name filter empty, which means no name restriction.
				if (!string.IsNullOrEmpty(tbName.Text)) userNameFilter = tbName.Text;
			}
			else
			{
				// get 'status' query string
				if ( StringExtensions.IsNotNullOrEmpty( Request.QueryString["status"]) )
				{
					// Setting the dropdown as well as the filter means the next postback, which
					// reads ddlStatus, keeps the same status.
					if ( Request.QueryString["status"].ToLower() == "all")
					{
						userStatusFilter = UserStatus.All;
						ddlStatus.SelectedValue = "All";
					}
					else if ( Request.QueryString["status"].ToLower() == "inactive")
					{
						userStatusFilter = UserStatus.Inactive;
						ddlStatus.SelectedValue = "Inactive";
					}
					else
					{
						userStatusFilter = UserStatus.Active;
						ddlStatus.SelectedValue = "Active";
					}
				}

				// get 'name' query string
				if (StringExtensions.IsNotNullOrEmpty(Request.QueryString["name"]))
				{
					userNameFilter = Request.QueryString["name"];
					tbName.Text = userNameFilter;
				}
			}

			// get 'sortColumn' query string
			if ( StringExtensions.IsNotNullOrEmpty( Request.QueryString["sortColumn"]) ) sortColumn = Request.QueryString["sortColumn"];

			// get 'sortDirection' query string
			if ( StringExtensions.IsNotNullOrEmpty( Request.QueryString["sortDirection"]) )
			{
				// Only the exact lowercase "asc" gives ascending; any other non-empty value, such
				// as "ASC", sorts descending.
				if ( Request.QueryString["sortDirection"] == "asc" ) sortDirection = SortDirection.Ascending;
				else sortDirection = SortDirection.Descending;
			}

			// assign new url to the export hyperlink
			hlExport.NavigateUrl = ExportUrl();

			// fill the list, but not before a row button's event: its rows (and the user ids they carry) stay as shown until its handler reloads the list
			if (!IsPostBackFrom(rptUsers))
				PopulateUserList();
		}

		/// <summary>
		/// Queries users inside a transaction, sorts them with SortUsers and binds them to
		/// rptUsers, replacing any rows already shown.
		/// </summary>
		private void PopulateUserList()
		{
			// get all the users and assign them to the rptUsers Repeater
			List<User> users = new List<User>();

			// get all users
			using (DbSession.BeginTransaction())
			{
				ICriteria criteria = null;
				// The All status adds no restriction on Active.
				if (userStatusFilter == UserStatus.All)
				{
					criteria = DbSession.CreateCriteria<User>();
				}
				else if (userStatusFilter == UserStatus.Inactive)
				{
					criteria = DbSession.CreateCriteria<User>().Add(Restrictions.Eq("Active", false));
				}
				else
				{
					criteria = DbSession.CreateCriteria<User>().Add(Restrictions.Eq("Active", true));
				}

				if ( StringExtensions.IsNotNullOrEmpty( userNameFilter) )
				{
					// A user matches if the text appears anywhere in the first name, last name or
					// login, ignoring case; for example "an" matches a login of "jordan".
					Disjunction nameFilter = new Disjunction();
					nameFilter.Add(Restrictions.InsensitiveLike("FirstName", "%" + userNameFilter + "%"));
					nameFilter.Add(Restrictions.InsensitiveLike("LastName", "%" + userNameFilter + "%"));
					nameFilter.Add(Restrictions.InsensitiveLike("Login", "%" + userNameFilter + "%"));
					criteria.Add(nameFilter);
				}

				users = criteria.List<User>().ToList();
			}

			// Sorting happens in memory after the query, so the database order is only kept when
			// SortUsers has no matching column.
			rptUsers.DataSource = SortUsers(users);
			rptUsers.DataBind();
		}

		protected void UserItemDataBound(object sender, RepeaterItemEventArgs e)
		{
			// Header, footer and separator rows have no user bound to them, so they are skipped.
			if(e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
			{
				User user = (User)e.Item.DataItem;

				// administrator column
				Literal ltrIsAdminIcon = (Literal)e.Item.FindControl("ltrIsAdminIcon");
				if (user.Administrator) ltrIsAdminIcon.Text = "<i class=\"icon-ok\"></i>";

				// reviewer column
				Literal ltrIsReviewerIcon = (Literal)e.Item.FindControl("ltrIsReviewerIcon");
				// A reviewer shows the tick even if a request is also pending; "Requested" appears
				// only for users who are not yet reviewers.
				if (user.Reviewer) ltrIsReviewerIcon.Text = "<i class=\"icon-ok\"></i>";
				else if (user.ReviewerRequested) ltrIsReviewerIcon.Text = "<span>Requested</span>";

				// applicant column
				Literal ltrIsApplicantIcon = (Literal)e.Item.FindControl("ltrIsApplicantIcon");
				if (user.Applicant) ltrIsApplicantIcon.Text = "<i class=\"icon-ok\"></i>";

				// view button
				HyperLink hlView = (HyperLink)e.Item.FindControl("hlView");
				hlView.NavigateUrl = "~/Users/View.aspx?userId=" + user.Id.ToString();

				// edit button
				HyperLink hlEdit = (HyperLink)e.Item.FindControl("hlEdit");
				hlEdit.NavigateUrl = "~/Users/Edit.aspx?userId=" + user.Id.ToString();

				// deactivate and activate buttons
				LinkButton lbDeactivateUser = (LinkButton)e.Item.FindControl("lbDeactivateUser");
				LinkButton lbActivateUser = (LinkButton)e.Item.FindControl("lbActivateUser");
				// Both buttons carry the user id, which the handlers parse back. Only the button
				// that changes the current state stays visible.
				lbDeactivateUser.CommandArgument = user.Id.ToString();
				lbActivateUser.CommandArgument = user.Id.ToString();
				if (user.Active) lbActivateUser.Visible = false;
				else lbDeactivateUser.Visible = false;
			}
		}

		protected void AddUserHandler(object sender, EventArgs e)
		{
			Response.Redirect("~/Users/Edit.aspx");
		}

		protected void DeactivateUserHandler(object sender, CommandEventArgs e)
		{
			// The id comes from the row's CommandArgument, which UserItemDataBound sets from
			// user.Id.
			int? userId = ValueHelper.ToNullableInt(e.CommandArgument.ToString());

			// deactivate user
			using (var trans = DbSession.BeginTransaction())
			{
				// get user
				User user = DbSession.Get<User>(userId);
				user.Active = false;
				DbSession.SaveOrUpdate(user);
				// The change is committed before PopulateUserList runs, so the rebuilt list shows
				// the new status under the current filter.
				trans.Commit();
			}

			// reload the user list
			PopulateUserList();
		}

		protected void ActivateUserHandler(object sender, CommandEventArgs e)
		{
			int? userId = ValueHelper.ToNullableInt(e.CommandArgument.ToString());

			// activate user
			using (var trans = DbSession.BeginTransaction())
			{
				User user = DbSession.Get<User>(userId);
				user.Active = true;
				DbSession.SaveOrUpdate(user);
				trans.Commit();
			}

			// reload the user list
			PopulateUserList();
		}

		/// <summary>
		/// Returns a header link that re-sorts by this column and keeps the status and name
		/// filters. Clicking the current sort column flips its direction; any other column starts
		/// ascending. For example, with the list sorted by "lastname" ascending, ColumnHeader("Last
		/// name", "lastname") links with sortDirection=desc and gets the class "sort-up".
		/// </summary>
		protected string ColumnHeader(string columnTitle, string sortColumnName)
		{
			string pathFormat = GetWebRoot() + "/Users/List.aspx?status={0}&name={1}&sortColumn={2}&sortDirection={3}";
			string nameParam = HttpUtility.UrlEncode(userNameFilter);
			string sortColumnParam = HttpUtility.UrlEncode(sortColumnName);

			// assign default sort icon
			string sortIconClass = "sort-both";
			// if sortColumn is the column clicked, switch sortIcon direction and url path
			if (sortColumnName == sortColumn)
			{
				if (sortDirection == SortDirection.Ascending)
				{
					// The status is written with the enum's ToString, such as "Inactive", and
					// OnLoad compares it in lowercase.
					pathFormat = string.Format(pathFormat, userStatusFilter.ToString(), nameParam, sortColumnParam, "desc");
					sortIconClass = "sort-up";
				}
				else
				{
					pathFormat = string.Format(pathFormat, userStatusFilter.ToString(), nameParam, sortColumnParam, "asc");
					sortIconClass = "sort-down";
				}
			}
			else
				pathFormat = string.Format(pathFormat, userStatusFilter.ToString(), nameParam, sortColumnParam, "asc");

			// The URL is attribute-encoded for the href, but columnTitle is inserted as given.
			string html = string.Format("<a href=\"{0}\" class=\"{1}\">{2}</a>", HttpUtility.HtmlAttributeEncode(pathFormat), sortIconClass, columnTitle);

			return html;
		}

		/// <summary>
		/// Ties are broken by last name in the same direction. For the flag columns the key is
		/// negated, so ascending puts users with the flag set first (false sorts before true).
		/// </summary>
		private IEnumerable<User> SortUsers(List<User> users)
		{
			// sort users
			if (sortColumn == "firstname")
			{
				if (sortDirection == SortDirection.Ascending) return users.OrderBy(x => x.FirstName).ThenBy(x => x.LastName);
				else return users.OrderByDescending(x => x.FirstName).ThenByDescending(x => x.LastName);
			}

			if (sortColumn == "lastname")
			{
				if (sortDirection == SortDirection.Ascending) return users.OrderBy(x => x.LastName);
				else return users.OrderByDescending(x => x.LastName);
			}

			if (sortColumn == "login")
			{
				if (sortDirection == SortDirection.Ascending) return users.OrderBy(x => x.Login).ThenBy(x => x.LastName);
				else return users.OrderByDescending(x => x.Login).ThenByDescending(x => x.LastName);
			}

			if (sortColumn == "administrator")
			{
				// For example, ascending puts administrators first, each group ordered by last
				// name.
				if (sortDirection == SortDirection.Ascending) return users.OrderBy(x => !x.Administrator).ThenBy(x => x.LastName);
				else return users.OrderByDescending(x => !x.Administrator).ThenByDescending(x => x.LastName);

			}

			if (sortColumn == "reviewer")
			{
				if (sortDirection == SortDirection.Ascending) return users.OrderBy(x => x, new CompareReviewerStatus()).ThenBy(x => x.LastName);
				else return users.OrderByDescending(x => x, new CompareReviewerStatus()).ThenByDescending(x => x.LastName);
			}

			if (sortColumn == "applicant")
			{
				if (sortDirection == SortDirection.Ascending) return users.OrderBy(x => !x.Applicant).ThenBy(x => x.LastName);
				else return users.OrderByDescending(x => !x.Applicant).ThenByDescending(x => x.LastName);
			}

			//Default
			return users;
		}

		/// <summary>
		/// Builds the export link from the same status, name and sort as the page, so the export
		/// matches what the list shows.
		/// </summary>
		private string ExportUrl()
		{
			string pathFormat = GetWebRoot() + "/Users/Export.aspx?status={0}&name={1}&sortColumn={2}&sortDirection={3}";
			string sortDir = (sortDirection == SortDirection.Ascending) ? "asc" : "desc";
			pathFormat = string.Format(pathFormat, userStatusFilter.ToString(), HttpUtility.UrlEncode(userNameFilter), HttpUtility.UrlEncode(sortColumn), sortDir);

			return pathFormat;
		}
	}
}
