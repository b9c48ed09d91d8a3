/*
 * Checks rules that run in process with no site: how users are ordered by reviewer status, how an
 * email template fills its tags, and the helpers that copy form objects, read text as a nullable
 * boolean and round-trip values through JSON. Each test builds its inputs in memory and asserts
 * only on the values returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using ZalmeTra.App.Helpers;
using ZalmeTra.App.Models;

namespace ZalmeTra.App.Tests
{
    /// <summary>
    /// Rules the jobs rest on that need no running site.
    /// </summary>
    public class RuleTests
    {
        [Fact]
        public void ReviewersSortBeforeRequestersBeforeOthers()
        {
            var other = new User { LastName = "Other" };
            var requested = new User { LastName = "Requested", ReviewerRequested = true };
            var reviewer = new User { LastName = "Reviewer", Reviewer = true };

            // OrderBy with CompareReviewerStatus puts users flagged Reviewer first, then those
            // with ReviewerRequested, then the rest, whatever order they came in.
            var sorted = new List<User> { other, requested, reviewer }.OrderBy(u => u, new CompareReviewerStatus()).ToList();

            Assert.Equal(new[] { "Reviewer", "Requested", "Other" }, sorted.Select(u => u.LastName));
            // Two users with neither flag rank equal, so the comparer returns zero for them.
            Assert.Equal(0, new CompareReviewerStatus().Compare(other, new User()));
        }

        [Fact]
        public void EmailTemplateFillsKnownTagsAndBlanksUnknownOnes()
        {
            var user = new User { FirstName = "Ada", LastName = "Lovelace", Department = new OrganizationalUnit { Name = "Medicine" } };
            // The body holds a tag the template does not know, and the next asserts expect it
            // replaced by nothing rather than left in the text.
            var template = new EmailTemplate("{GRANT_NAME} for {USER_FIRST_NAME}", "Dear {USER_FIRST_NAME} {USER_LAST_NAME} of {DEPARTMENT_NAME}, {NO_SUCH_TAG}from {GRANT_SPONSOR_NAME}.");

            Assert.Equal("Pilot Grant for Ada", template.RenderSubject("Pilot Grant", "The Fund", user, new Submission()));
            // The subject and body take the grant name and sponsor passed in, and the user's names
            // and department name.
            Assert.Equal("Dear Ada Lovelace of Medicine, from The Fund.", template.RenderBody("Pilot Grant", "The Fund", user, new Submission()));

            // The same template serves the next recipient with that recipient's values.
            var next = new User { FirstName = "Bob", LastName = "Byron" };
            Assert.Equal("Pilot Grant for Bob", template.RenderSubject("Pilot Grant", "The Fund", next, new Submission()));
            // A user with no Department gives an empty department name instead of failing.
            Assert.Equal("Dear Bob Byron of , from The Fund.", template.RenderBody("Pilot Grant", "The Fund", next, new Submission()));
        }

        [Fact]
        public void HelpersCopyAnyObjectTypeReadNoTextAsNoAnswerAndReadTheirOwnDates()
        {
            var form = new Form();
            // Copy returns an object of the source's own runtime type, with its name and position,
            // attached to the form that was passed in.
            var copy = FormObjectHelper.Copy(new DateObject { Name = "due-date", Position = 3 }, form);
            Assert.IsType<DateObject>(copy);
            Assert.Equal("due-date 3 DateObject", copy.Name + " " + copy.Position + " " + copy.ObjectType);
            Assert.Same(form, copy.Form);

            // A null string reads as null, meaning no answer, rather than as false.
            Assert.Null(((string)null).ToNullableBoolean());

            // The date comes back unchanged after Serialize and then Deserialize through
            // JsonHelper.
            var expression = JsonHelper.Deserialize<DynamicReportExpression>(JsonHelper.Serialize(new DynamicReportExpression { DateMinValue = new DateTime(2026, 2, 1) }));
            Assert.Equal(new DateTime(2026, 2, 1), expression.DateMinValue);
        }
    }
}
