/*
 * Lists departments for administrators, filtered by active status and by a text match on the
 * chief's name, and lets each row be activated or deactivated in place. OnLoad copies both filter
 * controls into fields, and PopulateDepartmentList queries with them and binds the repeater, whose
 * item handler fills each row's links and command arguments. The activate and deactivate handlers
 * change one department's Active flag in a committed transaction and then rebind. They use the
 * filters OnLoad has already set, since the page raises Load before postback events.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZalmeTra.App.Helpers;
using ZalmeTra.App.Models;
using NHibernate;
using NHibernate.Criterion;

namespace ZalmeTra.App.Departments
{

    [AspAuthorize(UserRole.Administrator)]
    public class List : GmPage
    {
        protected LinkButton lbAddDepartment;

        protected DropDownList ddlStatus;
        protected TextBox tbChiefName;
        protected Button btnFilterDepartments;

        protected Repeater rptDepartments;
        private DepartmentStatus departmentStatusFilter = DepartmentStatus.Active;
        /// <summary>
        /// Stays empty unless the chief name box has text, and an empty value adds no name
        /// restriction to the query.
        /// </summary>
        private string departmentNameFilter = string.Empty;

        /// <summary>
        /// The dropdown value is compared in lower case, so "All" and "ALL" pick the same filter;
        /// any value other than all or inactive, including an empty one, selects Active.
        /// </summary>
        protected override void OnLoad(System.EventArgs e)
        {
            // Display department activation status to which the user filter is set to
            if (ddlStatus.SelectedValue.ToLower() == "all")
            {
                departmentStatusFilter = DepartmentStatus.All;
            }
            else if (ddlStatus.SelectedValue.ToLower() == "inactive")
            {
                departmentStatusFilter = DepartmentStatus.Inactive;
            }
            else
            {
                departmentStatusFilter = DepartmentStatus.Active;
            }

            // Display department name filter
            if (!string.IsNullOrEmpty(tbChiefName.Text))
                departmentNameFilter = tbChiefName.Text;

            // Runs on every load but a row button's postback, whose rows (and the department ids
            // their buttons carry) must stay as they were shown; the activate and deactivate
            // handlers bind the list afterwards with the filter.
            if (!IsPostBackFrom(rptDepartments))
                PopulateDepartmentList();
        }

        /// <summary>
        /// Builds one criteria per call: no Active restriction for All, Active = false for
        /// Inactive, and Active = true otherwise. An OR of two case-insensitive matches is added
        /// when a name filter is set. The list is read inside a transaction and bound after it
        /// ends.
        /// </summary>
        private void PopulateDepartmentList()
        {
            List<Department> departments = new List<Department>();


            using (DbSession.BeginTransaction())
            {
                ICriteria crit = null;
                if (departmentStatusFilter == DepartmentStatus.All)
                {
                    crit = DbSession.CreateCriteria<Department>();
                }
                else if (departmentStatusFilter == DepartmentStatus.Inactive)
                {
                    crit = DbSession.CreateCriteria<Department>().Add(Restrictions.Eq("Active", false));
                }
                else
                {
                    crit = DbSession.CreateCriteria<Department>().Add(Restrictions.Eq("Active", true));
                }

                if (!string.IsNullOrEmpty(departmentNameFilter))
                    crit.Add(Restrictions.Or(Restrictions.InsensitiveLike("ChiefFirstName", "%" + departmentNameFilter + "%"), Restrictions.InsensitiveLike("ChiefLastName", "%" + departmentNameFilter + "%")));

                departments = crit.List<Department>().ToList();
            }

            rptDepartments.DataSource = departments;
            rptDepartments.DataBind();
        }

        /// <summary>
        /// Header, footer and separator items carry no department and are skipped by the item-type
        /// check. Each data row gets View and Edit links keyed by the department id, and both
        /// command buttons carry that id, but only the button that switches to the opposite of the
        /// current state stays visible.
        /// </summary>
        protected void DepartmentItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                Department department = (Department)e.Item.DataItem;

                HyperLink hlView = (HyperLink)e.Item.FindControl("hlView");
                hlView.NavigateUrl = "~/Departments/View.aspx?departmentId=" + department.Id.ToString();

                HyperLink hlEdit = (HyperLink)e.Item.FindControl("hlEdit");
                hlEdit.NavigateUrl = "~/Departments/Edit.aspx?departmentId=" + department.Id.ToString();

                LinkButton lbDeactivateDepartment = (LinkButton)e.Item.FindControl("lbDeactivateDepartment");
                LinkButton lbActivateDepartment = (LinkButton)e.Item.FindControl("lbActivateDepartment");

                lbDeactivateDepartment.CommandArgument = department.Id.ToString();
                lbActivateDepartment.CommandArgument = department.Id.ToString();

                if (department.Active)
                    lbActivateDepartment.Visible = false;
                else
                    lbDeactivateDepartment.Visible = false;
            }
        }

        protected void AddDepartmentHandler(object sender, System.EventArgs e)
        {
            Response.Redirect("~/Departments/Edit.aspx");
        }

        /// <summary>
        /// Marks the clicked department inactive and commits before rebinding, so the refreshed
        /// list shows the change; under the Active filter the row drops out of the list.
        /// </summary>
        protected void DeactivateDepartmentHandler(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            int? departmentId = ValueHelper.ToNullableInt(e.CommandArgument.ToString());

            using (NHibernate.ITransaction transaction = DbSession.BeginTransaction())
            {
                Department department = DbSession.Get<Department>(departmentId);
                department.Active = false;

                DbSession.SaveOrUpdate(department);
                transaction.Commit();
            }


            // Update Grid
            PopulateDepartmentList();
        }

        /// <summary>
        /// Same steps as the deactivate handler but sets Active to true; under the Inactive filter
        /// the row drops out of the rebound list.
        /// </summary>
        protected void ActivateDepartmentHandler(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            int? departmentId = ValueHelper.ToNullableInt(e.CommandArgument.ToString());

            using (NHibernate.ITransaction transaction = DbSession.BeginTransaction())
            {
                Department department = DbSession.Get<Department>(departmentId);
                department.Active = true;

                DbSession.SaveOrUpdate(department);
                transaction.Commit();
            }


            // Update Grid
            PopulateDepartmentList();
        }
    }
}
