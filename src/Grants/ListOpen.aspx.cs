/*
 * Lists grants that are live and open for applications, for users in the Applicant or Delegate
 * roles. On each load the page queries grants whose application window contains one fixed
 * timestamp and binds them to a repeater. The item-bound handler then styles each grant name,
 * links it to the grant's page and shows its closing hour.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using NHibernate.Criterion;
using ZalmeTra.App.Models;
using ZalmeTra.App.Helpers;

namespace ZalmeTra.App.Grants
{
    [AspAuthorizeAttribute(UserRole.Applicant, UserRole.Delegate)]
    public class ListOpen : GmPage
    {
        protected Repeater rptGrants;

        protected override void OnLoad(EventArgs e)
        {
            PopulateGrantList();
        }

        private void PopulateGrantList()
        {
            var grantList = new List<Grant>();

            using (DbSession.BeginTransaction())
            {
                // Keeps grants whose start date is on or before now, whose end date is on or after
                // now, and whose Live field equals the string "Yes". A window that ends exactly at
                // now is still included.
                grantList =
                    DbSession.CreateCriteria<Grant>()
                        .Add(Restrictions.Le("ApplicationStartDate", now))
                        .Add(Restrictions.Ge("ApplicationEndDate", now))
                        .Add(Restrictions.Eq("Live", "Yes"))
                        .List<Grant>().ToList();
            }

            rptGrants.DataSource = grantList;
            rptGrants.DataBind();
        }

        protected void GrantItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            Grant grant = (Grant)e.Item.DataItem;

            var pnlGrantName = (Panel)e.Item.FindControl("pnlGrantName");

            // This uses the same captured now as the query. A null start or end date makes that
            // comparison false, so a missing date never marks the grant inactive.
            if ((now < grant.ApplicationStartDate || now > grant.ApplicationEndDate))
            {
                pnlGrantName.CssClass = "name name-inactive";
            }
            else
            {
                pnlGrantName.CssClass = "name name-active";
            }

            var hlGrantName = (HyperLink)e.Item.FindControl("hlGrantName");
            hlGrantName.Text = grant.Name;
            hlGrantName.NavigateUrl = GetWebRoot() + "/Default.aspx?grantId=" + grant.Id.ToString();

            var ltrDateAndTime = (Literal)e.Item.FindControl("ltrDateAndTime");

            // The format drops the minutes: an end time of 14:35 shows as "02:00 PM" after the
            // date.
            if (grant.ApplicationEndDate != null)
                ltrDateAndTime.Text = grant.ApplicationEndDate.Value.ToString("MM/dd/yyyy hh:00 tt");
            else
                ltrDateAndTime.Text = "&nbsp;";
        }

        /// <summary>
        /// Set once, when the page object is created, so the query and every bound row judge
        /// openness against one instant.
        /// </summary>
        private DateTime now = DateTime.Now;

    }
}
