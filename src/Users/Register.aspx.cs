/*
 * Registers a new external applicant account from the form fields. ValidateLogin, a server
 * validation handler, rejects a login that a stored user already holds. RegisterHandler saves only
 * when all validators pass, then hides the form panel and shows the success panel. SaveUser fills
 * in the user, marks it active, applicant, external and profile complete, and saves it inside a
 * committed transaction.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using ZalmeTra.App.Helpers;
using ZalmeTra.App.Models;

using Iesi.Collections.Generic;

using NHibernate;
using NHibernate.Criterion;

namespace ZalmeTra.App.Users
{
    public partial class Register : GmPage
    {
        protected Panel pnlForm;
        protected ValidationSummary vsErrorMessage;
        protected TextBox tbFirst;
        protected RequiredFieldValidator rfvFirstName;
        protected TextBox tbLast;
        protected RequiredFieldValidator rfvLastName;
        protected TextBox tbEmail;
        protected RequiredFieldValidator rfvEmail;
        protected TextBox tbPhone;
        protected RequiredFieldValidator rfvPhone;
        protected TextBox tbLogin;
        protected RequiredFieldValidator rfvLogin;
        protected CustomValidator cvLogin;
        protected TextBox tbPassword;
        protected RequiredFieldValidator rfvPassword;
        protected Button btnRegister;
        protected Panel pnlSuccess;
        protected HyperLink hlLoginPage;

        /// <summary>
        /// SaveUser creates a new active User whenever this is null.
        /// </summary>
        User user;

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        protected void RegisterHandler(object sender, EventArgs e)
        {
            // IsValid includes the login check from ValidateLogin, so a taken login stops the save
            // and leaves the form visible.
            if (this.Page.IsValid)
            {
                SaveUser();
                pnlForm.Visible = false;
                pnlSuccess.Visible = true;
            }
        }

        protected void ValidateLogin(object sender, ServerValidateEventArgs e)
        {
            // Any stored user with exactly this login makes the value invalid; the login passes
            // only when there is no match.
            User User_entity = DbSession.CreateCriteria<User>()
                .Add(Restrictions.Eq("Login", tbLogin.Text))
                .UniqueResult<User>();

            if (User_entity == null)
                e.IsValid = true;
            else
                e.IsValid = false;
        }

        void SaveUser()
        {
            using (ITransaction transaction = DbSession.BeginTransaction())
            {
                if (user == null)
                {
                    user = new User();
                    user.Active = true;
                }

                User clone = user.Clone();

                user.FirstName = tbFirst.Text;
                user.LastName = tbLast.Text;
                user.Email = tbEmail.Text;
                user.Phone = tbPhone.Text;
                user.Login = tbLogin.Text;
                user.Password = tbPassword.Text;

                user.Applicant = true;
                user.External = true;
                user.ProfileComplete = true;

                DbSession.Save(user);
                // Commit persists the new user; if an exception occurs before it, disposing the
                // transaction leaves nothing committed.
                transaction.Commit();
            }
        }
    }
}
