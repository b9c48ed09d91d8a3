/*
 * Lets administrators view grant types filtered by a status drop-down and deactivate or reactivate
 * each one from its row. OnLoad turns the drop-down value into a filter and, unless a row button
 * caused the postback, queries and binds the list. The row handlers save the change in a committed
 * transaction and then rebind with the same filter. Each row's buttons carry the grant type id as
 * their command argument, which tells the handlers which record to change.
 */
using ZalmeTra.App.Helpers;
using ZalmeTra.App.Models;
using NHibernate;
using NHibernate.Criterion;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;

namespace ZalmeTra.App.GrantTypes
{
    [AspAuthorize(UserRole.Administrator)]
    public class List : GmPage
    {
        protected LinkButton lbAddGrantType;
        protected DropDownList ddlStatus;
        protected Button btnFilterGrantTypes;
        protected Repeater rptGrantTypes;

        /// <summary>
        /// Starts as Active, and OnLoad sets it again on every request before any binding reads it.
        /// </summary>
        private GrantTypeStatus grantTypeStatusFilter = GrantTypeStatus.Active;

        protected override void OnLoad(EventArgs e)
        {
            // The value is matched ignoring case. "all" and "inactive" select those filters, and
            // any other value, including an empty one, falls back to Active.
            if (ddlStatus.SelectedValue.ToLower() == "all")
            {
                grantTypeStatusFilter = GrantTypeStatus.All;
            }
            else if (ddlStatus.SelectedValue.ToLower() == "inactive")
            {
                grantTypeStatusFilter = GrantTypeStatus.Inactive;
            }
            else
            {
                grantTypeStatusFilter = GrantTypeStatus.Active;
            }

            // Runs on every load but a row button's postback, whose rows (and the grant type ids
            // their buttons carry) must stay as they were shown; the activate and deactivate
            // handlers bind the list afterwards with the filter.
            if (!IsPostBackFrom(rptGrantTypes))
                PopulateGrantTypeList();
        }

        private void PopulateGrantTypeList()
        {
            var grantTypes = new List<GrantType>();

            using (DbSession.BeginTransaction())
            {
                ICriteria criteria = null;

                // All adds no restriction, while Inactive and Active filter on the Active property
                // by name. Every case sorts by Name ascending.
                if (grantTypeStatusFilter == GrantTypeStatus.All)
                {
                    criteria = DbSession.CreateCriteria<GrantType>();
                }
                else if (grantTypeStatusFilter == GrantTypeStatus.Inactive)
                {
                    criteria = DbSession.CreateCriteria<GrantType>()
                        .Add(Restrictions.Eq("Active", false));
                }
                else
                {
                    criteria = DbSession.CreateCriteria<GrantType>()
                        .Add(Restrictions.Eq("Active", true));
                }

                grantTypes = criteria
                    .AddOrder(Order.Asc("Name"))
                    .List<GrantType>().ToList();
            }

            rptGrantTypes.DataSource = grantTypes;
            rptGrantTypes.DataBind();
        }

        protected void GrantTypeItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            // Only Item and AlternatingItem rows carry a GrantType data item; header, footer and
            // separator rows are skipped.
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                var grantType = (GrantType)e.Item.DataItem;

                var hlView = (HyperLink)e.Item.FindControl("hlView");
                hlView.NavigateUrl = "~/GrantTypes/View.aspx?grantTypeId=" + grantType.Id.ToString();

                var hlEdit = (HyperLink)e.Item.FindControl("hlEdit");
                hlEdit.NavigateUrl = "~/GrantTypes/Edit.aspx?grantTypeId=" + grantType.Id.ToString();

                var lbDeactivateGrantType = (LinkButton)e.Item.FindControl("lbDeactivateGrantType");
                var lbActivateGrantType = (LinkButton)e.Item.FindControl("lbActivateGrantType");
                lbDeactivateGrantType.CommandArgument = grantType.Id.ToString();
                lbActivateGrantType.CommandArgument = grantType.Id.ToString();

                // Exactly one of the two buttons stays visible per row: Deactivate for an active
                // grant type, Activate for an inactive one.
                if (grantType.Active)
                    lbActivateGrantType.Visible = false;
                else
                    lbDeactivateGrantType.Visible = false;
            }
        }

        protected void AddGrantTypeHandler(object sender, EventArgs e)
        {
            Response.Redirect("~/GrantTypes/Edit.aspx");
        }

        protected void DeactivateGrantTypeHandler(object sender, CommandEventArgs e)
        {
            // The id comes back from the clicked row button's command argument and is parsed as a
            // nullable int before the lookup.
            var grantTypeId = ValueHelper.ToNullableInt(e.CommandArgument.ToString());

            using (var transaction = DbSession.BeginTransaction())
            {
                var grantType = DbSession.Get<GrantType>(grantTypeId);
                grantType.Active = false;
                DbSession.SaveOrUpdate(grantType);

                transaction.Commit();
            }

            // Rebinding after the commit applies the current filter, so under the Active filter a
            // just-deactivated row drops out of the list.
            PopulateGrantTypeList();
        }

        protected void ActivateGrantTypeHandler(object sender, CommandEventArgs e)
        {
            var grantTypeId = ValueHelper.ToNullableInt(e.CommandArgument.ToString());

            using (var transaction = DbSession.BeginTransaction())
            {
                var grantType = DbSession.Get<GrantType>(grantTypeId);
                grantType.Active = true;
                DbSession.SaveOrUpdate(grantType);

                transaction.Commit();
            }

            // Same rebind as after deactivation; under the Inactive filter the reactivated row
            // disappears from the list.
            PopulateGrantTypeList();
        }
    }
}
