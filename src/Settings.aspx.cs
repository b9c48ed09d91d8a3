/*
 * Admin-only page for editing the login page's top and bottom content, each kept as a Setting row
 * found by key. On first load it fills two text boxes from those rows, leaving a box empty when
 * its row does not exist. Saving runs in one transaction: each row is found or created with its
 * key, given its text box content, and handed to the session. The transaction then commits and the
 * alert panel is shown.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZalmeTra.App.Helpers;
using ZalmeTra.App.Models;
using NHibernate;
using NHibernate.Criterion;

namespace ZalmeTra.App
{
    [AspAuthorize(UserRole.Administrator)]
    public class Settings : GmPage
    {
        protected Panel pnlAlert;
        protected TextBox tbLoginTopContent;
        protected TextBox tbLoginBottomContent;
        protected Button btnSave;

        protected override void OnLoad(EventArgs e)
        {
            // Runs only on the first request, so posted edits are not overwritten before the save
            // handler reads them.
            if (!Page.IsPostBack)
            {
                // UniqueResult returns null when no row matches, and an unsaved empty Setting is
                // used instead. More than one matching row makes NHibernate throw.
                var loginTopContent = DbSession.CreateCriteria<Setting>()
                    .Add(Restrictions.Eq("Key", "LOGIN_PAGE_TOP_CONTENT")).UniqueResult<Setting>() ?? new Setting();
                tbLoginTopContent.Text = loginTopContent.StringValue;

                var loginBottomContent = DbSession.CreateCriteria<Setting>()
                    .Add(Restrictions.Eq("Key", "LOGIN_PAGE_BOTTOM_CONTENT")).UniqueResult<Setting>() ?? new Setting();
                tbLoginBottomContent.Text = loginBottomContent.StringValue;

            }

            base.OnLoad(e);
        }

        protected void SaveSettingsHandler(object sender, EventArgs e)
        {
            using (var transaction = DbSession.BeginTransaction())
            {
                var loginTopContent = DbSession.CreateCriteria<Setting>()
                  .Add(Restrictions.Eq("Key", "LOGIN_PAGE_TOP_CONTENT")).UniqueResult<Setting>();
                if (loginTopContent == null)
                {
                    loginTopContent = new Setting
                    {
                        Key = "LOGIN_PAGE_TOP_CONTENT"
                    };
                }
                loginTopContent.StringValue = tbLoginTopContent.Text;
                DbSession.SaveOrUpdate(loginTopContent);

                var loginBottomContent = DbSession.CreateCriteria<Setting>()
                  .Add(Restrictions.Eq("Key", "LOGIN_PAGE_BOTTOM_CONTENT")).UniqueResult<Setting>();
                if (loginBottomContent == null)
                {
                    loginBottomContent = new Setting
                    {
                        Key = "LOGIN_PAGE_BOTTOM_CONTENT"
                    };
                }
                loginBottomContent.StringValue = tbLoginBottomContent.Text;
                DbSession.Save(loginBottomContent);

                transaction.Commit();
                // The alert is shown only after Commit returns. If the commit throws, the alert
                // stays hidden and the using block disposes the transaction.
                pnlAlert.Visible = true;
            }
        }
    }
}
