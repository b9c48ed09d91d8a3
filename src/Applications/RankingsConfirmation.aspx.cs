/*
 * Shows the rankings confirmation page to administrators and reviewers and points its return link
 * at the reviewer queue. The actsAsUserId query value is read in OnInit so that OnLoad can carry
 * it back into the link.
 */
using System;
using System.Linq.Expressions;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZalmeTra.App.Helpers;
using ZalmeTra.App.Models;
using ZalmeTra.App.ViewModels;
using NHibernate.Criterion;
using System.Net.Mail;
using System.Net.Mime;

namespace ZalmeTra.App.Applications
{
    [AspAuthorize(UserRole.Administrator, UserRole.Reviewer)]
    public class RankingsConfirmation : GmPage
    {
        protected HyperLink hlReturnToReviewQueue;

        protected int? ActsAsUserId { get; set; }

        protected override void OnInit(EventArgs e)
        {
            // The value is parsed only when present; otherwise ActsAsUserId stays null and the
            // link has no query string.
            if (Request.QueryString["actsAsUserId"].IsNotNullOrEmpty())
                ActsAsUserId = Request.QueryString["actsAsUserId"].ToNullableInt();

            base.OnInit(e);
        }

        protected override void OnLoad(EventArgs e)
        {
            if (ActsAsUserId.HasValue)
                hlReturnToReviewQueue.NavigateUrl = "~/Applications/ReviewerQueue.aspx?actsAsUserId=" + ActsAsUserId.ToString();
            else
                hlReturnToReviewQueue.NavigateUrl = "~/Applications/ReviewerQueue.aspx";

            base.OnLoad(e);
        }
    }
}
