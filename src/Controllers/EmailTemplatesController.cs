/*
 * Serves an email-template editor and a preview of its output. The GET action fills the view model
 * with applicant users as select items, ordered by last name and then first name. The POST action
 * renders the posted subject and body markup against the chosen user and an in-memory submission,
 * and returns the filled model as JSON.
 */
using System;
using System.Linq;
using System.Web.Mvc;
using ZalmeTra.App.Helpers;
using ZalmeTra.App.Models;

using ZalmeTra.App.ViewModels;
using NHibernate;
using NHibernate.Criterion;

namespace ZalmeTra.App.Controllers
{
    public class EmailTemplatesController : GmController
    {
        public ActionResult New(string grantName, string grantSponsorName)
        {
            var vm = new EmailTemplateVm 
                    {
                        GrantName = grantName,
                        GrantSponsorName = grantSponsorName,
                        Users = DbSession
                            .CreateCriteria<User>()
                            .Add(Restrictions.Eq("Applicant", true))
                            .AddOrder(Order.Asc("LastName"))
                            .AddOrder(Order.Asc("FirstName")).List<User>()
                            .Select(u => new SelectListItem() {Text = u.FullName, Value = u.Id.ToString()}).ToList()
                    };

            return PartialView(vm);
        }

        [HttpPost]
        [ValidateInput(false)]
        public ActionResult New(EmailTemplateVm model)
        {
            var tempalte = new EmailTemplate(model.SubjectMarkup, model.BodyMarkup);
            var user = DbSession.Get<User>(model.UserId.ToInt());
            // The submission holds fixed example figures and is not saved here; it only gives the
            // template's submission values something to render.
            var submission = new Submission()
                {
                                    InfoEdNumber = "S234980",
                                    AwardStartDate = DateTime.Now,
                                    AwardEndDate = DateTime.Now.AddYears(1),
                                    BaseAwardAmount = 47364,
                                    TotalAwardAmount = 56483,
                                    TotalAnnualCost = 38473,
                                    AwardDurationYears = 1,
                                    AwardIdc = 500, 
                                    FringeBenefits = 3000
                                };
            // Subject and body are rendered from the same inputs, so the preview shows both parts
            // for one user and one submission.
            model.Subject = tempalte.RenderSubject(model.GrantName, model.GrantSponsorName, user, submission);
            model.Body = tempalte.RenderBody(model.GrantName, model.GrantSponsorName, user, submission);

            return Json(model);
        }
	}
}
