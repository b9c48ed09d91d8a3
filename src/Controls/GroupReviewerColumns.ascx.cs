/*
 * Renders one reviewer group's rankings as a table for a round, with one row per submission and
 * one column per group member. OnLoad first computes each submission's average ranking and overall
 * ranking from the round's rankings. It then binds the member header repeater and the submission
 * repeater, and each submission row rebinds its own member repeater in SubmissionsItemDataBound.
 * The protected helpers take a repeater item and return the text, HTML, links or styles for one
 * header or cell, reading Round, Group and, for rank-sheet columns, Objects, so these must be set
 * before load.
 */
namespace ZalmeTra.App.Controls
{
    using ZalmeTra.App.Helpers;
    using ZalmeTra.App.Models;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;
    using System.Web.UI.WebControls;

    public class GroupReviewerColumns : GmControl
    {
        protected Repeater rptGroupMembers;
        protected Repeater rptSubmissions;

        /// <summary>
        /// Form objects scanned for rank-sheet columns. AdditionalHeaders and AdditionalColumns
        /// both walk this list in order, so each header lines up with its cells. It is read only
        /// when ShowRankSheetColumns is true.
        /// </summary>
        private List<FormObjectBase> objects;

        public List<FormObjectBase> Objects
        {
            get { return objects; }
            set { objects = value; }
        }

        private Round round;
        public Round Round
        {
            get { return round; }
            set { round = value; }
        }

        private Group group;
        public Group Group
        {
            get { return group; }
            set { group = value; }
        }

        /// <summary>
        /// Column key from the sort links: either a fixed name such as "title" or a group member's
        /// id written as digits. SortSubmissions maps the key to a sort field.
        /// </summary>
        private string sortColumn;
        public string SortColumn
        {
            get { return sortColumn; }
            set { sortColumn = value; }
        }

        private SortDirection sortDirection;
        public SortDirection SortDirection
        {
            get { return sortDirection; }
            set { sortDirection = value; }
        }

        private bool allowSorting;
        public bool AllowSorting
        {
            get { return allowSorting; }
            set { allowSorting = value; }
        }

        private bool showRankSheetColumns;
        public bool ShowRankSheetColumns
        {
            get { return showRankSheetColumns; }
            set { showRankSheetColumns = value; }
        }

        private bool showComments;
        public bool ShowComments
        {
            get { return showComments; }
            set { showComments = value; }
        }

        /// <summary>
        /// Sort links are on and comments are hidden by default. Rank-sheet columns stay off
        /// because bool fields start false.
        /// </summary>
        public GroupReviewerColumns()
        {
            this.AllowSorting = true;
            this.ShowComments = false;
        }

        protected override void OnLoad(EventArgs e)
        {
            // Averages the group members' ranks for each submission. Only rankings that come from
            // current group members and hold a rank are counted, with duplicates removed by
            // DistinctRankingComparer. When weighting is on, each rank is replaced by its weight
            // first. Example: unweighted ranks 1, 2 and 4 give 7 / 3 = 2.33. A submission that no
            // member ranked gets 1000, a marker that the ordering below, AverageRank and
            // OverallRank all treat as unranked.
            foreach (RoundSubmission submission in this.Group.Submissions)
            {
                List<SubmissionRanking> rankings = this.Round.Rankings.Where(r => r.Submission.Id == submission.Submission.Id && this.Group.Members.Any(m => m.Id == r.Reviewer.Id) && r.Rank.HasValue).Distinct(new DistinctRankingComparer()).ToList();
                if (rankings.Count > 0)
                {
                    submission.AverageRanking = (decimal)rankings.Sum(r => RankOrWeight(r.Rank.Value)) / (decimal)rankings.Count;
                }
                else
                {
                    submission.AverageRanking = 1000;
                }
            }

            List<RoundSubmission> list = null;
            // When scores or weights are averaged, a higher average is better. The bool key puts
            // ranked submissions (true) ahead of the 1000 marker, and the highest average comes
            // first among them. Plain ranks sort ascending, so 1 is best and the 1000 marker falls
            // to the end.
            if (this.Round.ScoreBasedReview || this.Group.WeightedRanking)
            {
                list = this.Group.Submissions.OrderByDescending(s => s.AverageRanking < 1000).ThenByDescending(s => s.AverageRanking).ToList();
            }
            else
            {
                list = this.Group.Submissions.OrderBy(s => s.AverageRanking).ToList();
            }

            // Assigns competition-style overall ranks, where tied submissions share a rank and the
            // next rank skips past them. Because the list is sorted, equal averages sit next to
            // each other. Example: averages 1.5, 2, 2, 3 give ranks 1, 2, 2, 4, and all unranked
            // submissions share one last rank.
            int nextRank = 1;
            for (int i = 0; i < list.Count; i++)
            {
                RoundSubmission submission = list[i];
                var sameAverageRanks = list.Where(ss => ss.AverageRanking == submission.AverageRanking).ToList();
                foreach (RoundSubmission ss in sameAverageRanks)
                {
                    ss.OverallRanking = nextRank;
                }
                // Jumps over the rest of the tie group; the loop's own increment then steps past
                // its last member.
                if (sameAverageRanks.Count > 1) i += sameAverageRanks.Count - 1;
                nextRank += sameAverageRanks.Count;
            }

            // The header repeater gets one column per member. The submission rows come in the
            // order chosen by SortSubmissions, not in overall-ranking order.
            this.rptGroupMembers.DataSource = this.Group.Members;
            this.rptGroupMembers.DataBind();

            this.rptSubmissions.DataSource = this.SortSubmissions(this.Group.Submissions);
            this.rptSubmissions.DataBind();
        }

