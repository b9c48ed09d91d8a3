/*
 * Administrators use this page to list saved dynamic reports and to run, edit, add, duplicate or
 * delete them. OnLoad binds the repeater on the first request only. ReportItemDataBound fills each
 * row's author, run and edit links, and stores the report id in the duplicate and delete buttons.
 * DuplicateReportHandler and DeleteReportHandler parse that id back, change the database inside a
 * transaction and then rebind the list so the change shows.
 */
using System;
using NHibernate.Criterion;
using System.Linq;
using ZalmeTra.App.Helpers;
using ZalmeTra.App.Models;

namespace ZalmeTra.App.Reports.Dynamic
{
    [AspAuthorize(UserRole.Administrator)]
    public partial class List : GmPage
    {
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
        }

        protected override void OnLoad(EventArgs e)
        {
            // On a postback the rows come back from view state, so Duplicate and Delete get the id
            // of the row that was clicked even if the reports changed since the page was sent.
            if (!IsPostBack)
                PopulateReportList();

            base.OnLoad(e);
        }

        private void PopulateReportList()
        {
            var reports = new System.Collections.Generic.List<DynamicReport>();

            using (DbSession.BeginTransaction())
            {
                // Only reports whose Saved flag is true are listed, and CreatedBy is eager-fetched
                // so each row's author name comes with the report rather than from a separate
                // lookup during binding.
                reports = DbSession.CreateCriteria<DynamicReport>()
                    .Add(Restrictions.Eq("Saved", true))
                    .SetFetchMode("CreatedBy", NHibernate.FetchMode.Eager)
                    .List<DynamicReport>()
                    .ToList()
                    ;
            }

            // Binding happens after the transaction block ends, using the list already copied out
            // by ToList.
            rptReports.DataSource = reports;
            rptReports.DataBind();
        }

        protected void ReportItemDataBound(object sender, System.Web.UI.WebControls.RepeaterItemEventArgs e)
        {
            // Header, footer and separator items have no report behind them, so only data and
            // alternating rows are filled.
            if (e.Item.ItemType == System.Web.UI.WebControls.ListItemType.Item
                || e.Item.ItemType == System.Web.UI.WebControls.ListItemType.AlternatingItem)
            {
                var report = (DynamicReport)e.Item.DataItem;

                var ltrAuthorName = (System.Web.UI.WebControls.Literal)e.Item.FindControl("ltrAuthorName");
                ltrAuthorName.Text = report.CreatedBy.FullName;

                var hlRun = (System.Web.UI.WebControls.HyperLink)e.Item.FindControl("hlRun");
                // Running goes through the MVC route, while editing opens the Web Forms editor
                // with the id in the query string.
                hlRun.NavigateUrl = "~/mvc/dynamicreports/show/" + report.Id.ToString();

                var hlEdit = (System.Web.UI.WebControls.HyperLink)e.Item.FindControl("hlEdit");
                hlEdit.NavigateUrl = "~/Reports/Dynamic/Edit.aspx?reportId=" + report.Id.ToString();

                var lbDuplicate = (System.Web.UI.WebControls.LinkButton)e.Item.FindControl("lbDuplicate");
                // Both buttons carry the same id as text, which the duplicate and delete handlers
                // parse back into a nullable int.
                lbDuplicate.CommandArgument = report.Id.ToString();

                var lbDelete = (System.Web.UI.WebControls.LinkButton)e.Item.FindControl("lbDelete");
                lbDelete.CommandArgument = report.Id.ToString();
            }
        }

        protected void AddReportHandler(object sender, EventArgs e)
        {
            // Unlike the per-row edit link, no reportId is passed here.
            Response.Redirect("~/Reports/Dynamic/Edit.aspx");
        }

