/*
 * Saves one display setting per current user, grant and key. Store looks up the existing row for
 * that triple; when there is none, it creates one bound to the current user and the posted grant.
 * It then overwrites the value, commits and returns an empty JSON result.
 */
using System.Web.Mvc;
using NHibernate.Criterion;
using ZalmeTra.App.Helpers;
using ZalmeTra.App.Models;
using ZalmeTra.App.ViewModels;

namespace ZalmeTra.App.Controllers
{
    public class DisplaySettingsController : GmController
    {
        /// <summary>
        /// Request validation is off so the posted value may carry markup-like text.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult Store(DisplaySettingVm model)
        {
            var s = DbSession.CreateCriteria<DisplaySetting>()
                .Add(Restrictions.Eq("User.Id",CurrentUser.Id))
                .Add(Restrictions.Eq("Grant.Id",model.GrantId.ToInt()))
                .Add(Restrictions.Eq("Key",model.Key))
                .UniqueResult<DisplaySetting>();
            if (s == null)
            {
                s = new DisplaySetting();
                s.Key = model.Key;
                s.Grant = DbSession.Get<Grant>(model.GrantId.ToInt());
                s.User = CurrentUser;
            }

            s.Value = model.Value;
            using (var transaction = DbSession.BeginTransaction())
            {
                DbSession.SaveOrUpdate(s);
                transaction.Commit();
            }

            return Json(null);
        }

    }
}
