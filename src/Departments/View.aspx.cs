/*
 * Shows one department's name, code, chief and finance admin details read-only, for
 * administrators. OnPreInit reads the departmentId query value into a field. On the first request
 * only, OnLoad then sets the back link and calls LoadDepartment, which fills the literals from the
 * stored record. FindDepartment looks a department up by a chief name written as last name, comma,
 * space, first name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZalmeTra.App.Helpers;
using NHibernate.Criterion;
using ZalmeTra.App.Models;

namespace ZalmeTra.App.Departments
{
    [AspAuthorize(UserRole.Administrator)]
    public class View : GmPage
    {
        private int? departmentId = null;

        protected HyperLink hlGoToManageDepartments;

        protected Literal ltrName;
        protected Literal ltrCode;

        //Dept Chief
        protected Literal ltrChiefFirst;
        protected Literal ltrChiefLast;
        protected Literal ltrChiefEmail;

        // Finance Admin
        protected Literal ltrFinanceAdminFirstName;
        protected Literal ltrFinanceAdminLastName;
        protected Literal ltrFinanceAdminEmail;


        protected override void OnPreInit(System.EventArgs e)
        {
            base.OnPreInit(e);

            // An absent or empty value leaves departmentId null; Convert.ToInt32 throws a
            // FormatException for a value that is not an integer.
            if (!string.IsNullOrEmpty(Request.QueryString["departmentId"]))
                departmentId = Convert.ToInt32(Request.QueryString["departmentId"]);     // Edit department
        }

        protected override void OnLoad(System.EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                hlGoToManageDepartments.NavigateUrl = "~/Departments/List.aspx";

                LoadDepartment();
            }
        }

        /// <summary>
        /// Leaves every literal at its markup default when there is no id or no department with
        /// that id.
        /// </summary>
        private void LoadDepartment()
        {
            if (departmentId.HasValue)
            {
                using (DbSession.BeginTransaction())
                {
                    Department department = DbSession.Get<Department>(departmentId);

                    if (department != null)
                    {
                        ltrName.Text = department.Name;
                        ltrCode.Text = department.Code;

                        ltrChiefFirst.Text = department.ChiefFirstName;
                        ltrChiefLast.Text = department.ChiefLastName;
                        ltrChiefEmail.Text = department.ChiefEmail;

                        ltrFinanceAdminFirstName.Text = department.FinanceAdminFirstName;
                        ltrFinanceAdminLastName.Text = department.FinanceAdminLastName;
                        ltrFinanceAdminEmail.Text = department.FinanceAdminEmail;
                    }
                }
            }
        }

        /// <summary>
        ///  Function that retrieves a Department  from the database given the Chief's full name
        /// </summary>
        /// <param name="chiefFullName">Accepts a string representing the Chief's full name</param>
        /// <returns>Returns a Department object</returns>
        private Department FindDepartment(string chiefFullName)
        {
            // Splits on the exact two-character separator, so "Last, First" gives Last at index 0
            // and First at index 1; a value without ", " yields one element, and reading index 1
            // then throws IndexOutOfRangeException.
            string LastName = chiefFullName.Split(new string[] { ", " }, StringSplitOptions.None)[0];
            string FirstName = chiefFullName.Split(new string[] { ", " }, StringSplitOptions.None)[1];

            // Both name parts must match; UniqueResult returns null when no department has that
            // chief.
            Department department = DbSession.CreateCriteria<Department>()
                                        .Add(Restrictions.Eq("ChiefLastName", LastName))
                                        .Add(Restrictions.Eq("ChiefFirstName", FirstName)).UniqueResult<Department>();

            return department;
        }
    }
}
