/*
 * Displays one grant's public landing page. OnPreInit works out a grant id, first from a
 * "fragment" entry in the request's HttpContext items and otherwise from the grantId query string,
 * and sends the user to Login.aspx when it finds none. OnInit then loads the Grant by that id. On
 * the first request only, OnLoad fills the name, description and date literals, and it hides the
 * apply button when the current time is outside the application window. ApplyClickHandler sends
 * the user to the grant's application form, so it depends on the grant that OnInit loads during
 * the same request.
 */
using System;
using System.Web.UI;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;
using ZalmeTra.App.Helpers;
using ZalmeTra.App.Models;
using NHibernate.Criterion;

namespace ZalmeTra.App
{
    public class Default : GmPage
    {
        /// <summary>
        /// Loaded in OnInit from grantId on every request, postbacks included, so the click handler
        /// can rely on it.
        /// </summary>
        private Grant grant = null;
        private bool preview = false;

        /// <summary>
        /// Set only in OnPreInit; it stays null when neither the fragment nor the query string
        /// yields a grant.
        /// </summary>
        int? grantId;

        protected Panel pnlNotAcceptingApplications;
        protected Literal ltrApplicationPeriodCompleteMessage;
        protected Literal ltrName;
        protected Panel pnlDescription;
        protected Literal ltrDescription;
        protected Literal ltrRegistrationDates;
        protected Button btnApply;

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);

            // A fragment item takes precedence over the query string. It is tried first as a grant
            // type name and then as a grant's friendly URL.
            if (HttpContext.Current.Items["fragment"] != null)
            {
                String fragment = HttpContext.Current.Items["fragment"].ToString();

                GrantType grantType = DbSession.CreateCriteria<GrantType>()
                                                .Add(Restrictions.Eq("Name", fragment))
                                                .UniqueResult<GrantType>();

                if (grantType != null)
                {
                    // Among all grants of the type, the one with the latest ApplicationEndDate
                    // comes first and is the one shown.
                    List<Grant> grants = DbSession.CreateCriteria<Grant>()
                                                    .Add(Restrictions.Eq("GrantType.Id", grantType.Id))
                                                    .AddOrder(Order.Desc("ApplicationEndDate"))
                                                    .List<Grant>()
                                                    .ToList();

                    if (grants.Count > 0)
                    {
                        grantId = grants.First().Id;
                    }
                }
                else
                {
                    Grant grant = DbSession.CreateCriteria<Grant>()
                                            .Add(Restrictions.Eq("FriendlyUrl", fragment))
                                            .UniqueResult<Grant>();

                    if (grant != null)
                    {
                        grantId = grant.Id;
                    }
                }
            }
            else if (Request.QueryString["grantId"].IsNotNullOrEmpty())
            {
                grantId = Request.QueryString["grantId"].ToNullableInt();
            }

            // Response.Redirect ends the response by default, so OnInit never runs with a null id.
            if (!grantId.HasValue)
            {
                Response.Redirect(GetWebRoot() + "/Login.aspx");
            }

            if (Request.QueryString["preview"].IsNotNullOrEmpty()) preview = true;
        }

        protected override void OnInit(EventArgs e)
        {
            grant = DbSession.Get<Grant>(grantId);
        }

        protected override void OnLoad(EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                if (grant != null)
                {
                    this.ltrName.Text = grant.Name;
                    this.ltrDescription.Text = grant.Description;

                    // Dates appear only when both bounds exist and ShowDates is set. The format
                    // gives month/day/year and the hour with AM/PM, without minutes.
                    if (grant.ApplicationStartDate != null && grant.ApplicationEndDate != null && grant.ShowDates)
                    {
                        this.ltrRegistrationDates.Text = string.Format("Applications accepted from {0} to {1}.",
                                                                        grant.ApplicationStartDate.Value.ToString("MM/dd/yyyy h tt"),
                                                                        grant.ApplicationEndDate.Value.ToString("MM/dd/yyyy h tt"));
                    }

                    DateTime now = DateTime.Now;

                    // A null start or end date leaves that side of the window open. The closed
                    // message shows only when now is before the start or after the end.
                    if ((grant.ApplicationStartDate != null && now < grant.ApplicationStartDate) ||
                        (grant.ApplicationEndDate != null && now > grant.ApplicationEndDate))
                    {
                        if (grant.ApplicationPeriodCompleteMessage.IsNotNullOrEmpty()) this.ltrApplicationPeriodCompleteMessage.Text = grant.ApplicationPeriodCompleteMessage;
                        else this.ltrApplicationPeriodCompleteMessage.Text = "Applications for this grant are no longer being accepted.";

                        this.pnlNotAcceptingApplications.Visible = true;
                        this.btnApply.Visible = false;
                    }
                }
            }
        }

        protected void ApplyClickHandler(object sender, EventArgs e)
        {
            // Passes the id of the grant's ApplicationForm, not the grant id, as formId.
            Response.Redirect(string.Format("~/Applications/Edit.aspx?formId={0}", grant.ApplicationForm.Id));
        }
    }
}
