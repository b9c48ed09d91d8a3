/*
 * Lists organizational units for administrators, filtered by active status and by a chief-name
 * substring, with divisions shown nested under their department instead of as top-level rows.
 * OnLoad reads the filter controls into two fields and then calls PopulateOrganizationalUnitList,
 * which queries the units and binds the outer repeater. The item-bound handler fills each row's
 * links and buttons and binds the nested division repeater, whose own handler does the same for
 * division rows. The activate and deactivate handlers flip a unit's Active flag, using the id
 * stored in the button's CommandArgument, and then rebuild the list with the same filters; the add
 * handlers only redirect to the edit page.
 */
namespace ZalmeTra.App.OrganizationalUnits
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web.UI.WebControls;
    using ZalmeTra.App.Helpers;
    using ZalmeTra.App.Models;
    using NHibernate;
    using NHibernate.Criterion;
    using NHibernate.Transform;

    [AspAuthorize(UserRole.Administrator)]
    public partial class List : GmPage
    {
        /// <summary>
        /// Filter state is rebuilt from the controls on every load, so these initial values hold
        /// only until OnLoad runs.
        /// </summary>
        private OrganizationalUnitStatus organizationalUnitStatusFilter = OrganizationalUnitStatus.Active;
        private string organizationalUnitNameFilter = string.Empty;

        protected override void OnLoad(EventArgs e)
        {
            // Matching is case-insensitive, and any value other than all or inactive, including an
            // empty one, falls back to Active.
            if (this.ddlStatus.SelectedValue.ToLower() == "all")
            {
                this.organizationalUnitStatusFilter = OrganizationalUnitStatus.All;
            }
            else if (this.ddlStatus.SelectedValue.ToLower() == "inactive")
            {
                this.organizationalUnitStatusFilter = OrganizationalUnitStatus.Inactive;
            }
            else
            {
                this.organizationalUnitStatusFilter = OrganizationalUnitStatus.Active;
            }

            // An empty text box leaves the field at its empty default, which later means no name
            // restriction at all.
            if (!string.IsNullOrEmpty(this.tbChiefName.Text)) this.organizationalUnitNameFilter = this.tbChiefName.Text;

            // Runs on every load but a row button's postback, whose rows (and the unit ids their
            // buttons carry) must stay as they were shown; the activate and deactivate handlers
            // then repopulate with the filter.
            if (!this.IsPostBackFrom(this.rptOrganizationalUnits))
                this.PopulateOrganizationalUnitList();
        }

        private void PopulateOrganizationalUnitList()
        {
            List<OrganizationalUnit> organizationalUnit = new List<OrganizationalUnit>();
            // This block only reads, so the transaction is disposed without a Commit.
            using (this.DbSession.BeginTransaction())
            {
                ICriteria criteria = null;
                // Each branch starts a fresh criteria for the entity; only the All case adds no
                // restriction on the Active column.
                if (this.organizationalUnitStatusFilter == OrganizationalUnitStatus.All)
                {
                    criteria = this.DbSession.CreateCriteria<OrganizationalUnit>();
                }
                else if (this.organizationalUnitStatusFilter == OrganizationalUnitStatus.Inactive)
                {
                    criteria = this.DbSession.CreateCriteria<OrganizationalUnit>().Add(Restrictions.Eq("Active", false));
                }
                else
                {
                    criteria = this.DbSession.CreateCriteria<OrganizationalUnit>().Add(Restrictions.Eq("Active", true));
                }

                // Despite the filter field's name, this matches the chief's first or last name as a
                // substring.
                if (!string.IsNullOrEmpty(this.organizationalUnitNameFilter)) criteria.Add(Restrictions.Or(Restrictions.InsensitiveLike("ChiefFirstName", "%" + this.organizationalUnitNameFilter + "%"), Restrictions.InsensitiveLike("ChiefLastName", "%" + this.organizationalUnitNameFilter + "%")));

                // Divisions are left out at the top level and appear only through their parent's
                // Children collection, which is join-fetched in the same query. The filters above
                // restrict parent rows only, so every child of a matching department comes along
                // whatever its own status. The join returns one row per child, so a department
                // with three divisions yields three rows, and DistinctRootEntity collapses them
                // back to one.
                organizationalUnit = criteria.Add(Restrictions.Not(Restrictions.Eq("Type", OrganizationalUnitType.Division)))
                                             .Add(Restrictions.Eq("Editable", true))
                                             .SetFetchMode("Children", NHibernate.FetchMode.Join)
                                             .SetResultTransformer(Transformers.DistinctRootEntity)
                                             .List<OrganizationalUnit>().ToList<OrganizationalUnit>();
            }

            this.rptOrganizationalUnits.DataSource = organizationalUnit;
            this.rptOrganizationalUnits.DataBind();
        }

        protected void OrganizationalUnitItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            // Header, footer and separator items carry no DataItem, so only data rows are filled.
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                var organization = (OrganizationalUnit)e.Item.DataItem;
                var hlView = (HyperLink)e.Item.FindControl("hlView");
                hlView.NavigateUrl = "~/OrganizationalUnits/View.aspx?organizationalUnitId=" + organization.Id.ToString();

                HyperLink hyperLink = (HyperLink)e.Item.FindControl("hlEdit");
                hyperLink.NavigateUrl = "~/OrganizationalUnits/Edit.aspx?organizationalUnitId=" + organization.Id.ToString();

                LinkButton lbDeactivate = (LinkButton)e.Item.FindControl("lbDeactivate");
                LinkButton lbActivate = (LinkButton)e.Item.FindControl("lbActivate");
                // Both buttons carry the unit id, but only one stays visible: an active unit shows
                // Deactivate and an inactive one shows Activate.
                lbDeactivate.CommandArgument = organization.Id.ToString();
                lbActivate.CommandArgument = organization.Id.ToString();
                if (!organization.Active)
                {
                    lbDeactivate.Visible = false;
                }
                else
                {
                    lbActivate.Visible = false;
                }

                // Only departments bind the nested repeater; thematic centers get no division rows
                // even if they have children.
                if (organization.Type == OrganizationalUnitType.Department)
                {
                    Repeater rptDivisions = (Repeater)e.Item.FindControl("rptDivisions");
                    rptDivisions.DataSource = organization.Children;
                    rptDivisions.DataBind();
                }
            }
        }

        /// <summary>
        /// Fills a nested division row the same way as a top-level row, minus the further nesting.
        /// </summary>
        protected void DivisionItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                var organization = (OrganizationalUnit)e.Item.DataItem;
                var hlView = (HyperLink)e.Item.FindControl("hlView");
                hlView.NavigateUrl = "~/OrganizationalUnits/View.aspx?organizationalUnitId=" + organization.Id.ToString();

                HyperLink hyperLink = (HyperLink)e.Item.FindControl("hlEdit");
                hyperLink.NavigateUrl = "~/OrganizationalUnits/Edit.aspx?organizationalUnitId=" + organization.Id.ToString();

                LinkButton lbDeactivate = (LinkButton)e.Item.FindControl("lbDeactivate");
                LinkButton lbActivate = (LinkButton)e.Item.FindControl("lbActivate");
                lbDeactivate.CommandArgument = organization.Id.ToString();
                lbActivate.CommandArgument = organization.Id.ToString();
                if (!organization.Active)
                {
                    lbDeactivate.Visible = false;
                }
                else
                {
                    lbActivate.Visible = false;
                }
            }
        }

        protected void AddDepartmentHandler(object sender, EventArgs e)
        {
            // The enum is formatted by its name, so the resulting link reads type=Department.
            this.Response.Redirect(string.Format("~/OrganizationalUnits/Edit.aspx?type={0}", OrganizationalUnitType.Department));
        }

        protected void AddDivisionHandler(object sender, EventArgs e)
        {
            this.Response.Redirect(string.Format("~/OrganizationalUnits/Edit.aspx?type={0}", OrganizationalUnitType.Division));
        }

        protected void AddThematicCenterHandler(object sender, EventArgs e)
        {
            this.Response.Redirect(string.Format("~/OrganizationalUnits/Edit.aspx?type={0}", OrganizationalUnitType.ThematicCenter));
        }

        protected void DeactivateOrganizationalUnitHandler(object sender, CommandEventArgs e)
        {
            // The CommandArgument holds the unit id as text, written by the item-bound handlers.
            int? organizationalUnitId = ValueHelper.ToNullableInt(e.CommandArgument.ToString());
            using (var transaction = this.DbSession.BeginTransaction())
            {
                OrganizationalUnit organizationalUnit = this.DbSession.Get<OrganizationalUnit>(organizationalUnitId);
                organizationalUnit.Active = false;
                this.DbSession.SaveOrUpdate(organizationalUnit);
                transaction.Commit();
            }

            // Rebinding after the commit applies the current filters to the new state, so under
            // the default Active filter a deactivated unit drops out of the list.
            this.PopulateOrganizationalUnitList();
        }

        protected void ActivateOrganizationalUnitHandler(object sender, CommandEventArgs e)
        {
            int? organizationalUnitId = ValueHelper.ToNullableInt(e.CommandArgument.ToString());
            using (var transaction = this.DbSession.BeginTransaction())
            {
                OrganizationalUnit organizationalUnit = this.DbSession.Get<OrganizationalUnit>(organizationalUnitId);
                organizationalUnit.Active = true;
                this.DbSession.SaveOrUpdate(organizationalUnit);
                transaction.Commit();
            }

            // Under the Inactive filter, a unit activated here disappears from the list.
            this.PopulateOrganizationalUnitList();
        }

        protected string OrganizationUnitType(object item)
        {
            return (item as OrganizationalUnit).Type.Wordify();
        }

        protected string RowStyles(object item)
        {
            // Division rows get a 40px left indent so they read as nested under their department.
            if ((item as OrganizationalUnit).Type == OrganizationalUnitType.Division) return "padding-left: 40px";
            return string.Empty;
        }
    }
}