        /// <summary>
        /// Maps a rank to the value used in the average. With weighted ranking, the group's weight
        /// for that position is used. An unweighted group, or a position with no weight entry,
        /// keeps the rank itself; for example, rank 3 with no weight for position 3 adds 3.
        /// </summary>
        private int RankOrWeight(int rank)
        {
            if (this.Group.WeightedRanking)
            {
                RankWeight weight = this.Group.Ranks.FirstOrDefault(r => r.Position == rank);
                if (weight != null)
                {
                    return weight.Weight;
                }
            }
            return rank;
        }

        protected void SubmissionsItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            // Each submission row has its own member repeater, rebound here to the group's
            // members. This gives every row one cell per member, in the same order as the header
            // repeater.
            Repeater repMembers = (Repeater)e.Item.FindControl("rptGroupMembers");
            repMembers.DataSource = this.Group.Members;
            repMembers.DataBind();
        }

        /// <summary>
        /// Builds a sortable header link back to the round list in column layout. Clicking the
        /// active column flips its direction: ascending shows sort-up and links to desc, while
        /// descending shows sort-down and links to asc. Any other column shows sort-both and links
        /// to asc. With AllowSorting off, only the title text is returned.
        /// </summary>
        protected string ColumnHeader(string columnTitle, string sortColumn)
        {
            string url = this.GetWebRoot() + "/Rounds/List.aspx?grantId={0}&layout=column&sortColumn={1}&sortDirection={2}";
            string sortClass = "sort-both";
            string sortParam = HttpUtility.UrlEncode(sortColumn);
            if (sortColumn == this.SortColumn)
            {
                if (this.SortDirection == System.Web.UI.WebControls.SortDirection.Ascending)
                {
                    url = string.Format(url, this.Round.Grant.Id, sortParam, "desc");
                    sortClass = "sort-up";
                }
                else
                {
                    url = string.Format(url, this.Round.Grant.Id, sortParam, "asc");
                    sortClass = "sort-down";
                }
            }
            else
            {
                url = string.Format(url, this.Round.Grant.Id, sortParam, "asc");
            }

            if (this.AllowSorting)
                return string.Format("<a href=\"{0}\" class=\"{1}\">{2}</a>", HttpUtility.HtmlAttributeEncode(url), sortClass, columnTitle);
            else
                return columnTitle;
        }

        protected string ResearchCategoryHeader()
        {
            string html = string.Empty;

            // Shown only when the grant type is named Scholars, ignoring case.
            // ResearchCategoryColumn tests the same condition, so the header and the cells stay in
            // step.
            if (this.Round.Grant.GrantType != null && this.Round.Grant.GrantType.Name.Equals("Scholars", StringComparison.CurrentCultureIgnoreCase))
            {
                html += "<th>";
                html += ColumnHeader("Res. Cat.", "researchcategory");
                html += "</th>";
            }

            return html;
        }

        protected string GrantTypeHeader()
        {
            string html = string.Empty;

            // Pairs with GrantTypeColumn, which tests the same flag, so the column has a header
            // exactly when it has cells.
            if (this.Round.Grant.ShowGrantType)
            {
                html += "<th>";
                html += ColumnHeader("Grant Type", "granttype");
                html += "</th>";
            }

            return html;
        }

        protected string GrantPercentHeader()
        {
            string html = string.Empty;

            // Pairs with GrantPercentColumn, which tests the same flag.
            if (this.Round.Grant.ShowGrantPercent)
            {
                html += "<th>";
                html += ColumnHeader("Grant %", "grantpercent");
                html += "</th>";
            }

            return html;
        }

        protected string AdditionalHeaders()
        {
            string html = string.Empty;
            if (this.ShowRankSheetColumns)
            {
                // Emits one header per rank-sheet object, in Objects order, matching the cells
                // built by AdditionalColumns.
                foreach (IFormObject f in this.Objects)
                {
                    if (FormObjectHelper.IsForRankSheet(f) && this.ShowRankSheetColumns)
                    {
                        html += "<th>";
                        html += FormObjectHelper.LabelText(f);
                        html += "</th>";
                    }
                }
            }
            return html;
        }

