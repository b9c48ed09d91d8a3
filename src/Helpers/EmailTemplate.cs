/*
 * Fills placeholder tags such as {GRANT_NAME} in a subject and a body template with values from a
 * grant name, a sponsor name, a User and a Submission. The constructor stores both markup strings.
 * RenderSubject and RenderBody each scan their own markup for brace-delimited tags and pass each
 * tag found to AttributeValue, which maps the exact tag text to a formatted value. The stored
 * markup is never changed, so one instance can render mail for many recipients in turn. Any tag
 * AttributeValue does not know is replaced by an empty string.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using ZalmeTra.App.Models;

namespace ZalmeTra.App.Helpers
{
    public class EmailTemplate
    {
        /// <summary>
        /// Null markup is stored as an empty string, so Regex.Matches, which throws on null, always
        /// gets a string; an empty template renders as an empty result.
        /// </summary>
        public EmailTemplate(string subjectMarkup, string bodyMarkup)
        {
            this.subjectMarkup = subjectMarkup ?? String.Empty;
            this.bodyMarkup = bodyMarkup ?? String.Empty;
        }

        public string RenderSubject(string grantName, string grantSponsorName, User user, Submission submission)
        {
            // The lazy quantifier ends each match at the first closing brace, so "{A} and {B}"
            // yields two matches, "{A}" and "{B}", rather than one spanning both. The whole match,
            // braces included, is what AttributeValue compares against.
            Regex tagRegex = new Regex(@"\{(.*?)\}");
            // The set of tags to replace is fixed from the original markup before any value is
            // inserted.
            MatchCollection tagMatches = tagRegex.Matches(subjectMarkup);
            // Rendered into a local copy, so the markup keeps its tags for the next recipient.
            string rendered = subjectMarkup;
            
            // String.Replace swaps every occurrence of a tag at once, so when a tag appears twice
            // the first match fills both and the second finds nothing left to replace. A null
            // value from AttributeValue simply removes the tag, since Replace treats a null
            // replacement as empty.
            foreach (Match match in tagMatches)
            {
                rendered = rendered.Replace(match.Value, AttributeValue(grantName, grantSponsorName, user, submission, match.Value));
            }
            
            return rendered;
        }
        
        /// <summary>
        /// Works the same way as RenderSubject, but over the body markup; both go through
        /// AttributeValue, so every tag valid in the subject is valid in the body.
        /// </summary>
        public string RenderBody(string grantName, string grantSponsorName, User user, Submission submission)
        {
            Regex tagRegex = new Regex(@"\{(.*?)\}");
            MatchCollection tagMatches = tagRegex.Matches(bodyMarkup);
            // Rendered into a local copy, so the markup keeps its tags for the next recipient.
            string rendered = bodyMarkup;

            foreach (Match match in tagMatches)
            {
                rendered = rendered.Replace(match.Value, AttributeValue(grantName, grantSponsorName, user, submission, match.Value));
            }

            return rendered;
        }
        
        /// <summary>
        /// Maps one whole tag, braces included, to its text by exact, case-sensitive comparison, so
        /// "{grant_name}" or "{ GRANT_NAME }" fall through to the empty string at the end. The user
        /// and submission are dereferenced only in the branches that read them, so a template using
        /// just the two grant tags can be rendered with either one null. String fields are returned
        /// as stored, possibly null; nullable numbers, dates and flags give an empty string when
        /// they have no value.
        /// </summary>
        protected string AttributeValue(string grantName, string grantSponsorName, User user, Submission submission, string key)
        {
            // A missing Department or Division, or an empty ThematicCenters collection, gives an
            // empty string instead of a null dereference, and only the first center in the
            // collection's order is used. Amounts use "N0", whole numbers with group separators in
            // the current culture, so 12345.6 renders as "12,346" under en-US. Dates use
            // "MM/dd/yyyy", and nullable flags become "Yes" or "No".
            if (key == "{GRANT_NAME}")
                return grantName;
            else if (key == "{GRANT_SPONSOR_NAME}")
                return grantSponsorName;
            else if (key == "{USER_LOGIN}")
                return user.Login;
            else if (key == "{USER_FIRST_NAME}")
                return user.FirstName;
            else if (key == "{USER_LAST_NAME}")
                return user.LastName;
            else if (key == "{DEGREES}")
                return user.Degrees;
            else if (key == "{USER_EMAIL}")
                return user.Email;
            else if (key == "{USER_PHONE}")
                return user.Phone;
            else if (key == "{ACADEMIC_RANK}")
                return user.AcademicRank;
            else if (key == "{GRANT_ADMIN}")
                return user.GrantAdmin;
            else if (key == "{GRANT_ADMIN_EMAIL}")
                return user.GrantAdminEmail;
            else if (key == "{GRANT_ADMIN_PHONE}")
                return user.GrantAdminPhone;
            else if (key == "{MENTOR}")
                return user.Mentor;
            else if (key == "{MENTOR_EMAIL}")
                return user.MentorEmail;
            else if (key == "{ADMIN_ASSISTANT}")
                return user.AdminAssistant;
            else if (key == "{ADMIN_ASSISTANT_EMAIL}")
                return user.AdminAssistantEmail;
            else if (key == "{DEPARTMENT_NAME}")
                return user.Department != null ? user.Department.Name : String.Empty;
            else if (key == "{DEPARTMENT_CODE}")
                return user.Department != null ? user.Department.Code : String.Empty;
            else if (key == "{CHIEF_FIRST_NAME}")
                return user.Department != null ? user.Department.ChiefFirstName : String.Empty;
            else if (key == "{CHIEF_LAST_NAME}")
                return user.Department != null ? user.Department.ChiefLastName : String.Empty;
            else if (key == "{CHIEF_EMAIL}")
                return user.Department != null ? user.Department.ChiefEmail : String.Empty;
            else if (key == "{DIVISION_NAME}")
                return user.Division != null ? user.Division.Name : String.Empty;
            else if (key == "{THEMATIC_CENTER_NAME}")
                return user.ThematicCenters.Count > 0 ? user.ThematicCenters.First().Name : String.Empty;
            else if (key == "{THEMATIC_CENTER_CHIEF}")
                return user.ThematicCenters.Count > 0 ? user.ThematicCenters.First().ChiefFullName : String.Empty;
            else if (key == "{TOTAL_ANNUAL_COST}")
                return submission.TotalAnnualCost.HasValue ? submission.TotalAnnualCost.Value.ToString("N0") : String.Empty;
            else if (key == "{AWARD_DURATION_YEARS}")
                return submission.AwardDurationYears.HasValue ? submission.AwardDurationYears.Value.ToString() : String.Empty;
            else if (key == "{AWARD_IDC}")
                return submission.AwardIdc.HasValue ? submission.AwardIdc.Value.ToString("N0") : String.Empty;
            else if (key == "{FRINGE_BENEFITS}")
                return submission.FringeBenefits.HasValue ? submission.FringeBenefits.Value.ToString("N0") : String.Empty;
            else if (key == "{GVT_FUND_TYPE}")
                return submission.GvtFundType;
            else if (key == "{NIH_NOMINAL_START_DATE}")
                return submission.NihNominalStartDate.HasValue ? submission.NihNominalStartDate.Value.ToString("MM/dd/yyyy") : String.Empty;
            else if (key == "{INFO_ED_NUMBER}")
                return submission.InfoEdNumber;
            else if (key == "{PEOPLE_SOFT_NUMBER}")
                return submission.PeopleSoftNumber;
            else if (key == "{AWARD_START_DATE}")
                return submission.AwardStartDate.HasValue ? submission.AwardStartDate.Value.ToString("MM/dd/yyyy") : String.Empty;
            else if (key == "{AWARD_END_DATE}")
                return submission.AwardEndDate.HasValue ? submission.AwardEndDate.Value.ToString("MM/dd/yyyy") : String.Empty;
            else if (key == "{MODIFIED_AWARD_END_DATE}")
                return submission.ModifiedAwardEndDate.HasValue ? submission.ModifiedAwardEndDate.Value.ToString("MM/dd/yyyy") : String.Empty;
            else if (key == "{BASE_AWARD_AMOUNT}")
                return submission.BaseAwardAmount.HasValue ? submission.BaseAwardAmount.Value.ToString("N0") : String.Empty;
            else if (key == "{DEPARTMENT_IDC}")
                return submission.DepartmentIdc.HasValue ? submission.DepartmentIdc.Value.ToString("N0") : String.Empty;
            else if (key == "{DEPARTMENT_MATCH}")
                return submission.DepartmentMatch.HasValue ? submission.DepartmentMatch.Value.ToString("N0") : String.Empty;
            else if (key == "{WELVIRIO_MATCH}")
                return submission.WelvirioMatch.HasValue ? submission.WelvirioMatch.Value.ToString("N0") : String.Empty;
            else if (key == "{WELVIRIO_IDC}")
                return submission.WelvirioIdc.HasValue ? submission.WelvirioIdc.Value.ToString("N0") : String.Empty;
            else if (key == "{TOTAL_AWARD_AMOUNT}")
                return submission.TotalAwardAmount.HasValue ? submission.TotalAwardAmount.Value.ToString("N0") : String.Empty;
            else if (key == "{DATE_NCE_REQUESTED}")
                return submission.DateNceRequested.HasValue ? submission.DateNceRequested.Value.ToString("MM/dd/yyyy") : String.Empty;
            else if (key == "{NCE_GRANTED}")
                return submission.NceGranted.HasValue ? submission.NceGranted.Value ? "Yes" : "No" : String.Empty;
            else if (key == "{DATE_NCE_DECIDED}")
                return submission.DateNceDecided.HasValue ? submission.DateNceDecided.Value.ToString("MM/dd/yyyy") : String.Empty;
            else if (key == "{OTHER_AWARD_AMOUNT}")
                return submission.OtherAwardAmount.HasValue ? submission.OtherAwardAmount.Value.ToString("N0") : String.Empty;
            else if (key == "{OTHER_FUNDING_RECEIVED}")
                return submission.OtherFundingReceived.HasValue ? submission.OtherFundingReceived.Value ? "Yes" : "No" : String.Empty;
            else if (key == "{DATE_OTHER_FUNDING_INDICATED}")
                return submission.DateOtherFundingIndicated.HasValue ? submission.DateOtherFundingIndicated.Value.ToString("MM/dd/yyyy") : String.Empty;
            else if (key == "{DATE_OTHER_FUNDING_RECEIVED}")
                return submission.DateOtherFundingReceived.HasValue ? submission.DateOtherFundingReceived.Value.ToString("MM/dd/yyyy") : String.Empty;
            else if (key == "{AMOUNT_REFUNDED}")
                return submission.AmountRefunded.HasValue ? submission.AmountRefunded.Value.ToString("") : String.Empty;
            else if (key == "{DATE_FUND_CLOSED}")
                return submission.DateFundClosed.HasValue ? submission.DateFundClosed.Value.ToString("MM/dd/yyyy") : String.Empty;
            else if (key == "{FUND_COMMENTS}")
                return submission.FundComments;
            else if (key == "{GRANT_PERCENT}")
                return submission.GrantPercent;
            else if (key == "{NIH_SUBMISSION_TYPE}")
                return submission.NihSubmissionType;
            else if (key == "{NIH_INSTITUTION}")
                return submission.NihInstitution;
            else if (key == "{NIH_GRANT_NUMBER}")
                return submission.NihGrantNumber;
            else if (key == "{UNFUNDED_INFOED_NUMBER}")
                return submission.UnfundedInfoEdNumber;
            else if (key == "{POST_DOC_YEARS}")
                return submission.PostDocYears;
            else if (key == "{POST_DOC_YEARS_MENTOR}")
                return submission.PostDocYearsMentor;
            
            // Reached for any tag not listed above, so unknown or misspelled tags disappear from
            // the rendered text rather than staying visible.
            return String.Empty;
        }
        
        /// <summary>
        /// These defaults are overwritten by the constructor, the only place either private field
        /// is set.
        /// </summary>
        private string subjectMarkup = String.Empty;
        private string bodyMarkup = String.Empty;
    }
}
