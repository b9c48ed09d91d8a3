/*
 * Builds a reviewer's ranking sheet for one review group and sends it to the browser as an HTML
 * table downloaded as an Excel file. OnPreInit reads the query string, and OnInit picks whose
 * queue to export: the current user, or another user chosen by an administrator. OnLoad then
 * loads, in order, the group, its round and grant, the grant's application form objects, the
 * group's submissions and that user's rankings. It writes the header cells and binds the
 * submissions to a repeater, whose item handler appends each row's cells using the same helper
 * methods. Render either emits the page normally in debug mode or captures it and rewrites the
 * response as an attachment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using NHibernate;
using NHibernate.Criterion;
using NHibernate.Transform;

using ZalmeTra.App.Helpers;
using ZalmeTra.App.Models;

namespace ZalmeTra.App.Applications
{
    public partial class ReviewerQueueExport : GmPage
    {
        /// <summary>
        /// Group whose submissions are exported; it stays 0 unless the query string supplies
        /// groupId.
        /// </summary>
        private int? groupId = 0;
        /// <summary>
        /// When true, a Comment header is added and each row's comment cell is made visible.
        /// </summary>
        private bool includeComments = false;

        protected Group Group = null;
        protected Round Round = null;
        protected Form Form = null;
        protected List<FormObjectBase> Objects { get; set; }
        protected List<RoundSubmission> Submissions { get; set; }
        protected List<SubmissionRanking> Rankings { get; set; }

        private String mode = "xls";		// set to "debug" to view the page contents in a web browser

        /// <summary>
        /// User id requested through the query string; OnInit honours it only for administrators.
        /// </summary>
        private int? actsAsUserId;
        /// <summary>
        /// User whose group membership and rankings drive every query in OnLoad, so it must be set
        /// in OnInit first.
        /// </summary>
        private User actsAsUser;

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);

            if (Request.QueryString["groupId"].IsNotNullOrEmpty())
                this.groupId = Request.QueryString["groupId"].ToNullableInt();

            if (Request.QueryString["includeComments"].IsNotNullOrEmpty())
                this.includeComments = Request.QueryString["includeComments"].ToBool();

            if (Request.QueryString["actsAsUserId"].IsNotNullOrEmpty())
                this.actsAsUserId = Request.QueryString["actsAsUserId"].ToNullableInt();

            // Only the exact value "debug" switches the mode; any other value keeps the Excel
            // download.
            if (Request.QueryString["mode"] != null && Request.QueryString["mode"] == "debug")
                this.mode = "debug";
        }

        protected override void OnInit(EventArgs e)
        {
            // An administrator who passes actsAsUserId exports that user's queue; everyone else,
            // and an administrator without the parameter, exports their own.
            if(this.CurrentUser.Administrator && actsAsUserId.HasValue)
                this.actsAsUser = this.DbSession.Get<User>(actsAsUserId.Value);
            else
                this.actsAsUser = this.CurrentUser;
        }

        protected override void OnLoad(EventArgs e)
        {
            // Each query below depends on the one before: the group gives the round, the round's
            // grant gives the application form, and the form gives its objects.
            Group = this.DbSession.CreateCriteria<Group>()
                .Add(Restrictions.Eq("Id", groupId))
                .UniqueResult<Group>();

            // The grant is fetched eagerly because the header helpers read Round.Grant's show
            // flags and grant type while building columns.
            Round = DbSession.CreateCriteria<Round>()
                .Add(Restrictions.Eq("Id", Group.Round.Id))
                .SetFetchMode("Grant", FetchMode.Eager)
                .UniqueResult<Round>();

            // UniqueResult expects at most one form of type Application for the grant.
            Form = DbSession.CreateCriteria<Form>()
                .Add(Restrictions.Eq("Grant.Id", Round.Grant.Id))
                .Add(Restrictions.Eq("FormType", "Application"))
                .SetFetchMode("Objects", FetchMode.Eager)
                .UniqueResult<Form>();

            // Ordered by Position so that the extra rank-sheet columns from AdditionalHeaders and
            // AdditionalColumns follow the form's order.
            Objects = DbSession.CreateCriteria<FormObjectBase>()
                .Add(Restrictions.Eq("Form.Id", Form.Id))
                .AddOrder(Order.Asc("Position"))
                .List<FormObjectBase>().ToList();

            // Lists only submissions in this group where actsAsUser is a member of it, sorted by
            // applicant last name and then first name. Submission values and their form objects
            // are fetched eagerly because AdditionalColumns reads them for every row.
            // DistinctRootEntity collapses the duplicate root rows that the joins and collection
            // fetches produce.
            Submissions = DbSession.CreateCriteria<RoundSubmission>()
                .CreateAlias("Groups", "g")
                .CreateAlias("g.Members", "m")
                .CreateAlias("Submission", "s")
                .CreateAlias("s.CreatedFor", "cf")
                .Add(Restrictions.Eq("m.Id", actsAsUser.Id))
                .Add(Restrictions.Eq("g.Id", groupId))
                    .AddOrder(Order.Asc("cf.LastName"))
                    .AddOrder(Order.Asc("cf.FirstName"))
                .SetFetchMode("Submission", FetchMode.Eager)
                .SetFetchMode("Submission.CreatedFor", FetchMode.Eager)
                .SetFetchMode("Submission.Values", FetchMode.Eager)
                .SetFetchMode("Submission.Values.Object", FetchMode.Eager)
                .SetResultTransformer(Transformers.DistinctRootEntity)
                .List<RoundSubmission>().ToList();

            // Keeps only rankings by actsAsUser for the listed submissions;
            // SubmissionsItemDataBound then matches each row by round and submission id.
            Rankings = DbSession.CreateCriteria<SubmissionRanking>()
                .Add(Restrictions.Eq("Reviewer.Id", actsAsUser.Id))
                .Add(Restrictions.In("Submission.Id", Submissions.ConvertAll(rs => rs.Submission.Id)))
                .List<SubmissionRanking>().ToList();

            // A reviewer on a Deliberative grant gets a shorter layout, with the full name in one
            // column and percent before type; every other case gets the full layout. The header
            // order in each branch must match the order in which SubmissionsItemDataBound appends
            // cells, or the columns shift.
            if (CurrentUser.Reviewer && (Round.Grant.GrantType != null) && (Round.Grant.GrantType.Name == "Deliberative"))
            {
                ltrHeaderColumns.Text += GenericHeader("Rank");
                ltrHeaderColumns.Text += GenericHeader("Name");
                ltrHeaderColumns.Text += GenericHeader("Dept.");
                ltrHeaderColumns.Text += GenericHeader("Title");
                ltrHeaderColumns.Text += this.GrantPercentHeader();
                ltrHeaderColumns.Text += this.GrantTypeHeader();
                if (includeComments) ltrHeaderColumns.Text += GenericHeader("Comment");
            }
            else
            {
                ltrHeaderColumns.Text += GenericHeader("Rank");
                ltrHeaderColumns.Text += GenericHeader("Last");
                ltrHeaderColumns.Text += GenericHeader("First");
                ltrHeaderColumns.Text += GenericHeader("Degree");
                ltrHeaderColumns.Text += GenericHeader("Acad. Rank");
                ltrHeaderColumns.Text += GenericHeader("Dept.");
                ltrHeaderColumns.Text += GenericHeader("Dept. Chief");
                ltrHeaderColumns.Text += GenericHeader("Title");
                ltrHeaderColumns.Text += this.GrantTypeHeader();
                ltrHeaderColumns.Text += this.GrantPercentHeader();
                // Extra columns come from form objects marked for the rank sheet that are not
                // default rank-sheet fields.
                ltrHeaderColumns.Text += AdditionalHeaders();
                if (includeComments) ltrHeaderColumns.Text += GenericHeader("Comment");
            }

            // Each bound item raises SubmissionsItemDataBound, which fills that row's cells.
            rptSubmissions.DataSource = Submissions;
            rptSubmissions.DataBind();
        }

        protected override void Render(System.Web.UI.HtmlTextWriter writer)
        {
            if (mode == "debug")
            {
                base.Render(writer);
            }
            else
            {
                // The page is first rendered into a string so that the response can be cleared and
                // replaced by that markup alone, sent as the attachment Rounds.xls.
                System.IO.StringWriter stringWriter = new System.IO.StringWriter();
                System.Web.UI.HtmlTextWriter htmlWriter = new System.Web.UI.HtmlTextWriter(stringWriter);
                base.Render(htmlWriter);
                // Clearing drops anything already buffered, so the file holds only the rendered
                // page.
                Response.Clear();
                Response.Buffer = true;
                Response.AddHeader("Content-Disposition", "attachment; filename=Rounds.xls");
                Response.ContentEncoding = System.Text.Encoding.UTF8;
                Response.ContentType = "application/ms-excel";
                Response.Write(stringWriter.ToString());
                Response.Flush();
                // Ending the response stops anything further from being written after the file
                // content.
                Response.End();
            }
        }

        /// <summary>
        /// Fills one repeater row with the rank, the applicant and submission cells in the same
        /// order as the headers built in OnLoad, and the comment.
        /// </summary>
        protected void SubmissionsItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            RoundSubmission roundSubmission = e.Item.DataItem as RoundSubmission;

            // Rankings are already limited to actsAsUser, so matching round and submission id
            // finds that reviewer's ranking for the row.
            var ranking = Rankings.FirstOrDefault(r => r.Round.Id == roundSubmission.Round.Id
                && r.Submission.Id == roundSubmission.Submission.Id);

            var rankCell = e.Item.FindControl("ltrRank") as Literal;
            var commentCell = e.Item.FindControl("phCommentCell") as PlaceHolder;
            var commentColumn = e.Item.FindControl("ltrComment") as Literal;
            var cellLiteral = e.Item.FindControl("ltrColumns") as Literal;

            // Picks the layout from the submission's own round grant, with the same test the
            // header branch in OnLoad applies to Round.Grant.
            if (CurrentUser.Reviewer && (roundSubmission.Round.Grant.GrantType != null) && (roundSubmission.Round.Grant.GrantType.Name == "Deliberative"))
            {
                cellLiteral.Text += this.ApplicantFullName(roundSubmission);
                cellLiteral.Text += this.Department(roundSubmission);
                cellLiteral.Text += this.SubmissionTitle(roundSubmission);
                cellLiteral.Text += this.GrantPercentColumn(roundSubmission);
                cellLiteral.Text += this.GrantTypeColumn(roundSubmission);
            }
            else
            {
                cellLiteral.Text += this.ApplicantLastName(roundSubmission);
                cellLiteral.Text += this.ApplicantFirstName(roundSubmission);
                cellLiteral.Text += this.Degrees(roundSubmission);
                cellLiteral.Text += this.AcademicRank(roundSubmission);
                cellLiteral.Text += this.Department(roundSubmission);
                cellLiteral.Text += this.DepartmentChief(roundSubmission);
                cellLiteral.Text += this.SubmissionTitle(roundSubmission);
                cellLiteral.Text += this.GrantTypeColumn(roundSubmission);
                cellLiteral.Text += this.GrantPercentColumn(roundSubmission);
                cellLiteral.Text += this.AdditionalColumns(roundSubmission);
            }

            // A ranking whose Rank has no value is treated like a missing one, so its comment is
            // left out as well.
            if (ranking != null && ranking.Rank.HasValue)
            {
                rankCell.Text = ranking.Rank.Value.ToString();
                // The comment is HTML-encoded because it is written into the markup as text.
                commentColumn.Text = HttpUtility.HtmlEncode(ranking.Comment);
            }
            else
            {
                rankCell.Text = string.Empty;
                commentColumn.Text = string.Empty;
            }

            // The comment cell is shown only when requested, matching the Comment header that
            // OnLoad adds only when includeComments is true.
            if (includeComments) commentCell.Visible = true;
            else commentCell.Visible = false;
        }

        // Header markup
        protected string GrantName()
        {
            return Round.Grant.Name;
        }

        /// <summary>
        /// Wraps the text in a header cell without encoding; for example, "Rank" becomes
        /// &lt;th&gt;Rank&lt;/th&gt;.
        /// </summary>
        protected string GenericHeader(string text)
        {
            string markup = string.Empty;

            markup += "<th>";
            markup += text;
            markup += "</th>";

            return markup;
        }

        protected string GrantTypeHeader()
        {
            string markup = string.Empty;

            // Returns an empty string when the grant hides grant type, so the header drops the
            // column just as GrantTypeColumn drops the cell.
            if (Round.Grant.ShowGrantType)
            {
                markup += "<th>";
                markup += "Grant Type";
                markup += "</th>";
            }

            return markup;
        }

        protected string GrantPercentHeader()
        {
            string markup = string.Empty;

            // Follows the same rule as GrantTypeHeader, but uses the ShowGrantPercent flag that
            // GrantPercentColumn also checks.
            if (Round.Grant.ShowGrantPercent)
            {
                markup += "<th>";
                markup += "Grant %";
                markup += "</th>";
            }

            return markup;
        }

        protected string AdditionalHeaders()
        {
            string markup = string.Empty;

            // Must use the same filter and the same Objects order as AdditionalColumns, so that
            // each header lines up with its cell.
            foreach (IFormObject formObject in Objects)
            {
                if (FormObjectHelper.IsForRankSheet(formObject) && !FormObjectHelper.IsDefaultRankSheetField(formObject))
                {
                    markup += "<th>";
                    markup += FormObjectHelper.LabelText(formObject);
                    markup += "</th>";
                }
            }

            return markup;
        }

        protected string GrantTypeColumn(RoundSubmission roundSubmission)
        {
            string markup = string.Empty;

            // Reads the flag from the submission's round grant, while the header reads it from
            // Round.Grant loaded in OnLoad.
            if (roundSubmission.Round.Grant.ShowGrantType)
            {
                markup += "<td>" + HttpUtility.HtmlEncode(roundSubmission.Submission.GrantType) + "</td>";
            }

            return markup;
        }

        protected string GrantPercentColumn(RoundSubmission roundSubmission)
        {
            string markup = string.Empty;

            if (roundSubmission.Round.Grant.ShowGrantPercent)
            {
                markup += "<td>" + HttpUtility.HtmlEncode(roundSubmission.Submission.GrantPercent) + "</td>";
            }

            return markup;
        }

        protected string AdditionalColumns(RoundSubmission roundSubmission)
        {
            Submission submission = roundSubmission.Submission;
            string markup = string.Empty;

            foreach (IFormObject formObject in Objects)
            {
                if (FormObjectHelper.IsForRankSheet(formObject) && !FormObjectHelper.IsDefaultRankSheetField(formObject))
                {
                    // Finds the submission's value for this form object; when there is none, an
                    // empty cell is still emitted so the columns stay aligned.
                    var submissionValue = submission.Values.FirstOrDefault(x => x.Object.Id == formObject.Id);
                    markup += "<td>";

                    if (submissionValue != null)
                    {
                        // A date object with a value is written with the pattern MM/dd/yyyy; any
                        // other object, or a date object without a date, writes the encoded string
                        // value.
                        if (formObject is DateObject && submissionValue.DateTimeValue.HasValue)
                            markup += submissionValue.DateTimeValue.Value.ToString("MM/dd/yyyy");
                        else
                            markup += HttpUtility.HtmlEncode(submissionValue.StringValue);
                    }

                    markup += "</td>";
                }
            }

            return markup;
        }

        protected string RoundName()
        {
            // For example, Number 3 gives "Round 3".
            return string.Format("Round {0}", Round.Number);
        }

        protected string ApplicantFirstName(RoundSubmission roundSubmission)
        {
            return "<td>" + HttpUtility.HtmlEncode(roundSubmission.Submission.CreatedFor.FirstName) + "</td>";
        }

        protected string ApplicantLastName(RoundSubmission roundSubmission)
        {
            return "<td>" + HttpUtility.HtmlEncode(roundSubmission.Submission.CreatedFor.LastName) + "</td>";
        }

        protected string ApplicantFullName(RoundSubmission roundSubmission)
        {
            return "<td>" + HttpUtility.HtmlEncode(roundSubmission.Submission.CreatedFor.FullName) + "</td>";
        }

        protected string Degrees(RoundSubmission roundSubmission)
        {
            return "<td>" + HttpUtility.HtmlEncode(roundSubmission.Submission.CreatedFor.Degrees) + "</td>";
        }

        protected string AcademicRank(RoundSubmission roundSubmission)
        {
            return "<td>" + HttpUtility.HtmlEncode(roundSubmission.Submission.CreatedFor.AcademicRank) + "</td>";
        }

        protected string Department(RoundSubmission roundSubmission)
        {
            // An applicant without a department gets an empty cell, so the row keeps the same
            // number of columns.
            if (roundSubmission.Submission.CreatedFor.Department != null)
                return "<td>" + HttpUtility.HtmlEncode(roundSubmission.Submission.CreatedFor.Department.Name) + "</td>";
            else
                return "<td></td>";
        }

        protected string DepartmentChief(RoundSubmission roundSubmission)
        {
            // Uses the same null check as Department, so a missing department yields an empty
            // chief cell.
            if (roundSubmission.Submission.CreatedFor.Department != null)
                return "<td>" + HttpUtility.HtmlEncode(roundSubmission.Submission.CreatedFor.Department.ChiefFullName) + "</td>";
            else
                return "<td></td>";
        }

        protected string SubmissionTitle(RoundSubmission roundSubmission)
        {
            return "<td>" + HttpUtility.HtmlEncode(roundSubmission.Submission.Title) + "</td>";
        }

        /// <summary>
        /// Unlike GrantTypeColumn, this always emits the cell, whatever the grant's ShowGrantType
        /// flag is.
        /// </summary>
        protected string GrantType(RoundSubmission roundSubmission)
        {
            return "<td>" + HttpUtility.HtmlEncode(roundSubmission.Submission.GrantType) + "</td>";
        }

        protected string GrantPercent(RoundSubmission roundSubmission)
        {
            return "<td>" + HttpUtility.HtmlEncode(roundSubmission.Submission.GrantPercent) + "</td>";
        }
    }
}
