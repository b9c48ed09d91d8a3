/*
 * Lists grants for administrators with filters for status, application date range and name, plus
 * sorting. OnLoad copies the filter controls into private fields, and PopulateGrantList turns
 * those fields into an NHibernate criteria query inside a transaction. It then binds the result to
 * the repeater, and GrantItemDataBound sets up each row's links, CSS classes and command
 * arguments. The duplicate and delete handlers run after Load in the page lifecycle, change the
 * data, and call PopulateGrantList again, so those postbacks query the list twice.
 */
using ZalmeTra.App.Helpers;
using ZalmeTra.App.Models;
using ZalmeTra.App.Models.Mappings;
using NHibernate;
using NHibernate.Criterion;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Newtonsoft.Json;

namespace ZalmeTra.App.Grants
{
    [AspAuthorize(UserRole.Administrator)]
    public class List : GmPage
    {
        protected LinkButton lbAddGrant;
        /// <summary>
        /// Holds a JSON array of grant ids whose panels are expanded; it is read per row on
        /// postback to keep that state.
        /// </summary>
        protected HiddenField hfExpandedGrants;
        protected DropDownList ddlStatus;
        protected DropDownList ddlSortColumn;
        protected DropDownList ddlSortDirection;
        protected TextBox tbFromDate;
        protected TextBox tbToDate;
        protected TextBox tbGrantName;
        protected Button btnFilterGrants;
        protected Repeater rptGrants;

        /// <summary>
        /// Defaults for the filter fields; OnLoad overwrites status and sort on every request, and
        /// the dates and name only when their text boxes hold values.
        /// </summary>
        private GrantStatus grantStatusFilter = GrantStatus.Active;
        private string grantSortColumn = "Name";
        private SortDirection grantSortDirection = SortDirection.Ascending;
        private DateTime? grantStartDateFilter = null;
        private DateTime? grantEndDateFilter = null;
        private string grantNameFilter = string.Empty;

        /// <summary>
        /// Captured once per request, so every row's active check compares against the same
        /// instant.
        /// </summary>
        private DateTime now = DateTime.Now;

        #region Events

        protected override void OnLoad(EventArgs e)
        {
            // Status
            if (ddlStatus.SelectedValue.ToLower() == "all")
                grantStatusFilter = GrantStatus.All;
            else if (ddlStatus.SelectedValue.ToLower() == "inactive")
                grantStatusFilter = GrantStatus.Inactive;
            else
                grantStatusFilter = GrantStatus.Active;

            // Sort Column
            grantSortColumn = ddlSortColumn.SelectedValue;

            // Sort Direction
            if (ddlSortDirection.SelectedValue == "Asc")
                grantSortDirection = SortDirection.Ascending;
            else
                grantSortDirection = SortDirection.Descending;

            // Start Date
            DateTime start;
            // An empty or unparseable box leaves the filter null, so that side of the date range
            // is not applied.
            if (DateTime.TryParse(tbFromDate.Text, out start))
                grantStartDateFilter = start;

            // End Date
            DateTime end;
            if (DateTime.TryParse(tbToDate.Text, out end))
                grantEndDateFilter = end;

            // Any date filter overrides the chosen status with All and updates the dropdown so the
            // page shows what was applied.
            if (grantStartDateFilter.HasValue || grantEndDateFilter.HasValue)
            {
                this.grantStatusFilter = GrantStatus.All;
                this.ddlStatus.SelectedValue = "All";
            }

            // Grant Name
            if (!string.IsNullOrEmpty(tbGrantName.Text))
                grantNameFilter = tbGrantName.Text;

            PopulateGrantList();
        }

