/*
 * Builds an administrator-only export of one grant's application submissions as an HTML table that
 * is sent as an Excel download. OnInit reads the query-string options. OnLoad then loads the
 * grant, its application form, the matching submissions and their comments in one transaction, and
 * writes the header row and data rows as XML fragments into two literals. Render either shows the
 * page normally in debug mode, or captures the rendered markup and writes it as an attachment
 * named Rounds.xls before ending the response. GrantName reads the form loaded in OnLoad, so it
 * only works after loading has run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml;
using Iesi.Collections.Generic;
using ZalmeTra.App.Models;
using ZalmeTra.App.Helpers;
using NHibernate;
using NHibernate.Criterion;

namespace ZalmeTra.App.Applications
{
    [AspAuthorize(UserRole.Administrator)]
    public partial class ListExport : GmPage
    {
        /// <summary>
        /// grant and form are filled by LoadSubmissions; form is read again later through
        /// GrantName.
        /// </summary>
        Grant grant = null;
        Form form = null;
        /// <summary>
        /// Stays null when the grantId parameter is missing or empty, so the grant lookup below
        /// finds nothing.
        /// </summary>
        int? grantId;
        bool showDeleted = false;
        bool includeComments = false;
        /// <summary>
        /// Any mode value other than exactly "debug" leaves this at "xls", so the download is the
        /// default output.
        /// </summary>
        string mode = "xls";

        protected Literal ltrHeaderRow;
        protected Literal ltrDataRows;

        protected override void OnInit(EventArgs e)
        {
            if (Request.QueryString["grantId"].IsNotNullOrEmpty())
                grantId = Request.QueryString["grantId"].ToNullableInt();
            if (Request.QueryString["includeComments"].IsNotNullOrEmpty())
                includeComments = Request.QueryString["includeComments"].ToBool();
            // The comparison is case-sensitive, so "Debug" still produces the file download.
            if (Request.QueryString["mode"] != null && Request.QueryString["mode"] == "debug")
                mode = "debug";
        }

        protected override void OnLoad(EventArgs e)
        {
            LoadSubmissions();
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (mode == "debug")
            {
                // Debug mode renders the page straight to the browser, so the generated table can
                // be viewed as HTML.
                base.Render(writer);
            }
            else
            {
                // The page is rendered into memory first, so the response can be cleared and its
                // headers set before any markup is sent.
                StringWriter output = new StringWriter();
                HtmlTextWriter htmlWriter = new HtmlTextWriter(output);

                base.Render(htmlWriter);

                // Clearing drops anything buffered earlier, so the file body holds only the
                // captured markup.
                Response.Clear();
                Response.Buffer = true;
                Response.AddHeader("Content-Disposition", "attachment; filename=Rounds.xls");
                Response.ContentEncoding = Encoding.UTF8;
                Response.ContentType = "application/ms-excel";
                Response.Write(output.ToString());
                Response.Flush();
                // Ending the response stops further page processing after the file has been
                // written.
                Response.End();
            }
        }

        private void LoadSubmissions()
        {
            form = null;
            List<Submission> submissions = null;
            List<Comment> comments = null;

            // All queries run in one transaction, and each result is turned into a list before the
            // transaction closes, so the XML building below uses objects that are already loaded.
            using (DbSession.BeginTransaction())
            {
                grant = DbSession.CreateCriteria<Grant>()
                    .Add(Restrictions.Eq("Id", grantId))
                    .SetFetchMode("Forms", FetchMode.Eager)
                    .UniqueResult<Grant>();

                // With no matching grant, including a null grantId, the request ends with status
                // 404, and the statements after this block are not reached.
                if (grant == null)
                {
                    Response.StatusCode = 404;
                    Response.End();
                }

                // The form is loaded with its Grant fetched eagerly, so form.Grant is ready for
                // the deadline check below and for GrantName during rendering.
                form = DbSession.CreateCriteria<Form>()
                    .Add(Restrictions.Eq("Id", grant.ApplicationForm.Id))
                    .SetFetchMode("Grant", FetchMode.Eager)
                    .UniqueResult<Form>();

                ICriteria criteria = DbSession.CreateCriteria<Submission>()
                    .Add(Restrictions.Eq("Form.Id", form.Id));

                // Once the application end date has passed, submissions still at NoStatus or Saved
                // are left out. For example, if the end date was yesterday, a Saved draft is
                // dropped; before the deadline, every status is listed.
                if (form.Grant.ApplicationEndDate < DateTime.Now)
                {
                    criteria.Add(
                        Restrictions.Not(
                            Restrictions.Eq("SubmissionStatus", SubmissionStatus.NoStatus)));
                    criteria.Add(
                        Restrictions.Not(
                            Restrictions.Eq("SubmissionStatus", SubmissionStatus.Saved)));
                }

                // With showDeleted false, only submissions whose Active is true are kept.
                if (!showDeleted)
                    criteria.Add(Restrictions.Eq("Active", true));

                // The alias on CreatedFor lets the rows be sorted by the applicant's last name,
                // then first name.
                submissions = criteria
                    .CreateAlias("CreatedFor", "cf")
                    .AddOrder(Order.Asc("cf.LastName"))
                    .AddOrder(Order.Asc("cf.FirstName"))
                    .SetFetchMode("CreatedBy", FetchMode.Eager)
                    .SetFetchMode("CreatedFor", FetchMode.Eager)
                    .List<Submission>()
                    .ToList();

                // One query fetches the comments for all listed submissions; each row filters its
                // own comments in memory.
                comments = DbSession.CreateCriteria<Comment>()
                    .Add(Restrictions.In("Submission.Id", submissions.ConvertAll(x => x.Id)))
                    .List<Comment>()
                    .ToList();
            }

            StringBuilder headerBuilder = new StringBuilder();
            StringBuilder rowBuilder = new StringBuilder();
            // Fragment conformance without a declaration lets the writers emit bare tr elements,
            // which fit inside the literals in the page markup.
            XmlWriterSettings writerSettings = new XmlWriterSettings();
            writerSettings.OmitXmlDeclaration = true;
            writerSettings.ConformanceLevel = ConformanceLevel.Fragment;

            XmlWriter headerWriter = XmlWriter.Create(headerBuilder, writerSettings);
            headerWriter.WriteStartElement("tr");
            headerWriter.WriteStartElement("th");
            headerWriter.WriteString("#");
            headerWriter.WriteEndElement();
            headerWriter.WriteStartElement("th");
            headerWriter.WriteString("Name");
            headerWriter.WriteEndElement();
            headerWriter.WriteStartElement("th");
            headerWriter.WriteString("Acad. Rank");
            headerWriter.WriteEndElement();
            headerWriter.WriteStartElement("th");
            headerWriter.WriteString("Dept.");
            headerWriter.WriteEndElement();

            // The data rows add a comments cell under the same flag, so the header and data rows
            // keep the same number of columns.
            if (includeComments)
            {
                headerWriter.WriteStartElement("th");
                headerWriter.WriteString("Comments");
                headerWriter.WriteEndElement();
            }

            headerWriter.WriteStartElement("th");
            headerWriter.WriteString("Status");
            headerWriter.WriteEndElement();
            headerWriter.WriteEndElement();
            // Flushing is needed so the builder holds all written text before ToString reads it.
            headerWriter.Flush();
            ltrHeaderRow.Text = headerBuilder.ToString();

            XmlWriter writer = XmlWriter.Create(rowBuilder, writerSettings);

            for (int i = 0; i < submissions.Count; i++)
            {
                var submission = submissions[i];

                // Each row carries the submission id, the applicant's email and the CSS classes
                // from RowCssClass as attributes.
                writer.WriteStartElement("tr");
                writer.WriteAttributeString("data-id", submission.Id.ToString());
                writer.WriteAttributeString("data-email-address", submission.CreatedFor.Email);
                writer.WriteAttributeString("class", RowCssClass(submission));

                writer.WriteStartElement("td");
                writer.WriteString(submission.Id.ToString());
                writer.WriteEndElement();

                writer.WriteStartElement("td");
                writer.WriteString(submission.CreatedFor.FullNameAndDegrees);
                writer.WriteEndElement();

                writer.WriteStartElement("td");
                // Submitted entries show the rank and department stored on the submission; other
                // entries fall back to the applicant's current profile values.
                if (submission.Submitted)
                {
                    writer.WriteString(submission.AcademicRank);
                }
                else
                {
                    writer.WriteString(submission.CreatedFor.AcademicRank);
                }
                writer.WriteEndElement();

                writer.WriteStartElement("td");
                if (submission.Submitted)
                {
                    writer.WriteString(submission.Department);
                }
                else
                {
                    // A missing department leaves the cell empty.
                    if (submission.CreatedFor.Department != null)
                    {
                        writer.WriteString(submission.CreatedFor.Department.Name);
                    }
                }
                writer.WriteEndElement();

                if (includeComments)
                {
                    writer.WriteStartElement("td");
                    // Each comment writes its timestamp, in 12-hour form with AM/PM, followed by
                    // its text, inside one cell.
                    foreach (var comment in comments
                            .Where(x => x.Submission.Id == submission.Id))
                    {
                        writer.WriteString(comment.CreatedAt.ToString("MM/dd/yyyy hh:mm tt"));
                        writer.WriteString(comment.Text);
                    }
                    writer.WriteEndElement();
                }

                // WriteStringColumn turns an empty status into a non-breaking space.
                WriteStringColumn(writer, submission.OverallStatus);

                writer.WriteEndElement();
            }

            // Flushing makes sure every row is in rowBuilder before it is copied into the literal.
            writer.Flush();

            ltrDataRows.Text = rowBuilder.ToString();
        }

        /// <summary>
        /// A null value counts as false. A true value gets a checked marker div, and anything else
        /// gets a non-breaking space.
        /// </summary>
        private void WriteBooleanColumn(XmlWriter writer, string cssClass, bool? value)
        {
            writer.WriteStartElement("td");
            writer.WriteAttributeString("class", cssClass);
            if ((value ?? false) == true)
            {
                writer.WriteRaw("<div class=\"checkbox-checked\">&nbsp;</div>");
            }
            else
            {
                writer.WriteRaw("&nbsp;");
            }
            writer.WriteEndElement();
        }

        private void WriteStringColumn(XmlWriter writer, string value)
        {
            writer.WriteStartElement("td");
            // Null or empty values write the entity raw, so it is not escaped into a literal
            // ampersand.
            if (!string.IsNullOrEmpty(value))
            {
                writer.WriteString(value);
            }
            else
            {
                writer.WriteRaw("&nbsp;");
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes only the date part, as month/day/year; a null value gives a non-breaking space.
        /// </summary>
        private void WriteDateTimeColumn(XmlWriter writer, DateTime? value)
        {
            writer.WriteStartElement("td");
            if (value != null)
            {
                writer.WriteString(value.Value.ToString("MM/dd/yyyy"));
            }
            else
            {
                writer.WriteRaw("&nbsp;");
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Builds a space-separated class list: "draft" when Editing is set and "inactive" when
        /// Active is false. For example, an inactive draft gives "draft inactive", and neither
        /// condition gives an empty string.
        /// </summary>
        string RowCssClass(Submission submission)
        {
            var cssClass = new List<string>();

            if (submission.Editing)
                cssClass.Add("draft");

            if (!submission.Active)
                cssClass.Add("inactive");

            return string.Join(" ", cssClass.ToArray());
        }

        /// <summary>
        /// Depends on form being set by LoadSubmissions; before that, form is still null.
        /// </summary>
        protected string GrantName()
        {
            return form.Grant.Name;
        }
    }
}
