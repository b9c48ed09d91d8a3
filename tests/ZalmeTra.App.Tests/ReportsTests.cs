/*
 * Drives the report pages through a signed-in administrator browser and checks both the HTML
 * tables and the workbooks they export; Sheet turns each workbook into one pipe-joined string per
 * row. Each test seeds its own grants, applications, reviewers and review groups through Seed,
 * putting a tag in first names, grant names, titles and fund numbers so its rows can be told apart
 * from other tests' rows. Dynamic reports are written as the builder's JSON (Report and Filter),
 * posted to the MVC endpoints, downloaded and reopened. The last two tests call the database
 * search functions and DynamicReportQuery directly, then run the built command against the same
 * database through Run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NPOI.HSSF.UserModel;
using Npgsql;
using Xunit;
using ZalmeTra.App.Models;

namespace ZalmeTra.App.Tests
{
    /// <summary>
    /// The reports: Mentor, Reviewers Pool, Reviewers Stipend and the dynamic reports (builder,
    /// list, download), and the functions and the query builder they rest on.
    /// </summary>
    [Collection("Site")]
    public class ReportsTests
    {
        /// <summary>
        /// Grant A has two submitted applications. Ann's mentor and email come from her user row.
        /// Bob's user row has no mentor, so his row shows the mentor name stored on his submission
        /// ('Dr. Snapshot') and an empty email.
        /// </summary>
        [Fact]
        public void MentorReportForOneGrantOrAllOnScreenAndAsSpreadsheet()
        {
            var s = Seed("Mnt");
            var browser = Browser.Admin();
            var page = browser.Get("/Reports/Mentor.aspx");

            // btnRun renders the on-screen table for the chosen grant.
            var one = browser.Post(page, new Dictionary<string, string> { { "ddlGrant", s.GrantA.ToString() } }, "btnRun");
            Assert.Contains("<td>MntAnn</td><td>MD</td><td>Dr. Mnt Mentor</td><td>mentor@localhost</td>", one.Html);
            Assert.Contains("<td>MntBob</td><td>PhD</td><td>Dr. Snapshot</td>", one.Html);

            // Grant B has only a saved and an inactive application: nobody to list.
            var none = browser.Post(page, new Dictionary<string, string> { { "ddlGrant", s.GrantB.ToString() } }, "btnRun");
            // The header still renders when no row matches. Table cuts out only the report table
            // because the grant drop-down elsewhere on the page contains 'Mnt Grant A' and 'Mnt
            // Grant B'.
            Assert.Contains("<th>Mentor Email</th>", none.Html);
            Assert.DoesNotContain("Mnt", Table(none));

            // An empty grant choice is not a filter, so grant A's applicant still appears.
            Assert.Contains("MntAnn", browser.Post(page, new Dictionary<string, string> { { "ddlGrant", "" } }, "btnRun").Html);

            // btnExport answers with workbook bytes rather than HTML. Row 0 is the header, and
            // each data row starts with the seeded last name 'Applicant'.
            var sheet = Sheet(browser.Post(page, new Dictionary<string, string> { { "ddlGrant", s.GrantA.ToString() } }, "btnExport").Bytes);
            Assert.Equal("Last Name|First Name|Degree|Mentor Name|Mentor Email", sheet[0]);
            // Bob's row ends in an empty field where the mentor email would be.
            Assert.Equal(new[] { "Applicant|MntAnn|MD|Dr. Mnt Mentor|mentor@localhost", "Applicant|MntBob|PhD|Dr. Snapshot|" }, sheet.Skip(1));
        }

        /// <summary>
        /// Rita is flagged for Claflin, is a Professor in department 1 and sits in grant A's
        /// groups. Ron is an Instructor with a free-text department and sits in groups of both
        /// grants.
        /// </summary>
        [Fact]
        public void ReviewersPoolByEligibilityRankDepartmentReviewerDueDateAndGrant()
        {
            var s = Seed("Pool");
            var browser = Browser.Admin();
            var page = browser.Get("/Reports/ReviewersPool.aspx");

            // A due date that is not a date is no filter.
            var claflin = browser.Post(page, new Dictionary<string, string> { { "lbEligibility", "Claflin" }, { "tbDueDate", "soon" } }, "btnRun");
            // Rita's row carries her degree, rank, department and thematic center names, email and
            // administrator comment. The last cell lists the grants she reviews, each name
            // followed by <br>. It shows only grant A because she is in no group of B.
            Assert.Contains("Reviewer, PoolRita</a></td><td>MD</td><td>Professor</td><td>Department of Medicine</td><td>Cancer Center</td><td>rita@localhost</td><td class=\"long-text\">Thorough</td><td class=\"long-text\">Pool Grant A<br></td>", claflin.Html);
            // Ron is not flagged for Claflin, so the eligibility filter drops him; the check is
            // limited to the table because the reviewer list box also shows his name.
            Assert.DoesNotContain("PoolRon", Table(claflin));

            // Only Ron sits in grant B's group. With no DepartmentId, his department cell shows
            // the DepartmentName text 'Legacy Pool', and his empty center, email and comment cells
            // still render.
            var grantB = browser.Post(page, new Dictionary<string, string> { { "lbGrant", s.GrantB.ToString() } }, "btnRun");
            Assert.Contains("Reviewer, PoolRon</a></td><td>PhD</td><td>Instructor</td><td>Legacy Pool</td><td></td><td></td><td class=\"long-text\"></td><td class=\"long-text\">Pool Grant B<br></td>", grantB.Html);
            Assert.DoesNotContain("PoolRita", Table(grantB));

            // Filtering on reviewer Ron gives exactly one header row and one data row.
            var sheet = Sheet(browser.Post(page, new Dictionary<string, string> { { "lbReviewer", s.Ron.ToString() } }, "btnExport").Bytes);
            // StartsWith is used because more columns follow ADA Pathways.
            Assert.StartsWith("Name|Degree|Rank|Department|Center|Email|Administrator Comments|ADA Pathways|", sheet[0]);
            Assert.Equal(2, sheet.Count);
            Assert.StartsWith("Reviewer, PoolRon|PhD|Instructor|Legacy Pool|", sheet[1]);
            // In the workbook the grant cell joins names with Environment.NewLine instead of <br>,
            // with a newline after the last one too.
            Assert.EndsWith("|Pool Grant A" + Environment.NewLine + "Pool Grant B" + Environment.NewLine, sheet[1]);
        }

        /// <summary>
        /// Grant A pays $250 a review with 10% IDC, and grant B pays $100 with 20%. Group 1 of A
        /// holds both of A's applications, group 2 holds Bob's, and B's group holds one
        /// application.
        /// </summary>
        [Fact]
        public void ReviewersStipendAggregateOnScreenAndDetailedSpreadsheet()
        {
            var s = Seed("Stp");
            var browser = Browser.Admin();
            var page = browser.Get("/Reports/ReviewersStipend.aspx");

            // The min date '13/45/2026' does not parse and is ignored. Rita reviews 2 applications
            // in group 1 and 1 in group 2: 3 × $250 = $750, 10% IDC = $75, total $825.
            var aggregate = browser.Post(page, new Dictionary<string, string> { { "lbGrant", s.GrantA.ToString() }, { "ddlReportType", "Aggregate" }, { "tbStipendRequestMinDate", "13/45/2026" } }, "btnRun");
            Assert.Contains("<td>Reviewer</td><td>StpRita</td><td>MD</td><td>Department of Medicine</td><td>Stp-F100</td><td>Round 1 Group 1<br>Round 1 Group 2</td><td>3</td><td>$750.00</td><td>$75.00</td><td>$825.00</td>", aggregate.Html);
            // Over both grants, each of Ron's rows takes its own grant's IDC rate.
            var both = browser.Post(page, new Dictionary<string, string> { { "lbGrant", null }, { "ddlReportType", "Aggregate" } }, "btnRun");
            // Ron's total: 2 applications in A's group 1 give $500 with $50 IDC, plus 1 in B's
            // group gives $100 with $20 IDC. That is 3 reviews, $600, $70, $670. Both rounds and
            // groups are numbered 1, so the same label appears twice.
            Assert.Contains("<td>StpRon</td><td>PhD</td><td>Legacy Stp</td><td>Stp-F200</td><td>Round 1 Group 1<br>Round 1 Group 1</td><td>3</td><td>$600.00</td><td>$70.00</td><td>$670.00</td>", both.Html);
            // The aggregate export carries the same figures, with group labels split by '\n' and
            // IDC as a bare number rather than currency. Contains against the row list needs the
            // whole row to match.
            Assert.Contains("Reviewer|StpRon|PhD|Legacy Stp|Stp-F200|Round 1 Group 1\nRound 1 Group 1|3|$600.00|70|$670.00",
                Sheet(browser.Post(page, new Dictionary<string, string> { { "lbGrant", null }, { "ddlReportType", "Aggregate" } }, "btnExport").Bytes));

            // The detailed export gives one row per group. The fund number and the date window
            // around grant A's stipend request date of 2026-03-01 keep only Rita's rows, and the
            // window counts the max date itself.
            var sheet = Sheet(browser.Post(page, new Dictionary<string, string>
            {
                { "lbGrant", s.GrantA.ToString() }, { "ddlReportType", "Detailed" }, { "tbFundNumber", "Stp-F100" },
                { "tbStipendRequestMinDate", "02/01/2026" }, { "tbStipendRequestMaxDate", "03/01/2026" }
            }, "btnExport").Bytes);
            Assert.Equal("Last Name|First Name|Degree|Department|Sundry Fund #|Round(s)/Group(s)|Total Apps Reviewed|Subtotal|IDC|Total", sheet[0]);
            // Group 1 has 2 applications: 2 × $250 = $500, IDC 50, total $550.
            Assert.Equal("Reviewer|StpRita|MD|Department of Medicine|Stp-F100|Round 1 Group 1|2|$500.00|50|$550.00", sheet[1]);
            // Group 2 has 1 application: $250, IDC 25, total $275.
            Assert.Equal("Reviewer|StpRita|MD|Department of Medicine|Stp-F100|Round 1 Group 2|1|$250.00|25|$275.00", sheet[2]);
            // The total row holds 550 + 275 = 825 in the last column. Sheet reads formula cells by
            // value, which yields '825' rather than a formula or '$825.00'.
            Assert.Equal("Total|||||||||825", sheet[3]);
        }

        /// <summary>
        /// Seed gives Ann an Accepted application with other funding, submitted 2026-02-10. It
        /// gives Bob an Awarded application with none, submitted 2026-02-20 with a $800 award.
        /// Ann's award is $5000. Both project titles end in 'Dyn'.
        /// </summary>
        [Fact]
        public void AdministratorBuildsSavesEditsAndDownloadsDynamicReport()
        {
            Seed("Dyn");
            var browser = Browser.Admin();
            var edit = browser.Get("/Reports/Dynamic/Edit.aspx");
            // The builder page carries the field configuration and the current report as JSON in
            // hidden fields. The grant-type field's choices come with it.
            var fields = JArray.Parse(edit.FormFields()["ctl00$MainContent$hfReportFields"]);
            var grantType = fields.First(f => (string)f["fieldName"] == "welvirio-grant-type");
            Assert.Contains("Scholars", grantType["choices"].Select(c => (string)c["value"]));
            // An id of "0" marks a report not yet saved.
            Assert.Equal("0", (string)JObject.Parse(edit.FormFields()["ctl00$MainContent$hfReport"])["id"]);

            // (Accepted OR no other funding) AND NOT a last name with zzz AND submitted since
            // February (the upper bound is no date, so none) AND a title with Dyn.
            var report = Report("Dyn applications", false,
                new[] { "PI Demographics|last-name", "Application Information|project-title", "Application Information|welvirio-grant-type",
                        "Application Information|status", "Administration|other-funding-received", "PI Demographics|department", "PI Demographics|thematic-center" },
                Filter("Application Information|status", "Accepted", open: true, op: "OR"),
                Filter("Administration|other-funding-received", "False", close: true),
                Filter("PI Demographics|last-name", "zzz", not: true),
                Filter("Application Information|submitted-at", null, dateMin: "02/01/2026", dateMax: "not a date"),
                Filter("Application Information|project-title", "dyn"));
            // New answers with the stored report as JSON, including its new id. The upper date
            // bound 'not a date' comes back null rather than failing the save.
            var saved = JObject.Parse(browser.Ajax(HttpMethod.Post, "/mvc/DynamicReports/New", new Dictionary<string, string> { { "reportJson", report } }).Html);
            var id = (int)saved["id"];
            Assert.Null(saved["expressions"][3]["dateMaxValue"].Value<DateTime?>());

            // The downloaded sheet starts with the title row, then one row per filter, then the
            // column labels, then the data rows.
            var sheet = Sheet(browser.Download("/mvc/DynamicReports/Show/" + id));
            Assert.Equal("Dyn applications", sheet[0]);
            // A filter row: empty NOT cell, "(" for the open bracket, scope, field label, value,
            // two empty bound cells and the boolean operator.
            Assert.Contains("|(|Application Information|Status|Accepted|||OR", sheet);
            Assert.Contains("Last Name|Project Title|Grant Type|Status|Other Funding Received|Department|Thematic Center", sheet);
            // Heart passes through Accepted and Lung through 'no other funding'. Both were
            // submitted after 02/01/2026. 'dyn' matches 'Dyn' because string filters compare
            // case-insensitively.
            Assert.Contains("Applicant|Heart Dyn|Scholars|Accepted|Yes|Department of Medicine|Cancer Center", sheet);
            // Bob has no thematic center row, so Lung's last cell is empty.
            Assert.Contains("Applicant|Lung Dyn|Scholars|Awarded|No|Department of Surgery|", sheet);

            // Only Bob is Awarded, with $800 at or above the 500 minimum. Ann's $5000 award fails
            // the status filter.
            var changed = Report("Dyn awarded", true, new[] { "Application Information|project-title" },
                Filter("Application Information|status", "Awarded"), Filter("Administration|total-award-amount", null, min: "500"),
                Filter("Application Information|project-title", "Dyn"));
            // Edit/{id} replaces the saved title, columns and filters of the same report.
            browser.Ajax(HttpMethod.Post, "/mvc/DynamicReports/Edit/" + id, new Dictionary<string, string> { { "reportJson", changed } });
            var rows = Sheet(browser.Download("/mvc/DynamicReports/Show/" + id));
            // With one column, each data row is just the project title.
            Assert.Equal("Lung Dyn", rows.Last());
            Assert.DoesNotContain("Heart Dyn", rows);

            // Reopening by reportId fills the hidden report JSON from the stored rows. The min
            // bound comes back as the text '500', and the unset max as null.
            var reopened = JObject.Parse(browser.Get("/Reports/Dynamic/Edit.aspx?reportId=" + id).FormFields()["ctl00$MainContent$hfReport"]);
            Assert.Equal("Dyn awarded", (string)reopened["title"]);
            Assert.Equal("500", (string)reopened["expressions"][1]["decimalMinValue"]);
            Assert.Null((string)reopened["expressions"][1]["decimalMaxValue"]);
        }

        /// <summary>
        /// Saves a report filtered on the administrator's own last name, so at least one row exists
        /// without seeding.
        /// </summary>
        [Fact]
        public void AdministratorRunsEditsDuplicatesAndDeletesSavedReports()
        {
            var browser = Browser.Admin();
            var json = Report("List check", true, new[] { "PI Demographics|last-name" }, Filter("PI Demographics|last-name", "Administrator"));
            var id = (int)JObject.Parse(browser.Ajax(HttpMethod.Post, "/mvc/DynamicReports/New", new Dictionary<string, string> { { "reportJson", json } }).Html)["id"];

            var list = browser.Get("/Reports/Dynamic/List.aspx");
            // The list shows each report's title next to its creator's 'Last, First' name.
            Assert.Matches("<td>List check</td>\\s*<td>Administrator, Site</td>", list.Html);
            Assert.Contains("href=\"Edit.aspx?reportId=" + id + "\"", list.Html);
            // The Run link is relative and lower-case, so it is matched loosely and resolved
            // against the list page URL, as a browser would.
            var run = new Uri(new Uri(SiteFixture.BaseUrl + list.Url), Regex.Match(list.Html, "href=\"([^\"]*/mvc/dynamicreports/show/" + id + ")\"").Groups[1].Value);
            Assert.Equal("Administrator", Sheet(browser.Download(run.PathAndQuery)).Last());
            // A report with no filter lists every row.
            var all = (int)JObject.Parse(browser.Ajax(HttpMethod.Post, "/mvc/DynamicReports/New", new Dictionary<string, string> { { "reportJson", Report("All users", true, new[] { "PI Demographics|last-name" }) } }).Html)["id"];
            Assert.Contains("Administrator", Sheet(browser.Download("/mvc/DynamicReports/Show/" + all)));

            // Duplicate is a postback on the row's link button. Command finds that button's event
            // target from the row with this title.
            var duplicated = browser.Post(list, new Dictionary<string, string> { { "__EVENTTARGET", Command(list, "List check", "lbDuplicate") } });
            Assert.Contains("<td>List check - Copy 1</td>", duplicated.Html);
            // The copy gets the title suffix ' - Copy 1' and a new id.
            var copy = (int)Db.Scalar("select DynamicReportId from Gm_DynamicReports where Title = 'List check - Copy 1'");
            // 'UniqueRowsOnly and Saved' evaluates to one boolean, so true means both flags were
            // copied. The copy also gets its own expression row.
            Assert.Equal(true, Db.Scalar("select UniqueRowsOnly and Saved from Gm_DynamicReports where DynamicReportId = @p0", copy));
            Assert.Equal(1L, Db.Scalar("select count(*) from Gm_DynamicReportExpressions where DynamicReportId = @p0 and StringValue = 'Administrator'", copy));

            // Deleting the copy also removes its column rows, and the original stays listed.
            var deleted = browser.Post(duplicated, new Dictionary<string, string> { { "__EVENTTARGET", Command(duplicated, "List check - Copy 1", "lbDelete") } });
            Assert.DoesNotContain("List check - Copy 1", deleted.Html);
            Assert.Contains("<td>List check</td>", deleted.Html);
            Assert.Equal(0L, Db.Scalar("select count(*) from Gm_DynamicReportColumns where DynamicReportId = @p0", copy));
            // The deleted report's Edit link opens the builder as a new report.
            Assert.Equal("0", (string)JObject.Parse(browser.Get("/Reports/Dynamic/Edit.aspx?reportId=" + copy).FormFields()["ctl00$MainContent$hfReport"])["id"]);

            // A second tab still lists a report deleted in the first: its Duplicate and Delete
            // change nothing, and act on no other report.
            var tab = browser.Post(deleted, new Dictionary<string, string> { { "__EVENTTARGET", Command(deleted, "List check", "lbDuplicate") } });
            // 'tab' lists the original and a fresh 'List check - Copy 1'. Deleting the original
            // from it leaves only that copy.
            browser.Post(tab, new Dictionary<string, string> { { "__EVENTTARGET", Command(tab, "List check", "lbDelete") } });
            // The tab page still lists the deleted original. Posting its Duplicate must neither
            // recreate it nor copy the remaining copy, which would be titled 'List check - Copy 1
            // - Copy 1'.
            var stale = browser.Post(tab, new Dictionary<string, string> { { "__EVENTTARGET", Command(tab, "List check", "lbDuplicate") } });
            Assert.Contains("<td>List check - Copy 1</td>", stale.Html);
            Assert.DoesNotContain("Copy 1 - Copy 1", stale.Html);
            // A stale Delete likewise leaves the remaining copy in place.
            Assert.Contains("<td>List check - Copy 1</td>", browser.Post(tab, new Dictionary<string, string> { { "__EVENTTARGET", Command(tab, "List check", "lbDelete") } }).Html);
            // Exactly one report with the 'List check' prefix is left: the copy.
            Assert.Equal(1L, Db.Scalar("select count(*) from Gm_DynamicReports where Title like 'List check%'"));
        }

        /// <summary>
        /// Calls the search functions directly with SQL. Rows ORDER-aggregates
        /// 'FirstName:GrantName' pairs into one space-separated string, limited to first names that
        /// start with the tag.
        /// </summary>
        [Fact]
        public void ReportFunctionsFilterByRankDepartmentDueDateAndApplicant()
        {
            var s = Seed("Rfn");
            // 19 leading nulls, then rank, department, a null, the due date and a final null. Rows
            // binds @p0 to the name pattern, so @p1, @p2 and @p3 take the three values given.
            string pool = "ragon.ReviewersPoolRows_Search(" + string.Join(", ", Enumerable.Repeat("null", 19)) + ", @p1, @p2, null, @p3, null)";
            string grants = "FirstName || ':' || GrantName";
            // The rank list 'Any,Instructor' matches Ron only, once for each grant whose group he
            // sits in.
            Assert.Equal("RfnRon:Rfn Grant A RfnRon:Rfn Grant B", Rows(pool, "Rfn", grants, "Any,Instructor", null, null));
            Assert.Equal("RfnRita:Rfn Grant A", Rows(pool, "Rfn", grants, null, "Department of Medicine", null));
            // The due date 2026-01-01 drops grant B's round (due 2025-01-01) and keeps A's (due
            // 2026-04-01), with both reviewers in A's groups.
            Assert.Equal("RfnRita:Rfn Grant A RfnRon:Rfn Grant A", Rows(pool, "Rfn", grants, null, null, new DateTime(2026, 1, 1)));
            // Passing Bob's id as the second argument counts only his application. He is in groups
            // 1 and 2, so Rita gets two rows and Ron one, each with 1 assigned.
            Assert.Equal("RfnRita:1:1 RfnRita:2:1 RfnRon:1:1", Rows("calberel.ReviewersStipendRows_Search(@p1, @p2, null, null, null)", "Rfn",
                "FirstName || ':' || GroupNumber || ':' || ApplicationsAssigned", s.GrantA.ToString(), s.Bob.ToString()));
        }

        [Fact]
        public void DynamicQueryJoinsBracketsAndOperators()
        {
            Seed("Qry");
            // The builder's script file is parsed as a JSON list of field configurations, the same
            // list the query maps fields through.
            var configs = JsonConvert.DeserializeObject<List<DynamicReportFieldConfig>>(File.ReadAllText(Path.Combine(SiteFixture.Root, "src", "Public", "Js", "dynamic-report.js")));

            // uniqueRowsOnly = true yields SELECT DISTINCT. With only user fields, the query runs
            // on Gm_Users without any submission joins. The thematic center comes from a lateral
            // subquery limited to one row, so a user with several centers still gives one row.
            var users = new DynamicReportQuery(configs, true, Columns("PI Demographics|last-name", "PI Demographics|department", "PI Demographics|division", "PI Demographics|thematic-center"),
                Expressions(Expression("PI Demographics|gender", "Female"))).ToSqlCommand();
            Assert.Equal("SELECT DISTINCT u.LastName, dept.Name, div.Name, tc.Name FROM cfd.Gm_Users u "
                + "LEFT JOIN cfd.Gm_OrganizationalUnits dept ON dept.OrganizationalUnitId = u.DepartmentId "
                + "LEFT JOIN cfd.Gm_OrganizationalUnits div ON div.OrganizationalUnitId = u.DivisionId "
                + "LEFT JOIN LATERAL (SELECT tou.* FROM Gm_UserThematicCenters utc LEFT JOIN cfd.Gm_OrganizationalUnits tou ON tou.OrganizationalUnitId = utc.ThematicCenterId WHERE utc.UserId = u.UserId LIMIT 1) tc ON true "
                + " WHERE u.Gender = @stringValue0 ", users.CommandText);
            // Ann is the only seeded Female, with department 1, division 2 and center 4.
            Assert.Contains("Applicant|Department of Medicine|Division of Cardiology|Cancer Center", Run(users));

            var status = Expression("Application Information|status", "Accepted", "OR");
            status.Invert = true;
            status.OpenBracket = true;
            var funding = Expression("Administration|other-funding-received", "False");
            funding.CloseBracket = true;
            var title = Expression("Application Information|project-title", "Qry");
            // The project title is a form field. It adds two left joins: the form's object looked
            // up by name, then that submission's value for it. The filter numbers them by column
            // position (o1/sv1).
            var negated = new DynamicReportQuery(configs, false, Columns("Application Information|project-title", "Application Information|welvirio-grant-type", "PI Demographics|grant-organizational-unit"),
                Expressions(status, funding, title)).ToSqlCommand();
            // Application fields base the query on Gm_Submissions joined to user, form and grant.
            // Fixed conditions on SubmissionStatus and Active come first. The Invert on the
            // bracket's first expression puts NOT before the whole bracket, not just before that
            // expression.
            Assert.Equal("SELECT sv1.StringValue, gt.Name, ou.Name FROM cfd.Gm_Submissions s JOIN cfd.Gm_Users u ON u.UserId = s.CreatedForUserId "
                + "JOIN cfd.Gm_Forms f ON f.FormId = s.FormId JOIN cfd.Gm_Grants g ON g.GrantId = f.GrantId "
                + "LEFT JOIN cfd.Gm_Objects o1 ON o1.Name = @objectName1 AND o1.FormId = s.FormId "
                + "LEFT JOIN cfd.Gm_SubmissionValues sv1 ON sv1.ObjectId = o1.ObjectId AND sv1.SubmissionId = s.SubmissionId "
                + "LEFT JOIN cfd.Gm_GrantTypes gt ON gt.GrantTypeId = g.GrantTypeId "
                + "LEFT JOIN cfd.Gm_OrganizationalUnits ou ON ou.OrganizationalUnitId = u.GrantOrganizationalUnitId "
                + " WHERE (s.SubmissionStatus = 2 OR s.SubmissionStatus = 4) AND s.Active = true AND "
                + "NOT (s.ReviewStatus = @stringValue0 OR s.OtherFundingReceived = @stringValue1) AND sv1.StringValue ILIKE @stringValue2 ", negated.CommandText);
            // Heart is Accepted and Lung has no other funding: NOT over the bracket drops both.
            Assert.Empty(Run(negated).Where(r => r.Contains("Qry")));

            // (Accepted OR no other funding) AND NOT a title with Heart, all shown with the title.
            status.Invert = false;
            // The same expression objects are reused. Parameter names follow expression position,
            // so the title stays @stringValue2.
            title.Invert = true;
            title.StringValue = "Heart";
            // Heart is excluded by the inverted title, and Lung passes through 'no other funding'.
            // Its status column shows the stored ReviewStatus value 8 from the seed.
            var bracketed = new DynamicReportQuery(configs, false, Columns("Application Information|project-title", "Application Information|status"), Expressions(status, funding, title)).ToSqlCommand();
            Assert.EndsWith("AND (s.ReviewStatus = @stringValue0 OR s.OtherFundingReceived = @stringValue1) AND NOT sv1.StringValue ILIKE @stringValue2 ", bracketed.CommandText);
            Assert.Equal(new[] { "Lung Qry|8" }, Run(bracketed).Where(r => r.Contains("Qry")));
        }

        // Rows of one test: a grant A (Scholars, $250 a review, 10% IDC, stipend request sent
        // 03/01/2026) with two submitted applications, by Ann (Accepted, other funding) and Bob
        // (Awarded, none); a grant B ($100 a review, 20% IDC) with a saved and an inactive
        // application; reviewers Rita (Claflin, Professor, Medicine) in groups 1 and 2 of A's
        // round, Ron (Instructor, a legacy department) in group 1 of A's round and of B's; group 1
        // holds both applications, group 2 Bob's, B's group the saved one.
        private class Seeded
        {
            /// <summary>
            /// Keys of the rows Seed inserts that tests filter by or pass to functions.
            /// </summary>
            public int GrantA, GrantB, Ann, Bob, Rita, Ron;
        }

        /// <summary>
        /// Each insert uses 'returning' so its key feeds later inserts. Grants come before forms,
        /// forms before objects and submissions, and rounds before groups and round submissions.
        /// </summary>
        private static Seeded Seed(string tag)
        {
            var s = new Seeded();
            // Only grant A gets a stipend request date, which the detailed stipend test's date
            // window brackets.
            s.GrantA = Id("insert into Gm_Grants (Name, GrantTypeId, ReviewStipendAmount, IdcPercent, SentStipendRequestToRm) values (@p0, 1, 250, 10, '2026-03-01') returning GrantId", tag + " Grant A");
            s.GrantB = Id("insert into Gm_Grants (Name, GrantTypeId, ReviewStipendAmount, IdcPercent) values (@p0, 2, 100, 20) returning GrantId", tag + " Grant B");
            var formA = Id("insert into Gm_Forms (GrantId, FormType) values (@p0, 'Application') returning FormId", s.GrantA);
            var formB = Id("insert into Gm_Forms (GrantId, FormType) values (@p0, 'Application') returning FormId", s.GrantB);
            var title = Id("insert into Gm_Objects (ObjectType, Name, FormId) values ('SingleLineTextObject', 'project-title', @p0) returning ObjectId", formA);
            s.Ann = Id("insert into Gm_Users (Login, FirstName, LastName, Degrees, Mentor, MentorEmail, Gender, DepartmentId, DivisionId, Applicant, Active) " +
                "values (@p0, @p0, 'Applicant', 'MD', @p1, 'mentor@localhost', 'Female', 1, 2, true, true) returning UserId", tag + "Ann", "Dr. " + tag + " Mentor");
            s.Bob = Id("insert into Gm_Users (Login, FirstName, LastName, Degrees, Gender, DepartmentId, Applicant, Active) values (@p0, @p0, 'Applicant', 'PhD', 'Male', 3, true, true) returning UserId", tag + "Bob");
            var subAnn = Id("insert into Gm_Submissions (FormId, SubmissionStatus, ReviewStatus, Active, CreatedForUserId, SubmittedAt, TotalAwardAmount, OtherFundingReceived) " +
                "values (@p0, 2, 4, true, @p1, '2026-02-10', 5000, true) returning SubmissionId", formA, s.Ann);
            var subBob = Id("insert into Gm_Submissions (FormId, SubmissionStatus, ReviewStatus, Active, CreatedForUserId, SubmittedAt, TotalAwardAmount, OtherFundingReceived, Mentor) " +
                "values (@p0, 4, 8, true, @p1, '2026-02-20', 800, false, 'Dr. Snapshot') returning SubmissionId", formA, s.Bob);
            // B's saved and inactive applications go in one statement, but only one returned id is
            // kept, and only that one is placed in B's round.
            var savedB = Id("insert into Gm_Submissions (FormId, SubmissionStatus, Active, CreatedForUserId) values (@p0, 1, true, @p1), (@p0, 2, false, @p2) returning SubmissionId", formB, s.Ann, s.Bob);
            // Both title values live under grant A's project-title object and end with the tag,
            // which the dynamic report and query tests match on.
            Db.Scalar("insert into Gm_SubmissionValues (SubmissionId, ObjectId, FormId, StringValue) values (@p0, @p2, @p3, 'Heart ' || @p4), (@p1, @p2, @p3, 'Lung ' || @p4)", subAnn, subBob, title, formA, tag);
            s.Rita = Id("insert into Gm_Users (Login, FirstName, LastName, Degrees, Email, Reviewer, ReviewClaflin, AcademicRank, DepartmentId, SundryFundNumber, CommentsAboutReviewer, Active) " +
                "values (@p0, @p0, 'Reviewer', 'MD', 'rita@localhost', true, true, 'Professor', 1, @p1, 'Thorough', true) returning UserId", tag + "Rita", tag + "-F100");
            s.Ron = Id("insert into Gm_Users (Login, FirstName, LastName, Degrees, Reviewer, AcademicRank, DepartmentName, SundryFundNumber, Active) " +
                "values (@p0, @p0, 'Reviewer', 'PhD', true, 'Instructor', @p1, @p2, true) returning UserId", tag + "Ron", "Legacy " + tag, tag + "-F200");
            // Positional values: user, then thematic center 4, for Ann and Rita. Bob and Ron have
            // no center.
            Db.Scalar("insert into Gm_UserThematicCenters values (@p0, 4), (@p1, 4)", s.Ann, s.Rita);
            var roundA = Id("insert into Gm_Rounds (Number, DueDate, GrantId) values (1, '2026-04-01', @p0) returning RoundId", s.GrantA);
            var roundB = Id("insert into Gm_Rounds (Number, DueDate, GrantId) values (1, '2025-01-01', @p0) returning RoundId", s.GrantB);
            var group1 = Id("insert into Gm_Groups (Number, RoundId) values (1, @p0) returning GroupId", roundA);
            var group2 = Id("insert into Gm_Groups (Number, RoundId) values (2, @p0) returning GroupId", roundA);
            var groupB = Id("insert into Gm_Groups (Number, RoundId) values (1, @p0) returning GroupId", roundB);
            // Pairs are (group, user): Rita in groups 1 and 2, and Ron in group 1 and in B's
            // group.
            Db.Scalar("insert into Gm_GroupMembers values (@p0, @p2), (@p1, @p2), (@p0, @p3), (@p4, @p3)", group1, group2, s.Rita, s.Ron, groupB);
            var inRoundAnn = Id("insert into Gm_RoundSubmissions (RoundId, SubmissionId) values (@p0, @p1) returning RoundSubmissionId", roundA, subAnn);
            var inRoundBob = Id("insert into Gm_RoundSubmissions (RoundId, SubmissionId) values (@p0, @p1) returning RoundSubmissionId", roundA, subBob);
            var inRoundB = Id("insert into Gm_RoundSubmissions (RoundId, SubmissionId) values (@p0, @p1) returning RoundSubmissionId", roundB, savedB);
            // Pairs are (group, round submission): group 1 holds Ann and Bob, group 2 holds Bob,
            // and B's group holds B's application.
            Db.Scalar("insert into Gm_RoundSubmissionGroups values (@p0, @p2), (@p0, @p3), (@p1, @p3), (@p4, @p5)", group1, group2, inRoundAnn, inRoundBob, groupB, inRoundB);
            return s;
        }

        /// <summary>The report table a page shows.</summary>
        private static string Table(Page page)
        {
            // Cuts from the first table whose class starts with 'table' up to just before its
            // closing tag. This leaves out drop-downs and list boxes that also show seeded names.
            var start = page.Html.IndexOf("<table class=\"table");
            return page.Html.Substring(start, page.Html.IndexOf("</table>", start) - start);
        }

        private static int Id(string sql, params object[] values)
        {
            // Db.Scalar returns the first value of the statement, here the key named in
            // 'returning'.
            return (int)Db.Scalar(sql, values);
        }

        /// <summary>The rows of a function whose FirstName starts with the tag, as text, sorted; the function's own arguments are @p1 on.</summary>
        private static string Rows(string function, string tag, string row, params object[] arguments)
        {
            // Ordering inside string_agg makes the text stable whatever order the function returns
            // rows in. The tag pattern becomes @p0, which pushes the caller's arguments to @p1
            // onward.
            return Convert.ToString(Db.Scalar("select string_agg(" + row + ", ' ' order by " + row + ") from " + function + " where FirstName like @p0",
                new object[] { tag + "%" }.Concat(arguments).ToArray()));
        }

        /// <summary>Each sheet row as its cells' text joined by "|" (numbers as numbers, formulas by value).</summary>
        private static List<string> Sheet(byte[] bytes)
        {
            // HSSFWorkbook reads the binary .xls format the export pages send; only the first
            // sheet is examined.
            var sheet = new HSSFWorkbook(new MemoryStream(bytes)).GetSheetAt(0);
            var rows = new List<string>();
            // LastRowNum is the last row's index, so the bound is inclusive. Missing rows are
            // skipped, so blank lines in the sheet do not show up as entries.
            for (int r = 0; r <= sheet.LastRowNum; r++)
            {
                var row = sheet.GetRow(r);
                if (row == null) continue;
                // Formula cells are read by their numeric value, so a total shows as '825', not
                // its formula text. Missing cells up to LastCellNum become empty fields.
                rows.Add(string.Join("|", Enumerable.Range(0, row.LastCellNum).Select(c => row.GetCell(c) == null ? "" :
                    row.GetCell(c).CellType == NPOI.SS.UserModel.CellType.Formula ? row.GetCell(c).NumericCellValue.ToString() : row.GetCell(c).ToString())));
            }
            return rows;
        }

        /// <summary>A report's JSON as the builder's script posts it.</summary>
        private static string Report(string title, bool unique, string[] columns, params object[] filters)
        {
            // Column positions are sent as strings, in array order, and each 'Scope|field' name is
            // split into scope and fieldName.
            return JsonConvert.SerializeObject(new
            {
                id = "0", title, uniqueRowsOnly = unique, saved = true,
                columns = columns.Select((c, i) => new { scope = c.Split('|')[0], fieldName = c.Split('|')[1], position = i.ToString() }),
                expressions = filters
            });
        }

        private static object Filter(string field, string value, bool not = false, bool open = false, bool close = false, string op = "AND",
            string min = null, string max = null, string dateMin = null, string dateMax = null)
        {
            // Unused bounds stay null, so the saved expression keeps them empty, as the reopened
            // report's decimalMaxValue shows.
            return new
            {
                invert = not, openBracket = open, scope = field.Split('|')[0], fieldName = field.Split('|')[1], stringValue = value,
                decimalMinValue = min, decimalMaxValue = max, dateMinValue = dateMin, dateMaxValue = dateMax, closeBracket = close, booleanOperator = op
            };
        }

        /// <summary>The postback name of a list row's link button, found by the row's title.</summary>
        private static string Command(Page list, string title, string button)
        {
            // The lazy match runs from the row's title cell to the end of that row only, across
            // lines, so the next row's buttons are not picked up.
            var row = Regex.Match(list.Html, "<td>" + Regex.Escape(title) + "</td>.*?</tr>", RegexOptions.Singleline).Value;
            // The quote in __doPostBack may be HTML-encoded as &#39; or plain. The captured target
            // must end in '$' and the button's ID.
            return Regex.Match(row, @"__doPostBack\((?:&#39;|')([^&']*\$" + button + ")").Groups[1].Value;
        }

        private static List<DynamicReportColumn> Columns(params string[] fields)
        {
            // Each 'Scope|field' name is split at '|' into the model's Scope and FieldName.
            return fields.Select(f => new DynamicReportColumn { Scope = f.Split('|')[0], FieldName = f.Split('|')[1] }).ToList();
        }

        private static DynamicReportExpression Expression(string field, string value, string op = "AND")
        {
            // Builds an expression with only a string value; tests set Invert, brackets or a new
            // value afterwards.
            return new DynamicReportExpression { Scope = field.Split('|')[0], FieldName = field.Split('|')[1], StringValue = value, BooleanOperator = op };
        }

        private static List<DynamicReportExpression> Expressions(params DynamicReportExpression[] expressions)
        {
            return expressions.ToList();
        }

        private static List<string> Run(NpgsqlCommand command)
        {
            // The command comes from ToSqlCommand without a connection. A new one is opened and
            // attached here and disposed after reading, and every column is read back as text.
            var rows = new List<string>();
            using (var connection = new NpgsqlConnection(Db.ConnectionString))
            {
                connection.Open();
                command.Connection = connection;
                using (var reader = command.ExecuteReader())
                    while (reader.Read())
                        rows.Add(string.Join("|", Enumerable.Range(0, reader.FieldCount).Select(i => reader[i].ToString())));
            }
            return rows;
        }
    }
}
