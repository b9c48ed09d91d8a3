/*
 * Administrator page that edits or creates a grant type's name. OnPreInit reads the optional
 * grantTypeId query value. On the first request, OnLoad fills the form from the stored record. On
 * a valid postback, the save handler writes the name in a transaction and redirects to the list.
 * With no id, or when no record matches it, saving creates a new active grant type.
 */
using System;
using System.Web.UI.WebControls;

using NHibernate;
using ZalmeTra.App.Models;
using ZalmeTra.App.Helpers;

namespace ZalmeTra.App.GrantTypes
{
    [AspAuthorize(UserRole.Administrator)]
    public class Edit : GmPage
    {
        private int? grantTypeId;

        protected ValidationSummary vsErrorMessage;
        protected HiddenField hfGrantTypeId;
        protected TextBox tbName;
        protected RequiredFieldValidator rfvName;
        protected Button btnSave;

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);

            // An absent or empty value leaves grantTypeId null, which the save path treats as
            // creating a new grant type.
            if (!string.IsNullOrEmpty(Request.QueryString["grantTypeId"]))
                grantTypeId = Convert.ToInt32(Request.QueryString["grantTypeId"]);
        }

        protected override void OnLoad(EventArgs e)
        {
            // Only the first request loads from the database; on postbacks, view state keeps the
            // edited text, which reloading would overwrite.
            if (!Page.IsPostBack)
            {
                LoadGrantType();
            }
        }

        protected void SaveGrantTypeHandler(object sender, EventArgs e)
        {
            if (Page.IsValid)
            {
                SaveGrantType();
                // The redirect runs only after SaveGrantType has committed its transaction.
                Response.Redirect("~/GrantTypes/List.aspx");
            }
        }

        #region Db stuff

        private void LoadGrantType()
        {
            if (grantTypeId != null)
            {

                using (DbSession.BeginTransaction())
                {
                    GrantType grantType = DbSession.Get<GrantType>(grantTypeId);

                    if (grantType != null)
                    {
                        hfGrantTypeId.Value = grantType.Id.ToString();
                        tbName.Text = grantType.Name;

                    }

                }
            }
        }

        private void SaveGrantType()
        {
            using (ITransaction transaction = DbSession.BeginTransaction())
            {
                GrantType grantType = null;

                if (grantTypeId != null)
                {
                    // Get returns null for an unknown id (the form then loaded empty): a new
                    // grant type is made below.
                    grantType = DbSession.Get<GrantType>(grantTypeId);
                }
                if (grantType == null)
                {
                    grantType = new GrantType();
                    // New grant types start active; an existing one keeps its Active flag.
                    grantType.Active = true;
                }
              
                grantType.Name = tbName.Text;
               
                DbSession.Save(grantType);
                transaction.Commit();
            }
        }

        #endregion

    }
}
