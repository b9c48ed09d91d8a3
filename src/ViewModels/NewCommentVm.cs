/*
 * Form data for adding a comment to a submission, with date and time as separate strings and
 * option lists for the hour, minute and period selects.
 */
using System.Collections.Generic;
using System.Web.Mvc;

namespace ZalmeTra.App.ViewModels
{
    public class NewCommentVm
    {
        public string SubmissionId { get; set; }
        public string Text { get; set; }
        public string Date { get; set; }
        public string Hour { get; set; }
        public string Minute { get; set; }
        public string Period { get; set; }
        public bool SendToApplicant { get; set; }

        public List<SelectListItem> Hours { get; set; }
        public List<SelectListItem> Minutes { get; set; }
        public List<SelectListItem> Periods { get; set; }

        public NewCommentVm()
        {
            // Lists start empty rather than null, so a view can enumerate them before any options
            // are added.
            Hours = new List<SelectListItem>();
            Minutes = new List<SelectListItem>();
            Periods = new List<SelectListItem>();
        }
    }
}