        protected string ResearchCategoryColumn(System.Web.UI.WebControls.RepeaterItem item)
        {
            string html = string.Empty;

            if (this.Round.Grant.GrantType != null && this.Round.Grant.GrantType.Name.Equals("Scholars", StringComparison.CurrentCultureIgnoreCase))
            {
                html += "<td>" + HttpUtility.HtmlEncode((item.DataItem as RoundSubmission).Submission.ResearchCategory) + "</td>";
            }

            return html;
        }

        protected string GrantTypeColumn(System.Web.UI.WebControls.RepeaterItem item)
        {
            string html = string.Empty;

            if (this.Round.Grant.ShowGrantType)
            {
                html += "<td>" + HttpUtility.HtmlEncode((item.DataItem as RoundSubmission).Submission.GrantType) + "</td>";
            }

            return html;
        }

        protected string GrantPercentColumn(System.Web.UI.WebControls.RepeaterItem item)
        {
            string html = string.Empty;

            if (this.Round.Grant.ShowGrantPercent)
            {
                html += "<td>" + HttpUtility.HtmlEncode((item.DataItem as RoundSubmission).Submission.GrantPercent) + "</td>";
            }

            return html;
        }

        protected string AdditionalColumns(RepeaterItem item)
        {
            Submission s = (item.DataItem as RoundSubmission).Submission;

            string html = string.Empty;
            if (this.ShowRankSheetColumns)
            {
                // Walks Objects with the same filter as AdditionalHeaders so each cell lands under
                // its header. A submission with no value for an object still gets an empty cell,
                // which keeps the row aligned.
                foreach (IFormObject f in this.Objects)
                {
                    if (FormObjectHelper.IsForRankSheet(f))
                    {
                        SubmissionValue value = s.Values.FirstOrDefault(x => x.Object.Id == f.Id);
                        html += "<td>";
                        if (value != null)
                        {
                            // A date object that holds a date prints as month/day/year. Any other
                            // case, including a date object with no date, prints the encoded
                            // string value.
                            if (f is DateObject && value.DateTimeValue.HasValue)
                                html += value.DateTimeValue.Value.ToString("MM/dd/yyyy");
                            else
                                html += HttpUtility.HtmlEncode(value.StringValue);
                        }
                        html += "</td>";
                    }
                }
            }
            return html;
        }

        protected string ReviewerName(System.Web.UI.WebControls.RepeaterItem item)
        {
            return (item.DataItem as User).FullName;
        }

        protected string ReviewerId(System.Web.UI.WebControls.RepeaterItem item)
        {
            return (item.DataItem as User).Id.ToString();
        }

        /// <summary>
        /// Cell text for one member and one submission: the numeric rank if one is set, "C" when
        /// the ranking has no rank but is marked as a conflict, and otherwise empty. Here item is
        /// the member cell and submissionItem is the enclosing submission row.
        /// </summary>
        protected string ReviewerRank(System.Web.UI.WebControls.RepeaterItem item, RepeaterItem submissionItem)
        {
            User reviewer = item.DataItem as User;
            RoundSubmission submission = submissionItem.DataItem as RoundSubmission;

            SubmissionRanking ranking = this.Round.Rankings.FirstOrDefault(r => r.Reviewer.Id == reviewer.Id && r.Submission.Id == submission.Submission.Id);
            if (ranking != null && ranking.Rank.HasValue)
                return ranking.Rank.Value.ToString();
            else if (ranking != null && ranking.Conflict)
                return "C";
            else
                return string.Empty;
        }

        /// <summary>
        /// Colours a member's rank cells orange unless the round holds a lock entry for that
        /// member.
        /// </summary>
        protected string ReviewerRankStyles(System.Web.UI.WebControls.RepeaterItem item)
        {
            User reviewer = item.DataItem as User;

            if (this.Round.Locks.Any(l => l.Reviewer.Id == reviewer.Id))
                return string.Empty;
            else
                return "color: #ffaa00;";
        }

