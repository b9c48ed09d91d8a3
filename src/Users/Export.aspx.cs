/*
 * Serves the user list as a file download that spreadsheet programs open, built from the page's
 * own rendered markup. OnLoad reads the status, name, sort and mode query parameters into fields,
 * then calls PopulateUserList, which queries users through NHibernate criteria, orders them in
 * memory with SortUsers and binds them to the repeater. Render runs after that binding: in debug
 * mode it emits the page as ordinary HTML, otherwise it captures the markup in a string and sends
 * it as an attachment named Users.xls. The fields must be set before PopulateUserList runs, since
 * the query and the sort read them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using ZalmeTra.App.Controllers;
using ZalmeTra.App.Helpers;
using ZalmeTra.App.Models;
using NHibernate;
using NHibernate.Criterion;
using System.Text;

namespace ZalmeTra.App.Users
{
    [AspAuthorize(UserRole.Administrator)]
    public class Export : GmPage
    {
        protected Repeater rptUsers;

        /// <summary>
        /// Defaults used when a query parameter is absent or empty: active users only, no name
        /// filter, last name ascending, spreadsheet output.
        /// </summary>
        private string sortColumn = "lastname";
        private SortDirection sortDirection = SortDirection.Ascending;
        private UserStatus userStatusFilter = UserStatus.Active;
        private string userNameFilter = string.Empty;
        private string mode = "xls";

        /// <summary>
        /// Parameters are applied in a fixed order and the list is bound last, so every filter and
        /// sort value is in place before the query runs.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            if (Request.QueryString["status"].IsNotNullOrEmpty())
            {
                // The status check ignores case, so "ALL" and "all" both select every user; any
                // other non-empty value falls back to active users.
                if (Request.QueryString["status"].ToLower() == "all")
                {
                    userStatusFilter = UserStatus.All;
                }
                else if (Request.QueryString["status"].ToLower() == "inactive")
                {
                    userStatusFilter = UserStatus.Inactive;
                }
                else
                {
                    userStatusFilter = UserStatus.Active;
                }
            }

            if (Request.QueryString["name"].IsNotNullOrEmpty())
                userNameFilter = Request.QueryString["name"];

            // The sort column is taken as given and is only matched against known names in
            // SortUsers.
            if (Request.QueryString["sortColumn"].IsNotNullOrEmpty())
                sortColumn = Request.QueryString["sortColumn"];

            if (Request.QueryString["sortDirection"].IsNotNullOrEmpty())
            {
                // Only the exact lowercase "asc" keeps ascending order; any other non-empty value,
                // such as "ASC", gives descending.
                if (Request.QueryString["sortDirection"] == "asc")
                    sortDirection = SortDirection.Ascending;
                else
                    sortDirection = SortDirection.Descending;
            }

            // Only the exact value "debug" switches output to plain HTML; any other mode value
            // leaves the spreadsheet download.
            if (Request.QueryString["mode"].IsNotNullOrEmpty()
                && Request.QueryString["mode"] == "debug")
                mode = "debug";

            PopulateUserList();
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (mode == "debug")
            {
                base.Render(writer);
            }
            else
            {
                // The page is rendered into a buffer first, so the response can be cleared and its
                // headers set before any markup is sent.
                System.IO.StringWriter stringWrite = new System.IO.StringWriter();
                HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
                base.Render(htmlWrite);

                Response.Clear();
                Response.Buffer = true;
                // The attachment disposition makes browsers save the markup as Users.xls instead
                // of showing it.
                Response.AddHeader("Content-Disposition", "attachment; filename=Users.xls");
                Response.ContentEncoding = Encoding.UTF8;
                Response.ContentType = "application/ms-excel";

                Response.Write(stringWrite.ToString());
                Response.Flush();
                // Ending the response stops further page processing, so nothing else is appended
                // after the exported markup.
                Response.End();
            }
        }

        private void PopulateUserList()
        {
            var users = new List<User>();

            // The status filter picks one of three criteria; the name filter, if set, is added to
            // that same criteria object.
            using (DbSession.BeginTransaction())
            {                
                ICriteria q = null;

                if (userStatusFilter == UserStatus.All)
                {
                    q = DbSession.CreateCriteria<User>();
                }
                else if (userStatusFilter == UserStatus.Inactive)
                {
                    q = DbSession.CreateCriteria<User>()
                     .Add(Restrictions.Eq("Active", false));
                }
                else
                {
                    q = DbSession.CreateCriteria<User>()
                     .Add(Restrictions.Eq("Active", true));
                }

                // The name filter matches anywhere in first name, last name or login, as the list
                // does; with "an", "Anna", "Morgan" and the login "jdean" match.
                if (!string.IsNullOrEmpty(userNameFilter))
                    q.Add(Restrictions.Disjunction()
                        .Add(Restrictions.InsensitiveLike("FirstName", "%" + userNameFilter + "%"))
                        .Add(Restrictions.InsensitiveLike("LastName", "%" + userNameFilter + "%"))
                        .Add(Restrictions.InsensitiveLike("Login", "%" + userNameFilter + "%")));
                
                // The query runs inside the transaction, and the results are copied to a list
                // before it is disposed.
                users = q.List<User>().ToList();
            }

            // Sorting happens in memory on the loaded list, not in the database query.
            rptUsers.DataSource = SortUsers(users);
            rptUsers.DataBind();
        }

        protected void UserItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                var user = (User)e.Item.DataItem;
            }
        }

        /// <summary>
        /// Maps the sort column to a LINQ ordering; most columns break ties by last name in the
        /// same direction. For example, sorting by "reviewer" descending orders by Reviewer, then
        /// LastName, both descending. An unknown column returns the users in the order the query
        /// gave.
        /// </summary>
        private IEnumerable<User> SortUsers(List<User> users)
        {
            if (sortColumn == "firstname")
            {
                if (sortDirection == SortDirection.Ascending)
                    return users.OrderBy(x => x.FirstName).ThenBy(x => x.LastName);
                else
                    return users.OrderByDescending(x => x.FirstName).ThenByDescending(x => x.LastName);
            }
            else if (sortColumn == "lastname")
            {
                // Last name has no secondary key, so users sharing a last name keep no defined
                // relative order.
                if (sortDirection == SortDirection.Ascending)
                    return users.OrderBy(x => x.LastName);
                else
                    return users.OrderByDescending(x => x.LastName);
            }
            else if (sortColumn == "login")
            {
                if (sortDirection == SortDirection.Ascending)
                    return users.OrderBy(x => x.Login).ThenBy(x => x.LastName);
                else
                    return users.OrderByDescending(x => x.Login).ThenByDescending(x => x.LastName);
            }
            else if (sortColumn == "administrator")
            {
                if (sortDirection == SortDirection.Ascending)
                    return users.OrderBy(x => x.Administrator).ThenBy(x => x.LastName);
                else
                    return users.OrderByDescending(x => x.Administrator).ThenByDescending(x => x.LastName);
            }
            else if (sortColumn == "reviewer")
            {
                if (sortDirection == SortDirection.Ascending)
                    return users.OrderBy(x => x.Reviewer).ThenBy(x => x.LastName);
                else
                    return users.OrderByDescending(x => x.Reviewer).ThenByDescending(x => x.LastName);
            }
            else if (sortColumn == "applicant")
            {
                if (sortDirection == SortDirection.Ascending)
                    return users.OrderBy(x => x.Applicant).ThenBy(x => x.LastName);
                else
                    return users.OrderByDescending(x => x.Applicant).ThenByDescending(x => x.LastName);
            }
            else
                return users;
        }
    }
}
