/*
 * Shows a partial form for adding a comment to a submission, with date and time dropdowns preset
 * to the current local time. The post handler rebuilds a timestamp from those controls and saves
 * the comment inside a transaction. If asked, it emails the applicant before the commit.
 */
using System;
using System.Configuration;
using System.Web.Mvc;
using ZalmeTra.App.Models;
using ZalmeTra.App.ViewModels;
using System.Net.Mail;
using ZalmeTra.App.Helpers;
using NHibernate;
using NHibernate.Criterion;

namespace ZalmeTra.App.Controllers
{
    public class CommentsController : GmController
    {
        /// <summary>
        /// Builds the form model: the submission id as text, time controls preset to now, and the
        /// option lists that the hour, minute and period dropdowns choose from.
        /// </summary>
        public ActionResult New(int submissionId)
        {
            var model = new NewCommentVm();
            model.SubmissionId = submissionId.ToString();

            var now = DateTime.Now;
            model.Date = now.ToString("MM/dd/yyyy");

            model.Hour = now.ToString("hh");
            // Rounds the minute down to a multiple of five so it matches a Minutes entry; at 14:37
            // this gives "35", with Hour "02" and Period "PM".
            model.Minute = (now.Minute / 5 * 5).ToString("00");
            model.Period = now.ToString("tt");

            for (int h = 1; h <= 12; h++)
            {
                model.Hours.Add(new SelectListItem { Text = h.ToString("00"), Value = h.ToString("00") });
            }

            for (int m = 0; m <= 55; m += 5)
            {
                model.Minutes.Add(new SelectListItem { Text = m.ToString("00"), Value = m.ToString("00") });
            }

            model.Periods.Add(new SelectListItem { Text = "AM", Value = "AM" });
            model.Periods.Add(new SelectListItem { Text = "PM", Value = "PM" });

            return PartialView(model);
        }

        /// <summary>
        /// Looks up the submission by the posted id, then saves the comment and returns an empty
        /// JSON result.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult New(NewCommentVm model)
        {
            var comment = new Comment();
            var submission = this.DbSession.Get<Submission>(model.SubmissionId.ToInt());

            comment.Submission = submission;
            comment.Timestamp = this.ParseDateTimeControls(model);
            comment.Text = model.Text;

            using (var transaction = this.DbSession.BeginTransaction())
            {
                this.DbSession.SaveOrUpdate(comment);

                if (model.SendToApplicant)
                {
                    var siteRootAdress = ConfigurationManager.AppSettings["SiteRootAddress"];
                    var adminGroupAddress = ConfigurationManager.AppSettings["AdminGroupEmailAddress"];
                    var subject = "Comment on your grant application for " + submission.Form.Grant.Name;

                    var body = comment.Text
                             + "<br /><br />"
                             + "<a href=\"" + siteRootAdress + "/Applications/Edit.aspx?submissionId=" + submission.Id + "\">Click here to edit your application</a>";

                    // Sending errors are caught, so the comment is still committed when the email
                    // fails.
                    try
                    {
                        EmailHelper.SendEmailToApplicant(subject, body, submission);
                    }
                    catch (Exception)
                    {
                    }
                }

                transaction.Commit();
            }

            return Json(null);
        }

        /// <summary>
        /// Turns the 12-hour values into one DateTime, or null when the date has no value; 2 PM
        /// becomes hour 14, 12 AM becomes 0, 12 PM stays 12.
        /// </summary>
        private DateTime? ParseDateTimeControls(NewCommentVm model)
        {
            var datePart = model.Date.ToNullableDateTime();

            if (datePart.HasValue)
            {
                int hour = Convert.ToInt32(model.Hour);
                int minute = Convert.ToInt32(model.Minute);

                if (model.Period == "PM" && hour != 12)
                    hour += 12;
                else if (model.Period == "AM" && hour == 12)
                    hour = 0;

                return new DateTime(datePart.Value.Year,
                                    datePart.Value.Month,
                                    datePart.Value.Day,
                                    hour,
                                    minute,
                                    0);
            }

            return null;
        }
    }
}
