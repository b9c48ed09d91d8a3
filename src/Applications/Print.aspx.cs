/*
 * Builds one downloadable PDF of one or more form submissions. OnPreInit reads the query string,
 * and OnInit works out the acting user, picks the submissions (one submission, a group, a round or
 * a grant) and the form that lays them out, and redirects if CanPrint refuses. OnLoad renders each
 * submission's form objects as user controls into phFormObjects, converts each batch of HTML to
 * PDF pages, inserts the uploaded PDF files where they occur, and appends each finished submission
 * to a master PdfCopy with bookmarks before sending it as an attachment. In "debug" mode no PDF is
 * built, and the controls are left for the page's normal HTML output.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Web.UI;
using ZalmeTra.App.Controls;
using ZalmeTra.App.Forms.Partials;
using ZalmeTra.App.Helpers;
using ZalmeTra.App.Models;
using iTextSharp.text.pdf;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Transform;
using iTextSharp.text;
using iTextSharp.text.pdf.parser;
using NReco.PdfGenerator;

using Group = ZalmeTra.App.Models.Group;
using PageSize = iTextSharp.text.PageSize;
using System.Linq;

namespace ZalmeTra.App.Applications
{
	/// <summary>
	/// The attribute lets only these four roles open the page; the per-submission checks happen
	/// later in OnInit through CanPrint.
	/// </summary>
	[AspAuthorize(UserRole.Administrator, UserRole.Reviewer, UserRole.Delegate, UserRole.Applicant)]
    public class Print : GmPage
    {
        /// <summary>
        /// Holds the controls of the current HTML batch. FlushToSubmissionPdf clears it after each
        /// conversion, so each batch holds only the objects rendered since the last flush.
        /// </summary>
        protected System.Web.UI.WebControls.PlaceHolder phFormObjects;
        /// <summary>
        /// Ids of the round submissions whose review groups include the acting user. It is filled
        /// only for reviewers and is read by CanPrint and ActsAsRole.
        /// </summary>
        private List<int> reviewingSubmissionIds = new List<int>();
        /// <summary>
        /// These ids come from the query string and stay null when the parameter is absent. OnInit
        /// uses only one of them, in the order submissionId, groupId, roundId, grantId.
        /// </summary>
        private int? submissionId;
        private int? groupId;
        private int? roundId;
        private int? grantId;
        private int? actsAsUserId;
        /// <summary>
        /// Honoured only when the logged-in user is an administrator. It then takes every
        /// submission of the group or round instead of only those reachable through the acting
        /// user's group membership.
        /// </summary>
        private bool direct;
        private Group group = null;
        /// <summary>
        /// Set only in the roundId branch; a non-null round switches the download name to the
        /// grant-and-round form.
        /// </summary>
        private Round round = null;
        private Grant grant = null;
        /// <summary>
        /// The form whose ordered objects define the layout for every submission printed in this
        /// request.
        /// </summary>
        private Form form = null;
        private User actsAsUser;
        private List<Submission> submissions;
        /// <summary>
        /// Becomes "debug" only when the mode parameter is exactly "debug"; any other value keeps
        /// PDF output.
        /// </summary>
        private string mode = "pdf";

        //pdf specific
        Document completePdf = null;
        /// <summary>
        /// The master PDF is built in memory and only written to the response after completePdf is
        /// closed.
        /// </summary>
        MemoryStream completePdfStream = null;
        /// <summary>
        /// Shared by OnLoad and AppendToCompletePdf; besides adding pages, its current vertical
        /// position is used as the target of each bookmark.
        /// </summary>
        PdfCopy pdfWriter = null;
        /// <summary>
        /// Counts pages actually appended to the master document; OnLoad adds a blank page when it
        /// is still 0, so the document isn't closed with no pages.
        /// </summary>
        int pdfPageCount = 0;
        int submissionFirstPage = 1;

        /// <summary>
        /// The parameters are parsed here so they are ready when OnInit makes its access decisions.
        /// </summary>
        protected override void OnPreInit (EventArgs e)
		{
		    base.OnPreInit(e);

			if (Request.QueryString["submissionId"].IsNotNullOrEmpty())
				submissionId = Request.QueryString["submissionId"].ToNullableInt();

            if (Request.QueryString["groupId"].IsNotNullOrEmpty())
				groupId = Request.QueryString["groupId"].ToNullableInt();
			
			if (Request.QueryString["roundId"].IsNotNullOrEmpty())
				roundId = Request.QueryString["roundId"].ToNullableInt();
			
			if (Request.QueryString["grantId"].IsNotNullOrEmpty())
				grantId = Request.QueryString["grantId"].ToNullableInt();
			
			if (Request.QueryString["actsAsUserId"].IsNotNullOrEmpty())
				actsAsUserId = Request.QueryString["actsAsUserId"].ToNullableInt();

            if (Request.QueryString["direct"].IsNotNullOrEmpty())
                direct = Request.QueryString["direct"].ToBool();

            if (Request.QueryString["mode"] != null && Request.QueryString["mode"] == "debug") mode = "debug";
		}

        protected override void OnInit (EventArgs e)
        {
            // If Acts as user is defined and is different from logged in user for report auth check
            // (only an administrator acts as another user)
            if (CurrentUser.Administrator && actsAsUserId.HasValue)
                actsAsUser = DbSession.Get<User>(actsAsUserId.Value);
            else
                actsAsUser = CurrentUser;

            // An unknown user is denied
            if (actsAsUser == null) Response.Redirect("~/AccessDenied.aspx");

            // Only administrators may act as an administrator
            if (actsAsUser != null && actsAsUser.Administrator && !CurrentUser.Administrator)
                Response.Redirect("~/AccessDenied.aspx");

            // Reviewer assignments must be loaded before any branch below, because CanPrint checks
            // the chosen submissions against this list. A submission reached through several
            // groups may appear more than once, which doesn't matter because the list is only
            // searched with Any.
            if (actsAsUser.Reviewer)
            {
                reviewingSubmissionIds = DbSession.CreateCriteria<RoundSubmission>()
                    .CreateAlias("Groups", "g")
                    .CreateAlias("g.Members", "m")
                    .SetProjection(
                        Projections.ProjectionList()
                            .Add(Projections.Property("Submission.Id"))
                    )
                    .Add(Restrictions.Eq("m.Id", actsAsUser.Id))
                    .List<int>().ToList();
            }

			// A single submission has priority; the group, round and grant ids are read only when
			// submissionId is absent.
			if (submissionId.HasValue)
			{
				// Show a single submission
                submissions = DbSession.CreateCriteria<Submission>()
					.Add(Restrictions.Eq("Id", submissionId))
					.SetFetchMode("Form", FetchMode.Join)
					.SetResultTransformer(Transformers.DistinctRootEntity)
					.List<Submission>().ToList();

				// Response.Redirect with one argument ends the request, so the code below never
				// runs with an empty list.
				if (submissions.Count == 0) Response.Redirect("~/AccessDenied.aspx");

				// The form is taken from the submission itself, with its objects fetched in the
				// same query.
				form = DbSession.CreateCriteria<Form>()
				    .Add(Restrictions.Eq("Id", submissions.First().Form.Id))
                    .SetFetchMode("Objects", FetchMode.Join)
					.UniqueResult<Form>();

			    if (!CanPrint(submissions)) Response.Redirect("~/AccessDenied.aspx");
            }
			else
			{
				if (groupId.HasValue)
				{
                    // Filled by one of the two branches below, then used to load the full
                    // submissions.
                    var submissionIds = new List<int>();

					// Show all submissions in this group
					group = DbSession.CreateCriteria<Group>()
						.Add(Restrictions.Eq("Id", groupId))
						.SetFetchMode("Submissions", FetchMode.Join)
						.SetResultTransformer(Transformers.DistinctRootEntity)
						.UniqueResult<Group>();

                    // Without direct, even an administrator gets only the group's submissions
                    // where they are a member, so a non-member administrator gets an empty list.
                    if (direct && CurrentUser.Administrator)
                    {
                        submissionIds = group.Submissions.Select(x => x.Submission.Id).ToList();
                    }
                    else
                    {
                        // Keeps only round submissions that belong to this group and whose group
                        // members include the acting user.
                        var roundSubmissions = DbSession.CreateCriteria<RoundSubmission>()
                            .CreateAlias("Groups", "g")
                            .CreateAlias("g.Members", "m")
                            .SetFetchMode("Submission", FetchMode.Join)
                            .Add(Restrictions.Eq("g.Id", group.Id))
                            .Add(Restrictions.Eq("m.Id", actsAsUser.Id))
                            .List<RoundSubmission>().ToList();

                        submissionIds = roundSubmissions.ConvertAll(x => x.Submission.Id);
                    }

					// The joins can repeat rows, so DistinctRootEntity collapses them to one
					// Submission each. The list is sorted by the applicant's last name, then first
					// name, which sets the order of the printed submissions.
					submissions = DbSession.CreateCriteria<Submission>()
                        .CreateAlias("CreatedFor", "cf")
                        .Add(Restrictions.In("Id", submissionIds))
						.AddOrder(Order.Asc("cf.LastName"))
						.AddOrder(Order.Asc("cf.FirstName"))
						.SetFetchMode("CreatedFor", FetchMode.Join)
						.SetFetchMode("Form", FetchMode.Join)
						.SetResultTransformer(Transformers.DistinctRootEntity)
						.List<Submission>().ToList();

					// The layout comes from the grant's application form reached through the
					// group's round, not from each submission's own form.
					form = DbSession.CreateCriteria<Form>()
						.Add(Restrictions.Eq("Id", group.Round.Grant.ApplicationForm.Id))
						.SetFetchMode("Objects", FetchMode.Join)
						.UniqueResult<Form>();

					// This check runs after the membership filter, so for non-administrators it
					// mostly enforces the role-specific rules in CanPrint.
					if (!CanPrint(submissions)) Response.Redirect("~/AccessDenied.aspx");
                }
                else if (roundId.HasValue)
                {
                    // Same steps as the group branch, but scoped to a whole round.
                    var submissionIds = new List<int>();

                    // Show all submissions in this round
                    round = DbSession.CreateCriteria<Round>()
                        .Add(Restrictions.Eq("Id", roundId))
                        .SetFetchMode("Grant", FetchMode.Join)
						.SetFetchMode("Submissions", FetchMode.Join)
                        .SetResultTransformer(Transformers.DistinctRootEntity)
                        .UniqueResult<Round>();

                    if (direct && CurrentUser.Administrator)
                    {
                        // With direct and an administrator, every submission linked to the round
                        // is included.
                        submissionIds = round.Submissions.Select(x => x.Submission.Id).ToList();
                    }
                    else
                    {
                        // The membership filter restricts to this round through Round.Id, so
                        // submissions from any of the user's groups in the round are kept.
                        var roundSubmissions = DbSession.CreateCriteria<RoundSubmission>()
                            .CreateAlias("Groups", "r")
                            .CreateAlias("r.Members", "m")
                            .SetFetchMode("Submission", FetchMode.Join)
                            .Add(Restrictions.Eq("Round.Id", roundId))
                            .Add(Restrictions.Eq("m.Id", actsAsUser.Id))
                            .List<RoundSubmission>().ToList();

                        submissionIds = roundSubmissions.ConvertAll(x => x.Submission.Id);
                    }

                    submissions = DbSession.CreateCriteria<Submission>()
                        .CreateAlias("CreatedFor", "cf")
                        .Add(Restrictions.In("Id", submissionIds))
                        .AddOrder(Order.Asc("cf.LastName"))
                        .AddOrder(Order.Asc("cf.FirstName"))
                        .SetFetchMode("CreatedFor", FetchMode.Join)
                        .SetFetchMode("Form", FetchMode.Join)
                        .SetResultTransformer(Transformers.DistinctRootEntity)
                        .List<Submission>().ToList();

                    // The layout is the application form of the round's grant.
                    form = DbSession.CreateCriteria<Form>()
                        .Add(Restrictions.Eq("Id", round.Grant.ApplicationForm.Id))
                        .SetFetchMode("Objects", FetchMode.Join)
                        .UniqueResult<Form>();

                    // Same CanPrint gate as the other branches.
                    if (!CanPrint(submissions)) Response.Redirect("~/AccessDenied.aspx");
				}
                else if (grantId.HasValue)
                {
                    // Show all submitted submissions of this grant's application form
                    grant = DbSession.CreateCriteria<Grant>()
                        .Add(Restrictions.Eq("Id", grantId))
                        .SetFetchMode("Forms", FetchMode.Join)
                        .UniqueResult<Grant>();

                    // The grant's application form is loaded first because the submission query
                    // below filters on its id.
                    form = DbSession.CreateCriteria<Form>()
                        .Add(Restrictions.Eq("Id", grant.ApplicationForm.Id))
                        .SetFetchMode("Objects", FetchMode.Join)
                        .UniqueResult<Form>();

                    // Only Submitted or Resubmitted submissions are printed in the grant view; all
                    // other statuses are left out.
                    var disjunction = new Disjunction();
                    disjunction.Add(Restrictions.Eq("SubmissionStatus", SubmissionStatus.Submitted));
                    disjunction.Add(Restrictions.Eq("SubmissionStatus", SubmissionStatus.Resubmitted));

					// Unlike the group and round branches there is no membership filter here, so a
					// non-administrator passes CanPrint only if every active submitted submission
					// of the form passes their role's rule.
					submissions = DbSession.CreateCriteria<Submission>()
                        .CreateAlias("CreatedFor", "cf")
                        .Add(Restrictions.Eq("Form.Id", form.Id))
                        .Add(disjunction)
                        .Add(Restrictions.Eq("Active", true))
                        .AddOrder(Order.Asc("cf.LastName"))
                        .AddOrder(Order.Asc("cf.FirstName"))
						.SetFetchMode("CreatedFor", FetchMode.Join)
						.SetFetchMode("Form", FetchMode.Join)
                        .SetResultTransformer(Transformers.DistinctRootEntity)
                        .List<Submission>().ToList();

                    // Any single submission failing the role rule denies the whole grant printout.
                    if (!CanPrint(submissions)) Response.Redirect("~/AccessDenied.aspx");
				}
            }
        }

        /// <summary>
        /// Runs only after OnInit has set form and submissions. Each submission is built into its
        /// own PDF first, so AppendToCompletePdf can read its final pages and place bookmarks.
        /// </summary>
        protected override void OnLoad (EventArgs e)
        {
            // Init main pdf doc
            completePdf = new Document(PageSize.A4, 36, 36, 36, 36);
            completePdfStream = new MemoryStream();
            // The PdfCopy must be attached before Open so it receives every page added to
            // completePdf.
            pdfWriter = new PdfCopy(completePdf, completePdfStream);

            // Open main pdf doc
            completePdf.Open();
            var pdfOutline = pdfWriter.RootOutline;
            // The viewer's bookmark panel is opened only when there is more than one submission to
            // navigate.
            if (submissions.Count > 1) pdfWriter.ViewerPreferences = PdfWriter.PageModeUseOutlines;

            // Setup converter for form html
            var converter = new HtmlToPdfConverter();
            // The converter runs an external tool whose location comes from the PdfToolPath app
            // setting.
            converter.PdfToolPath = System.Configuration.ConfigurationManager.AppSettings["PdfToolPath"];
            converter.Margins.Top = 13;
            converter.Margins.Right = 13;
            converter.Margins.Bottom = 13;
            converter.Margins.Left = 13;
            // The HTML batches are converted at Letter size with 13-unit margins on every side.
            converter.Size = NReco.PdfGenerator.PageSize.Letter;

            // For each submission
            foreach (var submission in submissions)
            {
                // Init submission pdf doc
                var submissionPdf = new Document(PageSize.A4, 36, 36, 36, 36);
                var submissionPdfStream = new MemoryStream();
                // Each submission gets its own writer and buffer, which AppendToCompletePdf reads
                // back after the submission document is closed.
                var submissionWriter = new PdfCopy(submissionPdf, submissionPdfStream);

                // Open submission pdf doc
                submissionPdf.Open();

                // Add form header
                var header = LoadControl("~/Controls/ApplicationHeader.ascx") as ApplicationHeader;
                header.User = submission.CreatedFor;
                phFormObjects.Controls.Add(header);

                // True while the last pages of the submission PDF came from an upload. Line breaks
                // and separators that follow are then skipped, so they don't produce a page with
                // nothing else on it.
                var isCurrentLastPageAnUpload = false;

                // For each form object
                foreach (var formObject in form.Objects.OrderBy(x => x.Position))
                {
                    // Create view object
                    var formObjectType = FormObjectHelper.GetFormObjectTypeFromString(formObject.ObjectType);
                    // The view control is found by naming convention: an ObjectType of
                    // "TextObject" loads "~/Forms/Partials/TextView.ascx".
                    var formObjectView = LoadControl(string.Format("~/Forms/Partials/{0}View.ascx", formObject.ObjectType.Replace("Object", ""))) as IFormObjectView;
                    formObjectView.Mode = FormObjectMode.View;
                    formObjectView.OutputType = FormObjectOutputType.Pdf;
                    formObjectView.SetFormObject(formObject);

                    // Single-field objects get the first value whose Object matches, or null;
                    // multiple-field objects get every matching value.
                    if (formObject is ISingleFieldFormObject)
                    {
                        // Set control's submitted value
                        ((SingleFieldFormObjectViewBase)formObjectView).SubmittedValue = submission.Values.FirstOrDefault(x => x.Object.Id == formObject.Id);
                    }
                    else if (formObject is IMultipleFieldFormObject)
                    {
                        // Set control's submitted value
                        ((MultipleFieldFormObjectViewBase)formObjectView).SubmittedValues = submission.Values.Where(x => x.Object.Id == formObject.Id).ToList();
                    }

                    // Determine if the form object needs to be rendered
                    var render = !AdminOnlyFormObject(formObject) && !IsFileUpload(formObject) && !HideOnPdf(formObject) && !RedundantAfterUpload(formObject, isCurrentLastPageAnUpload);
                    if (render)
                    {
                        // Any rendered object means the latest content is HTML again, so later
                        // separators are kept.
                        isCurrentLastPageAnUpload = false;

                        // Add form object to collection
                        phFormObjects.Controls.Add((Control)formObjectView);
                    }

                    // Determine if the form object is a file upload
                    if (IsFileUpload(formObject))
                    {
                        // Determine if file should be included
                        var include = IncludeFileInPdf(formObject, submission);
                        // In debug mode uploads are skipped, because no PDF is being built.
                        if (include && mode != "debug")
                        {
                            // Get the file submission
                            var value = submission.Values.FirstOrDefault(x => x.Object.Id == formObject.Id);
                            // Any exception while opening or copying the upload is caught, and the
                            // submission continues without that file's pages.
                            try
                            {
                                // Open upload PDF
                                var uploadPdf = new PdfReader(FileHelper.GetAttachmentPath(submission.Id, value.Field.Id, value.StringValue));

                                // if there is form html flush it
                                if (phFormObjects.Controls.Count > 0)
                                {
                                    FlushToSubmissionPdf(converter, submissionWriter);
                                }

                                var n = uploadPdf.NumberOfPages;
                                // A file with no pages leaves the flag as it was.
                                if (n > 0) isCurrentLastPageAnUpload = true;

                                // Copy upload pages into submission pdf
                                for (int j = 1; j <= n; j++)
                                {
                                    // Pages are imported one by one using iTextSharp's 1-based
                                    // page numbers.
                                    var page = submissionWriter.GetImportedPage(uploadPdf, j);
                                    submissionWriter.AddPage(page);
                                }
                            }
                            catch (Exception) { }
                        }
                    }
                }

                // Flush submission html asp controls to pdf
                if (phFormObjects.Controls.Count > 0 && mode != "debug")
                {
                    // Converts any HTML left after the last upload, including a form with no
                    // uploads at all.
                    FlushToSubmissionPdf(converter, submissionWriter);
                }

                // The debug page is the HTML itself: no submission pdf to close
                if (mode == "debug") continue;

                // Close submission pdf
                submissionPdf.Close();

                // Done after Close so the submission stream holds a finished PDF that can be read
                // back.
                AppendToCompletePdf(submission, submissionPdfStream);
            }

            if (mode != "debug")
            {
                //Close main pdf doc
                if (pdfPageCount == 0)
                {
                    // A blank Letter page (rotation 0) is added when no submission contributed a
                    // page, for example when the list was empty.
                    pdfWriter.AddPage(PageSize.Letter, 0);
                }
                completePdf.Close();

                #region Filename

                // A round download is named "Grant-Name-Round-3". Otherwise, several submissions
                // give the grant name, none gives the form's grant name, and one adds the
                // applicant: "Jo Ng, M.D." becomes "Jo-Ng-MD" after the three replacements. Group
                // downloads have no round set and follow the non-round rules.
                string filename = string.Empty;
                if (round == null)
                {
                    if (submissions.Count > 1)
                    {
                        // Grant
                        filename = submissions.FirstOrDefault().Form.Grant.Name.Replace(" ", "-");
                    }
                    else if (submissions.Count == 0)
                    {
                        // Grant
                        filename = form.Grant.Name.Replace(" ", "-");
                    }
                    else
                    {
                        var grantName = submissions.FirstOrDefault().Form.Grant.Name.Replace(" ", "-");
                        var userName = submissions.FirstOrDefault().CreatedFor.FullNameAndDegrees.Replace(", ", "-").Replace(" ", "-").Replace(".", string.Empty);
                        filename = string.Format("{0}-{1}", grantName, userName);
                    }
                }
                else
                {
                    // Round
                    var grantName = round.Grant.Name.Replace(" ", "-");
                    filename = string.Format("{0}-Round-{1}", grantName, round.Number);
                }

                #endregion Filename

                // Closing completePdf also closes the stream, and MemoryStream.ToArray still
                // returns its contents after close.
                byte[] bytes = completePdfStream.ToArray();
                Response.Clear();
                Response.Buffer = true;
                // Content-Disposition "attachment" makes the browser download the file under the
                // built name rather than show it inline.
                Response.AddHeader("Content-Disposition", "attachment; filename=\"" + filename + ".pdf\"");
                Response.AddHeader("Content-Length", bytes.Length.ToString());
                Response.ContentType = "application/pdf";
                Response.BinaryWrite(bytes);
                Response.Flush();
                // Response.End stops the request here, so in PDF mode the page's HTML is never
                // rendered and base.OnLoad below is reached only in debug mode.
                Response.End();
            }

		    base.OnLoad(e);
		}

        /// <summary>
        /// Adds a top-level bookmark named after the applicant, then copies the submission's pages
        /// into the master document. A page whose whole text is a PdfAnchorObject marker "{{id}}"
        /// is dropped and only becomes a child bookmark pointing at the next page.
        /// </summary>
        private void AppendToCompletePdf(Submission submission, MemoryStream submissionPdfStream)
        {
            // The destination is the writer's current position, which is the top of this
            // submission's first page because no page of it has been added yet.
            var pdfOutlineSubmission = new PdfOutline(pdfWriter.RootOutline, new PdfDestination(PdfDestination.XYZ, -1, pdfWriter.GetVerticalPosition(true), 0), submission.CreatedFor.FullNameAndDegrees, true);

            // Open PDF stream to page through and insert bookmarks in
            PdfReader submissionReader = new PdfReader(submissionPdfStream.ToArray());
            // Named destinations are made explicit so they survive the copy into another document.
            submissionReader.ConsolidateNamedDestinations();
            int submissionPages = submissionReader.NumberOfPages;

            // Loop through each page of the print page.
            PdfAnchorObject lastChunkAnchor = null;
            for (int i = 1; i <= submissionPages; i++)
            {
                // Create string extraction strategy
                var strategy = new SimpleTextExtractionStrategy();
                // Spaces are removed so a marker such as "{{42}}" can be compared to the whole
                // page text; a page with only that marker yields exactly "{{42}}".
                var str = PdfTextExtractor.GetTextFromPage(submissionReader, i, strategy).Replace(" ", "");

                bool isPageFormObjAnchor = false;

                // Check if this page has a PDF anchor on it.
                foreach (PdfAnchorObject formObjAnchor in form.Objects.Where(o => o is PdfAnchorObject).OrderBy(o => o.Position).ToList())
                {
                    string anchorString = "{{" + formObjAnchor.Id + "}}";

                    // If it does have an anchor in it, and its at the top of the page, don't bother adding a page.
                    if (str.Contains(anchorString))
                    {
                        // An anchor-only page is not copied, so the bookmark made now points at
                        // the next appended page; on the last page nothing follows, so no bookmark
                        // is made.
                        if (str.Equals(anchorString))
                        {
                            isPageFormObjAnchor = true;
                            if (i < submissionPages) // Don't make for last page of the document.
                            {
                                var anchorOutline = new PdfOutline(pdfOutlineSubmission, new PdfDestination(PdfDestination.XYZ, -1, pdfWriter.GetVerticalPosition(true), 0), formObjAnchor.Properties.LabelText, true);
                            }
                        }
                        else if (str.EndsWith(anchorString))
                        {
                            // A marker at the end of the text belongs to the next page, so the
                            // bookmark waits until this page has been added.
                            lastChunkAnchor = formObjAnchor;
                        }
                        else
                        {
                            // It's somewhere in the middle, figure out where it should go, and put it on a new page.
                            var anchorStartIndex = str.IndexOf(anchorString) + anchorString.Length;
                            var leftOverString = str.Substring(anchorStartIndex);
                            var anchorsRemovedFromLeftOverStr = Regex.Replace(leftOverString, @"{{\d+}}", "");

                            if (anchorsRemovedFromLeftOverStr.Length > 0 || i < submissionPages) // Don't make for last page of the document, unless there's no text on it.
                            {
                                var anchorOutline = new PdfOutline(pdfOutlineSubmission, new PdfDestination(PdfDestination.XYZ, -1, pdfWriter.GetVerticalPosition(true), 0), formObjAnchor.Properties.LabelText, true);
                            }
                        }
                    }
                }

                // Only pages actually copied are counted, which decides the blank-page fallback in
                // OnLoad.
                if (!isPageFormObjAnchor)
                {
                    // Write the page to the output stream.
                    var page = pdfWriter.GetImportedPage(submissionReader, i);
                    pdfWriter.AddPage(page);

                    pdfPageCount++;
                }

                // The deferred bookmark is created after the page is added, so it targets the
                // following page; it is skipped on the last page and then reset.
                if (lastChunkAnchor != null)
                {
                    // Let's put a bookmark in the PDF here.
                    if (i < submissionPages) // Don't make for last page of the document.
                    {
                        var anchor = new PdfOutline(pdfOutlineSubmission, new PdfDestination(PdfDestination.XYZ, -1, pdfWriter.GetVerticalPosition(true), 0), lastChunkAnchor.Properties.LabelText, true);
                    }
                    lastChunkAnchor = null;
                }
            }
        }

        /// <summary>
        /// Renders the whole page, which includes the current placeholder contents, to an HTML
        /// string. It then clears the placeholder so the next batch starts empty, converts the HTML
        /// to PDF and copies every resulting page into the submission writer.
        /// </summary>
        private void FlushToSubmissionPdf(HtmlToPdfConverter converter, PdfCopy submissionWriter)
        {
            var sw = new StringWriter();
            var htw = new HtmlTextWriter(sw);
            Page.RenderControl(htw);
            phFormObjects.Controls.Clear();

            // Convert to Pdf and add to submission collection
            MemoryStream ms = new MemoryStream();
            byte[] htmlBytes = converter.GeneratePdf(sw.ToString());
            PdfReader htmlPdf = new PdfReader(htmlBytes);
            htmlPdf.ConsolidateNamedDestinations();
            int n = htmlPdf.NumberOfPages;
            for (int i = 1; i <= n; i++)
            {
                PdfImportedPage page = submissionWriter.GetImportedPage(htmlPdf, i);
                submissionWriter.AddPage(page);
            }
        }

        /// <summary>
        /// Only predefined text objects can be hidden on PDF; every other type returns false.
        /// </summary>
        private bool HideOnPdf(IFormObject formObject)
        {
            var isPredefinedText = (formObject is PredefinedTextObject);
            if (isPredefinedText)
                return (formObject as PredefinedTextObject).Properties.HideOnPdf;
            else
                return false;
        }

        private bool IsFileUpload(IFormObject formObject)
        {
            return (formObject is FileUploadObject);
        }

        /// <summary>
        /// The admin-only check uses the logged-in user, while the confidential check uses the role
        /// of the acting user for this submission.
        /// </summary>
        private bool IncludeFileInPdf(IFormObject formObject, Submission submission)
        {
            if (AdminOnlyFormObject(formObject) && !CurrentUser.Administrator) return false;

            var value = submission.Values.FirstOrDefault(x => x.Object.Id == formObject.Id);
            var role = ActsAsRole(submission);

            if (value == null || value.StringValue.IsNullOrEmpty()) return false;
            // Confidential uploads appear only for administrators, reviewers and delegates; the
            // owner's own role, Applicant, excludes them.
            if (value.Confidential && role != FormObjectUserRole.Administrator && role != FormObjectUserRole.Reviewer && role != FormObjectUserRole.Delegate) return false;

            return true;
        }

        /// <summary>
        /// Only line breaks and separators are ever redundant, and only while the last added pages
        /// came from an upload.
        /// </summary>
        private bool RedundantAfterUpload(IFormObject formObject, bool uploadIsCurrentLastPage)
        {
            var isLineBreakOrSeparator = (formObject is LineBreakObject || formObject is SeparatorObject);
            if (isLineBreakOrSeparator)
                return uploadIsCurrentLastPage;
            return false;
        }

        /// <summary>
        /// The role flags are checked in order, and the first role whose rule holds for every
        /// submission allows printing. All on an empty list is true, so an empty selection passes
        /// for any role.
        /// </summary>
        private bool CanPrint(List<Submission> submissions)
        {
            if (actsAsUser.Administrator) return true;
            if (actsAsUser.Reviewer && submissions.All(s => reviewingSubmissionIds.Any(rs => rs == s.Id))) return true;
            if (actsAsUser.Delegate && submissions.All(s => s.UserIsOwnerOrOwnerDelegate(actsAsUser))) return true;
            if (actsAsUser.Applicant && submissions.All(s => s.UserIsOwnerOrOwnerDelegate(actsAsUser))) return true;

            return false;
        }

        /// <summary>
        /// Returns the first matching role in order administrator, owner, owner's delegate,
        /// reviewer. The reviewer test checks the whole submissions field of the page, not just
        /// this submission, so one unassigned submission removes the Reviewer role for all of them.
        /// </summary>
        private FormObjectUserRole ActsAsRole(Submission submission)
        {
            if (actsAsUser.Administrator) return FormObjectUserRole.Administrator;
            if (submission.UserIsOwner(actsAsUser)) return FormObjectUserRole.Applicant;
            if (submission.UserIsOwnerDelegate(actsAsUser)) return FormObjectUserRole.Delegate;
            if (actsAsUser.Reviewer && submissions.All(s => reviewingSubmissionIds.Any(rs => rs == s.Id))) return FormObjectUserRole.Reviewer;

            return FormObjectUserRole.None;
        }
    }
}
