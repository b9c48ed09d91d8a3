/*
 * Shows a reviewer's queue of grant applications as nested repeaters, grant to round to group to
 * submission, with per-row rank or score links and per-group submit, unlock, clear and export
 * actions. OnInit reads the query string, and OnLoad picks the reviewer being shown (ActsAsUser)
 * and then calls LoadTables. LoadTables fills the shared in-memory lists with NHibernate queries
 * and binds the outer repeater, which cascades through the ItemDataBound handlers. Those handlers
 * only filter the preloaded lists, so every list must be filled before the bind. GroupsItemCommand
 * changes rankings or locks in a transaction and then calls LoadTables again so the page shows the
 * new state.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using ZalmeTra.App.Helpers;
using ZalmeTra.App.Models;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Transform;
using Newtonsoft.Json;

namespace ZalmeTra.App.Applications
{
    [AspAuthorize(new UserRole[] { UserRole.Administrator, UserRole.Reviewer })]
    public class ReviewerQueue : GmPage
    {
        // Server controls from the page markup; the ItemDataBound handlers below fill the controls
        // nested inside rptGrants.
        protected HyperLink hlShowAll;
        protected HiddenField hfExpandedRounds;
        protected DropDownList ddlReviewers;
        protected Repeater rptGrants;

        // Request-scoped lists that LoadTables fills and the binding handlers read; each handler
        // looks up related rows here by Id rather than querying again.
        protected List<Grant> Grants { get; set; }
        protected List<Form> Forms { get; set; }
        protected List<FormObjectBase> Objects { get; set; }
        protected List<SubmissionValue> Values { get; set; }
        protected List<Round> Rounds { get; set; }
        protected List<Group> Groups { get; set; }
        protected List<RoundSubmission> Submissions { get; set; }
        protected List<SubmissionRanking> Rankings { get; set; }
        protected List<RankingLock> Locks { get; set; }
        // True only when the query string has showAll; it drops the one-year form filter in
        // LoadTables.
        protected bool ShowAll { get; set; }
        // Raw reviewer id from the query string; ActsAsUser is the resolved reviewer that every
        // query and link uses.
        protected int? ActsAsUserId { get; set; }
        protected User ActsAsUser { get; set; }
        // Set by an "Unlock" command from a non-administrator, so the rebind shows the
        // request-sent panel for that round instead of the unlock button.
        protected int? UnlockMessageRoundId { get; set; }

        protected override void OnInit(EventArgs e)
        {
            // Query values are read in OnInit so ShowAll and ActsAsUserId are set before OnLoad
            // uses them.
            if (Request.QueryString["actsAsUserId"].IsNotNullOrEmpty())
                ActsAsUserId = Request.QueryString["actsAsUserId"].ToNullableInt();
                
            // A missing showAll value falls back to the limited view; any supplied value goes
            // through ToBool.
            if (Request.QueryString["showAll"].IsNotNullOrEmpty())
                ShowAll = Request.QueryString["showAll"].ToBool();
            else
                ShowAll = false;

            base.OnInit(e);
        }
        
        // Runs on every request, postbacks included, and ends by loading and binding all the data;
        // a command handler then loads it again after its changes.
        protected override void OnLoad(EventArgs e)
        {
            List<User> reviewers;

            // Administrators can view any reviewer's queue, so the reviewer list is loaded for the
            // dropdown and for resolving ActsAsUser.
            if (CurrentUser.Administrator)
            {
                // Get reviewers
                reviewers = DbSession.CreateCriteria<User>()
                    .Add(Restrictions.Eq("Reviewer", true))
                    .AddOrder(Order.Asc("LastName"))
                    .AddOrder(Order.Asc("FirstName"))
                    .List<User>()
                    .ToList();
                
                // Populate dropdownlist
                if (!Page.IsPostBack)
                {
                    // Bound only on the first request; on postback the dropdown keeps its items
                    // and selection from view state.
                    ddlReviewers.Visible = true;
                    ddlReviewers.DataSource = reviewers;
                    ddlReviewers.DataTextField = "FullName";
                    ddlReviewers.DataValueField = "Id";
                    ddlReviewers.DataBind();
                }

                if (ActsAsUserId != null)
                {
                    if (!Page.IsPostBack)
                        ddlReviewers.SelectedValue = ActsAsUserId.ToString();
                    
                    // Resolved against the loaded reviewers, so it stays null when the id does not
                    // belong to a user with Reviewer set.
                    ActsAsUser = reviewers.FirstOrDefault(r => r.Id == ActsAsUserId);
                }
                else
                {
                    // With no id in the query string an administrator sees the first reviewer by
                    // last then first name; First() throws when no reviewer exists.
                    ActsAsUser = reviewers.First();
                }
            }
            else
            {
                // A non-administrator can only see their own queue, so ActsAsUser is the signed-in
                // user and any actsAsUserId in the URL is not used to pick it.
                ddlReviewers.Visible = false;
                ActsAsUser = CurrentUser;
            }

            if (ShowAll)
            {
                // Hide show all link
                hlShowAll.Visible = false;
            }
            else
            {
                // The link keeps the current actsAsUserId so an administrator stays on the same
                // reviewer when switching to the full list.
                hlShowAll.Visible = true;

                if (ActsAsUserId != null)
                    hlShowAll.NavigateUrl = "~/Applications/ReviewerQueue.aspx?showAll=true&actsAsUserId=" + ActsAsUserId.Value.ToString();
                else
                    hlShowAll.NavigateUrl = "~/Applications/ReviewerQueue.aspx?showAll=true";
            }
            
            // Must run after ActsAsUser is set, because every query in LoadTables filters by its
            // Id.
            LoadTables();
        }        
        
        #region Event Handlers

        // Binds one grant row: a link to the grant, an administrator-only rounds link, and its
        // rounds taken from the preloaded Rounds list.
        protected void GrantsItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            Grant grant = e.Item.DataItem as Grant;
            
            HyperLink hlGrant = (HyperLink)e.Item.FindControl("hlGrant");
            hlGrant.Text = grant.Name;
            hlGrant.NavigateUrl = "~/Default.aspx?grantId=" + grant.Id;
            hlGrant.Target = "_blank";

            HyperLink hlManageRounds = (HyperLink)e.Item.FindControl("hlManageRounds");
            hlManageRounds.Text = "Manage Rounds";
            hlManageRounds.NavigateUrl = "~/Rounds/List.aspx?grantId=" + grant.Id;

            if (!CurrentUser.Administrator)
                hlManageRounds.Visible = false;
            
            Repeater rptRounds = (Repeater)e.Item.FindControl("rptRounds");
            // Rounds is already ordered by Number descending, so the newest round of each grant is
            // listed first.
            rptRounds.DataSource = Rounds.Where(r => r.Grant.Id == grant.Id);
            rptRounds.DataBind();
        }
        
        // Binds one round panel, decides whether it starts expanded, and binds the round's groups.
        protected void RoundsItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            Round round = e.Item.DataItem as Round;

            Grant grant = Grants.FirstOrDefault(g => g.Id == round.Grant.Id);
            // A round is the latest when no other loaded round of the same grant has a higher
            // Number; for rounds 1, 2 and 3 of one grant only round 3 qualifies.
            bool latestRound = !Rounds.Any(r => round.Grant.Id == r.Grant.Id && round.Number < r.Number);

            Panel pnlRound = (Panel)e.Item.FindControl("pnlRound");
            // The round id and review mode go out as data attributes on the panel for use on the
            // client.
            pnlRound.Attributes.Add("data-id", round.Id.ToString());
            pnlRound.Attributes.Add("data-rank-based-review", round.RankBasedReview.ToString().ToLower());

            if (Page.IsPostBack)
            {
                // On postback the expanded state comes from the round ids the hidden field sent
                // back, so rounds the user opened or closed keep that state.
                List<int> expandedRounds = JsonConvert.DeserializeObject<List<int>>(hfExpandedRounds.Value);
                
                if (expandedRounds.Contains(round.Id))
                    pnlRound.CssClass.Replace("collapsed", string.Empty);
                else
                    pnlRound.CssClass += " collapsed";
            }
            else
            {
                // On the first request the hidden field's current JSON list is read, the ids of
                // expanded rounds are added to it, and it is written back.
                List<int> expandedRounds = JsonConvert.DeserializeObject<List<int>>(hfExpandedRounds.Value);

                // Only the latest round that has no due date or is not yet due opens by default;
                // older or past-due rounds start collapsed.
                if (latestRound && (round.DueDate == null || round.DueDate > DateTime.Now))
                {
                    pnlRound.CssClass.Replace("collapsed", string.Empty);
                    expandedRounds.Add(round.Id);
                }
                else
                {
                    pnlRound.CssClass += " collapsed";
                }

                hfExpandedRounds.Value = JsonConvert.SerializeObject(expandedRounds);
            }
            
            Repeater rptGroups = (Repeater)e.Item.FindControl("rptGroups");
            // Every group whose round matches is bound, and GroupsItemDataBound looks up the round
            // again from the group.
            rptGroups.DataSource = Groups.Where(g => g.Round.Id == round.Id);
            rptGroups.DataBind();
        }

        // Binds one group: the action links, the table header, the submission rows, the footer
        // with submit or unlock, and the client checks placed on the submit button.
        protected void GroupsItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            Group group = e.Item.DataItem as Group;
            Round round = Rounds.FirstOrDefault(r => r.Id == group.Round.Id);
            Grant grant = Grants.FirstOrDefault(g => g.Id == round.Grant.Id);
            bool latestRound = !Rounds.Any(r => round.Grant.Id == r.Grant.Id && round.Number < r.Number);

            HyperLink hlBulkRank = (HyperLink)e.Item.FindControl("hlBulkRank");
            hlBulkRank.Text = round.RankBasedReview ? "Bulk Rank" : "Bulk Score";
            // Administrators act for another reviewer, so each link carries ActsAsUser.Id; the
            // export links also add the current tick count as an extra parameter that changes on
            // every bind.
            hlBulkRank.NavigateUrl = string.Format("~/mvc/SubmissionRankings/BulkRank?groupId={0}&actsAsUserId={1}", group.Id, ActsAsUser.Id);

            HyperLink hlExportRankSheet = (HyperLink)e.Item.FindControl("hlExportRankSheet");
            hlExportRankSheet.Text = round.RankBasedReview ? "Export Rank Sheet" : "Export Score Sheet";
            hlExportRankSheet.NavigateUrl = string.Format("~/Applications/ReviewerQueueExport.aspx?groupId={0}&includeComments=false&actsAsUserId={1}&_={2}", group.Id, ActsAsUser.Id, DateTime.Now.Ticks);

            HyperLink hlExportRankSheetWithComments = (HyperLink)e.Item.FindControl("hlExportRankSheetWithComments");
            hlExportRankSheetWithComments.Text = round.RankBasedReview ? "Export Rank Sheet With Comments" : "Export Score Sheet With Comments";
            hlExportRankSheetWithComments.NavigateUrl = string.Format("~/Applications/ReviewerQueueExport.aspx?groupId={0}&includeComments=true&actsAsUserId={1}&_={2}", group.Id, ActsAsUser.Id, DateTime.Now.Ticks);

            HyperLink hlExportApplications = (HyperLink)e.Item.FindControl("hlExportApplications");
            hlExportApplications.Text = "Export Applications";
            hlExportApplications.NavigateUrl = string.Format("~/Applications/Print.aspx?groupId={0}&actsAsUserId={1}&_={2}", group.Id, ActsAsUser.Id, DateTime.Now.Ticks);

            LinkButton lbClearRankings = (LinkButton)e.Item.FindControl("lbClearRankings");
            // The label and the confirmation text follow the round's review mode; the group id
            // travels as the command argument to GroupsItemCommand.
            lbClearRankings.Text = round.RankBasedReview ? "Clear Rankings" : "Clear Scores";
            lbClearRankings.CommandName = "Clear";
            lbClearRankings.CommandArgument = group.Id.ToString();
            lbClearRankings.OnClientClick = round.RankBasedReview ? "return confirm('Are you sure you want to clear all rankings for this round?');" : "return confirm('Are you sure you want to clear all scores for this round?');";

            // Locks only holds ActsAsUser's locks, so a submitted group of this round hides Clear,
            // and the export link gets the class that marks the last action.
            if (Locks.Any(l => l.Round.Id == round.Id && l.Group.Id == group.Id))
            {
                lbClearRankings.Visible = false;
                hlExportApplications.CssClass += " table-action-last";
            }

            Literal ltrHeaderColumns = (Literal)e.Item.FindControl("ltrHeaderColumns");

            // Reviewers on a Deliberative grant get a shorter column set; SubmissionsItemDataBound
            // tests the same condition, so the headers and the row cells stay in the same order.
            if (CurrentUser.Reviewer && grant.GrantType != null && grant.GrantType.Name == "Deliberative")
            {
                ltrHeaderColumns.Text += round.RankBasedReview ? GenericHeader("Rank") : GenericHeader("Score");
                ltrHeaderColumns.Text += GenericHeader("Name");
                ltrHeaderColumns.Text += GenericHeader("Dept.");
                ltrHeaderColumns.Text += GenericHeader("Title");
                ltrHeaderColumns.Text += GrantPercentHeader(round);
                ltrHeaderColumns.Text += GrantTypeHeader(round);
                ltrHeaderColumns.Text += GenericHeader("Comment");
            }
            else
            {
                // Note that Grant % and Grant Type swap places between the two branches; the row
                // builder swaps them in the same way.
                ltrHeaderColumns.Text += GenericHeader("Rank");
                ltrHeaderColumns.Text += GenericHeader("Last");
                ltrHeaderColumns.Text += GenericHeader("First");
                ltrHeaderColumns.Text += GenericHeader("Degree");
                ltrHeaderColumns.Text += GenericHeader("Acad. Rank");
                ltrHeaderColumns.Text += GenericHeader("Dept.");
                ltrHeaderColumns.Text += GenericHeader("Dept. Chief");
                ltrHeaderColumns.Text += GenericHeader("Title");
                ltrHeaderColumns.Text += GrantTypeHeader(round);
                ltrHeaderColumns.Text += GrantPercentHeader(round);
                ltrHeaderColumns.Text += AdditionalHeaders(round);
                ltrHeaderColumns.Text += GenericHeader("Comment");
            }

            Repeater rptSubmissions = (Repeater)e.Item.FindControl("rptSubmissions");
            // Each submission is paired with this group so the row handler knows which group's
            // ranking and lock to use, since a submission can belong to several groups.
            rptSubmissions.DataSource = Submissions.Where(s => s.Round.Id == round.Id && s.Groups.Any(g => g.Id == group.Id)).Select(s => new RoundSubmissionAndGroup { Submission = s, Group = group });
            rptSubmissions.DataBind();
                        
            PlaceHolder phRoundFooter = (PlaceHolder)e.Item.FindControl("phRoundFooter");
            Literal ltrRoundFooterText = (Literal)e.Item.FindControl("ltrRoundFooterText");

            Panel pnlSubmitAndUnlock = (Panel)e.Item.FindControl("pnlSubmitAndUnlock");
            Button btnSubmit = (Button)e.Item.FindControl("btnSubmit");
            Button btnUnlock = (Button)e.Item.FindControl("btnUnlock");
            Panel pnlUnlockRequestSent = (Panel)e.Item.FindControl("pnlUnlockRequestSent");

            ltrRoundFooterText.Text = round.RankBasedReview ? "Be sure to click the Submit button after completing your rankings." : "Be sure to click the Submit button after completing your scoring.";
            // The item index makes each button's ID unique among the group items bound under one
            // round.
            btnSubmit.ID = "btnSubmit_" + e.Item.ItemIndex;
            btnSubmit.CommandArgument = group.Id.ToString();
            btnUnlock.ID = "btnUnlock_" + e.Item.ItemIndex;
            btnUnlock.CommandArgument = group.Id.ToString();
            // Mono finds controls by the IDs they had when the item was first searched; adding a
            // control makes it index them again, so the renamed buttons are found on postback.
            e.Item.Controls.Add(new LiteralControl());
            
            // Only the latest round can be ranked, submitted or unlocked; earlier rounds show
            // their data read-only.
            if (latestRound)
            {
                hlBulkRank.Visible = true;
                phRoundFooter.Visible = true;
                pnlSubmitAndUnlock.Visible = true;

                // When the group is locked, that is already submitted, the bulk link, footer text
                // and submit button are hidden, and the unlock button or the request-sent panel is
                // shown instead.
                if (Locks.Any(l => l.Group.Id == group.Id))
                {
                    hlBulkRank.Visible = false;
                    phRoundFooter.Visible = false;
                    btnSubmit.Visible = false;

                    if (round.Id == UnlockMessageRoundId)
                    {
                        btnUnlock.Visible = false;
                        pnlUnlockRequestSent.Visible = true;
                    }
                    else
                    {
                        btnUnlock.Visible = true;
                        pnlUnlockRequestSent.Visible = false;
                    }
                }
                else
                {
                    phRoundFooter.Visible = true;
                    btnSubmit.Visible = true;
                    btnUnlock.Visible = false;
                }
            }
            else
            {
                hlBulkRank.Visible = false;
                phRoundFooter.Visible = false;
                pnlSubmitAndUnlock.Visible = false;
            }

            // If the round ranking method is rank all or score all
            // check if all submissions are ranked
            if (btnSubmit.Visible)
            {
                // A row counts as done when it has a rank or is marked as a conflict; for example,
                // 5 submissions in the group with 4 ranked and none in conflict gives the rank-all
                // error.
                List<RoundSubmission> roundSubmissions = Submissions.Where(s => s.Round.Id == round.Id).ToList();
                List<SubmissionRanking> submissionRankings = Rankings.Where(r => r.Round.Id == round.Id && r.Group.Id == group.Id && (r.Rank != null || r.Conflict == true)).ToList();

                if ((round.RankingMethod == RankingMethod.RankAll ||
                     round.RankingMethod == RankingMethod.ScoreAll) &&
                    submissionRankings.Count() < roundSubmissions.Where(s => s.Groups.Any(g => g.Id == group.Id)).Count())
                {
                    btnSubmit.Attributes.Add("data-error", "You must rank all the applications in this round.");
                }
                else if ((round.RankingMethod == RankingMethod.RankMinimumNumber ||
                          round.RankingMethod == RankingMethod.ScoreMinimumNumber) &&
                         submissionRankings.Count < round.RankingMinimum)
                {
                    btnSubmit.Attributes.Add("data-error", "You must rank at least " + round.RankingMinimum + " applications in this round.");
                }
                else if (round.RankBasedReview)
                {
                    // if there are gaps or rankings don't start with 1
                    // Notify the reviewer
                    List<SubmissionRanking> sortedRankings = submissionRankings.Where(r => r.Conflict == false).OrderBy(r => r.Rank).ToList();

                    // With ranks 2, 3 and 4 the first rank is above 1, so only the start warning
                    // is added and the gap loop is skipped.
                    if (sortedRankings.Count > 0 && sortedRankings[0].Rank > 1)
                    {
                        btnSubmit.Attributes.Add("data-warning", "Your rankings do not start from 1. Choose 'OK' to submit and your rankings will be adjusted to start from 1 or choose 'Cancel' to make corrections.");
                    }
                    else
                    {
                        // Each rank may be at most one above the one before it; with 1, 2, 4 the
                        // third fails because 4 > 2 + 1, while ties such as 1, 1, 2 pass.
                        int last = 0;

                        foreach (var ranking in sortedRankings)
                        {
                            if (ranking.Rank > (last + 1))
                            {
                                btnSubmit.Attributes.Add("data-warning", "There is a gap in your rankings. Choose 'OK' to submit and your rankings will be adjusted to remove gaps or choose 'Cancel' to make corrections.");
                                break;
                            }

                            last = ranking.Rank.Value;
                        }
                    }
                }
            }
            
        }

        // Builds one submission row: the applicant and form-value cells, the rank cell with its
        // sort key and link, the comment, and the view link.
        protected void SubmissionsItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            RoundSubmissionAndGroup roundSubmissionAndGroup = e.Item.DataItem as RoundSubmissionAndGroup;
            RoundSubmission submission = roundSubmissionAndGroup.Submission;
            Group group = roundSubmissionAndGroup.Group;

            // Matched on round, group and submission, so the same submission can hold separate
            // rankings in different groups.
            SubmissionRanking ranking = Rankings.FirstOrDefault(r => r.Round.Id == submission.Round.Id && r.Group.Id == group.Id && r.Submission.Id == submission.Submission.Id);
            RankingLock rankingLock = Locks.FirstOrDefault(l => l.Round.Id == submission.Round.Id && l.Group.Id == group.Id && l.Reviewer.Id == CurrentUser.Id);
            bool latestRound = !Rounds.Any(r => submission.Round.Grant.Id == r.Grant.Id && submission.Round.Number < r.Number);

            HtmlTableCell tcRank = (HtmlTableCell)e.Item.FindControl("tcRank");
            HyperLink hlRank = (HyperLink)e.Item.FindControl("hlRank");
            Literal ltrRank = (Literal)e.Item.FindControl("ltrRank");

            Literal ltrComment = (Literal)e.Item.FindControl("ltrComment");
            Literal ltrColumns = (Literal)e.Item.FindControl("ltrColumns");
            
            // The column order has to match the header built in GroupsItemDataBound for the same
            // grant.
            if (CurrentUser.Reviewer && submission.Round.Grant.GrantType != null && submission.Round.Grant.GrantType.Name == "Deliberative")
            {
                ltrColumns.Text += ApplicantFullName(submission);
                ltrColumns.Text += Department(submission);
                ltrColumns.Text += SubmissionTitleColumn(submission);
                ltrColumns.Text += GrantPercentColumn(submission);
                ltrColumns.Text += GrantTypeColumn(submission);
            }
            else
            {
                ltrColumns.Text += ApplicantLastName(submission);
                ltrColumns.Text += ApplicantFirstName(submission);
                ltrColumns.Text += Degrees(submission);
                ltrColumns.Text += AcademicRank(submission);
                ltrColumns.Text += Department(submission);
                ltrColumns.Text += DepartmentChief(submission);
                ltrColumns.Text += SubmissionTitleColumn(submission);
                ltrColumns.Text += GrantTypeColumn(submission);
                ltrColumns.Text += GrantPercentColumn(submission);
                ltrColumns.Text += AdditionalColumns(submission);
            }

            // A ranking record that exists can still be empty, with no rank and no conflict; it
            // then shows the empty rank link style, like a row with no ranking record.
            if (ranking != null)
            {
                if (ranking.Conflict == true)
                {
                    // Conflict rows get the sort key 1000 instead of a rank number and show "C".
                    tcRank.Attributes.Add("data-sort", "1000");
                    hlRank.Text = "C";
                    hlRank.CssClass = string.Empty;
                    ltrRank.Text = "C";
                }
                else if (ranking.Rank != null)
                {
                    tcRank.Attributes.Add("data-sort", ranking.Rank.Value.ToString());
                    hlRank.Text = ranking.Rank.Value.ToString();
                    hlRank.CssClass = string.Empty;
                    ltrRank.Text = ranking.Rank.Value.ToString();
                }
                else
                {
                    tcRank.Attributes.Add("data-sort", string.Empty);
                    hlRank.Text = string.Empty;
                    hlRank.CssClass = "action-link rank-link";
                    ltrRank.Text = string.Empty;
                }

                // Administrators always get the edit link, carrying actsAsUserId; reviewers get it
                // only while the group is not locked and the round is the latest, and otherwise
                // see plain text.
                if (CurrentUser.Administrator)
                {
                    hlRank.NavigateUrl = string.Format("~/mvc/SubmissionRankings/Edit/{0}?actsAsUserId={1}", ranking.Id, ActsAsUser.Id);
                    hlRank.Visible = true;
                    ltrRank.Visible = false;
                }
                else
                {
                    if (rankingLock == null && latestRound)
                    {
                        hlRank.NavigateUrl = string.Format("~/mvc/SubmissionRankings/Edit/{0}", ranking.Id);
                        hlRank.Visible = true;
                        ltrRank.Visible = false;
                    }
                    else
                    {
                        hlRank.Visible = false;
                        ltrRank.Visible = true;
                    }
                }

                // The comment is HTML-encoded because a Literal writes its text to the page as it
                // stands.
                ltrComment.Text = HttpUtility.HtmlEncode(ranking.Comment);
            }
            else
            {
                hlRank.Text = string.Empty;
                hlRank.ToolTip = submission.Round.RankBasedReview ? "Rank" : "Score";
                hlRank.CssClass = "action-link rank-link";

                if (CurrentUser.Administrator)
                {
                    hlRank.NavigateUrl = string.Format("~/mvc/SubmissionRankings/New/?roundId={0}&groupId={1}&submissionId={2}&actsAsUserId={3}", submission.Round.Id, group.Id, submission.Submission.Id, ActsAsUser.Id);
                }
                else
                {
                    if (rankingLock == null && latestRound)
                    {
                        hlRank.NavigateUrl = string.Format("~/mvc/SubmissionRankings/New/?roundId={0}&groupId={1}&submissionId={2}", submission.Round.Id, group.Id, submission.Submission.Id);
                    }
                    else
                    {
                        // When the group is locked or the round is not the latest, a reviewer gets
                        // no link at all for an unranked row.
                        hlRank.Visible = false;
                    }
                }
            }
            
            HyperLink hlView = (HyperLink)e.Item.FindControl("hlView");
            hlView.Text = string.Empty;
            hlView.NavigateUrl = string.Format("~/Applications/Print.aspx?submissionId={0}", submission.Submission.Id);
            hlView.CssClass = "action-link view-link";
        }
        
        // The choice is carried in a redirect, not in the postback, so the next request reads it
        // in OnInit and loads that reviewer's queue from scratch.
        protected void ReviewerChange(object sender, EventArgs e)
        {
            Response.Redirect(GetWebRoot() + "/Applications/ReviewerQueue.aspx?actsAsUserId=" + ddlReviewers.SelectedValue);            
        }
        
        protected void RoundsItemCommand(object sender, RepeaterCommandEventArgs e)
        {
            
        }         
        
        // Handles Submit, Unlock and Clear for one group; the command argument is the group id set
        // on the buttons in GroupsItemDataBound.
        protected void GroupsItemCommand(object sender, RepeaterCommandEventArgs e)
        {            
            int groupId = Convert.ToInt32(e.CommandArgument);

            if (e.CommandName == "Submit")
            {
                // Group and Round come from the lists that OnLoad already filled on this postback.
                Group group = Groups.FirstOrDefault(g => g.Id == groupId);
                Round round = Rounds.FirstOrDefault(r => r.Id == group.Round.Id);

                // Renumbering and the new lock are committed together, so a submit either saves
                // both or neither.
                using (var transaction = DbSession.BeginTransaction())
                {
                    // If rank-based review, update the rankings
                    if (round.RankBasedReview == true)
                    {
                        int rank = 1;
                        int prevRankRank = 0;
                        
                        // Only real ranks are renumbered, in ascending order; rows marked as
                        // conflicts or without a rank keep their stored values.
                        var rankings = Rankings.Where(r => r.Group.Id == groupId && r.Rank.HasValue == true && r.Conflict == false).OrderBy(r => r.Rank).ToList();

                        foreach (SubmissionRanking ranking in rankings)
                        {
                            // prevRankRank holds the original rank of the row before, read before
                            // it is overwritten; with ties allowed 2, 2, 5 becomes 1, 1, 2, and
                            // without ties it becomes 1, 2, 3.
                            if (round.AllowTies == true && ranking.Rank == prevRankRank)
                            {
                                // Next item is the same rank
                                prevRankRank = ranking.Rank.Value;
                                ranking.Rank = rank - 1;
                                
                                DbSession.SaveOrUpdate(ranking);
                            }
                            else
                            {
                                // Next item is a different rank
                                prevRankRank = ranking.Rank.Value;
                                ranking.Rank = rank;
                                
                                DbSession.SaveOrUpdate(ranking);
                                
                                rank++;
                            }
                            
                        }
                    }

                    // Create a lock
                    RankingLock rankingLock = new RankingLock();
                    // The lock records who submitted which round and group; its presence is what
                    // hides editing and submit elsewhere on this page.
                    rankingLock.LockedAt = DateTime.Now;
                    rankingLock.Reviewer = ActsAsUser;
                    rankingLock.Round = round;
                    rankingLock.Group = group;

                    DbSession.SaveOrUpdate(rankingLock);
                
                    transaction.Commit();
                }

                // A reference comparison: it is only true when ActsAsUser was set from
                // CurrentUser, the non-administrator path, so administrators are redirected with
                // the reviewer id kept in the URL.
                if ((object)ActsAsUser == (object)CurrentUser)
                    Response.Redirect("~/Applications/RankingsConfirmation.aspx");
                else
                    Response.Redirect("~/Applications/RankingsConfirmation.aspx?actsAsUserId=" + ActsAsUserId.ToString());
            }
            else if (e.CommandName == "Unlock")
            {
                Group group = Groups.FirstOrDefault(g => g.Id == groupId);
                Round round = Rounds.FirstOrDefault(r => r.Id == group.Round.Id);

                // Administrators delete ActsAsUser's lock for the group directly and notify that
                // reviewer by email; reviewers can only ask for an unlock by email.
                if (CurrentUser.Administrator)
                {
                    RankingLock rankingLock = Locks.FirstOrDefault(l => l.Round.Id == round.Id && l.Group.Id == group.Id && l.Reviewer.Id == ActsAsUser.Id);
                    
                    // Remove lock for this reviewer
                    using (var transaction = DbSession.BeginTransaction())
                    {
                        DbSession.Delete(rankingLock);
                        transaction.Commit();
                    }
                    
                    // Send notification email
                    EmailHelper.SendQueueUnlockedEmail(ActsAsUser, round.Grant, round);
                }
                else
                {
                    // Remembered so the rebind at the end of this handler shows that the request
                    // was sent for this round.
                    UnlockMessageRoundId = round.Id;

                    // Send request to unlock email                    
                    EmailHelper.SendRequestQueueUnlockEmail(ActsAsUser, round.Grant, round);
                }
            }
            else if (e.CommandName == "Clear")
            {
                Group group = Groups.FirstOrDefault(g => g.Id == groupId);
                Round round = Rounds.FirstOrDefault(r => r.Id == group.Round.Id);
                
                // Clear loads ActsAsUser's rankings for this round and group directly from the
                // database and deletes them all in one transaction, which also removes conflict
                // marks and comments.
                List<SubmissionRanking> rankings = DbSession.CreateCriteria<SubmissionRanking>()
                    .Add(Restrictions.Eq("Round.Id", round.Id))
                    .Add(Restrictions.Eq("Group.Id", group.Id))
                    .Add(Restrictions.Eq("Reviewer.Id", ActsAsUser.Id))
                    .List<SubmissionRanking>()
                    .ToList();

                using (var transaction = DbSession.BeginTransaction())
                {
                    foreach (SubmissionRanking ranking in rankings)
                    {
                        DbSession.Delete(ranking);
                    }
                    
                    transaction.Commit();    
                }
            }

            // Reload and rebind so the page shows the changed rankings, locks or unlock message;
            // the Submit branch redirects before reaching this line.
            LoadTables();
        }

        #endregion
        
        #region Load Queries

        // Loads every list the binding handlers need, in dependency order: submissions, forms,
        // grants, form objects, values, rounds, groups, rankings and locks, then binds the outer
        // repeater.
        protected void LoadTables()
        {
            // Get submissions
            if (ShowAll)
            {
                // Submissions come from groups in which ActsAsUser is a member; DistinctRootEntity
                // removes the duplicate rows that the joins through groups and members produce.
                Submissions = DbSession.CreateCriteria<RoundSubmission>()
                    .CreateAlias("Submission", "s")
                    .CreateAlias("Groups", "g")
                    .CreateAlias("g.Members", "m")
                    .SetFetchMode("Submission", FetchMode.Eager)
                    .SetFetchMode("Submission.CreatedFor", FetchMode.Eager)
                    .SetFetchMode("Submission.CreatedFor.Department", FetchMode.Eager)
                    .SetResultTransformer(Transformers.DistinctRootEntity)
                    .Add(Restrictions.Eq("m.Id", ActsAsUser.Id))
                    .List<RoundSubmission>()
                    .ToList();
                    
                // Get forms
                List<int> formIds = Submissions.Select(rs => rs.Submission.Form.Id).Distinct().ToList();

                Forms = DbSession.CreateCriteria<Form>()
                    .Add(Restrictions.In("Id", formIds.ToArray()))
                    .List<Form>()
                    .ToList();
            }
            else
            {
                // The default view only includes forms whose grant's application end date falls
                // within the last year from now.
                var startDate = DateTime.Now.AddYears(-1);
                
                List<Form> recentForms = DbSession.CreateCriteria<Form>()
                    .CreateAlias("Grant", "g")
                    .Add(Restrictions.Ge("g.ApplicationEndDate", startDate))
                    .List<Form>()
                    .ToList();
                
                Submissions = DbSession.CreateCriteria<RoundSubmission>()
                    .CreateAlias("Submission", "s")
                    .CreateAlias("Groups", "g")
                    .CreateAlias("g.Members", "m")
                    .SetFetchMode("Submission", FetchMode.Eager)
                    .SetResultTransformer(Transformers.DistinctRootEntity)
                    .SetFetchMode("Submission.CreatedFor", FetchMode.Eager)
                    .SetFetchMode("Submission.CreatedFor.Department", FetchMode.Eager)
                    .Add(Restrictions.In("s.Form.Id", recentForms.Select(f => f.Id).ToArray()))
                    .Add(Restrictions.Eq("m.Id", ActsAsUser.Id))
                    .List<RoundSubmission>()
                    .ToList();
                
                List<int> formIds = Submissions.Select(rs => rs.Submission.Form.Id).Distinct().ToList();
                
                // Of the recent forms, only those that have a submission in this queue are kept,
                // which also limits which grants are shown.
                Forms = recentForms.Where(f => formIds.Exists(id => id == f.Id)).ToList();
            }
 
            // Sort the grants by most recent due date
            Grants = DbSession.CreateCriteria<Grant>()
                .Add(Restrictions.In("Id", Forms.Select(f => f.Grant.Id).ToArray()))
                .SetFetchMode("Rounds", FetchMode.Eager)
                .SetFetchMode("GrantType", FetchMode.Eager)
                .SetResultTransformer(Transformers.DistinctRootEntity)
                .List<Grant>()
                .OrderByDescending(g => g.Rounds.Max(r => r.DueDate))
                .ToList();

            // Get form objects
            var singleLineObjects = DbSession.CreateCriteria<SingleLineTextObject>()
                .Add(Restrictions.In("Form.Id", Forms.Select(f => f.Id).ToArray()))
                .Future<SingleLineTextObject>();

            var paragraphObjects = DbSession.CreateCriteria<ParagraphTextObject>()
                .Add(Restrictions.In("Form.Id", Forms.Select(f => f.Id).ToArray()))
                .Future<ParagraphTextObject>();

            var dropDownObjects = DbSession.CreateCriteria<DropDownObject>()
                .Add(Restrictions.In("Form.Id", Forms.Select(f => f.Id).ToArray()))
                .Future<DropDownObject>();

            var fileUploadObjects = DbSession.CreateCriteria<FileUploadObject>()
                .Add(Restrictions.In("Form.Id", Forms.Select(f => f.Id).ToArray()))
                .Future<FileUploadObject>();
            
            // Reduce to FormObjectBase
            Objects = singleLineObjects.ToList()
                .Select(o => (FormObjectBase)o)
                .Concat(paragraphObjects.ToList().Select(o => (FormObjectBase)o))
                .Concat(dropDownObjects.ToList().Select(o => (FormObjectBase)o))
                .Concat(fileUploadObjects.ToList().Select(o => (FormObjectBase)o))
                .OrderBy(o => o.Position)
                .ToList();
            
            // Values are only loaded for rank-sheet objects and the three named objects that
            // FormValue reads, which keeps the value query small.
            int[] objectIds = Objects.Where(o => FormObjectHelper.IsForRankSheet(o) || (o.Name == "project-title" || o.Name == "type-of-grant" || o.Name == "grant-percent")).Select(o => o.Id).ToArray();
            
            // Get values
            Values = DbSession.CreateCriteria<SubmissionValue>()
                .Add(Restrictions.In("Object.Id", objectIds))
                .Add(Restrictions.In("Submission.Id", Submissions.Select(rs => rs.Submission.Id).ToArray()))
                .List<SubmissionValue>()
                .ToList();
            
            // Rounds and groups are taken from the loaded submissions instead of queried
            // separately; Distinct keeps the first occurrence, so the sort order set before it
            // stays.
            Rounds = Submissions.Select(rs => rs.Round).OrderByDescending(r => r.Number).Distinct().ToList();
            Groups = Submissions.SelectMany(rs => rs.Groups).OrderBy(g => g.Number).Distinct().ToList();
            
            // Rankings and locks cover all of ActsAsUser's records, not only the loaded rounds;
            // the handlers filter them by round and group in memory.
            Rankings = DbSession.CreateCriteria<SubmissionRanking>()
                .Add(Restrictions.Eq("Reviewer.Id", ActsAsUser.Id))
                .List<SubmissionRanking>()
                .ToList();
                
            Locks = DbSession.CreateCriteria<RankingLock>()
                .Add(Restrictions.Eq("Reviewer.Id", ActsAsUser.Id))
                .List<RankingLock>()
                .ToList();
            
            // Binding here starts the whole ItemDataBound cascade, so it must come after every
            // list above is set.
            rptGrants.DataSource = Grants;
            rptGrants.DataBind();
        }

        #endregion

        #region Queries

        // True when each submission of the round has some ranking by this reviewer for the same
        // submission, in any group; a round with no loaded submissions counts as complete.
        protected bool RankingForRoundComplete(Round round)
        {
            return Submissions.Where(rs => rs.Round.Id == round.Id)
                .All(s => Rankings.Any(r => r.Submission.Id == s.Submission.Id));
        }

        protected string GrantName(RepeaterItem item)
        {
            return (item.DataItem as Grant).Name;
        }

        // Every header cell shares this markup, with up and down sort markers before the label
        // text.
        protected string GenericHeader(string text)
        {
            var control = string.Empty;

            control += "<th>";
            control += "<div class=\"sort\">";
            control += "<div class=\"sort-up\"></div>";
            control += "<div class=\"sort-down\"></div>";
            control += "</div>";
            control += text;
            control += "</th>";

            return control;
        }

        // Adds the column only when the grant shows its grant type; GrantTypeColumn checks the
        // same flag so header and cells stay aligned.
        protected string GrantTypeHeader(Round round)
        {
            var control = string.Empty;

            if (round.Grant.ShowGrantType)
            {
                control += "<th>";
                control += "<div class=\"sort\">";
                control += "<div class=\"sort-up\"></div>";
                control += "<div class=\"sort-down\"></div>";
                control += "</div>";
                control += "Grant Type";
                control += "</th>";
            }
            
            return control;
        }

        protected string GrantPercentHeader(Round round)
        {
            var control = string.Empty;

            if (round.Grant.ShowGrantPercent)
            {
                control += "<th>";
                control += "<div class=\"sort\">";
                control += "<div class=\"sort-up\"></div>";
                control += "<div class=\"sort-down\"></div>";
                control += "</div>";
                control += "Grant %";
                control += "</th>";
            }            

            return control;
        }
        
        // Uses the first loaded form of the round's grant and adds one header for each rank-sheet
        // object, in Position order.
        protected string AdditionalHeaders(Round round)
        {
            Form form = Forms.FirstOrDefault(f => f.Grant.Id == round.Grant.Id);
            var formObjects = Objects.Where(o => o.Form.Id == form.Id);
            
            var control = string.Empty;

            foreach (IFormObject formObject in formObjects)
            {
                if (FormObjectHelper.IsForRankSheet(formObject))
                {
                    control += "<th>";
                    control += "<div class=\"sort\">";
                    control += "<div class=\"sort-up\"></div>";
                    control += "<div class=\"sort-down\"></div>";
                    control += "</div>";
                    control += FormObjectHelper.LabelText(formObject);
                    control += "</th>";
                }
            }
            
            return control;
        }

        protected string SubmissionTitleColumn(RoundSubmission roundSubmission)
        {
            var control = string.Empty;

            // FormValue already HTML-encodes the value, so it is not encoded again here.
            control += "<td>" + FormValue("project-title", roundSubmission.Submission) + "</td>";
            
            return control;
        }

        protected string GrantTypeColumn(RoundSubmission roundSubmission)
        {
            var control = string.Empty;

            if (roundSubmission.Round.Grant.ShowGrantType)
            {
                control += "<td>" + FormValue("type-of-grant", roundSubmission.Submission) + "</td>";
            }
            
            return control;
        }

        protected string GrantPercentColumn(RoundSubmission roundSubmission)
        {
            var control = string.Empty;

            if (roundSubmission.Round.Grant.ShowGrantPercent)
            {
                control += "<td>" + FormValue("grant-percent", roundSubmission.Submission) + "</td>";
            }

            return control;
        }

        // Adds one cell for each rank-sheet object of the submission's form, in the same order as
        // AdditionalHeaders; a missing value still gives an empty cell so the columns do not
        // shift.
        protected string AdditionalColumns(RoundSubmission roundSubmission)
        {
            var submission = roundSubmission.Submission;
            Form form = Forms.FirstOrDefault(f => f.Id == submission.Form.Id);
            
            var formObjects = Objects.Where(o => o.Form.Id == form.Id);
            
            var control = string.Empty;

            foreach (IFormObject formObject in formObjects)
            {
                IFormObject localFormObject = formObject;

                if (FormObjectHelper.IsForRankSheet(formObject))
                {
                    var formValue = Values.FirstOrDefault(x => x.Object.Id == localFormObject.Id && x.Submission.Id == roundSubmission.Submission.Id);

                    control += "<td>";

                    if (formValue != null)
                    {
                        // Dates are written as MM/dd/yyyy; every other value is written as its
                        // encoded string value.
                        if (formObject is DateObject && formValue.DateTimeValue != null)
                            control += formValue.DateTimeValue.Value.ToString("MM/dd/yyyy");
                        else
                            control += HttpUtility.HtmlEncode(formValue.StringValue);
                    }
                        
                    control += "</td>";
                }
            }

            return control;
        }

        // Footer span: 11 base columns, plus one each for grant type and grant percent when shown,
        // plus one for each rank-sheet object; with both flags set and two such objects it returns
        // 15.
        protected string RoundFooterColumnSpan(RepeaterItem item)
        {
            Round round = item.DataItem as Round;
            Form form = Forms.FirstOrDefault(f => f.Grant.Id == round.Grant.Id);
            
            int columnSpan = 11;

            if (round.Grant.ShowGrantType)
                columnSpan++;
                
            if (round.Grant.ShowGrantPercent)
                columnSpan++;

            // Counts from the form's own Objects collection rather than from the preloaded Objects
            // list.
            foreach (IFormObject formObject in form.Objects)
            {
                if (FormObjectHelper.IsForRankSheet(formObject))
                    columnSpan++;
            }

            return columnSpan.ToString();
        }

        // Gives the round number and its submission count, for example "Round 2 (14)", and appends
        // the due date in MM/dd/yyyy format when it is set.
        protected string RoundName(RepeaterItem item)
        {
            Round round = item.DataItem as Round;

            if (round.DueDate != null)
                return string.Format("Round {0} ({1}) - Due: {2}", round.Number, round.Submissions.Count, round.DueDate.Value.ToString("MM/dd/yyyy"));
            else
                return string.Format("Round {0} ({1})", round.Number, round.Submissions.Count);
        }

        // Counts come from the entity collections, so they include submissions the reviewer cannot
        // see in this queue.
        protected string GroupName(RepeaterItem item)
        {
            Group group = item.DataItem as Group;
            return string.Format("Group {0} ({1})", group.Number, group.Submissions.Count);
        }
        
        // Each applicant cell HTML-encodes its text because the cells are joined into raw Literal
        // markup.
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

        // Applicants without a department get an empty cell, so the row keeps the same number of
        // columns as the header.
        protected string Department(RoundSubmission roundSubmission)
        {
            if (roundSubmission.Submission.CreatedFor.Department != null)
                return "<td>" + HttpUtility.HtmlEncode(roundSubmission.Submission.CreatedFor.Department.Name) + "</td>";
            else
                return "<td></td>";
        }

        protected string DepartmentChief(RoundSubmission roundSubmission)
        {
            if (roundSubmission.Submission.CreatedFor.Department != null)
                return "<td>" + HttpUtility.HtmlEncode(roundSubmission.Submission.CreatedFor.Department.ChiefFullName) + "</td>";
            else
                return "<td></td>";
        }
        
        // Finds the submission form's object with this name, then that submission's value for it;
        // it returns an empty string when either is missing, and the result is HTML-encoded.
        private string FormValue(string objectName, Submission submission)
        {
            string value = string.Empty;

            var formObject = Objects.FirstOrDefault(o => o.Form.Id == submission.Form.Id && o.Name == objectName);
            if (formObject != null)
            {
                var submissionValue = Values.FirstOrDefault(v => v.Submission.Id == submission.Id && v.Object.Id == formObject.Id);
                if (submissionValue != null)
                    value = HttpUtility.HtmlEncode(submissionValue.StringValue);
            }
            
            return value;
        }

        #endregion
    }
}
