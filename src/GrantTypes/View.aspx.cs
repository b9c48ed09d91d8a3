/*
 * Administrator page that shows one grant type's name, chosen by the grantTypeId query value, with
 * a link back to the list. OnPreInit reads the id before any load step. On the first request only,
 * OnLoad sets the link and loads the record.
 */
using ZalmeTra.App.Helpers;
using ZalmeTra.App.Models;
using NHibernate;
using NHibernate.Criterion;
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;

namespace ZalmeTra.App.GrantTypes
{
    [AspAuthorize(UserRole.Administrator)]
    public class View : GmPage
    {
        protected HyperLink hlGoToManageGrantTypes;
        protected Literal ltrName;

        private int? grantTypeId = null;

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);

            // A missing or empty grantTypeId leaves the id null, and LoadGrantType then shows
            // nothing.
            if (!string.IsNullOrEmpty(Request.QueryString["grantTypeId"]))
                grantTypeId = Convert.ToInt32(Request.QueryString["grantTypeId"]);
        }

        protected override void OnLoad(EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                hlGoToManageGrantTypes.NavigateUrl = "~/GrantTypes/List.aspx";
                LoadGrantType();
            }
        }

        private void LoadGrantType()
        {
            if (grantTypeId != null)
            {
                using (DbSession.BeginTransaction())
                {
                    var grantType = DbSession.Get<GrantType>(grantTypeId);

                    // An id with no matching record leaves the name literal empty.
                    if (grantType != null)
                    {
                        // The name is HTML-encoded before it goes into the literal.
                        ltrName.Text = Server.HtmlEncode(grantType.Name);
                    }
                }
            }
        }
    }
}