        /// <summary>
        /// Returns the member's comment on the submission, or an empty string when the member has
        /// no ranking for it.
        /// </summary>
        protected string ReviewerComments(System.Web.UI.WebControls.RepeaterItem item, RepeaterItem submissionItem)
        {
            User reviewer = item.DataItem as User;
            RoundSubmission submission = submissionItem.DataItem as RoundSubmission;

            SubmissionRanking ranking = this.Round.Rankings.FirstOrDefault(r => r.Reviewer.Id == reviewer.Id && r.Submission.Id == submission.Submission.Id);
            if (ranking != null)
                return ranking.Comment;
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

        /// <summary>
        /// Link to the edit page for this round submission, built from the web root and the
        /// submission's id.
        /// </summary>
        protected string EditRoundSubmissionUrl(RepeaterItem item)
        {
            return this.GetWebRoot() + "/mvc/RoundSubmissions/Edit/" + (item.DataItem as RoundSubmission).Id.ToString();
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
            RoundSubmission submission = item.DataItem as RoundSubmission;
            // Department is optional, so a submitter without one gets an empty cell.
            if (submission.Submission.CreatedFor.Department != null)
                return submission.Submission.CreatedFor.Department.Name;
            else
                return string.Empty;
        }

        protected string DepartmentChief(RepeaterItem item)
        {
            RoundSubmission submission = item.DataItem as RoundSubmission;
            // Same department check as Department, for the chief's name.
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
        /// Returns the submissions ordered by the sort key named in SortColumn. An unknown or empty
        /// key returns the set as is, in whatever order it enumerates. The submitter's name breaks
        /// ties in ascending order in both directions. Sorting on averageranking uses the raw
        /// value, so the 1000 marker for unranked submissions sorts as the largest.
        /// </summary>
        private IEnumerable<RoundSubmission> SortSubmissions(System.Collections.Generic.ISet<RoundSubmission> submissions)
        {
            int memberId = 0;
            Func<RoundSubmission, object> sortField = null;
            if (this.SortColumn == "name")
            {
                sortField = (x) => x.Submission.CreatedFor.FullNameAndDegrees;
            }
            else if (this.SortColumn == "academicrank")
            {
                sortField = (x) => x.Submission.CreatedFor.AcademicRank;
            }
            else if (this.SortColumn == "department")
            {
                sortField = (x) => x.Submission.CreatedFor.Department != null ? x.Submission.CreatedFor.Department.Name : string.Empty;
            }
            else if (this.SortColumn == "departmentchief")
            {
                sortField = (x) => x.Submission.CreatedFor.Department != null ? x.Submission.CreatedFor.Department.ChiefFullName : string.Empty;
            }
            else if (this.SortColumn == "title")
            {
                sortField = (x) => x.Submission.Title; ;
            }
            else if (this.SortColumn == "researchcategory")
            {
                sortField = (x) => x.Submission.ResearchCategory;
            }
            else if (this.SortColumn == "granttype")
            {
                sortField = (x) => x.Submission.GrantType;
            }
            else if (this.SortColumn == "grantpercent")
            {
                sortField = (x) => x.Submission.GrantPercent;
            }
            else if (this.SortColumn == "averageranking")
            {
                sortField = (x) => x.AverageRanking;
            }
            else if (this.SortColumn == "overallranking")
            {
                sortField = (x) => x.OverallRanking;
            }
            else if (Int32.TryParse(this.SortColumn, out memberId))
            {
                User member = this.Group.Members.FirstOrDefault(x => x.Id == memberId);
                sortField = (x) => this.ReviewerRank(member, x);
            }

            if (sortField == null)
                return submissions;

            if (this.SortDirection == System.Web.UI.WebControls.SortDirection.Ascending)
                return submissions.OrderBy(sortField).ThenBy(x => x.Submission.CreatedFor.FullNameAndDegrees);
            else
                return submissions.OrderByDescending(sortField).ThenBy(x => x.Submission.CreatedFor.FullNameAndDegrees);
        }

        /// <summary>
        /// Numeric version of the string ReviewerRank, used for sorting. Conflicts and missing
        /// rankings both count as 0, so in ascending order they come before rank 1.
        /// </summary>
        private int ReviewerRank(User member, RoundSubmission submission)
        {
            if (member == null)
                return 0;

            SubmissionRanking ranking = this.Round.Rankings.FirstOrDefault(r => r.Reviewer.Id == member.Id && r.Submission.Id == submission.Submission.Id);
            if (ranking != null && ranking.Rank.HasValue)
                return ranking.Rank.Value;
            else
                return 0;
        }

        /// <summary>
        /// Shows the average to two decimals, for example 2.3333 as 2.33. The 1000 marker shows as
        /// blank.
        /// </summary>
        protected string AverageRank(RepeaterItem item) 
        {
            RoundSubmission submission = item.DataItem as RoundSubmission;
            if (submission.AverageRanking < 1000)
                return string.Format("{0:N2}", submission.AverageRanking);
            else
                return string.Empty;
        }

        protected string OverallRank(RepeaterItem item) 
        {
            RoundSubmission submission = item.DataItem as RoundSubmission;
            // Overall ranks are shown only if at least one submission in the group was ranked.
            // Otherwise every row is blank, since all rows would share rank 1.
            if (this.Group.Submissions.Any(s => s.AverageRanking < 1000))
                return submission.OverallRanking.ToString();
            else
                return string.Empty;
        }
    }
}
