/*
 * Carries the data for an email template view: grant names, subject and body markup alongside
 * plain subject and body, a user id, and a user list as MVC select items.
 */
using System.Collections.Generic;
using System.Web.Mvc;

namespace ZalmeTra.App.ViewModels
{
    public class EmailTemplateVm
    {
        public string UserId { get; set; }
        public string GrantName { get; set; }
        public string GrantSponsorName { get; set; }
        public string SubjectMarkup { get; set; }
        public string BodyMarkup { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public List<SelectListItem> Users { get; set; }
        /// <summary>
        /// Users starts as an empty list, so it is not null right after construction, though its
        /// setter still accepts null.
        /// </summary>
        public EmailTemplateVm()
        {
            Users = new List<SelectListItem>();
        }
    }
}
