/*
 * End-to-end and unit tests for review rounds and groups. Each site test builds its own grant
 * through Review, drives the pages and dialogs with an administrator's browser, and checks both
 * the rendered HTML and the database rows. Click, Submit and Attr stand in for the page's postback
 * links and dialog scripts by reading the returned HTML with regular expressions. The two unit
 * tests at the end build Round, Group and ranking objects in memory and run the rankings
 * computation of GroupReviewerRows and GroupReviewerColumns through small probe subclasses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Web.UI.WebControls;
using Xunit;
using ZalmeTra.App.Controls;
using ZalmeTra.App.Models;
using Group = ZalmeTra.App.Models.Group;

namespace ZalmeTra.App.Tests
{
    /// <summary>
    /// Review rounds and groups: Rounds/List.aspx with its dialogs, Rounds/Export.aspx, and the
    /// rankings they compute and remove.
    /// </summary>
    [Collection("Site")]
    public class RoundsTests
    {
        [Fact]
        public void AdministratorAddsRoundsAndGroupsSeesRanksInBothLayoutsSortedAndDeletes()
        {
            // Each test passes its own login prefix, so several tests can share the site
            // collection without their users or grants colliding.
            var grant = new Review("rdlist");
            var list = grant.Browser.Post(grant.List(), null, "btnAddRound");
            // Round numbers start at 1 per grant, so the first added round is looked up by number
            // rather than taken from the page.
            var roundId = grant.RoundId(1);
            Assert.Contains("Round 1 (0)", list.Html);

            // Including three applications before any group exists puts all three under "Not in a
            // group", which the next assertions read from that table only.
            grant.Include(roundId, grant.Adams, grant.Baker, grant.Chen);
            list = Click(grant.Browser, grant.List(), "btnAddGroup_" + roundId);
            list = Click(grant.Browser, list, "btnAddGroup_" + roundId);
            Assert.Contains("Group 2 (0)", list.Html);
            // The lazy match stops at the first closing table tag after the heading, so names
            // found later in other tables cannot satisfy the checks below.
            var unassigned = Regex.Match(list.Html, "Not in a group.*?</table>", RegexOptions.Singleline).Value;
            Assert.Contains("Tester, rdlistadams", unassigned);
            Assert.Contains("Study of rdlistchen", unassigned);

            var group1 = grant.GroupId(roundId, 1);
            // Both reviewers rank the same two applications in the same way: adams 2 and baker 1.
            // The averages are therefore exactly 1.00 for baker and 2.00 for adams.
            grant.Assign(group1, grant.Adams, grant.Baker);
            grant.Rank(roundId, group1, grant.Reviewer1, grant.Adams, 2, grant.Baker, 1);
            grant.Rank(roundId, group1, grant.Reviewer2, grant.Adams, 2, grant.Baker, 1);

            // A sort column that does not exist (a typed address) leaves the order as it is.
            Assert.Contains("Group 1 (2)", grant.Browser.Get(grant.ListUrl + "&sortColumn=nosuch").Html);
            var columns = grant.Browser.Get(grant.ListUrl);
            // In the default column layout baker comes first with one rank cell per reviewer (1
            // and 1), average 1.00 and overall 1, followed by adams with 2.00 and overall 2. Flat
            // lets the dots here span what were line breaks.
            Assert.Matches("rdlistbaker</a>.*?>1</td>\\s*<td[^>]*>1</td>\\s*<td class=\"average\">1.00</td>\\s*<td class=\"overall\">1</td>.*rdlistadams</a>.*?<td class=\"average\">2.00</td>\\s*<td class=\"overall\">2</td>",
                Flat(columns.Html));
            var byName = Flat(grant.Browser.Get(grant.ListUrl + "&layout=column&sortColumn=name&sortDirection=desc").Html);
            Assert.True(byName.IndexOf("rdlistbaker</a>") < byName.IndexOf("rdlistadams</a>"));
            // The reviewer's user id serves as the sort column. Descending by rev1's ranks puts
            // adams (2) above baker (1), the reverse of the name order checked just before.
            var byReviewer = Flat(grant.Browser.Get(grant.ListUrl + "&layout=column&sortColumn=" + grant.Reviewer1 + "&sortDirection=desc").Html);
            Assert.True(byReviewer.IndexOf("rdlistadams</a>") < byReviewer.IndexOf("rdlistbaker</a>"));

            // The row layout lists each application with one row per reviewer. Sorting by average
            // descending puts adams (2.00, rev1 rank 2) before baker, and the page offers a
            // reviewer sort link.
            var rows = Flat(grant.Browser.Get(grant.ListUrl + "&layout=row&sortColumn=averageranking&sortDirection=desc").Html);
            Assert.Matches("rdlistadams</a>.*?<td class=\"average\">2.00</td>.*?rdlistrev1</td>\\s*<td class=\"rank\"[^>]*>2</td>.*rdlistbaker</a>", rows);
            Assert.Contains("sortColumn=reviewer", rows);

            // Deleting group 1 also deletes the round's rankings and renumbers the remaining
            // group. The list then shows a single "Group 1 (0)" and no Group 2, and the rankings
            // table holds no row for the round.
            list = Click(grant.Browser, grant.List(), "btnDeleteGroup_" + group1);
            Assert.Contains("Group 1 (0)", list.Html);
            Assert.DoesNotContain("Group 2", list.Html);
            Assert.Equal(0L, Db.Scalar("select count(*) from Gm_SubmissionRankings where RoundId = @p0", roundId));

            // Deleting the round leaves no round row for the grant at all.
            list = Click(grant.Browser, list, "btnDeleteRound_" + roundId);
            Assert.DoesNotContain("Round 1", list.Html);
            Assert.Equal(0L, Db.Scalar("select count(*) from Gm_Rounds where GrantId = @p0", grant.Id));
        }

        [Fact]
        public void AdministratorEditsRoundAndChoosesItsApplications()
        {
            var grant = new Review("rdround");
            grant.Browser.Post(grant.List(), null, "btnAddRound");
            var roundId = grant.RoundId(1);
            // The edit link is relative to the Rounds folder, which is why the dialog below is
            // fetched at the absolute /mvc address.
            Assert.Contains("href=\"../mvc/Rounds/Edit/" + roundId + "\"", grant.List().Html);

            // A new round starts with RankAll selected in its edit dialog.
            var edit = grant.Browser.Ajax(HttpMethod.Get, "/mvc/Rounds/Edit/" + roundId);
            Assert.Contains("<option selected=\"selected\" value=\"RankAll\">", edit.Html);
            // Only the listed fields are overridden; every other input and select goes back with
            // the value the dialog showed. The due date then appears in the round's heading on the
            // list.
            Assert.Equal(HttpStatusCode.OK, Submit(grant.Browser, edit, null, new Dictionary<string, string>
                { { "RankingMethod", "ScoreMinimumNumber" }, { "RankingMinimum", "2" }, { "AllowTies", "true" }, { "DueDate", "12/24/2026" } }).Status);
            Assert.Contains("Round 1 (0) - Due: 12/24/2026", grant.List().Html);
            Assert.Contains("<option selected=\"selected\" value=\"ScoreMinimumNumber\">", grant.Browser.Ajax(HttpMethod.Get, "/mvc/Rounds/Edit/" + roundId).Html);
            Assert.Contains("Export Score Sheet", grant.List().Html);

            // After adams and baker are included, the eligible dialog still lists chen, posts to
            // the IncludedSubmissions action, and shows baker's box already checked.
            grant.Include(roundId, grant.Adams, grant.Baker);
            var eligible = grant.Browser.Ajax(HttpMethod.Get, "/mvc/Rounds/EligibleSubmissions/" + roundId);
            Assert.Contains("Tester, rdroundchen", eligible.Html);
            Assert.Contains("/mvc/Rounds/IncludedSubmissions/" + roundId, eligible.Html);
            Assert.Matches("checked=\"checked\" />\\s*</td>\\s*<td><label[^>]*>Tester, rdroundbaker", eligible.Html);

            // A ranking of an application taken out of the round goes with it.
            Db.Scalar("insert into Gm_SubmissionRankings (Rank, RoundId, ReviewerUserId, SubmissionId) values (1, @p0, @p1, @p2)", roundId, grant.Reviewer1, grant.Adams);
            Submit(grant.Browser, eligible, name => name.Contains("baker") || name.Contains("chen"));
            Assert.Contains("Round 1 (2)", grant.List().Html);
            // The prefix "rdround" is seven characters, so substr from position 8 leaves the bare
            // names. The included set is therefore "baker chen", in login order.
            Assert.Equal("baker chen", Db.Scalar("select string_agg(substr(u.Login, 8), ' ' order by u.Login) from Gm_RoundSubmissions rs join Gm_Submissions s using (SubmissionId) join Gm_Users u on u.UserId = s.CreatedForUserId where rs.RoundId = @p0", roundId));
            Assert.Equal(0L, Db.Scalar("select count(*) from Gm_SubmissionRankings where RoundId = @p0", roundId));
        }

        [Fact]
        public void AdministratorNamesGroupChoosesItsApplicationsReviewersAndWeights()
        {
            var grant = new Review("rdgroup");
            grant.Browser.Post(grant.List(), null, "btnAddRound");
            var roundId = grant.RoundId(1);
            grant.Include(roundId, grant.Adams, grant.Baker, grant.Chen);
            Click(grant.Browser, grant.List(), "btnAddGroup_" + roundId);
            var groupId = grant.GroupId(roundId, 1);

            var edit = grant.Browser.Ajax(HttpMethod.Get, "/mvc/Groups/Edit/" + groupId);
            // An ampersand in the name is stored as typed and HTML-encoded when the list renders
            // it.
            Submit(grant.Browser, edit, null, new Dictionary<string, string> { { "Name", "Heart & Lungs" } });
            Assert.Contains("Group Heart &amp; Lungs (0)", grant.List().Html);

            // Every box whose label lacks "chen" is ticked, so adams and baker join the group and
            // its count becomes 2.
            Submit(grant.Browser, grant.Browser.Ajax(HttpMethod.Get, "/mvc/Groups/Submissions/" + groupId), name => !name.Contains("chen"));
            Assert.Contains("Group Heart &amp; Lungs (2)", grant.List().Html);
            Assert.Matches("checked=\"checked\" />\\s*</td>\\s*<td><label[^>]*>Tester, rdgroupadams", grant.Browser.Ajax(HttpMethod.Get, "/mvc/Groups/Submissions/" + groupId).Html);

            var reviewers = grant.Browser.Ajax(HttpMethod.Get, "/mvc/Groups/Reviewers/" + groupId);
            // Only rev2 is ticked. The members table then holds just rev2's id, and rev1 is left
            // out of the group.
            Submit(grant.Browser, reviewers, name => name.Contains("rdgrouprev2"));
            Assert.Equal(grant.Reviewer2.ToString(), Db.Scalar("select string_agg(UserId::text, ' ') from Gm_GroupMembers where GroupId = @p0", groupId));
            Assert.Contains("Tester, rdgrouprev2", grant.List().Html);

            // A weight that is not a number is saved as 0; the others as typed.
            var weights = grant.Browser.Ajax(HttpMethod.Get, "/mvc/Groups/RankWeights/" + groupId);
            // The weights dialog opens with a default of 2 in the second position.
            Assert.Contains("name=\"Weights[1].Weight\" value=\"2\"", weights.Html);
            // The tick rule passes every label, so every checkbox in the weights dialog is sent
            // checked. That ticked box is what turns WeightedRanking on, as the stored flag and
            // the re-rendered checked box show.
            Assert.Equal(HttpStatusCode.OK, Submit(grant.Browser, weights, name => true,
                new Dictionary<string, string> { { "Weights[0].Weight", "10" }, { "Weights[1].Weight", "five" } }).Status);
            // Position 1 keeps the typed 10, and position 2's "five" is stored as 0.
            Assert.Equal("1=10 2=0", Db.Scalar("select string_agg(Position || '=' || Weight, ' ' order by Position) from Gm_RankWeights where GroupId = @p0", groupId));
            Assert.Equal(true, Db.Scalar("select WeightedRanking from Gm_Groups where GroupId = @p0", groupId));
            Assert.Contains("checked=\"checked\"", grant.Browser.Ajax(HttpMethod.Get, "/mvc/Groups/RankWeights/" + groupId).Html);
        }

        [Fact]
        public void AdministratorMovesOneApplicationToAnotherGroup()
        {
            var grant = new Review("rdmove");
            grant.Browser.Post(grant.List(), null, "btnAddRound");
            var roundId = grant.RoundId(1);
            grant.Include(roundId, grant.Adams, grant.Baker);
            Click(grant.Browser, Click(grant.Browser, grant.List(), "btnAddGroup_" + roundId), "btnAddGroup_" + roundId);
            var group1 = grant.GroupId(roundId, 1);
            var group2 = grant.GroupId(roundId, 2);
            grant.Assign(group1, grant.Adams, grant.Baker);
            // rev1 ranks adams 1 and baker 2 in group 1, so moving one of them shows which of the
            // two rankings goes.
            grant.Rank(roundId, group1, grant.Reviewer1, grant.Adams, 1, grant.Baker, 2);

            // The edit links on the list use the RoundSubmission id, the row joining a submission
            // to the round, and not the submission id.
            var adams = Db.Scalar("select RoundSubmissionId from Gm_RoundSubmissions where RoundId = @p0 and SubmissionId = @p1", roundId, grant.Adams);
            var baker = Db.Scalar("select RoundSubmissionId from Gm_RoundSubmissions where RoundId = @p0 and SubmissionId = @p1", roundId, grant.Baker);
            var list = grant.List();
            Assert.Contains("href=\"/mvc/RoundSubmissions/Edit/" + adams + "\"", list.Html);
            Assert.Contains("href=\"/mvc/RoundSubmissions/Edit/" + baker + "\"", list.Html);

            var dialog = grant.Browser.Ajax(HttpMethod.Get, "/mvc/RoundSubmissions/Edit/" + adams);
            Assert.Contains("<option value=\"" + group1 + "\" selected=\"selected\">Group 1</option>", dialog.Html);
            // Changing SelectedGroup.Id to group 2 moves adams out of group 1 and deletes adams's
            // group 1 ranking. Baker's ranking stays.
            Submit(grant.Browser, dialog, null, new Dictionary<string, string> { { "SelectedGroup.Id", group2.ToString() } });
            // Its ranking in the group it left goes with it; the other application's stays.
            Assert.Equal(grant.Baker.ToString(), Db.Scalar("select string_agg(SubmissionId::text, ' ') from Gm_SubmissionRankings where GroupId = @p0", group1));
            Submit(grant.Browser, grant.Browser.Ajax(HttpMethod.Get, "/mvc/RoundSubmissions/Edit/" + baker), null, new Dictionary<string, string> { { "SelectedGroup.Id", group2.ToString() } });

            // After both moves each RoundSubmission maps to group 2, so the aggregate is group 2's
            // id twice.
            Assert.Equal(group2 + " " + group2, Db.Scalar("select string_agg(GroupId::text, ' ') from Gm_RoundSubmissionGroups where RoundSubmissionId in (@p0, @p1)", adams, baker));
            list = grant.List();
            Assert.Contains("Group 1 (0)", list.Html);
            Assert.Contains("Group 2 (2)", list.Html);
            Assert.DoesNotContain("Not in a group", list.Html);
        }

        [Fact]
        public void AdministratorDownloadsRankSheetOfRoundAndGroup()
        {
            var grant = new Review("rdsheet");
            grant.Browser.Post(grant.List(), null, "btnAddRound");
            var roundId = grant.RoundId(1);
            grant.Include(roundId, grant.Adams, grant.Baker, grant.Chen);
            Click(grant.Browser, grant.List(), "btnAddGroup_" + roundId);
            var groupId = grant.GroupId(roundId, 1);
            grant.Assign(groupId, grant.Adams, grant.Baker);
            grant.Rank(roundId, groupId, grant.Reviewer1, grant.Adams, 1, grant.Baker, 2);
            // The comment holds angle brackets, so the sheet must show it HTML-escaped.
            Db.Scalar("update Gm_SubmissionRankings set Comment = 'Strong <aims>' where ReviewerUserId = @p0 and SubmissionId = @p1", grant.Reviewer1, grant.Adams);

            var list = grant.List();
            // The export link on the list carries the grant, the round and a sort column. It is
            // read from the page, and &amp; is decoded before it is requested relative to
            // /Rounds/.
            var href = WebUtility.HtmlDecode(Regex.Match(list.Html, "href=\"(Export.aspx\\?grantId=" + grant.Id + "&amp;roundId=" + roundId + "&amp;sortColumn=[^\"]*)\"").Groups[1].Value);
            var sheet = grant.Browser.Get("/Rounds/" + href);
            Assert.Equal(HttpStatusCode.OK, sheet.Status);
            var html = Flat(sheet.Html);
            Assert.Contains("<h3>Round 1</h3>", html);
            // The header has the project-title column, because the title object was created with
            // ForRankSheet, then one column per reviewer, then Comments.
            Assert.Matches("<th>Project title</th>.*<th>Tester, rdsheetrev1</th>\\s*<th>Comments</th>", html);
            // The title text appears in two adjacent cells of adams's row, followed by rev1's rank
            // 1 and the escaped comment.
            Assert.Matches("rdsheetadams</a>.*?<td>Study of rdsheetadams</td>\\s*<td>Study of rdsheetadams</td>.*?<td class=\"rank\"[^>]*>1</td>\\s*<td>Strong &lt;aims&gt;</td>", html);
            Assert.Matches("Not in a group.*rdsheetchen", html);
            // The sheet is a plain page: it carries no form.
            Assert.DoesNotContain("<form", html);

            // A group's sheet takes groupId and honours the same sort parameters. Name descending
            // puts baker above adams.
            var groupSheet = Flat(grant.Browser.Get("/Rounds/Export.aspx?grantId=" + grant.Id + "&roundId=" + roundId + "&groupId=" + groupId + "&sortColumn=name&sortDirection=desc").Html);
            Assert.True(groupSheet.IndexOf("rdsheetbaker</a>") < groupSheet.IndexOf("rdsheetadams</a>"));

            // The sheets are the administrator's, as Rounds/List is: a reviewer is turned away.
            var reviewer = new Browser();
            // The reviewer logs in with the reviewer login the Review constructor created for this
            // grant.
            reviewer.SignIn(grant.Prefix + "rev1", "Review#1");
            // The reviewer's request ends at the access-denied page instead of the sheet.
            Assert.Equal("/AccessDenied.aspx", reviewer.Get("/Rounds/" + href).Url);
        }

        [Fact]
        public void RankingsOfGroupGoWhenItsApplicationsOrReviewersChange()
        {
            var grant = new Review("rdkeep");
            grant.Browser.Post(grant.List(), null, "btnAddRound");
            var roundId = grant.RoundId(1);
            grant.Include(roundId, grant.Adams, grant.Baker, grant.Chen);
            Click(grant.Browser, Click(grant.Browser, grant.List(), "btnAddGroup_" + roundId), "btnAddGroup_" + roundId);
            var groupId = grant.GroupId(roundId, 1);
            var other = grant.GroupId(roundId, 2);
            // Baker belongs to both groups, so a ranking of baker can exist once per group for the
            // same reviewer.
            grant.Assign(groupId, grant.Adams, grant.Baker);
            grant.Assign(other, grant.Baker, grant.Chen);
            grant.Rank(roundId, groupId, grant.Reviewer1, grant.Adams, 1, grant.Baker, 2);
            grant.Rank(roundId, groupId, grant.Reviewer2, grant.Adams, 2, grant.Baker, 1);
            // rev1 also reviews in the round's other group; those rankings are not this group's.
            grant.Rank(roundId, other, grant.Reviewer1, grant.Baker, 1, grant.Chen, 2);
            // "rdkeep" is six characters, so substr from 7 drops the prefix. Each ranking reads as
            // application/reviewer/group number, sorted so that the expected strings are stable.
            Func<string> left = () => (string)Db.Scalar("select string_agg(substr(u.Login, 7) || '/' || substr(r.Login, 7) || '/' || g.Number, ' ' order by u.Login, r.Login, g.Number) from Gm_SubmissionRankings k " +
                "join Gm_Submissions s using (SubmissionId) join Gm_Users u on u.UserId = s.CreatedForUserId join Gm_Users r on r.UserId = k.ReviewerUserId join Gm_Groups g on g.GroupId = k.GroupId where k.RoundId = @p0", roundId);

            // Keeping only baker in group 1 deletes the adams rankings in group 1: adams/rev1/1
            // and adams/rev2/1. Everything in group 2 and baker's group 1 rankings remain.
            Submit(grant.Browser, grant.Browser.Ajax(HttpMethod.Get, "/mvc/Groups/Submissions/" + groupId), name => name.Contains("baker"));
            Assert.Equal("baker/rev1/1 baker/rev1/2 baker/rev2/1 chen/rev1/2", left());

            // Keeping only rev2 in group 1 deletes rev1's group 1 ranking of baker, while rev1's
            // group 2 rankings of baker and chen stay.
            Submit(grant.Browser, grant.Browser.Ajax(HttpMethod.Get, "/mvc/Groups/Reviewers/" + groupId), name => name.Contains("rev2"));
            Assert.Equal("baker/rev1/2 baker/rev2/1 chen/rev1/2", left());
        }

        [Fact]
        public void AverageCountsEachMemberOnceWithoutConflictsAndTiesShareOverallRank()
        {
            // The remaining tests use no database: the models are wired by hand and the probes run
            // the layout controls' OnLoad computation on them.
            var round = new Round { Id = 1, RankingMethod = RankingMethod.RankAll };
            var a = new User { Id = 1 };
            var b = new User { Id = 2 };
            var outsider = new User { Id = 3 };
            var group = Group(round, a, b);
            var s = Enumerable.Range(1, 5).Select(i => Entry(round, group, i)).ToList();
            // Rank lists map by position to s[0] to s[4]. Reviewer a ranks 1, 2, 3, 4, and b ranks
            // 2, 2, 1, 2.
            Ranks(round, a, s, 1, 2, 3, 4, null);
            Ranks(round, b, s, 2, 2, 1, 2, null);
            // A second ranking by a for the first application repeats rank 1. If it were counted,
            // s1's average would be (1+1+2)/3 and not the 1.5 expected.
            Ranks(round, a, s, 1, null, null, null, null);
            // The outsider is not a group member, so the rank 1 given to s4 is expected to be
            // ignored: s4 averages (4+2)/2 = 3.
            Ranks(round, outsider, s, null, null, null, 1, null);
            // The fifth application's only ranking is a conflict with no rank. With nothing to
            // average it gets 1000 and comes last.
            round.Rankings.Add(new SubmissionRanking { Round = round, Reviewer = a, Submission = s[4].Submission, Conflict = true });

            new RowsProbe { Round = round, Group = group }.Compute();

            Assert.Equal(new[] { 1.5m, 2m, 2m, 3m, 1000m }, s.Select(x => x.AverageRanking));
            // Averages 1.5, 2, 2, 3 and 1000 yield overall ranks 1, 2, 2, 4 and 5. The tie shares
            // rank 2 and the next place skips to 4.
            Assert.Equal(new[] { 1, 2, 2, 4, 5 }, s.Select(x => x.OverallRanking));
        }

        [Fact]
        public void RankWeightsReplaceRanksAndTheHighestWeightedAverageLeads()
        {
            var round = new Round { Id = 1, RankingMethod = RankingMethod.RankAll };
            var a = new User { Id = 1 };
            var b = new User { Id = 2 };
            var group = Group(round, a, b);
            // With weighting on, rank 1 is worth 10 and rank 2 is worth 4. No weight exists for
            // position 3.
            group.WeightedRanking = true;
            group.Ranks.Add(new RankWeight { Position = 1, Weight = 10 });
            group.Ranks.Add(new RankWeight { Position = 2, Weight = 4 });
            // The fourth application has no ranking yet: it comes last, not first.
            var s = Enumerable.Range(1, 4).Select(i => Entry(round, group, i)).ToList();
            Ranks(round, a, s, 1, 2, 3);
            Ranks(round, b, s, 2, 1, 3);
            // Every value is null, so Ranks adds nothing and a keeps one ranking per application.
            Ranks(round, a, s, null, null, null);

            new ColumnsProbe { Round = round, Group = group }.Compute();

            // s1 and s2 each get one rank 1 and one rank 2, so (10+4)/2 = 7. s3 is ranked 3 by
            // both and is expected at 3. s4 has no rankings and gets 1000.
            Assert.Equal(new[] { 7m, 7m, 3m, 1000m }, s.Select(x => x.AverageRanking));
            // Under weighting the higher average leads: the two 7s share rank 1, s3 is third, and
            // s4 is last despite its 1000.
            Assert.Equal(new[] { 1, 1, 3, 4 }, s.Select(x => x.OverallRanking));

            // The same objects are reused with scores instead of weights. The averages become 1.5,
            // 1.5, 3 and 1000.
            round.RankingMethod = RankingMethod.ScoreAll;
            group.WeightedRanking = false;
            new ColumnsProbe { Round = round, Group = group }.Compute();
            Assert.Equal(new[] { 1.5m, 1.5m, 3m, 1000m }, s.Select(x => x.AverageRanking));
            // Under ScoreAll a higher average is better, so s3's 3 leads, the 1.5 pair shares 2,
            // and the application with no ranking stays fourth.
            Assert.Equal(new[] { 2, 2, 1, 4 }, s.Select(x => x.OverallRanking));
            // The row layout is expected to give the same overall ranks as the column layout for
            // the same data.
            new RowsProbe { Round = round, Group = group }.Compute();
            Assert.Equal(new[] { 2, 2, 1, 4 }, s.Select(x => x.OverallRanking));
        }

        /// <summary>The computation of GroupReviewerRows.OnLoad, on repeaters that render nothing.</summary>
        private class RowsProbe : GroupReviewerRows
        {
            /// <summary>
            /// OnLoad is protected, so the probe subclass exposes it. Fresh repeaters stand where
            /// the control's markup would have created them, so binding has somewhere to go without
            /// a page.
            /// </summary>
            public void Compute()
            {
                rptGroupMembers = new Repeater();
                rptSubmissions = new Repeater();
                OnLoad(EventArgs.Empty);
            }
        }

        private class ColumnsProbe : GroupReviewerColumns
        {
            public void Compute()
            {
                // Gives the columns control the same empty repeaters as RowsProbe, for the same
                // reason.
                rptGroupMembers = new Repeater();
                rptSubmissions = new Repeater();
                OnLoad(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Builds a group with Id 1 holding the given reviewers and attaches it to the round. The
        /// empty Locks list means the computation sees a round with no ranking locks.
        /// </summary>
        private static Group Group(Round round, params User[] members)
        {
            var group = new Group { Id = 1, Round = round };
            foreach (var member in members) group.Members.Add(member);
            round.Groups.Add(group);
            round.Locks = new List<RankingLock>();
            return group;
        }

        private static RoundSubmission Entry(Round round, Group group, int id)
        {
            // Submission and RoundSubmission share the id i. CreatedFor gets an empty user, so the
            // application has an applicant object to render.
            var entry = new RoundSubmission { Id = id, Round = round, Submission = new Submission { Id = id, CreatedFor = new User() } };
            group.Submissions.Add(entry);
            return entry;
        }

        private static void Ranks(Round round, User reviewer, List<RoundSubmission> entries, params int?[] ranks)
        {
            // The position in ranks picks the entry: ranks[i] belongs to entries[i]. A null skips
            // that entry and adds no ranking, so later positions stay aligned. For example, (1,
            // null) ranks only entries[0].
            for (int i = 0; i < ranks.Length; i++)
                if (ranks[i].HasValue)
                    round.Rankings.Add(new SubmissionRanking { Round = round, Reviewer = reviewer, Submission = entries[i].Submission, Rank = ranks[i] });
        }

        /// <summary>Posts the LinkButton whose ID ends with the given text, as its __doPostBack link does.</summary>
        private static Page Click(Browser browser, Page page, string id)
        {
            // In the rendered link the quotes are encoded as &#39;. The capture is the control's
            // full unique name, ending in "$" plus the given ID, which is what the postback
            // expects in __EVENTTARGET.
            var target = Regex.Match(page.Html, "__doPostBack\\(&#39;([^&]*\\$" + Regex.Escape(id) + ")&#39;").Groups[1].Value;
            // An empty match means the page has no such button, and the test fails here rather
            // than posting an empty target.
            Assert.NotEmpty(target);
            return browser.Post(page, new Dictionary<string, string> { { "__EVENTTARGET", target } });
        }

        /// <summary>
        /// Posts a dialog's form to its action as the dialog script does: its inputs and selected options,
        /// with the boxes whose label text passes `tick` checked (as shown when null) and `set` typed in.
        /// </summary>
        private static Page Submit(Browser browser, Page dialog, Func<string, bool> tick, IDictionary<string, string> set = null)
        {
            // Keeps a list of pairs instead of a dictionary, so a repeated field name would be
            // sent more than once, as a browser does.
            var fields = new List<KeyValuePair<string, string>>();
            foreach (Match m in Regex.Matches(dialog.Html, "<input\\b[^>]*>"))
            {
                string type = Attr(m.Value, "type"), name = Attr(m.Value, "name"), value = Attr(m.Value, "value") ?? "";
                // Submit buttons are left out, as the dialog script posts the form without a
                // clicked button.
                if (type == "submit") continue;
                if (type == "checkbox")
                {
                    // A checkbox's label is found by its for attribute matching the box's id, and
                    // it is decoded so that tick rules compare plain text such as "Tester,
                    // rdgroupadams".
                    var label = WebUtility.HtmlDecode(Regex.Match(dialog.Html, "<label for=\"" + Attr(m.Value, "id") + "\">(.*?)</label>").Groups[1].Value);
                    // With no rule, the box is sent only if its tag already says checked.
                    // Otherwise the rule decides, and an unticked box is dropped entirely, as in a
                    // real form post.
                    if (!(tick == null ? m.Value.Contains("checked") : tick(label))) continue;
                }
                fields.Add(new KeyValuePair<string, string>(name, set != null && set.ContainsKey(name) ? set[name] : value));
            }
            foreach (Match m in Regex.Matches(dialog.Html, "<select\\b[^>]*name=\"([^\"]*)\"[^>]*>(.*?)</select>", RegexOptions.Singleline))
            {
                // The two alternatives cover selected written before or after the value. Only one
                // of them matches, so joining both groups below gives the chosen value.
                var selected = Regex.Match(m.Groups[2].Value, "<option[^>]*selected[^>]*value=\"([^\"]*)\"|<option value=\"([^\"]*)\"[^>]*selected");
                // With no selected option the first option's value is sent, as a browser does.
                var value = selected.Success ? selected.Groups[1].Value + selected.Groups[2].Value : Regex.Match(m.Groups[2].Value, "value=\"([^\"]*)\"").Groups[1].Value;
                var name = WebUtility.HtmlDecode(m.Groups[1].Value);
                fields.Add(new KeyValuePair<string, string>(name, set != null && set.ContainsKey(name) ? set[name] : value));
            }
            // The dialog posts to its own form action, which may hold encoded ampersands.
            var action = WebUtility.HtmlDecode(Regex.Match(dialog.Html, "<form action=\"([^\"]*)\"").Groups[1].Value);
            var saved = browser.Ajax(HttpMethod.Post, action, fields);
            // Every dialog save must answer 200, so a failed save stops the test here.
            Assert.Equal(HttpStatusCode.OK, saved.Status);
            return saved;
        }

        private static string Attr(string tag, string name)
        {
            // Returns the decoded value of the first attribute with that name, or null when the
            // tag has none. Submit turns a missing value into an empty string.
            var m = Regex.Match(tag, "\\b" + name + "=\"([^\"]*)\"");
            return m.Success ? WebUtility.HtmlDecode(m.Groups[1].Value) : null;
        }

        private static string Flat(string html)
        {
            // Collapses every run of whitespace, newlines included, into one space. The
            // assertions' regexes use no Singleline option, so without this a "." could not cross
            // a line break.
            return Regex.Replace(html, "\\s+", " ");
        }

        /// <summary>
        /// One grant with three accepted, submitted applications (adams, baker, chen, each with a
        /// project title) and two reviewers, every login prefixed; and an administrator's browser.
        /// </summary>
        private class Review
        {
            public readonly Browser Browser = new Browser();
            public readonly int Id, Adams, Baker, Chen, Reviewer1, Reviewer2;
            public readonly string ListUrl, Prefix;

            public Review(string prefix)
            {
                // The grant is made live and active so that its rounds pages open for it.
                Id = (int)Db.Scalar("insert into Gm_Grants (Name, GrantTypeId, Live, AdminActive) values (@p0, 2, 'Yes', 'Yes') returning GrantId", prefix + " grant");
                var formId = (int)Db.Scalar("insert into Gm_Forms (GrantId, FormType) values (@p0, 'Application') returning FormId", Id);
                // The single-line title object is flagged for the rank sheet. That is why exports
                // show a "Project title" column filled with "Study of" plus the login.
                var titleId = (int)Db.Scalar("insert into Gm_Objects (ObjectType, Name, Position, FormId, Properties) values ('SingleLineTextObject', 'project-title', 1, @p0, " +
                    "'{\"LabelText\":\"Project title\",\"ForRankSheet\":true}') returning ObjectId", formId);
                // Each applicant gets a different academic rank but the same department, and one
                // submitted application on the grant's form.
                Adams = Application(prefix + "adams", "Professor", formId, titleId);
                Baker = Application(prefix + "baker", "Instructor", formId, titleId);
                Chen = Application(prefix + "chen", "Associate Professor", formId, titleId);
                // Both reviewers share one password, which the export test uses to sign in as
                // rev1.
                Reviewer1 = Db.AddUser(prefix + "rev1", "Review#1", reviewer: true);
                Reviewer2 = Db.AddUser(prefix + "rev2", "Review#1", reviewer: true);
                ListUrl = "/Rounds/List.aspx?grantId=" + Id;
                Prefix = prefix;
                // The administrator signs in last, after all rows exist, and every helper below
                // acts through this browser.
                Browser.SignIn("admin", "Admin#2026");
            }

            private static int Application(string login, string academicRank, int formId, int titleId)
            {
                var userId = Db.AddUser(login, "Apply#1", applicant: true);
                Db.Scalar("update Gm_Users set AcademicRank = @p1, DepartmentId = 1 where UserId = @p0", userId, academicRank);
                var submissionId = (int)Db.Scalar("insert into Gm_Submissions (FormId, SubmissionStatus, ReviewStatus, Active, CreatedForUserId, CreatedByUserId, SubmittedAt) " +
                    "values (@p0, 2, 4, true, @p1, @p1, now()) returning SubmissionId", formId, userId);
                Db.Scalar("insert into Gm_SubmissionValues (SubmissionId, ObjectId, FormId, StringValue) values (@p0, @p1, @p2, @p3)", submissionId, titleId, formId, "Study of " + login);
                return submissionId;
            }

            public Page List()
            {
                return Browser.Get(ListUrl);
            }

            public int RoundId(int number)
            {
                return (int)Db.Scalar("select RoundId from Gm_Rounds where GrantId = @p0 and Number = @p1", Id, number);
            }

            public int GroupId(int roundId, int number)
            {
                return (int)Db.Scalar("select GroupId from Gm_Groups where RoundId = @p0 and Number = @p1", roundId, number);
            }

            /// <summary>The round's applications dialog, with exactly these submissions ticked.</summary>
            public void Include(int roundId, params int[] submissionIds)
            {
                var dialog = Browser.Ajax(HttpMethod.Get, "/mvc/Rounds/EligibleSubmissions/" + roundId);
                // Names are built as "Last, First" from the database, the same form the dialog
                // labels use. Matching a whole label with Contains on the list ticks exactly these
                // applications and unticks every other box.
                var names = submissionIds.Select(id => (string)Db.Scalar("select u.LastName || ', ' || u.FirstName from Gm_Submissions s join Gm_Users u on u.UserId = s.CreatedForUserId where s.SubmissionId = @p0", id)).ToList();
                Submit(Browser, dialog, names.Contains);
            }

            /// <summary>The group's applications and reviewers dialogs: these submissions, the grant's two reviewers.</summary>
            public void Assign(int groupId, params int[] submissionIds)
            {
                var names = submissionIds.Select(id => (string)Db.Scalar("select u.LastName || ', ' || u.FirstName from Gm_Submissions s join Gm_Users u on u.UserId = s.CreatedForUserId where s.SubmissionId = @p0", id)).ToList();
                Submit(Browser, Browser.Ajax(HttpMethod.Get, "/mvc/Groups/Submissions/" + groupId), names.Contains);
                // The reviewer boxes are ticked by the login prefix plus "rev", which selects both
                // of this grant's reviewers and no other tester's.
                Submit(Browser, Browser.Ajax(HttpMethod.Get, "/mvc/Groups/Reviewers/" + groupId), name => name.Contains(Prefix + "rev"));
            }

            /// <summary>A reviewer's ranks of two submissions, as the reviewer queue stores them.</summary>
            public void Rank(int roundId, int groupId, int reviewerId, int first, int firstRank, int second, int secondRank)
            {
                // Each pair is a submission and its rank. Two rows are written for the reviewer in
                // the given round and group, bypassing the reviewer pages.
                foreach (var pair in new[] { Tuple.Create(first, firstRank), Tuple.Create(second, secondRank) })
                    Db.Scalar("insert into Gm_SubmissionRankings (Rank, RoundId, GroupId, ReviewerUserId, SubmissionId) values (@p0, @p1, @p2, @p3, @p4)", pair.Item2, roundId, groupId, reviewerId, pair.Item1);
            }
        }
    }
}
