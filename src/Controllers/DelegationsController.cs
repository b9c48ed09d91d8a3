/*
 * Two JSON endpoints look up an active user by login and return that user's profile as a UserVm,
 * for use as principal or delegate of the user given by subjectUserId. Both run the same lookup
 * and checks in the same order. Failures come back as an "error" status with a message.
 */
using System.Web.Mvc;
using NHibernate.Criterion;

using ZalmeTra.App.Models;
using ZalmeTra.App.ViewModels;
using ZalmeTra.App.Helpers;

namespace ZalmeTra.App.Controllers
{
    public class DelegationsController : GmController
    {
        public ActionResult Principal(string login, int subjectUserId)
        {
            var delegateVm = new UserVm();

            // Gives null when no active user has this login, and NHibernate throws if more than
            // one matches.
            var delegateUser = DbSession.CreateCriteria<User>()
                .Add(Restrictions.Eq("Login", login))
                .Add(Restrictions.Eq("Active", true))
                .UniqueResult<User>();

            // Gives null for an unknown id, so the self-check below then passes.
            var subjectUser = DbSession.Get<User>(subjectUserId);

            // Must come before any member access on delegateUser, which would otherwise throw on
            // null.
            if (delegateUser == null)
                return JsonResponse("error", "No user found with specified login.");

            if (delegateUser == subjectUser)
                return JsonResponse("error", "You cannot be a delegate for yourself.");

            // Only Principal requires the Applicant flag.
            if (!delegateUser.Applicant)
                return JsonResponse("error", "User is not configured to submit grant applications.");

            delegateVm.Id = delegateUser.Id.ToString();
            delegateVm.Login = delegateUser.Login;
            delegateVm.FirstName = delegateUser.FirstName;
            delegateVm.LastName = delegateUser.LastName;
            delegateVm.Degrees = delegateUser.Degrees;
            delegateVm.Phone = delegateUser.Phone;
            delegateVm.Email = delegateUser.Email;
            delegateVm.AcademicRank = delegateUser.AcademicRank;

            // On success the status is "ok" and the view model is the payload.
            return JsonResponse("ok", null, null, delegateVm);
        }

        /// <summary>
        /// Same lookup and checks as Principal, without the Applicant requirement.
        /// </summary>
        public ActionResult Delegate(string login, int subjectUserId)
        {
            var delegateVm = new UserVm();

            var delegateUser = DbSession.CreateCriteria<User>()
                .Add(Restrictions.Eq("Login", login))
                .Add(Restrictions.Eq("Active", true))
                .UniqueResult<User>();

            var subjectUser = DbSession.Get<User>(subjectUserId);

            if (delegateUser == null)
                return JsonResponse("error", "No user found with specified login.");

            if (delegateUser == subjectUser)
                return JsonResponse("error", "You cannot delegate to yourself.");

            delegateVm.Id = delegateUser.Id.ToString();
            delegateVm.Login = delegateUser.Login;
            delegateVm.FirstName = delegateUser.FirstName;
            delegateVm.LastName = delegateUser.LastName;
            delegateVm.Degrees = delegateUser.Degrees;
            delegateVm.Phone = delegateUser.Phone;
            delegateVm.Email = delegateUser.Email;
            delegateVm.AcademicRank = delegateUser.AcademicRank;

            return JsonResponse("ok", null, null, delegateVm);
        }
    }
}