        private void PopulateGrantList()
        {
            List<Grant> grants = new List<Grant>();

            using (DbSession.BeginTransaction())
            {
                // Every branch below assigns a criteria object, so the later Add calls never see
                // null.
                ICriteria criteria = null;

                // Status
                if (grantStatusFilter == GrantStatus.All)
                {
                    criteria = DbSession.CreateCriteria<Grant>();
                }
                else if (grantStatusFilter == GrantStatus.Inactive)
                {
                    // AdminActive is compared as the strings "No" and "Yes", not as a boolean.
                    criteria = DbSession.CreateCriteria<Grant>()
                            .Add(Restrictions.Eq("AdminActive", "No"));
                }
                else
                {
                    criteria = DbSession.CreateCriteria<Grant>()
                            .Add(Restrictions.Eq("AdminActive", "Yes"));
                }

                // Start Date, End Date
                DateTime endFilter;
                if (grantStartDateFilter.HasValue && grantEndDateFilter.HasValue)
                {
                    // Moves the end to the last second of that day, so a midnight end date becomes
                    // 23:59:59 and grants starting any time that day still match. The condition
                    // keeps grants whose application window overlaps the filter range: starting no
                    // later than the range end, and ending no earlier than the range start or
                    // having no end date.
                    endFilter = grantEndDateFilter.Value.AddDays(1).AddSeconds(-1);
                    criteria.Add(Restrictions.Conjunction()
                        .Add(Restrictions.Le("ApplicationStartDate", endFilter))
                        .Add(Restrictions.Disjunction()
                            .Add(Restrictions.Ge("ApplicationEndDate", grantStartDateFilter.Value))
                            .Add(Restrictions.IsNull("ApplicationEndDate"))));
                }
                else if (grantStartDateFilter.HasValue)
                {
                    // With only a start date, grants with no end date are also kept.
                    criteria.Add(Restrictions.Disjunction()
                        .Add(Restrictions.Ge("ApplicationEndDate", grantStartDateFilter.Value))
                        .Add(Restrictions.IsNull("ApplicationEndDate")));
                }
                else if (grantEndDateFilter.HasValue)
                {
                    endFilter = grantEndDateFilter.Value.AddDays(1).AddSeconds(-1);
                    // With only an end date, grants with no start date are also kept.
                    criteria.Add(Restrictions.Disjunction()
                        .Add(Restrictions.Le("ApplicationStartDate", endFilter))
                        .Add(Restrictions.IsNull("ApplicationStartDate")));
                }

                // Grant Name
                if (!string.IsNullOrEmpty(grantNameFilter))
                    criteria.Add(Restrictions.InsensitiveLike("Name", "%" + grantNameFilter + "%"));

                // Order
                if (grantSortDirection == SortDirection.Ascending)
                    criteria.AddOrder(Order.Asc(ddlSortColumn.SelectedValue));
                else
                    criteria.AddOrder(Order.Desc(ddlSortColumn.SelectedValue));
                
                grants = criteria.List<Grant>().ToList();
            }

            rptGrants.DataSource = grants;
            // DataBind raises GrantItemDataBound once for each grant in the list.
            rptGrants.DataBind();
        }

        protected void AddGrantHandler(object sender, EventArgs e)
        {
            Response.Redirect("~/Grants/Edit.aspx");
        }

        protected void GrantItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            Grant grant = (Grant)e.Item.DataItem;

            // Panel
            Panel pnlGrant = (Panel)e.Item.FindControl("pnlGrant");
            pnlGrant.Attributes.Add("data-id", grant.Id.ToString());

            // On a first load the hidden field has not been posted, so the expanded state is
            // applied only on postback.
            if (Page.IsPostBack)
            {
                List<int> expandedGrantIds = JsonConvert.DeserializeObject<List<int>>(hfExpandedGrants.Value);
                if (expandedGrantIds.Contains(grant.Id))
                    pnlGrant.CssClass += " expanded";
                else
                    pnlGrant.CssClass = pnlGrant.CssClass.Replace("expanded", string.Empty);
            }

            // Grant Name
            Panel pnlGrantName = (Panel)e.Item.FindControl("pnlGrantName");

