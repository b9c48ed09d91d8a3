/*
 * Web Forms page showing one organizational unit's name, code, type and chief contact details to
 * administrators. OnPreInit reads organizationalUnitId from the query string. On the first
 * request, OnLoad sets the back link and loads the unit by that id into the literals.
 * OrganizationalUnitTypeDisplay returns the loaded unit's type as words.
 */
using System;
using ZalmeTra.App.Helpers;
using ZalmeTra.App.Models;
using NHibernate.Linq;

namespace ZalmeTra.App.OrganizationalUnits
{
	[AspAuthorize(UserRole.Administrator)]
    public partial class View : GmPage
    {
        private int? organizationalUnitId;
        private OrganizationalUnitType organizationalUnitType;

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);

            // The id stays null when the parameter is missing or empty. A non-numeric value makes
            // Convert.ToInt32 throw a FormatException.
            if (!string.IsNullOrEmpty(Request.QueryString["organizationalUnitId"]))
                organizationalUnitId = Convert.ToInt32(Request.QueryString["organizationalUnitId"]);
        }

        protected override void OnLoad(EventArgs e)
        {
            // Loading happens only on the first request. On a postback organizationalUnitType is
            // not set, so it keeps its default value.
            if (!Page.IsPostBack)
            {
                hlGoToManageOrganizationalUnits.NavigateUrl = "~/OrganizationalUnits/List.aspx";
                LoadOrganizationalUnit();
            }
        }

        protected string OrganizationalUnitTypeDisplay()
        {
            return organizationalUnitType.Wordify();
        }

        private void LoadOrganizationalUnit()
        {
            if (organizationalUnitId.HasValue)
            {
                using (DbSession.BeginTransaction())
                {
                    var ou = DbSession.Get<OrganizationalUnit>(organizationalUnitId);
                    // For an unknown id the literals are left unset and the type stays at its
                    // default.
                    if (ou != null)
                    {
                        organizationalUnitType = ou.Type;
                        ltrName.Text = ou.Name;
                        ltrCode.Text = ou.Code;
                        ltrChiefFirst.Text = ou.ChiefFirstName;
                        ltrChiefLast.Text = ou.ChiefLastName;
                        ltrChiefEmail.Text = ou.ChiefEmail;
                    }
                }
            }
        }
    }
}
