/*
 * Integration tests for the print page, checked through a shared running site and database. Seed
 * writes each test's own grant, form objects, users, submissions, round, groups and uploaded
 * files, under a lowercased tag. Each test signs in as a role, requests the print page and parses
 * the returned PDF with the Pdf helper into page texts and an indented "Title@page" outline. The
 * assertions check page order, bookmark pages, applicant order, who is refused, and which answers
 * and files are left out. The debug-mode test reads HTML instead.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.util;
using iTextSharp.text.pdf;
using iTextSharp.text.pdf.parser;
using Xunit;
using ZalmeTra.App.Models;

namespace ZalmeTra.App.Tests
{
    /// <summary>
    /// Applications/Print: one application, or those of a grant, a round or a group, as one PDF with
    /// the applicant's header, the answers, the uploaded PDFs merged in and bookmarks; mode=debug as
    /// HTML; who may print what and what a PDF leaves out.
    /// </summary>
    [Collection("Site")]
    public class PrintTests
    {
        /// <summary>
        /// Every user made by User gets this password, and SignIn uses it unless another is given,
        /// so seeded logins need only their tagged name.
        /// </summary>
        private const string Password = "Print#2026";

        [Fact]
        public void OwnerDownloadsOneApplicationWithItsUploadedPdfMergedAndBookmarked()
        {
            var s = Seed("PrtOne");
            // The owner signs in with the tagged login, so each test's users never clash with
            // another test's.
            var pdf = new Pdf(SignIn(s.Tag + "ann").Get("/Applications/Print.aspx?submissionId=" + s.SubAnn).Bytes);

            // The header and every answer, the two pages of the letter, then the budget section. The
            // CV is no PDF: it is left out and the rest still comes.
            Assert.Equal(4, pdf.Pages.Count);
            // All these strings come from the header and the form's answers, so they must share
            // the first page. The letter's two pages follow that page.
            foreach (var text in new[] { "Printer, Ann MD", "ann@localhost", "Professor", "Department of Medicine", "Santos, Maria", "Gus Admin",
                "Project title", "Heart repair", "Repairing hearts", "09/01/2026", "Pilot track", "Clinical", "Pump", "$900" })
                Assert.Contains(text, pdf.Pages[0]);
            // Each letter page holds exactly the paragraph MakePdf wrote, so whole-page equality
            // holds.
            Assert.Equal("Letter page one", pdf.Pages[1]);
            Assert.Equal("Letter page two", pdf.Pages[2]);
            Assert.Contains("Budget section", pdf.Pages[3]);
            Assert.Contains("$5,000", pdf.Pages[3]);
            // Traced: the header is page 1, the Letters anchor points to the letter's first page
            // (2), and the letter fills pages 2 and 3, so Budget lands on 4. The owner gets no
            // reference page.
            Assert.Equal(new[] { "Printer, Ann MD@1", "  Letters@2", "  Budget@4" }, pdf.Outline);
        }

        [Fact]
        public void AdministratorDownloadsAGrantRoundAndGroupAndReviewerThoseAssigned()
        {
            var s = Seed("PrtAll");
            var admin = SignIn("admin", "Admin#2026");

            // Submitted and resubmitted applications, by last name; neither the saved nor the inactive one.
            var grant = new Pdf(admin.Get("/Applications/Print.aspx?grantId=" + s.Grant).Bytes);
            // Abel sorts before Printer by last name. The saved and inactive submissions carry
            // titles too, but produce no outline entry.
            Assert.Equal(new[] { "Abel, Bob PhD", "Printer, Ann MD" }, grant.Applicants);
            // The second application has no letter, so both its anchors point to page 2. The first
            // application starts at 3: letter on 4 and 5, the confidential reference on 6 (the
            // administrator sees it), Budget on 7.
            Assert.Equal(new[] { "Abel, Bob PhD@1", "  Letters@2", "  Budget@2", "Printer, Ann MD@3", "  Letters@4", "  Budget@7" }, grant.Outline);
            Assert.Contains("Lung study", grant.Pages[0]);
            // Index 3 is page 4, the first letter page of the second application in the grant PDF.
            Assert.Equal("Letter page one", grant.Pages[3]);

            // Group 2 holds only the resubmitted application, so the group request yields one
            // applicant while the round yields both.
            Assert.Equal(new[] { "Abel, Bob PhD", "Printer, Ann MD" }, new Pdf(admin.Get("/Applications/Print.aspx?direct=true&roundId=" + s.Round).Bytes).Applicants);
            Assert.Equal(new[] { "Abel, Bob PhD" }, new Pdf(admin.Get("/Applications/Print.aspx?direct=true&groupId=" + s.Group2).Bytes).Applicants);

            // Rita reviews group 1 of the round, which holds Ann's application.
            var rita = SignIn(s.Tag + "rita");
            var round = new Pdf(rita.Get("/Applications/Print.aspx?roundId=" + s.Round).Bytes);
            // Budget on page 5 and not 4 means a reviewer's PDF also carries the confidential
            // reference page between the letter and the budget.
            Assert.Equal(new[] { "Printer, Ann MD@1", "  Letters@2", "  Budget@5" }, round.Outline);
            // A reviewer printing their own group gets only the application placed in that group.
            Assert.Equal(new[] { "Printer, Ann MD" }, new Pdf(rita.Get("/Applications/Print.aspx?groupId=" + s.Group1).Bytes).Applicants);
        }

        [Fact]
        public void DebugModeShowsTheApplicationAsHtml()
        {
            var s = Seed("PrtDbg");
            var page = SignIn("admin", "Admin#2026").Get("/Applications/Print.aspx?mode=debug&submissionId=" + s.SubAnn);
            // Debug mode returns a page rather than PDF bytes, so Html is read instead of building
            // a Pdf.
            Assert.StartsWith("<!DOCTYPE html>", page.Html.TrimStart());
            Assert.Contains(">Printer, Ann MD</span>", page.Html);
            Assert.Contains("Heart repair", page.Html);
            // The Letters anchor appears as its object id wrapped in double braces, where the PDF
            // would put a bookmark.
            Assert.Contains("{{" + s.Letters + "}}", page.Html);
            // The administrator-only answer stays out of the debug HTML even for an administrator.
            Assert.DoesNotContain("Nine", page.Html);
        }

        [Fact]
        public void OwnersDelegatesAssignedReviewersAndAdministratorsMayPrint()
        {
            var s = Seed("PrtWho");
            // The lambda returns the response's Url. An allowed request keeps the print URL, and a
            // refused one shows the access-denied or login page.
            Func<Browser, int, string, string> print = (browser, submission, extra) =>
                browser.Get("/Applications/Print.aspx?mode=debug&submissionId=" + submission + extra).Url;
            string ann = "/Applications/Print.aspx?mode=debug&submissionId=" + s.SubAnn, bob = "/Applications/Print.aspx?mode=debug&submissionId=" + s.SubBob;

            // Owner, delegate and the reviewer of group 1 may each print the first application.
            // None of them may print the application in group 2.
            foreach (var login in new[] { "ann", "dan", "rita" })
            {
                var browser = SignIn(s.Tag + login);
                Assert.Equal(ann, print(browser, s.SubAnn, ""));
                Assert.Equal("/AccessDenied.aspx", print(browser, s.SubBob, ""));
            }
            // Only an administrator acts as another user: Rita, as an administrator or as the applicant
            // Bob, still prints only what she reviews. An administrator prints anything.
            var rita = SignIn(s.Tag + "rita");
            // A non-administrator passing actsAsUserId is still refused, whatever user id is
            // given.
            Assert.Equal("/AccessDenied.aspx", print(rita, s.SubBob, "&actsAsUserId=1"));
            // This tries the second applicant's own user id, read from CreatedForUserId, and is
            // still refused.
            Assert.Equal("/AccessDenied.aspx", print(rita, s.SubBob, "&actsAsUserId=" + Db.Scalar("select CreatedForUserId from Gm_Submissions where SubmissionId = @p0", s.SubBob)));
            Assert.Equal(bob, print(SignIn("admin", "Admin#2026"), s.SubBob, ""));
            // An anonymous browser is sent to the login page, so only the prefix is compared.
            Assert.StartsWith("/Login.aspx", print(new Browser(), s.SubAnn, ""));
        }

        [Fact]
        public void PdfLeavesOutAdministratorOnlyAnswersHiddenTextUploadRowsAndConfidentialFilesFromTheApplicant()
        {
            var s = Seed("PrtOut");
            var owner = new Pdf(SignIn(s.Tag + "ann").Get("/Applications/Print.aspx?submissionId=" + s.SubAnn).Bytes);
            // The same submission printed by owner and administrator lets the test compare what
            // each one gets.
            var admin = new Pdf(SignIn("admin", "Admin#2026").Get("/Applications/Print.aspx?submissionId=" + s.SubAnn).Bytes);

            // The confidential reference letter comes to the administrator only, after the letter.
            Assert.DoesNotContain(owner.Pages, p => p.Contains("Reference page"));
            // Pages 2 to 4 of the administrator's PDF: the two letter pages, then the reference
            // page.
            Assert.Equal(new[] { "Letter page one", "Letter page two", "Reference page" }, admin.Pages.Skip(1).Take(3));
            Assert.Equal(new[] { "Printer, Ann MD@1", "  Letters@2", "  Budget@5" }, admin.Outline);
            foreach (var pdf in new[] { owner, admin })
            {
                var all = string.Join("\n", pdf.Pages);
                // The administrator-only label and its answer are missing even from the
                // administrator's PDF.
                Assert.DoesNotContain("Panel score", all);
                Assert.DoesNotContain("Nine", all);
                // This is the PredefinedTextObject marked HideOnPdf. The upload labels and the
                // non-PDF CV also leave no text.
                Assert.DoesNotContain("Read me first", all);
                Assert.DoesNotContain("Support letter", all);
                Assert.DoesNotContain("Curriculum", all);
                // The separator and line break straight after the uploads make no page of their own.
                Assert.DoesNotContain(pdf.Pages, p => p.Trim() == "");
            }
        }

        // One test's rows: a grant with its application form (the answers, a "Letters" anchor, a
        // letter upload, a separator, a CV upload, a confidential reference upload, a line break, a
        // hidden instruction, a "Budget" anchor, the budget text and amount, an administrator-only
        // score); Ann's submitted application with every answer and her files, Bob's resubmitted one
        // with a title only, Carl's saved and Dora's inactive ones; Dan delegates for Ann; a round
        // with group 1 (Ann's, reviewed by Rita) and group 2 (Bob's, reviewed by Ron).
        private class Seeded
        {
            /// <summary>
            /// Lowercased tag, prefixed to every login of this test.
            /// </summary>
            public string Tag;
            /// <summary>
            /// Ids of the rows the tests use. Letters is the anchor object's id, which debug mode
            /// shows in braces.
            /// </summary>
            public int Grant, Form, SubAnn, SubBob, Round, Group1, Group2, Letters;
        }

        private static Seeded Seed(string tag)
        {
            // The grant name keeps the tag's case, and only logins use the lowercased form.
            var s = new Seeded { Tag = tag.ToLower() };
            s.Grant = Id("insert into Gm_Grants (Name) values (@p0) returning GrantId", tag + " Grant");
            s.Form = Id("insert into Gm_Forms (GrantId, FormType) values (@p0, 'Application') returning FormId", s.Grant);
            // One empty label formatting shared by the unbolded questions.
            var plain = new FormObjectLabelFormatting();
            // Obj returns the object id followed by its field ids, so title[0] is the object and
            // title[1] its text box. Value takes that pair.
            var title = Obj(s, new SingleLineTextObject { Properties = new SingleLineTextObjectProperties { LabelText = "Project title", LabelFormatting = new FormObjectLabelFormatting { Bold = true }, InfoText = "Short", Required = true } },
                new TextBoxField { Properties = new TextBoxFieldProperties { Width = 300, PlaceHolder = "" } });
            var summary = Obj(s, new ParagraphTextObject { Properties = new ParagraphTextObjectProperties { LabelText = "Abstract", LabelFormatting = plain, InfoText = "" } },
                new TextAreaField { Properties = new TextAreaFieldProperties { Width = 400, Height = 100 } });
            var start = Obj(s, new DateObject { Properties = new DateObjectProperties { LabelText = "Start date", LabelFormatting = plain, InfoText = "" } },
                new DateField { Properties = new DateFieldProperties { Width = 120, PlaceHolder = "" } });
            var program = Obj(s, new DropDownObject { Properties = new DropDownObjectProperties { LabelText = "Program", LabelFormatting = plain, InfoText = "" } },
                new DropDownField { Properties = new DropDownFieldProperties { Width = 200 } });
            // program[1] is the dropdown field. The choice row lets the answer store both its text
            // and ChoiceId.
            var pilot = Id("insert into Gm_Choices (FieldId, Text, Position, Active) values (@p0, 'Pilot track', 1, true) returning ChoiceId", program[1]);
            // Two checkbox fields, so areas holds object id, then the Clinical and Basic field
            // ids.
            var areas = Obj(s, new CheckboxesObject { Properties = new CheckboxesObjectProperties { LabelText = "Areas", LabelFormatting = plain, InfoText = "", LayoutColumns = 2 } },
                new CheckboxField { Properties = new CheckboxFieldProperties { LabelText = "Clinical" } }, new CheckboxField { Properties = new CheckboxFieldProperties { LabelText = "Basic" } });
            // A one-row table with two column fields. Both answers are stored against the table
            // object with their own field.
            var costs = Obj(s, new TableObject { Properties = new TableObjectProperties { LabelText = "Costs", LabelFormatting = plain, InfoText = "", Rows = 1,
                    Columns = new List<TableObjectColumn> { new TableObjectColumn { Id = 1, Title = "Item" }, new TableObjectColumn { Id = 2, Title = "Cost" } } } },
                new TextBoxField { Properties = new TextBoxFieldProperties { Width = 100, PlaceHolder = "" } }, new TextBoxField { Properties = new TextBoxFieldProperties { Width = 100, PlaceHolder = "" } });
            // Anchors have no fields, so only the object id at index 0 is kept. Position order
            // sets where bookmarks point.
            s.Letters = Obj(s, new PdfAnchorObject { Properties = new PdfAnchorObjectProperties { LabelText = "Letters" } })[0];
            var letter = Obj(s, Upload("Support letter", false), new FileUploadField { Properties = new FileUploadFieldProperties { Width = 300 } });
            // The separator between letter and CV, like the later line break, must not yield a
            // blank page.
            Obj(s, new SeparatorObject { Properties = new SeparatorObjectProperties() });
            var cv = Obj(s, Upload("Curriculum vitae", false), new FileUploadField { Properties = new FileUploadFieldProperties { Width = 300 } });
            // The only upload that can be sent separately, used with the confidential answer
            // below.
            var reference = Obj(s, Upload("Reference letter", true), new FileUploadField { Properties = new FileUploadFieldProperties { Width = 300 } });
            Obj(s, new LineBreakObject { Properties = new LineBreakObjectProperties() });
            // Hidden on the PDF but present in the form, to check it is left out.
            Obj(s, new PredefinedTextObject { Properties = new PredefinedTextObjectProperties { BodyText = "<p>Read me first</p>", InfoText = "", HideOnPdf = true } });
            Obj(s, new PdfAnchorObject { Properties = new PdfAnchorObjectProperties { LabelText = "Budget" } });
            Obj(s, new PredefinedTextObject { Properties = new PredefinedTextObjectProperties { BodyText = "<p>Budget section</p>", InfoText = "" } });
            var amount = Obj(s, new SingleLineTextObject { Properties = new SingleLineTextObjectProperties { LabelText = "Amount", LabelFormatting = plain, InfoText = "" } },
                new TextBoxField { Properties = new TextBoxFieldProperties { Width = 300, PlaceHolder = "" } });
            var score = Obj(s, new SingleLineTextObject { Properties = new SingleLineTextObjectProperties { LabelText = "Panel score", LabelFormatting = plain, InfoText = "", AdministratorOnly = true } },
                new TextBoxField { Properties = new TextBoxFieldProperties { Width = 300, PlaceHolder = "" } });

            var ann = User(s, "ann", "Ann", "Printer", applicant: true);
            // These columns feed the applicant header. The second applicant gets only a degree, so
            // the header reads "Abel, Bob PhD".
            Db.Scalar("update Gm_Users set Degrees = 'MD', AcademicRank = 'Professor', DepartmentId = 1, GrantAdmin = 'Gus Admin' where UserId = @p0", ann);
            var bob = User(s, "bob", "Bob", "Abel", applicant: true);
            Db.Scalar("update Gm_Users set Degrees = 'PhD' where UserId = @p0", bob);
            // Delegation row with the delegate as DelegateUserId and the first applicant as
            // principal, so the delegate may print that application.
            Db.Scalar("insert into Gm_Delegations (DelegateUserId, PrincipalUserId) values (@p0, @p1)", User(s, "dan", "Dan", "Delegate"), ann);
            // Status 2 is the submitted one and 4 the resubmitted one that the grant PDF includes.
            // Status 1 below is the saved one, and the inactive one has Active false.
            s.SubAnn = Submission(s, ann, 2, true);
            s.SubBob = Submission(s, bob, 4, true);
            Value(s, s.SubBob, title, "Lung study");
            Value(s, Submission(s, User(s, "carl", "Carl", "Saved", applicant: true), 1, true), title, "Not sent");
            Value(s, Submission(s, User(s, "dora", "Dora", "Inactive", applicant: true), 2, false), title, "Deleted");

            Value(s, s.SubAnn, title, "Heart repair");
            Value(s, s.SubAnn, summary, "<p>Repairing <b>hearts</b></p>");
            // Dates go in DateTimeValue with no text.
            Value(s, s.SubAnn, start, null, date: new DateTime(2026, 9, 1));
            Value(s, s.SubAnn, program, "Pilot track", choice: pilot);
            // Checkbox answers store the box's label as text plus the ticked flag. Only the ticked
            // Clinical reaches the PDF.
            Value(s, s.SubAnn, new[] { areas[0], areas[1] }, "Clinical", ticked: true);
            Value(s, s.SubAnn, new[] { areas[0], areas[2] }, "Basic", ticked: false);
            Value(s, s.SubAnn, new[] { costs[0], costs[1] }, "Pump");
            Value(s, s.SubAnn, new[] { costs[0], costs[2] }, "$900");
            // The answer row names the file, and Attach puts the bytes where the site reads them.
            Value(s, s.SubAnn, letter, "letter.pdf");
            Attach(s.SubAnn, letter[1], "letter.pdf", MakePdf("Letter page one", "Letter page two"));
            Value(s, s.SubAnn, cv, "cv.docx");
            // Plain text bytes under a .docx name. The print skips it without failing.
            Attach(s.SubAnn, cv[1], "cv.docx", Encoding.UTF8.GetBytes("A word document, not a PDF"));
            // Marked confidential so the owner's PDF omits it while the administrator's and
            // reviewer's include it.
            Value(s, s.SubAnn, reference, "reference.pdf", confidential: true);
            Attach(s.SubAnn, reference[1], "reference.pdf", MakePdf("Reference page"));
            Value(s, s.SubAnn, amount, "$5,000");
            // Stored like any answer. Only the object's AdministratorOnly flag keeps it out.
            Value(s, s.SubAnn, score, "Nine");

            s.Round = Id("insert into Gm_Rounds (Number, GrantId) values (1, @p0) returning RoundId", s.Grant);
            s.Group1 = Id("insert into Gm_Groups (Number, RoundId) values (1, @p0) returning GroupId", s.Round);
            s.Group2 = Id("insert into Gm_Groups (Number, RoundId) values (2, @p0) returning GroupId", s.Round);
            // One insert links group 1 to one reviewer and group 2 to the other. The positional
            // columns follow Gm_GroupMembers' declared order.
            Db.Scalar("insert into Gm_GroupMembers values (@p0, @p1), (@p2, @p3)", s.Group1, User(s, "rita", "Rita", "Reviewer", reviewer: true), s.Group2, User(s, "ron", "Ron", "Reviewer", reviewer: true));
            // Both applications enter round 1. Groups then receive them through their
            // round-submission ids.
            var annInRound = Id("insert into Gm_RoundSubmissions (RoundId, SubmissionId) values (@p0, @p1) returning RoundSubmissionId", s.Round, s.SubAnn);
            var bobInRound = Id("insert into Gm_RoundSubmissions (RoundId, SubmissionId) values (@p0, @p1) returning RoundSubmissionId", s.Round, s.SubBob);
            // Group 1 gets the first application and group 2 the second, which the round and group
            // assertions rely on.
            Db.Scalar("insert into Gm_RoundSubmissionGroups values (@p0, @p1), (@p2, @p3)", s.Group1, annInRound, s.Group2, bobInRound);
            return s;
        }

        private static FileUploadObject Upload(string label, bool canSendSeparately)
        {
            // Every upload accepts only PDFs. canSendSeparately is the one flag that differs
            // between them.
            return new FileUploadObject { Properties = new FileUploadObjectProperties { LabelText = label, LabelFormatting = new FormObjectLabelFormatting(), InfoText = "", FileFormats = "pdf", CanSendSeparately = canSendSeparately } };
        }

        /// <summary>
        /// Adds a form object and its fields, their properties stored as the models serialize them and
        /// their class names as discriminators; returns the object's id and the fields' ids.
        /// </summary>
        private static int[] Obj(Seeded s, FormObjectBase formObject, params FormFieldBase[] fields)
        {
            // The new object goes after the existing ones: a form with 3 objects gives position 4.
            // The ::int cast turns count's bigint into the int that Id casts to.
            var position = Id("select count(*)::int + 1 from Gm_Objects where FormId = @p0", s.Form);
            // The CLR class name is stored as ObjectType, which tells the site which model to
            // load.
            var id = Id("insert into Gm_Objects (ObjectType, Name, Position, FormId, Properties) values (@p0, @p1, @p2, @p3, @p4) returning ObjectId",
                formObject.GetType().Name, "object-" + position, position, s.Form, PropertiesJson(formObject));
            // Fields are numbered from 0 in argument order. Their key and name both take the same
            // "field-{objectId}-{i}" parameter.
            return new[] { id }.Concat(fields.Select((f, i) => Id("insert into Gm_Fields (FieldType, \"Key\", Name, Position, ObjectId, Properties) values (@p0, @p1, @p1, @p2, @p3, @p4) returning FieldId",
                f.GetType().Name, "field-" + id + "-" + i, i, id, PropertiesJson(f)))).ToArray();
        }

        private static string PropertiesJson(object model)
        {
            // Reads the PropertiesJson property by reflection, because the object and field models
            // share no base type shown here that exposes it.
            return (string)model.GetType().GetProperty("PropertiesJson").GetValue(model);
        }

        private static int User(Seeded s, string login, string first, string last, bool applicant = false, bool reviewer = false)
        {
            // The login is tag plus name, so a second seeding with the same tag would clash on the
            // login.
            var id = Db.AddUser(s.Tag + login, Password, applicant: applicant, reviewer: reviewer);
            Db.Scalar("update Gm_Users set FirstName = @p1, LastName = @p2 where UserId = @p0", id, first, last);
            return id;
        }

        private static int Submission(Seeded s, int user, int status, bool active)
        {
            // Created-for and created-by are the same user, and review status is fixed at 2.
            return Id("insert into Gm_Submissions (FormId, SubmissionStatus, ReviewStatus, Active, CreatedForUserId, CreatedByUserId, SubmittedAt) values (@p0, @p1, 2, @p2, @p3, @p3, now()) returning SubmissionId",
                s.Form, status, active, user);
        }

        private static void Value(Seeded s, int submission, int[] objectAndField, string text, bool? ticked = null, DateTime? date = null, int? choice = null, bool confidential = false)
        {
            // objectAndField[0] is the object id and [1] the field id. Unused value kinds stay
            // null.
            Db.Scalar("insert into Gm_SubmissionValues (SubmissionId, ObjectId, FieldId, FormId, StringValue, BoolValue, DateTimeValue, ChoiceId, Confidential) values (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8)",
                submission, objectAndField[0], objectAndField[1], s.Form, text, ticked, date, choice, confidential);
        }

        /// <summary>Puts a file where FileHelper keeps a submission's attachment: content/Attachments/ddd/ddd/ddd/{fieldId}/.</summary>
        private static void Attach(int submission, int field, string name, byte[] bytes)
        {
            // Padding to nine digits gives three folder levels: submission 1234 becomes
            // "000001234" and then folders 000/001/234/{field}.
            var id = submission.ToString("D9");
            // The field id is the last folder, and the file keeps its name inside it.
            var folder = Path.Combine(SiteFixture.Root, "content", "Attachments", id.Substring(0, 3), id.Substring(3, 3), id.Substring(6, 3), field.ToString());
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(Path.Combine(folder, name), bytes);
        }

        private static byte[] MakePdf(params string[] pages)
        {
            using (var stream = new MemoryStream())
            {
                // Each string becomes one page. NewPage runs only between strings, so there is no
                // leading empty page.
                var document = new iTextSharp.text.Document();
                PdfWriter.GetInstance(document, stream);
                document.Open();
                for (int i = 0; i < pages.Length; i++)
                {
                    if (i > 0) document.NewPage();
                    document.Add(new iTextSharp.text.Paragraph(pages[i]));
                }
                // Close completes the PDF before the bytes are taken. MemoryStream.ToArray still
                // works after the stream is closed.
                document.Close();
                return stream.ToArray();
            }
        }

        private static int Id(string sql, params object[] values)
        {
            // Every SQL passed here returns an int column. A bigint or null result would fail the
            // cast.
            return (int)Db.Scalar(sql, values);
        }

        private static Browser SignIn(string login, string password = Password)
        {
            var browser = new Browser();
            // Signs in once, so every later request on this browser carries the session.
            browser.SignIn(login, password);
            return browser;
        }

        /// <summary>A downloaded PDF: each page's text, and its bookmarks as "Title@page" (children indented).</summary>
        private class Pdf
        {
            public readonly List<string> Pages = new List<string>();
            public readonly List<string> Outline = new List<string>();

            public Pdf(byte[] bytes)
            {
                // Fails early with a readable message when the response is an error page rather
                // than a PDF.
                Assert.Equal("%PDF", Encoding.ASCII.GetString(bytes, 0, 4));
                var reader = new PdfReader(bytes);
                // PdfReader numbers pages from 1, so Pages[0] is page 1.
                for (int i = 1; i <= reader.NumberOfPages; i++)
                    Pages.Add(PdfTextExtractor.GetTextFromPage(reader, i, new SimpleTextExtractionStrategy()));
                // Bookmarks are read after the pages, and a PDF with no outline leaves Outline
                // empty.
                Add(SimpleBookmark.GetBookmark(reader), "");
            }

            public List<string> Applicants
            {
                // Top-level entries are those without leading spaces. The title is cut before the
                // last '@', leaving the applicant name.
                get { return Outline.Where(o => !o.StartsWith(" ")).Select(o => o.Substring(0, o.LastIndexOf('@'))).ToList(); }
            }

            private void Add(IList<INullValueDictionary<string, object>> bookmarks, string indent)
            {
                // Both the outline root and a leaf's Kids may be null, which ends the recursion.
                if (bookmarks == null) return;
                foreach (var bookmark in bookmarks)
                {
                    // Page holds the page number followed by view settings, so the first
                    // space-separated token is the page.
                    Outline.Add(indent + bookmark["Title"] + "@" + ((string)bookmark["Page"]).Split(' ')[0]);
                    // Each level adds two spaces, which is why children appear as "  Letters@2".
                    Add(bookmark["Kids"] as IList<INullValueDictionary<string, object>>, indent + "  ");
                }
            }
        }
    }
}
