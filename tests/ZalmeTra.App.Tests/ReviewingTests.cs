/*
 * Exercises the reviewer queue as a reviewer, or as an administrator acting for one, through the
 * HTTP Browser and direct database access. AddReview seeds a grant with one active round and
 * group, a reviewer in that group and one submitted application per new applicant. AddRanking
 * writes rankings straight to the table, and RankOf and Locks read results back. SaveDialog and
 * PostBulk do what the page script does: fetch a dialog or bulk form by Ajax, fill in rank and
 * comment fields and post them back to the same address. Href, LinkTo and Resolve find link
 * addresses in the rendered HTML and resolve them against the page URL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace ZalmeTra.App.Tests
{
    /// <summary>
    /// The reviewer's queue: ranking and scoring one application or a whole group, submitting,
    /// unlocking, clearing, the rank sheets, and an administrator acting for a reviewer.
    /// </summary>
    [Collection("Site")]
    public class ReviewingTests
    {
        /// <summary>
        /// The password for every reviewer and applicant AddReview creates, used by SignIn.
        /// </summary>
        private const string Password = "Review#1";
        /// <summary>
        /// Values written to the round's RankingMethod column by AddReview.
        /// </summary>
        private const int RankAll = 0, RankOpenNumber = 2, ScoreAll = 3;

        [Fact]
        public void ReviewerLandsOnQueueRoundsExpandAndShowAllAddsOlderGrants()
        {
            // The older grant belongs to the same reviewer and closed two years ago, so its round
            // is left out until 'show all' is used.
            var review = AddReview("rvq", RankAll, false, 2);
            var old = AddReview("rvq_old", RankAll, false, 1, review.Reviewer, DateTime.Now.AddYears(-2));
            AddRanking(review, 0, 1, false, "Clear aims");

            var browser = new Browser();
            var queue = browser.SignIn("rvq_rev", Password);
            Assert.Equal("/Applications/ReviewerQueue.aspx", queue.Url);
            Assert.Contains("rvq Grant", queue.Html);
            Assert.Contains("Round 1 (2)", queue.Html);
            Assert.Contains("Group 1 (2)", queue.Html);
            Assert.Contains("rvq_app2", queue.Html);
            Assert.Contains("Clear aims", queue.Html);
            Assert.Contains("<div class=\"sort\">", queue.Html);
            // The round is rendered expanded, and the hidden field of expanded rounds starts as a
            // JSON array holding its id.
            Assert.Contains("class=\"queue-round\" data-id=\"" + review.Round + "\"", queue.Html);
            Assert.Contains("value=\"[" + review.Round + "]\"", queue.Html);
            Assert.DoesNotContain("rvq_old Grant", queue.Html);

            // The person collapses the round; a postback keeps it collapsed.
            var collapsed = browser.Post(queue, new Dictionary<string, string> { { "hfExpandedRounds", "[]" } });
            Assert.Contains("class=\"queue-round collapsed\" data-id=\"" + review.Round + "\"", collapsed.Html);

            // The show-all page lists older grants with their rounds collapsed and no longer
            // offers the link.
            var all = browser.Get(Href(queue, "hlShowAll"));
            Assert.Contains("rvq_old Grant", all.Html);
            Assert.Contains("class=\"queue-round collapsed\" data-id=\"" + old.Round + "\"", all.Html);
            Assert.DoesNotContain("hlShowAll", all.Html);

            // A ranking in another group of the round does not complete this one: app2, unranked
            // in group 1, is ranked in group 2, and only group 2 may be submitted.
            var group2 = (int)Db.Scalar("insert into Gm_Groups (Number, Name, Active, RoundId) values (2, 'Group 2', true, @p0) returning GroupId", review.Round);
            Db.Scalar("insert into Gm_GroupMembers (GroupId, UserId) values (@p0, @p1)", group2, review.Reviewer);
            Db.Scalar("insert into Gm_RoundSubmissionGroups (GroupId, RoundSubmissionId) select @p0, RoundSubmissionId from Gm_RoundSubmissions where SubmissionId = @p1", group2, review.Submissions[1]);
            Db.Scalar("insert into Gm_SubmissionRankings (Rank, Conflict, RoundId, GroupId, ReviewerUserId, SubmissionId) values (1, false, @p0, @p1, @p2, @p3)", review.Round, group2, review.Reviewer, review.Submissions[1]);
            queue = browser.Get("/Applications/ReviewerQueue.aspx");
            // Submit buttons are numbered in the order the groups are listed. Group 1 still lacks
            // a rank for app2, while group 2's only application is ranked.
            Assert.Contains("data-error=\"You must rank all", Regex.Match(queue.Html, "<input[^>]*btnSubmit_0\"[^>]*>").Value);
            Assert.DoesNotContain("data-error", Regex.Match(queue.Html, "<input[^>]*btnSubmit_1\"[^>]*>").Value);
        }

        /// <summary>
        /// allowTies is false, so two applications cannot share a rank.
        /// </summary>
        [Fact]
        public void ReviewerRanksOneApplicationAndChangesIt()
        {
            var review = AddReview("rvr", RankAll, false, 3);
            var browser = new Browser();
            var queue = browser.SignIn("rvr_rev", Password);

            // LinkTo finds the New dialog link for this submission.
            Assert.Equal(HttpStatusCode.OK, SaveDialog(browser, LinkTo(queue, "submissionId=" + review.Submissions[0]), "1", "Good fit").Status);
            // The second one also gets rank 1 where ties are not allowed: the first moves down.
            SaveDialog(browser, LinkTo(queue, "submissionId=" + review.Submissions[1]), "1", "Better fit");
            Assert.Equal(2, RankOf(review, 0));
            Assert.Equal(1, RankOf(review, 1));

            // A fresh queue shows the Edit links for saved rankings.
            queue = browser.Get(queue.Url);
            var rankingId = (int)Db.Scalar("select SubmissionRankingId from Gm_SubmissionRankings where SubmissionId = @p0", review.Submissions[0]);
            var edit = browser.Ajax(HttpMethod.Get, LinkTo(queue, "Edit/" + rankingId));
            Assert.Contains("<option selected=\"selected\" value=\"2\">2</option>", edit.Html);
            Assert.Contains("Good fit", edit.Html);
            // Choosing 'Conflict' marks the ranking as a conflict and clears its rank, and the
            // other application keeps rank 1.
            SaveDialog(browser, LinkTo(queue, "Edit/" + rankingId), "Conflict", "I co-authored with them");

            Assert.Equal(true, Db.Scalar("select Conflict from Gm_SubmissionRankings where SubmissionRankingId = @p0", rankingId));
            Assert.Null(RankOf(review, 0));
            Assert.Equal(1, RankOf(review, 1));
            // The conflicted row gets data-sort 1000 on the queue.
            Assert.Contains("data-sort=\"1000\"", browser.Get(queue.Url).Html);

            // Ranks 3 and 1 stored in that order: a new rank 1 moves only the tied 1 down.
            var gapped = AddReview("rvr_gap", RankAll, false, 3, review.Reviewer);
            AddRanking(gapped, 0, 3, false, null);
            AddRanking(gapped, 1, 1, false, null);
            // The new rank 1 pushes the old 1 to 2 and leaves the 3 alone, giving 3, 2, 1 in
            // submission order.
            SaveDialog(browser, "/mvc/SubmissionRankings/New/?roundId=" + gapped.Round + "&groupId=" + gapped.Group + "&submissionId=" + gapped.Submissions[2], "1", null);
            Assert.Equal(new int?[] { 3, 2, 1 }, gapped.Submissions.Select((s, i) => RankOf(gapped, i)).ToArray());
        }

        [Fact]
        public void ReviewerBulkRanksGroupAndIsToldOfRepeatedRank()
        {
            var review = AddReview("rvb", RankAll, false, 3);
            var browser = new Browser();
            var queue = browser.SignIn("rvb_rev", Password);
            // The bulk form's address comes from the queue's hlBulkRank link and is fetched by
            // Ajax.
            var url = Href(queue, "hlBulkRank");
            var form = browser.Ajax(HttpMethod.Get, url);
            Assert.Contains("rvb_app3", form.Html);

            // A repeated rank is refused in a JSON reply with an error status, a message and a
            // field key, and no ranking is written.
            var refused = PostBulk(browser, url, form, "1", "1", "2");
            Assert.Contains("\"status\":\"error\"", refused.Html);
            Assert.Contains("No two applications can have the same rank.", refused.Html);
            Assert.Contains("Rankings[2].SelectedRank", refused.Html);
            Assert.Equal(0L, Db.Scalar("select count(*) from Gm_SubmissionRankings where GroupId = @p0", review.Group));

            var saved = PostBulk(browser, url, form, "1", "3", "2");
            Assert.Contains("\"status\":\"ok\"", saved.Html);
            Assert.Equal(new int?[] { 1, 3, 2 }, review.Submissions.Select((s, i) => RankOf(review, i)).ToArray());
            // PostBulk builds each comment from its rank, so the second application, ranked 3,
            // holds 'Comment 3'.
            Assert.Equal("Comment 3", Db.Scalar("select Comment from Gm_SubmissionRankings where SubmissionId = @p0", review.Submissions[1]));
        }

        [Fact]
        public void ReviewerSubmitsAsksForUnlockAdministratorUnlocksAndReviewerClears()
        {
            var review = AddReview("rvs", RankAll, false, 3);
            // Ranks 2 and 5 plus a conflict with no rank make the queue warn that rankings do not
            // start from 1.
            AddRanking(review, 0, 2, false, null);
            AddRanking(review, 1, 5, false, null);
            AddRanking(review, 2, null, true, null);
            var reviewer = new Browser();
            var queue = reviewer.SignIn("rvs_rev", Password);
            Assert.Contains("data-warning=\"Your rankings do not start from 1.", queue.Html);

            // Submitting renumbers 2 and 5 to 1 and 2, keeps the conflict unranked, locks the
            // group and leads to the confirmation page.
            var confirmation = reviewer.Post(queue, null, "btnSubmit_0");
            Assert.Equal("/Applications/RankingsConfirmation.aspx", confirmation.Url);
            Assert.Contains("Return to the review queue", confirmation.Html);
            Assert.Equal(new int?[] { 1, 2, null }, review.Submissions.Select((s, i) => RankOf(review, i)).ToArray());
            Assert.Equal(1L, Locks(review));

            queue = reviewer.Get(Href(confirmation, "hlReturnToReviewQueue"));
            // A locked group shows neither its Submit button nor Edit links.
            Assert.DoesNotContain("btnSubmit_0", queue.Html);
            Assert.DoesNotContain("SubmissionRankings/Edit", queue.Html);
            // Asking to unlock only sends mail to administrators; the lock stays.
            var requested = reviewer.Post(queue, null, "btnUnlock_0");
            Assert.Contains("Your request to unlock has been sent", requested.Html);
            Assert.Contains(SiteFixture.Mails(), m => m.Contains("Subject: Request To Unlock WELVIRIO Reviewer Queue") && m.Contains("Tester, rvs_rev asks to unlock"));
            Assert.Equal(1L, Locks(review));

            var admin = new Browser();
            admin.SignIn("admin", "Admin#2026");
            var adminQueue = admin.Get("/Applications/ReviewerQueue.aspx?actsAsUserId=" + review.Reviewer);
            Assert.Contains("value=\"Unlock\"", adminQueue.Html);
            // An administrator's unlock removes the lock row and mails the reviewer.
            admin.Post(adminQueue, null, "btnUnlock_0");
            Assert.Equal(0L, Locks(review));
            Assert.Contains(SiteFixture.Mails(), m => m.Contains("To: rvs_rev@localhost") && m.Contains("rvs Grant has been unlocked"));

            queue = reviewer.Get("/Applications/ReviewerQueue.aspx");
            // The clear link is a postback; its target is read from the HTML-encoded __doPostBack
            // call.
            var target = Regex.Match(queue.Html, @"__doPostBack\(&#39;([^&]*lbClearRankings)&#39;").Groups[1].Value;
            reviewer.Post(queue, new Dictionary<string, string> { { "__EVENTTARGET", target } });
            Assert.Equal(0L, Db.Scalar("select count(*) from Gm_SubmissionRankings where GroupId = @p0", review.Group));
        }

        [Fact]
        public void ReviewerDownloadsScoreSheetWithAndWithoutComments()
        {
            // ScoreAll with ties allowed makes the queue offer a score sheet, and the stored rank
            // 7 shows as the score.
            var review = AddReview("rve", ScoreAll, true, 2);
            AddRanking(review, 0, 7, false, "Fund it");
            var browser = new Browser();
            var queue = browser.SignIn("rve_rev", Password);
            Assert.Contains("Export Score Sheet", queue.Html);
            Assert.Contains("Print.aspx?groupId=" + review.Group + "&amp;actsAsUserId=" + review.Reviewer, queue.Html);

            var sheet = browser.Get(Href(queue, "hlExportRankSheet"));
            Assert.Contains("rve Grant", sheet.Html);
            // The sheet lists score, last name and first name per application, without a comment
            // column.
            Assert.Contains("<tr><td>7</td><td>Tester</td><td>rve_app1</td>", sheet.Html);
            Assert.DoesNotContain("Comment", sheet.Html);

            var withComments = browser.Get(Href(queue, "hlExportRankSheetWithComments"));
            Assert.Contains("<th>Comment</th>", withComments.Html);
            Assert.Contains("<td>Fund it</td>", withComments.Html);
        }

        [Fact]
        public void AdministratorPicksReviewerRanksAndSubmitsOnTheirBehalf()
        {
            var review = AddReview("rva", RankAll, false, 2);
            var other = Db.AddUser("rva_other", Password, reviewer: true);
            var admin = new Browser();
            admin.SignIn("admin", "Admin#2026");
            // Acting for a reviewer with no group shows none of the seeded grant.
            var queue = admin.Get("/Applications/ReviewerQueue.aspx?actsAsUserId=" + other);
            Assert.DoesNotContain("rva Grant", queue.Html);
            // Picking a reviewer posts the drop-down as the event target, which redirects to the
            // queue acting for that reviewer.
            var picked = admin.Post(queue, new Dictionary<string, string> { { "ddlReviewers", review.Reviewer.ToString() }, { "__EVENTTARGET", queue.Name("ddlReviewers") } });
            Assert.Equal("/Applications/ReviewerQueue.aspx?actsAsUserId=" + review.Reviewer, picked.Url);
            Assert.Contains("rva Grant", picked.Html);

            SaveDialog(admin, LinkTo(picked, "submissionId=" + review.Submissions[0]), "1", "Seen by admin");
            SaveDialog(admin, LinkTo(picked, "submissionId=" + review.Submissions[1]), "2", null);
            // Rankings saved by the administrator are stored under the reviewer's id.
            Assert.Equal(review.Reviewer, Db.Scalar("select ReviewerUserId from Gm_SubmissionRankings where SubmissionId = @p0", review.Submissions[0]));

            // A fresh GET gives the Submit postback the page's current state after the Ajax saves.
            var confirmation = admin.Post(admin.Get(picked.Url), null, "btnSubmit_0");
            Assert.Equal("/Applications/RankingsConfirmation.aspx?actsAsUserId=" + review.Reviewer, confirmation.Url);
            // The lock is likewise stored for the reviewer, not the administrator.
            Assert.Equal(1L, Db.Scalar("select count(*) from Gm_RankingLocks where GroupId = @p0 and ReviewerUserId = @p1", review.Group, review.Reviewer));
        }

        [Fact]
        public void SubmitRenumbersRanksWithAndWithoutTies()
        {
            // Ranks 3, 3 and 7 renumber to 1, 2, 3 without ties and to 1, 1, 2 with them. They are
            // sorted before comparing because the order of the tied pair is not fixed.
            foreach (var ties in new[] { false, true })
            {
                var name = ties ? "rvt_ties" : "rvt_noties";
                var review = AddReview(name, RankOpenNumber, ties, 3);
                AddRanking(review, 0, 3, false, null);
                AddRanking(review, 1, 3, false, null);
                AddRanking(review, 2, 7, false, null);
                var browser = new Browser();
                browser.Post(browser.SignIn(name + "_rev", Password), null, "btnSubmit_0");
                var ranks = review.Submissions.Select((s, i) => RankOf(review, i)).OrderBy(r => r).ToArray();
                Assert.Equal(ties ? new int?[] { 1, 1, 2 } : new int?[] { 1, 2, 3 }, ranks);
            }
        }

        [Fact]
        public void LockedGroupIsReadOnlyForReviewerButNotForAdministrator()
        {
            var review = AddReview("rvl", RankAll, false, 2);
            AddRanking(review, 0, 1, false, null);
            // The lock is inserted directly, as if the reviewer had submitted.
            Db.Scalar("insert into Gm_RankingLocks (RoundId, GroupId, ReviewerUserId) values (@p0, @p1, @p2)", review.Round, review.Group, review.Reviewer);

            var queue = new Browser().SignIn("rvl_rev", Password);
            Assert.DoesNotContain("SubmissionRankings/", queue.Html);
            Assert.DoesNotContain("btnSubmit_0", queue.Html);
            Assert.DoesNotContain("lbClearRankings", queue.Html);
            // The reviewer sees only 'Request Unlock', with no ranking links, Submit or Clear.
            Assert.Contains("value=\"Request Unlock\"", queue.Html);

            var admin = new Browser();
            admin.SignIn("admin", "Admin#2026");
            var adminQueue = admin.Get("/Applications/ReviewerQueue.aspx?actsAsUserId=" + review.Reviewer);
            // An administrator acting for the reviewer still gets the Edit and New ranking links
            // on the locked group.
            Assert.Contains("SubmissionRankings/Edit/", adminQueue.Html);
            Assert.Contains("SubmissionRankings/New/", adminQueue.Html);
        }

        [Fact]
        public void ReviewerCannotActForAnotherReviewer()
        {
            var mine = AddReview("rvx", RankAll, false, 1);
            var theirs = AddReview("rvy", RankAll, false, 1);
            var theirRanking = AddRanking(theirs, 0, 1, false, "Theirs");
            var browser = new Browser();
            browser.SignIn("rvx_rev", Password);

            // A reviewer's actsAsUserId is not honoured: the queue stays their own.
            var queue = browser.Get("/Applications/ReviewerQueue.aspx?actsAsUserId=" + theirs.Reviewer);
            Assert.Contains("rvx Grant", queue.Html);
            Assert.DoesNotContain("rvy Grant", queue.Html);

            var url = "/mvc/SubmissionRankings/New/?roundId=" + mine.Round + "&groupId=" + mine.Group + "&submissionId=" + mine.Submissions[0] + "&actsAsUserId=" + theirs.Reviewer;
            // Even with the other reviewer's id in the address, the ranking is saved under the
            // signed-in reviewer.
            SaveDialog(browser, url, "1", null);
            Assert.Equal(mine.Reviewer, Db.Scalar("select ReviewerUserId from Gm_SubmissionRankings where SubmissionId = @p0", mine.Submissions[0]));

            // Another reviewer's ranking answers Not Found on both GET and POST, and its comment
            // is left unchanged.
            Assert.Equal(HttpStatusCode.NotFound, browser.Ajax(HttpMethod.Get, "/mvc/SubmissionRankings/Edit/" + theirRanking + "?actsAsUserId=" + theirs.Reviewer).Status);
            var edit = browser.Ajax(HttpMethod.Post, "/mvc/SubmissionRankings/Edit/" + theirRanking + "?actsAsUserId=" + theirs.Reviewer,
                new Dictionary<string, string> { { "SelectedRank", "Conflict" }, { "Comment", "Mine now" } });
            Assert.Equal(HttpStatusCode.NotFound, edit.Status);
            Assert.Equal("Theirs", Db.Scalar("select Comment from Gm_SubmissionRankings where SubmissionRankingId = @p0", theirRanking));
        }

        private class Review
        {
            /// <summary>
            /// Ids AddReview creates; Submissions are in applicant order (_app1 first).
            /// </summary>
            public int Reviewer, Grant, Round, Group;
            public int[] Submissions;
        }

        /// <summary>
        /// A grant with one round and one group: the reviewer (new unless given) sits in it, with
        /// one submitted application per new applicant ({name}_app1, ...).
        /// </summary>
        private static Review AddReview(string name, int method, bool allowTies, int applicants, int? reviewer = null, DateTime? end = null)
        {
            var review = new Review { Reviewer = reviewer ?? Db.AddUser(name + "_rev", Password, reviewer: true) };
            // The application window runs 60 days up to the end date (30 days ahead by default),
            // and the round is due 10 days after it. An end date two years back makes the grant
            // old enough to hide behind 'show all'.
            var endDate = end ?? DateTime.Now.AddDays(30);
            review.Grant = (int)Db.Scalar("insert into Gm_Grants (Name, GrantTypeId, ApplicationStartDate, ApplicationEndDate) values (@p0, 2, @p1, @p2) returning GrantId",
                name + " Grant", endDate.AddDays(-60), endDate);
            var form = (int)Db.Scalar("insert into Gm_Forms (GrantId, FormType) values (@p0, 'Application') returning FormId", review.Grant);
            review.Round = (int)Db.Scalar("insert into Gm_Rounds (Number, DueDate, RankingMethod, AllowTies, Active, GrantId) values (1, @p0, @p1, @p2, true, @p3) returning RoundId",
                endDate.AddDays(10), method, allowTies, review.Grant);
            review.Group = (int)Db.Scalar("insert into Gm_Groups (Number, Name, Active, RoundId) values (1, 'Group 1', true, @p0) returning GroupId", review.Round);
            Db.Scalar("insert into Gm_GroupMembers (GroupId, UserId) values (@p0, @p1)", review.Group, review.Reviewer);
            review.Submissions = new int[applicants];
            for (int i = 0; i < applicants; i++)
            {
                var applicant = Db.AddUser(name + "_app" + (i + 1), Password, applicant: true);
                // Each application is created by and for its applicant, with SubmissionStatus 2
                // and submitted now, then placed in the round and the group.
                review.Submissions[i] = (int)Db.Scalar("insert into Gm_Submissions (FormId, SubmissionStatus, Active, CreatedByUserId, CreatedForUserId, SubmittedAt) values (@p0, 2, true, @p1, @p1, now()) returning SubmissionId", form, applicant);
                var roundSubmission = (int)Db.Scalar("insert into Gm_RoundSubmissions (RoundId, SubmissionId) values (@p0, @p1) returning RoundSubmissionId", review.Round, review.Submissions[i]);
                Db.Scalar("insert into Gm_RoundSubmissionGroups (GroupId, RoundSubmissionId) values (@p0, @p1)", review.Group, roundSubmission);
            }
            return review;
        }

        private static int AddRanking(Review review, int index, int? rank, bool conflict, string comment)
        {
            // A null rank with conflict true stores a conflict without a rank.
            return (int)Db.Scalar("insert into Gm_SubmissionRankings (Rank, Conflict, Comment, RoundId, GroupId, ReviewerUserId, SubmissionId) values (@p0, @p1, @p2, @p3, @p4, @p5, @p6) returning SubmissionRankingId",
                rank, conflict, comment, review.Round, review.Group, review.Reviewer, review.Submissions[index]);
        }

        private static int? RankOf(Review review, int index)
        {
            // Reads the rank by submission and reviewer, so a test can check it without knowing
            // the ranking id.
            var rank = Db.Scalar("select Rank from Gm_SubmissionRankings where SubmissionId = @p0 and ReviewerUserId = @p1", review.Submissions[index], review.Reviewer);
            // A null rank, such as a conflict's, comes back as null instead of failing the cast.
            return rank is DBNull ? (int?)null : (int)rank;
        }

        private static object Locks(Review review)
        {
            // count(*) comes back as a long, so tests compare with 1L and 0L.
            return Db.Scalar("select count(*) from Gm_RankingLocks where GroupId = @p0", review.Group);
        }

        /// <summary>Opens a ranking dialog as the page's script does and saves it with this rank and comment.</summary>
        private static Page SaveDialog(Browser browser, string url, string rank, string comment)
        {
            // The dialog form is fetched first so its hidden fields, such as round, group and
            // submission, are posted back. A null comment is sent as an empty field.
            var fields = browser.Ajax(HttpMethod.Get, url).FormFields();
            fields["SelectedRank"] = rank;
            fields["Comment"] = comment ?? "";
            return browser.Ajax(HttpMethod.Post, url, fields);
        }

        private static Page PostBulk(Browser browser, string url, Page form, params string[] ranks)
        {
            // Row i of the form takes ranks[i], so the ranks line up with the applications in the
            // order the form lists them.
            var fields = form.FormFields();
            for (int i = 0; i < ranks.Length; i++)
            {
                fields["Rankings[" + i + "].SelectedRank"] = ranks[i];
                fields["Rankings[" + i + "].Comment"] = "Comment " + ranks[i];
            }
            return browser.Ajax(HttpMethod.Post, url, fields);
        }

        /// <summary>The address of the link whose ID ends with the given one, as the browser resolves it.</summary>
        private static string Href(Page page, string id)
        {
            // Matches the first anchor whose id attribute ends with the given ID, then reads its
            // href.
            var tag = Regex.Match(page.Html, "<a [^>]*id=\"[^\"]*" + id + "\"[^>]*>").Value;
            return Resolve(page, Regex.Match(tag, "href=\"([^\"]*)\"").Groups[1].Value);
        }

        /// <summary>The address of the first ranking link whose address contains the given text.</summary>
        private static string LinkTo(Page page, string part)
        {
            // Addresses are decoded so '&amp;' becomes '&'. The text must be followed by '&', '?'
            // or the end, so 'submissionId=1' does not match 'submissionId=12'.
            var href = Regex.Matches(page.Html, "href=\"([^\"]*SubmissionRankings/[^\"]*)\"").Cast<Match>()
                .Select(m => m.Groups[1].Value)
                .First(h => Regex.IsMatch(WebUtility.HtmlDecode(h), Regex.Escape(part) + "(&|\\?|$)"));
            return Resolve(page, href);
        }

        private static string Resolve(Page page, string href)
        {
            // A relative or encoded href is resolved against the page's absolute URL, and only
            // path and query are returned, which is the form Browser takes.
            return new Uri(new Uri(SiteFixture.BaseUrl + page.Url), WebUtility.HtmlDecode(href)).PathAndQuery;
        }
    }
}