        protected void DuplicateReportHandler(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            int? reportId = e.CommandArgument.ToString().ToNullableInt();

            using (var tx = DbSession.BeginTransaction())
            {
                var report = DbSession.Get<DynamicReport>(reportId);
                // A report deleted since the page was sent, e.g. from a second tab, has nothing to
                // copy.
                if (report == null)
                    return;

                // Copy numbers start at 1 and climb until no other report has the title. For a
                // report titled "Sales", if "Sales - Copy 1" exists but "Sales - Copy 2" does not,
                // the loop runs once and the copy is titled "Sales - Copy 2". The source report's
                // own id is excluded from each check.
                int i = 1;
                string title = report.Title + " - Copy " + i;

                DynamicReport checkReport = DbSession.CreateCriteria<DynamicReport>()
                    .Add(Restrictions.Eq("Title", title))
                    .Add(Restrictions.Not(Restrictions.Eq("Id", report.Id)))
                    .UniqueResult<DynamicReport>();

                while (checkReport != null)
                {
                    i++;
                    title = report.Title + " - Copy " + i;
                    checkReport = DbSession.CreateCriteria<DynamicReport>()
                        .Add(Restrictions.Eq("Title", title))
                        .Add(Restrictions.Not(Restrictions.Eq("Id", report.Id)))
                        .UniqueResult<DynamicReport>();
                }

                // The copy is a new report with new expression and column objects, so editing it
                // later leaves the source report's criteria untouched.
                var clonedReport = new DynamicReport();
                clonedReport.Title = title;
                clonedReport.UniqueRowsOnly = report.UniqueRowsOnly;
                clonedReport.Saved = report.Saved;

                // Every expression field, Position included, is copied, so the copy's filter has
                // the same brackets, operators and order as the source.
                foreach (var expression in report.Expressions)
                {
                    var clonedExpression = new DynamicReportExpression();
                    clonedExpression.Invert = expression.Invert;
                    clonedExpression.OpenBracket = expression.OpenBracket;
                    clonedExpression.Scope = expression.Scope;
                    clonedExpression.FieldName = expression.FieldName;
                    clonedExpression.StringValue = expression.StringValue;
                    clonedExpression.DecimalMinValue = expression.DecimalMinValue;
                    clonedExpression.DecimalMaxValue = expression.DecimalMaxValue;
                    clonedExpression.DateMinValue = expression.DateMinValue;
                    clonedExpression.DateMaxValue = expression.DateMaxValue;
                    clonedExpression.CloseBracket = expression.CloseBracket;
                    clonedExpression.BooleanOperator = expression.BooleanOperator;
                    clonedExpression.Position = expression.Position;

                    // Each child points back at the clone and sits in its collection, so both
                    // sides of the association refer to the new report.
                    clonedExpression.Report = clonedReport;
                    clonedReport.Expressions.Add(clonedExpression);
                }

                foreach (var column in report.Columns)
                {
                    var clonedColumn = new DynamicReportColumn();
                    clonedColumn.Scope = column.Scope;
                    clonedColumn.FieldName = column.FieldName;
                    clonedColumn.Position = column.Position;

                    clonedColumn.Report = clonedReport;
                    clonedReport.Columns.Add(clonedColumn);
                }

                // The clone is saved in the same transaction as the title checks, and nothing is
                // written unless Commit is reached.
                DbSession.SaveOrUpdate(clonedReport);

                tx.Commit();
            }

            // Rebinding after the commit shows the new copy; without it the repeater would keep
            // the rows restored from view state.
            PopulateReportList();
        }

        protected void DeleteReportHandler(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            int? reportId = e.CommandArgument.ToString().ToNullableInt();

            using (var tx = DbSession.BeginTransaction())
            {
                // Get returns null when the id no longer matches a report, for example after a
                // second delete from a stale page; that report is already gone.
                var report = DbSession.Get<DynamicReport>(reportId);
                if (report != null)
                    DbSession.Delete(report);

                // Commit runs whether or not anything was deleted, so a stale id ends the request
                // quietly.
                tx.Commit();
            }

            // The list is reloaded so the deleted report's row disappears.
            PopulateReportList();
        }
    }
}
