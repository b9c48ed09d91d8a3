/*
 * Admin-only page that edits an existing department or creates a new one. OnPreInit takes the
 * department id from the query string before the page loads. On the first request, OnLoad fills
 * the text boxes from that department. A valid postback writes the boxes onto the loaded
 * department, or onto a new active one if none is found. The same transaction then copies the
 * department's name, code and chief's full name onto every user linked to it. The page then
 * redirects to the department list.
 */
using System;
using System.Linq;
using NHibernate.Criterion;
using ZalmeTra.App.Helpers;

namespace ZalmeTra.App.Departments
{
    [AspAuthorize(Helpers.UserRole.Administrator)]
    public partial class Edit : GmPage
    {
        private int? departmentId;

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);

            // A missing or empty value leaves departmentId null, which puts the page in create
            // mode; a non-integer value makes Convert.ToInt32 throw.
            if (!string.IsNullOrEmpty(Request.QueryString["departmentId"]))
                departmentId = Convert.ToInt32(Request.QueryString["departmentId"]);
        }

        protected override void OnLoad(EventArgs e)
        {
            // Filling only on the first request keeps a postback from overwriting what the user
            // typed with the stored values before SaveDepartmentHandler reads the boxes.
            if (!Page.IsPostBack)
            {
                LoadDepartment();
            }
        }

        protected void SaveDepartmentHandler(object sender, EventArgs e)
        {
            if (Page.IsValid)
            {
                SaveDepartment();
                // The redirect happens only after a successful save; invalid input keeps the user
                // on the page so the validators can show their messages.
                Response.Redirect("~/Departments/List.aspx");
            }
        }

        private void LoadDepartment()
        {
            if (departmentId.HasValue)
            {
                using (DbSession.BeginTransaction())
                {
                    var department = DbSession.Get<Models.Department>(departmentId);
                    // An id with no matching row leaves every box empty, so the form looks the
                    // same as in create mode.
                    if (department != null)
                    {
                        // The hidden field carries the loaded id in the page markup.
                        hfDepartmentId.Value = department.Id.ToString();
                        tbName.Text = department.Name;
                        tbCode.Text = department.Code;
                        tbChiefFirst.Text = department.ChiefFirstName;
                        tbChiefLast.Text = department.ChiefLastName;
                        tbChiefEmail.Text = department.ChiefEmail;
                        tbFinanceAdminFirstName.Text = department.FinanceAdminFirstName;
                        tbFinanceAdminLastName.Text = department.FinanceAdminLastName;
                        tbFinanceAdminEmail.Text = department.FinanceAdminEmail;
                    }
                }
            }
        }

        private void SaveDepartment()
        {
            using (var tx = DbSession.BeginTransaction())
            {
                Models.Department department = null;
                if (departmentId.HasValue)
                {
                    department = DbSession.Get<Models.Department>(departmentId);
                }
                // This covers both no id and an id that matched no row; in either case a new
                // department is built instead of an update.
                if (department == null)
                {
                    department = new Models.Department();
                    // Active is set only for new departments, so saving an existing one keeps its
                    // current Active value.
                    department.Active = true;
                }

                department.Name = tbName.Text;
                department.Code = tbCode.Text;
                department.ChiefFirstName = tbChiefFirst.Text;
                department.ChiefLastName = tbChiefLast.Text;
                department.ChiefEmail = tbChiefEmail.Text;
                department.FinanceAdminFirstName = tbFinanceAdminFirstName.Text;
                department.FinanceAdminLastName = tbFinanceAdminLastName.Text;
                department.FinanceAdminEmail = tbFinanceAdminEmail.Text;

                DbSession.Save(department);

                // since this department's data has been changed, we will update any associated users accordingly
                var deptUsers = DbSession.CreateCriteria<Models.User>().Add(Restrictions.Eq("Department.Id", department.Id))
                                         .List<Models.User>().ToList();
                foreach (var deptUser in deptUsers)
                {
                    // Users keep their own copies of these department values, so this loop keeps
                    // them in step with the edited department.
                    deptUser.DepartmentName = department.Name;
                    deptUser.DepartmentCode = department.Code;
                    deptUser.DepartmentChief = department.ChiefFullName;
                    DbSession.Save(deptUser);
                }

                // Nothing is committed until both the department and all its users have been
                // saved; an exception before this point disposes the transaction without a commit.
                tx.Commit();
            }
        }

        private Models.Department FindDepartment(string chiefFullName)
        {
            var lastName = chiefFullName.Split(new[] { ", " }, StringSplitOptions.None)[0];
            var firstName = chiefFullName.Split(new[] { ", " }, StringSplitOptions.None)[1];

            var department = DbSession.CreateCriteria<Models.Department>().Add(Restrictions.Eq("ChiefLastName", lastName))
                .Add(Restrictions.Eq("ChiefFirstName", firstName)).UniqueResult<Models.Department>();

            return department;
        }
    }
}
