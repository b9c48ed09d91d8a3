/*
 * Builds a reviewer-by-submission ranking grid for one group within a round. OnLoad first works
 * out each group submission's average ranking, from raw ranks or rank weights, and a tie-aware
 * overall ranking, and writes both onto the RoundSubmission objects. It then binds the submissions
 * repeater, and each submission item binds its own nested member repeater in
 * SubmissionsItemDataBound. The protected string helpers are called from the markup for each item
 * to render cells, the optional Scholars, grant-type and grant-percent columns, and sortable
 * headers. SortColumn and SortDirection drive all ordering, and ColumnHeader carries them through
 * the List.aspx query string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZalmeTra.App.Helpers;
using ZalmeTra.App.Models;
using Iesi.Collections.Generic;

namespace ZalmeTra.App.Controls
{
    public partial class GroupReviewerRows : GmControl
    {
        /// <summary>
        /// This is the control-level member repeater; each submission item also has its own nested
        /// repeater with the same ID, found in SubmissionsItemDataBound.
        /// </summary>
        protected Repeater rptGroupMembers;
        protected Repeater rptSubmissions;
        /// <summary>
        /// Round and Group must be set before OnLoad runs, because OnLoad and every helper read
        /// them directly.
        /// </summary>
        public Round Round { get; set; }
        public Group Group { get; set; }
        /// <summary>
        /// Matched against exact lowercase keys in SortSubmissions and SortReviewers; any other
        /// value, including null, leaves that list in its set order.
        /// </summary>
        public string SortColumn { get; set; }
        public SortDirection SortDirection { get; set; }

        protected override void OnLoad(EventArgs e)
        {
            // determine the average ranking per submission per group
            foreach (var submission in Group.Submissions)
            {
                // Only rankings by current group members that carry a rank are counted, so a
                // conflict with no rank drops out; duplicates as judged by DistinctRankingComparer
                // are counted once.
                var submissionReviewerRankings = Round.Rankings.Where(r => r.Submission.Id == submission.Submission.Id && Group.Members.Any(m => m.Id == r.Reviewer.Id) && r.Rank.HasValue).Distinct(new DistinctRankingComparer()).ToList();

                if (submissionReviewerRankings.Count > 0)
                {
                    // The integer sum is cast to decimal before dividing, so ranks 1 and 2 average
                    // to 1.5 rather than truncating to 1; with weighted ranking the weights are
                    // averaged instead.
                    submission.AverageRanking = (decimal)submissionReviewerRankings.Sum(r => RankOrWeight(r.Rank.Value)) / submissionReviewerRankings.Count;
                }
                else
                {
                    // if no submissions have ranked, then the rank table still has to have a value or it will show up at the end of the list.
                    submission.AverageRanking = 1000;
                }
            }

            // determine overall standings of rankings of weighted averages or not.
            List<RoundSubmission> sortedSubmissions = null;

            // Scores and weights rank higher when larger, so those order descending. Plain ranks
            // rank higher when smaller, so they order ascending. Unranked submissions sit at 1000
            // and come last either way.
            if (Round.ScoreBasedReview || Group.WeightedRanking)
            {
                // Example: averages 80, 1000 and 92 order as 92, 80, 1000, because the false key
                // for 1000 sorts after true.
                sortedSubmissions = Group.Submissions.OrderByDescending(s => s.AverageRanking < 1000).ThenByDescending(s => s.AverageRanking).ToList();
            }
            else
            {
                sortedSubmissions = Group.Submissions.OrderBy(s => s.AverageRanking).ToList();
            }

            // Assigns competition-style ranks, where tied averages share the first free rank and
            // the counter skips past them; averages 1.5, 1.5 and 3.0 get overall ranks 1, 1 and 3,
            // and all unranked 1000s share the last rank.
            int overallRankCounter = 1;

            for (int i = 0; i < sortedSubmissions.Count; i++)
            {
                var submission = sortedSubmissions[i];

                // Ties are found by exact decimal equality over the whole list; because the list
                // is sorted by that value, all ties sit next to each other starting at i.
                var subsOfEqualRank = sortedSubmissions.Where(ss => ss.AverageRanking == submission.AverageRanking).ToList();

                foreach (var subOfEqualRank in subsOfEqualRank)
                {
                    subOfEqualRank.OverallRanking = overallRankCounter;
                }

                //offset the outer count by the amount checked.
                if (subsOfEqualRank.Count > 1)
                    i += subsOfEqualRank.Count - 1;

                overallRankCounter += subsOfEqualRank.Count;
            }

            // The top-level member list gets data only when the group has no submissions;
            // otherwise members appear per submission through the nested repeaters.
            if (Group.Submissions.Count == 0)
                rptGroupMembers.DataSource = Group.Members;
            else
                rptGroupMembers.DataSource = null;

            rptGroupMembers.DataBind();

            // This is bound last because the item templates, and the averageranking and
            // overallranking sort keys, read the values computed above.
            rptSubmissions.DataSource = SortSubmissions(Group.Submissions);
            rptSubmissions.DataBind();
        }

        protected void SubmissionsItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            // The local variable shadows the field of the same name; it is the nested repeater
            // inside this submission's item.
            var rptGroupMembers = (Repeater)e.Item.FindControl("rptGroupMembers");
            var submission = e.Item.DataItem as RoundSubmission;

            // Members are ordered per submission, because the rank sort depends on that
            // submission's rankings.
            rptGroupMembers.DataSource = SortReviewers(Group.Members, submission);
            rptGroupMembers.DataBind();
        }

        /// <summary>
        /// Builds a sortable header link back to the rounds list. Clicking the column currently
        /// sorted flips its direction, and any other column starts ascending. Example: with
        /// SortColumn "title" and ascending order, the title header links with sortDirection=desc
        /// and class sort-up.
        /// </summary>
        protected string ColumnHeader(string columnTitle, string sortColumn)
        {
            var url = GetWebRoot() + "/Rounds/List.aspx?grantId={0}&layout=row&sortColumn={1}&sortDirection={2}";
            var sortstyle = "sort-both";

            if (sortColumn == SortColumn)
            {
                if (SortDirection == SortDirection.Ascending)
                {
                    url = string.Format(url, Round.Grant.Id, sortColumn, "desc");
                    sortstyle = "sort-up";
                }
                else
                {
                    url = string.Format(url, Round.Grant.Id, sortColumn, "asc");
                    sortstyle = "sort-down";
                }
            }
            else
            {
                url = string.Format(url, Round.Grant.Id, sortColumn, "asc");
            }

            return string.Format("<a href=\"{0}\" class=\"{1}\">{2}</a>", url, sortstyle, columnTitle);
        }

        protected string ResearchCategoryHeader()
        {
            string retVal = string.Empty;
            
                // only show for scholars grants
                if (Round.Grant.GrantType != null && Round.Grant.GrantType.Name.Equals("Scholars", StringComparison.CurrentCultureIgnoreCase))
                {
                    retVal += "<th>";
                    retVal += ColumnHeader("Res. Cat.", "researchcategory");
                    retVal += "</th>";
                }
            
            return retVal;
        }

        protected string GrantTypeHeader()
        {
            string retVal = string.Empty;

            if (Round.Grant.ShowGrantType)
            {
                retVal += "<th>";
                retVal += ColumnHeader("Grant Type", "granttype");
                retVal += "</th>";
            }

            return retVal;
        }

        protected string GrantPercentHeader()
        {
            string retVal = string.Empty;

            if (Round.Grant.ShowGrantPercent)
            {
                retVal += "<th>";
                retVal += ColumnHeader("Grant %", "grantpercent");
                retVal += "</th>";
            }

            return retVal;
        }

        protected string ResearchCategoryColumn(RepeaterItem item)
        {
            string retVal = string.Empty;

            // only show for scholars grants
            if (Round.Grant.GrantType != null && Round.Grant.GrantType.Name.Equals("Scholars", StringComparison.CurrentCultureIgnoreCase))
            {
                // Cell text is HTML-encoded because the returned string is written into the page
                // as markup.
                retVal += "<td>" + HttpUtility.HtmlEncode((item.DataItem as RoundSubmission).Submission.ResearchCategory) + "</td>";
            }

            return retVal;
        }

        protected string GrantTypeColumn(RepeaterItem item)
        {
            string retVal = string.Empty;

            if (Round.Grant.ShowGrantType)
            {
                retVal += "<td>" + HttpUtility.HtmlEncode((item.DataItem as RoundSubmission).Submission.GrantType) + "</td>";
            }

            return retVal;
        }

        protected string GrantPercentColumn(RepeaterItem item)
        {
            string retVal = string.Empty;

            if (Round.Grant.ShowGrantPercent)
            {
                retVal += "<td>" + HttpUtility.HtmlEncode((item.DataItem as RoundSubmission).Submission.GrantPercent) + "</td>";
            }

            return retVal;
        }

        protected string SubmissionColumnCount()
        {
            // Six fixed submission columns plus one for each optional column shown; a Scholars
            // grant with grant type shown gives 8. The count is returned as a string for the
            // markup.
            int columnCount = 6;

            if (Round.Grant.GrantType != null && Round.Grant.GrantType.Name.Equals("Scholars", StringComparison.CurrentCultureIgnoreCase)) columnCount++;
            if (Round.Grant.ShowGrantType) columnCount++;
            if (Round.Grant.ShowGrantPercent) columnCount++;

            return columnCount.ToString();
        }

        protected string ReviewerName(RepeaterItem item)
        {
            return (item.DataItem as User).FullNameAndDegrees;
        }

        /// <summary>
        /// Display text for a group member's ranking of a submission in the grid.
        /// </summary>
        /// <param name="item">The item that we're putting a reviewer's ranking of a submission.</param>
        /// <param name="submissionItem">The item that we've determined is going across the top of the group.</param>
        protected string ReviewerRank(RepeaterItem item, RepeaterItem submissionItem)
        {
            var reviewer = item.DataItem as User;
            var submission = submissionItem.DataItem as RoundSubmission;

            // A stored rank takes precedence over the conflict flag; a conflict with no rank shows
            // as "C", and a missing ranking record shows blank.
            var ranking = Round.Rankings.FirstOrDefault(r => r.Reviewer.Id == reviewer.Id && r.Submission.Id == submission.Submission.Id);

            if (ranking != null && ranking.Rank.HasValue)
                return ranking.Rank.Value.ToString();
            else if (ranking != null && ranking.Conflict)
                return "C";
            else
                return string.Empty;
        }

        /// <summary>
        /// Determines any styles we might want to apply to the reviewers rank column.
        /// In this case, an ORANGE text color will indicate that this user has not locked
        /// their ranking, and may not have finished with their rankings.
        /// </summary>
        protected string ReviewerRankStyles(RepeaterItem item)
        {
            var reviewer = item.DataItem as User;

            // A lock by this reviewer anywhere in the round clears the highlight; the check does
            // not look at the current submission.
            if (Round.Locks.Any(l => l.Reviewer.Id == reviewer.Id))
                return string.Empty;
            else
                return "color: #ffaa00;";
        }

        protected string AverageRank(RepeaterItem item)
        {
            var submission = item.DataItem as RoundSubmission;
            // 1000 marks a submission that nobody ranked, so it shows a blank instead of 1000.00;
            // other averages show two decimals.
            if (submission.AverageRanking < 1000)
                return string.Format("{0:N2}", submission.AverageRanking);
            else
                return string.Empty;
        }

        protected string OverallRank(RepeaterItem item)
        {
            var submission = item.DataItem as RoundSubmission;

            // Overall rank is hidden on every row when no submission in the group has a ranking,
            // because all of them would share a single rank.
            if (Group.Submissions.Any(s => s.AverageRanking < 1000))
                return submission.OverallRanking.ToString();
            else
                return string.Empty;
        }

        protected string RoundSubmissionId(RepeaterItem item)
        {
            return (item.DataItem as RoundSubmission).Id.ToString();
        }

        protected string RoundNumber(RepeaterItem item)
        {
            return (item.DataItem as RoundSubmission).Round.Number.ToString();
        }

        protected string EditRoundSubmissionUrl(RepeaterItem item)
        {
            return GetWebRoot() + "/mvc/RoundSubmissions/Edit/" + (item.DataItem as RoundSubmission).Id.ToString();
        }

        protected string SubmitterName(RepeaterItem item)
        {
            return (item.DataItem as RoundSubmission).Submission.CreatedFor.FullNameAndDegrees;
        }

        protected string AcademicRank(RepeaterItem item)
        {
            return (item.DataItem as RoundSubmission).Submission.CreatedFor.AcademicRank;
        }

        protected string Department(RepeaterItem item)
        {
            var submission = item.DataItem as RoundSubmission;

            // A submitter with no department gives an empty cell rather than a null dereference.
            if (submission.Submission.CreatedFor.Department != null)
                return submission.Submission.CreatedFor.Department.Name;
            else
                return string.Empty;
        }

        protected string DepartmentChief(RepeaterItem item)
        {
            var submission = item.DataItem as RoundSubmission;

            if (submission.Submission.CreatedFor.Department != null)
                return submission.Submission.CreatedFor.Department.ChiefFullName;
            else
                return string.Empty;
        }

        protected string Title(RepeaterItem item)
        {
            return (item.DataItem as RoundSubmission).Submission.Title;
        }

        protected string GrantType(RepeaterItem item)
        {
            return (item.DataItem as RoundSubmission).Submission.GrantType;
        }

        protected string GrantPercent(RepeaterItem item)
        {
            return (item.DataItem as RoundSubmission).Submission.GrantPercent;
        }

        /// <summary>
        /// Maps a rank position to its configured weight when the group uses weighted ranking; a
        /// position with no configured weight falls back to the raw rank. Example: positions 1 and
        /// 2 weighted 10 and 5 average to 7.5.
        /// </summary>
        private int RankOrWeight(int rank)
        {
            if (Group.WeightedRanking)
            {
                var rankWeight = Group.Ranks.FirstOrDefault(r => r.Position == rank);

                if (rankWeight != null)
                    return rankWeight.Weight;
            }

            return rank;
        }

        /// <summary>
        /// Unrecognised columns return the set unchanged, including the "reviewer" and "rank" keys,
        /// which only SortReviewers handles. Recognised columns sort in SortDirection and then
        /// always by submitter name in ascending order.
        /// </summary>
        private IEnumerable<RoundSubmission> SortSubmissions(System.Collections.Generic.ISet<RoundSubmission> submissions)
        {
            Func<RoundSubmission, object> colorder = null;

            // determine column to order by
            if (SortColumn == "name")
            {
                colorder = x => x.Submission.CreatedFor.FullNameAndDegrees;
            }
            else if (SortColumn == "academicrank")
            {
                colorder = x => x.Submission.CreatedFor.AcademicRank;
            }
            else if (SortColumn == "department")
            {
                colorder = x => x.Submission.CreatedFor.Department != null ? x.Submission.CreatedFor.Department.Name : string.Empty;
            }
            else if (SortColumn == "departmentchief")
            {
                colorder = x => x.Submission.CreatedFor.Department != null ? x.Submission.CreatedFor.Department.ChiefFullName : string.Empty;
            }
            else if (SortColumn == "title")
            {
                colorder = x => x.Submission.Title;
            }
            else if (SortColumn == "researchcategory")
            {
                colorder = x => x.Submission.ResearchCategory;
            }
            else if (SortColumn == "granttype")
            {
                colorder = x => x.Submission.GrantType;
            }
            else if (SortColumn == "grantpercent")
            {
                colorder = x => x.Submission.GrantPercent;
            }
            else if (SortColumn == "averageranking")
            {
                colorder = x => x.AverageRanking;
            }
            else if (SortColumn == "overallranking")
            {
                colorder = x => x.OverallRanking;
            }

            if (colorder == null)
            {
                return submissions;
            }
            else
            {
                // add subordering for vanity
                if (SortDirection == SortDirection.Ascending)
                    return submissions.OrderBy(colorder).ThenBy(x => x.Submission.CreatedFor.FullNameAndDegrees);
                else
                    return submissions.OrderByDescending(colorder).ThenBy(x => x.Submission.CreatedFor.FullNameAndDegrees);
            }
        }

        /// <summary>
        /// The "rank" case calls the private int overload of ReviewerRank, because the arguments
        /// are a User and a RoundSubmission; unranked and conflicted members therefore count as 0
        /// and come first when ascending.
        /// </summary>
        private IEnumerable<User> SortReviewers(System.Collections.Generic.ISet<User> members, RoundSubmission submission)
        {
            if (SortColumn == "reviewer")
            {
                if (SortDirection == SortDirection.Ascending)
                    return members.OrderBy(x => x.FullNameAndDegrees);
                else
                    return members.OrderByDescending(x => x.FullNameAndDegrees);
            }
            else if (SortColumn == "rank")
            {
                if (SortDirection == SortDirection.Ascending)
                    return members.OrderBy(x => ReviewerRank(x, submission));
                else
                    return members.OrderByDescending(x => ReviewerRank(x, submission));
            }

            return members;
        }

        // return 0 if no rank assigned.  I will never return a confict rank value.
        private int ReviewerRank(User member, RoundSubmission submission)
        {
            // The lookup is the same as in the string overload, but it returns a sortable int
            // instead of display text.
            var ranking = Round.Rankings.FirstOrDefault(r => r.Reviewer.Id == member.Id && r.Submission.Id == submission.Submission.Id);

            if (ranking != null && ranking.Rank.HasValue)
                return ranking.Rank.Value;
            else
                return 0;
        }

    }
}