            // Lifted DateTime? comparisons are false when a date is null, so a missing start or
            // end date never marks the grant inactive on its own.
            if (now < grant.ApplicationStartDate || now > grant.ApplicationEndDate)
            {
                pnlGrantName.CssClass = "name name-inactive";
            }
            else
            {
                pnlGrantName.CssClass = "name name-active";
            }

            Literal ltrDateAndTime = (Literal)e.Item.FindControl("ltrDateAndTime");

            HyperLink hlGrant = (HyperLink)e.Item.FindControl("hlGrant");
            hlGrant.Text = "Edit Description";
            hlGrant.NavigateUrl = GetWebRoot() + "/Grants/Edit.aspx?grantId=" + grant.Id.ToString();

            HyperLink hlForm = (HyperLink)e.Item.FindControl("hlForm");
            hlForm.Text = "Edit Application Form";
            // The form and applicant links use the application form's id rather than the grant id.
            hlForm.NavigateUrl = GetWebRoot() + "/Forms/Build.aspx?formId=" + grant.ApplicationForm.Id.ToString();

            // Preview Call
            HyperLink hlPreviewCall = (HyperLink)e.Item.FindControl("hlPreviewCall");
            hlPreviewCall.Text = "Preview Call";
            // Opens a client-side preview by calling the script function previewCall with the
            // grant id.
            hlPreviewCall.Attributes["onclick"] = "previewCall(" + grant.Id + ")";

            // Applicants
            HyperLink hlApplicants = (HyperLink)e.Item.FindControl("hlApplicants");
            hlApplicants.Text = "Applicants";
            hlApplicants.NavigateUrl = GetWebRoot() + "/Applications/List.aspx?formId=" + grant.ApplicationForm.Id.ToString();
            
            // Rounds
            HyperLink hlRounds = (HyperLink)e.Item.FindControl("hlRounds");
            hlRounds.Text = "Rounds";
            hlRounds.NavigateUrl = GetWebRoot() + "/Rounds/List.aspx?grantId=" + grant.Id.ToString();

            Button btnDuplicate = (Button)e.Item.FindControl("btnDuplicate");
            // The grant id goes into each button's CommandArgument, and DuplicateGrantHandler and
            // DeleteGrantHandler read it back.
            btnDuplicate.CommandArgument = grant.Id.ToString();

            Button btnDelete = (Button)e.Item.FindControl("btnDelete");
            btnDelete.CommandArgument = grant.Id.ToString();
        }

        protected void DuplicateGrantHandler(object sender, CommandEventArgs e)
        {
            // Parses the id that GrantItemDataBound stored in the button's CommandArgument.
            int? grantId = e.CommandArgument.ToString().ToNullableInt();

            Grant grant = null;
            Grant duplicate = null;

            using (var transaction = DbSession.BeginTransaction())
            {
                grant = DbSession.Get<Grant>(grantId);

                duplicate = grant.Clone();
                // The suffix tells the copy apart from the original in the list.
                duplicate.Name = string.Format("{0} ### Duplicate ###", grant.Name);

                DbSession.SaveOrUpdate(duplicate);
                // The copy is committed before the list is rebuilt, so it appears in the refreshed
                // repeater.
                transaction.Commit();
            }

            PopulateGrantList();
        }

        protected void DeleteGrantHandler(object sender, CommandEventArgs e)
        {
            int? grantId = e.CommandArgument.ToString().ToNullableInt();

            Grant grant = null;

            using (var transaction = DbSession.BeginTransaction())
            {
                grant = DbSession.Get<Grant>(grantId);

                DbSession.Delete(grant);
                // The list is rebuilt only after the delete has been committed, so the removed
                // grant drops out.
                transaction.Commit();
            }

            PopulateGrantList();
        }

        #endregion

        #region Helper Functions

        protected string GrantName(RepeaterItem item)
        {
            // DataItem is set only during data binding, so this helper is meaningful only while
            // rows are being bound.
            return (item.DataItem as Grant).Name;
        }

        #endregion
    }
}
