/*
 * Shows one thematic center's name on a page marked with AspAuthorize for the Administrator role.
 * OnPreInit takes the id from the query string. On the first load, but not on postback, OnLoad
 * sets the link back to the list and loads the center by that id, writing its name into the
 * literal.
 */
using System;
using System.Collections.Generic;
using NHibernate;
using NHibernate.Criterion;
using ZalmeTra.App.Models;
using ZalmeTra.App.Helpers;

namespace ZalmeTra.App.ThematicCenters
{
    [AspAuthorize(UserRole.Administrator)]
    public partial class View : GmPage
    {
        private int? thematicCenterId;

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);

            // Convert.ToInt32 throws on a non-numeric id; an absent or empty id leaves
            // thematicCenterId null, so nothing is loaded.
            if (!string.IsNullOrEmpty(this.Request.QueryString["thematicCenterId"]))
                this.thematicCenterId = Convert.ToInt32(this.Request.QueryString["thematicCenterId"]);
        }

        protected override void OnLoad(EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                this.hlGoToManageThematicCenters.NavigateUrl = "~/ThematicCenters/List.aspx";

                this.LoadThematicCenter();
            }
        }

        private void LoadThematicCenter()
        {
            if (this.thematicCenterId.HasValue)
            {
                using (this.DbSession.BeginTransaction())
                {
                    ThematicCenter thematicCenter = this.DbSession.Get<ThematicCenter>(this.thematicCenterId);

                    // An unknown id leaves the name literal as it is.
                    if (thematicCenter != null)
                    {
                        this.ltrName.Text = thematicCenter.Name;
                    }
                }
            }
        }

        private ThematicCenter FindThematicCenter(string chiefFullName)
        {
            // Expects the form "Last, First": for example, "A, B" gives last name A and first name
            // B. A name without ", " makes the [1] index throw.
            string chiefLastName = chiefFullName.Split(new[] { ", " }, StringSplitOptions.None)[0];
            string chiefFirstName = chiefFullName.Split(new[] { ", " }, StringSplitOptions.None)[1];

            var thematicCenter = this.DbSession.CreateCriteria<ThematicCenter>()
                                         .Add(Restrictions.Eq("ChiefLastName", chiefLastName))
                                         .Add(Restrictions.Eq("ChiefFirstName", chiefFirstName))
                                         .UniqueResult<ThematicCenter>();

            return thematicCenter;
        }
    }
}
