/*
 * Lists thematic centers for administrators, filtered by the status dropdown, and lets each row
 * activate or deactivate its center. OnLoad reads the filter first. It then queries and binds the
 * repeater, unless the postback came from a row button. In that case the command handler saves the
 * change first and binds afterwards. During binding, ThematicCenterItemDataBound gives each row
 * its view and edit links, puts the center id on both toggle buttons, and shows only the button
 * that fits the center's current state.
 */
using ZalmeTra.App.Helpers;
using ZalmeTra.App.Models;
using NHibernate;
using NHibernate.Criterion;
using System;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using System.Linq;

namespace ZalmeTra.App.ThematicCenters {
    [AspAuthorize(UserRole.Administrator)]
    public partial class List : GmPage {
        /// <summary>
        /// The field is set again on every request in OnLoad. This initial value is replaced before
        /// the list is queried.
        /// </summary>
        private ThematicCenterStatus thematicCenterStatusFilter = ThematicCenterStatus.Active; // Default.

        protected override void OnLoad(EventArgs e) {
            // When applicable, refresh the stored filter values.
            if (ddlStatus.SelectedValue.ToLower() == "all") {
                thematicCenterStatusFilter = ThematicCenterStatus.All;
            }
            else if (ddlStatus.SelectedValue.ToLower() == "inactive") {
                thematicCenterStatusFilter = ThematicCenterStatus.Inactive;
            }
            else {
                thematicCenterStatusFilter = ThematicCenterStatus.Active;
            }
            // Populate the list of Thematic Centers, but not before a row button's event, whose
            // rows (and the center ids their buttons carry) must stay as they were shown; the
            // handlers populate it afterwards.
            if (!IsPostBackFrom(rptThematicCenters))
                PopulateThematicCenterList();
        }

        // Querying to get the list of Thematic Centers based on filter values selected.
        private void PopulateThematicCenterList() {
            List<ThematicCenter> thematicCenters = new List<ThematicCenter>();
            using (DbSession.BeginTransaction()) {
                NHibernate.ICriteria criteria = null;
                if (thematicCenterStatusFilter == ThematicCenterStatus.All) {
                    criteria = DbSession.CreateCriteria<ThematicCenter>();
                }
                else if (thematicCenterStatusFilter == ThematicCenterStatus.Inactive) {
                    criteria = DbSession.CreateCriteria<ThematicCenter>().Add(Restrictions.Eq("Active", false));
                }
                else {
                    criteria = DbSession.CreateCriteria<ThematicCenter>().Add(Restrictions.Eq("Active", true));
                }
                // Every branch also requires Editable = true, so non-editable centers never
                // appear. For example, with All the query returns every editable center, whether
                // active or inactive.
                thematicCenters = criteria.Add(Restrictions.Eq("Editable", true)).List<ThematicCenter>().ToList<ThematicCenter>();
            }
            // Bind the resulting list of Thematic Centers to the Repeater.
            rptThematicCenters.DataSource = thematicCenters;
            rptThematicCenters.DataBind();
        }

        protected void ThematicCenterItemDataBound(object sender, RepeaterItemEventArgs e) {
            // Do work in this block only for data items, not for headers, footers, etc.
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem) {
                ThematicCenter thematicCenter = (ThematicCenter)e.Item.DataItem;
                HyperLink hlView = (HyperLink)e.Item.FindControl("hlView");
                hlView.NavigateUrl = "~/ThematicCenters/View.aspx?thematicCenterId=" + thematicCenter.Id.ToString();
                HyperLink hlEdit = (HyperLink)e.Item.FindControl("hlEdit");
                hlEdit.NavigateUrl = "~/ThematicCenters/Edit.aspx?thematicCenterId=" + thematicCenter.Id.ToString();
                LinkButton lbDeactivateThematicCenter = (LinkButton)e.Item.FindControl("lbDeactivateThematicCenter");
                LinkButton lbActivateThematicCenter = (LinkButton)e.Item.FindControl("lbActivateThematicCenter");
                // Both buttons carry the center id as a string. The handlers parse it back from
                // CommandArgument.
                lbDeactivateThematicCenter.CommandArgument = thematicCenter.Id.ToString();
                lbActivateThematicCenter.CommandArgument = thematicCenter.Id.ToString();
                // Show only applicable links.
                if (thematicCenter.Active) lbActivateThematicCenter.Visible = false;
                else lbDeactivateThematicCenter.Visible = false;
            }
        }

        // Handler functions.
        protected void AddThematicCenterHandler(object sender, EventArgs e) {
            // Opens the edit page without a thematicCenterId, unlike the per-row edit links, which
            // include one.
            Response.Redirect("~/ThematicCenters/Edit.aspx");
        }

        protected void DeactivateThematicCenterHandler(object sender, CommandEventArgs e) {
            // The id is the one placed on this row's button by ThematicCenterItemDataBound when
            // the list was bound.
            int? tcId = ValueHelper.ToNullableInt(e.CommandArgument.ToString());
            using (ITransaction transaction = DbSession.BeginTransaction()) {
                ThematicCenter thematicCenter = DbSession.Get<ThematicCenter>(tcId);
                thematicCenter.Active = false;
                DbSession.SaveOrUpdate(thematicCenter);
                transaction.Commit();
            }
            // OnLoad skipped binding for this postback, so this is the only rebind. It runs after
            // the commit, so the list shows the new state and applies the current filter. A center
            // that no longer matches the filter drops out of the list.
            PopulateThematicCenterList();
        }

        protected void ActivateThematicCenterHandler(object sender, CommandEventArgs e) {
            int? tcId = ValueHelper.ToNullableInt(e.CommandArgument.ToString());
            using (ITransaction transaction = DbSession.BeginTransaction()) {
                ThematicCenter thematicCenter = DbSession.Get<ThematicCenter>(tcId);
                thematicCenter.Active = true;
                DbSession.SaveOrUpdate(thematicCenter);
                transaction.Commit();
            }
            // Rebinds after the commit for the same reason as the deactivate handler, so a newly
            // active center appears with its Deactivate link.
            PopulateThematicCenterList();
        }
    }
}
