/*
 * Administrator page that creates or edits one organizational unit, a department or a division.
 * OnPreInit reads the unit id and type from the query string. On the first request OnLoad fills
 * the department list for divisions, loads any existing unit into the form and labels the save
 * button. The save handler writes the unit in one transaction, copies a department's name, code
 * and chief onto its users, and then redirects to the list page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using ZalmeTra.App;
using ZalmeTra.App.Controls;
using ZalmeTra.App.Helpers;
using ZalmeTra.App.Models;
using NHibernate.Criterion;

namespace ZalmeTra.App.OrganizationalUnits
{
    [AspAuthorize(UserRole.Administrator)]
    public partial class Edit : GmPage
    {
        /// <summary>
        /// Null means a new unit is created.
        /// </summary>
        private int? organizationalUnitId;
        /// <summary>
        /// Taken from the "type" query parameter. It stays at the enum's default when none is
        /// given, and LoadOrganizationalUnit replaces it with the stored type of an existing unit.
        /// </summary>
        private OrganizationalUnitType organizationalUnitType;

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            // OnPreInit runs before OnLoad, so both fields are set before use. A non-numeric id
            // makes Convert.ToInt32 throw FormatException, and an unknown type name makes
            // Enum.Parse throw ArgumentException.
            if (!string.IsNullOrEmpty(Request.QueryString["organizationalUnitId"]))
                organizationalUnitId = Convert.ToInt32(Request.QueryString["organizationalUnitId"]);
            if (!string.IsNullOrEmpty(Request.QueryString["type"]))
                organizationalUnitType = (OrganizationalUnitType)Enum.Parse(typeof(OrganizationalUnitType), Request.QueryString["type"]);
        }

        protected override void OnLoad(EventArgs e)
        {
            // Controls are filled only on the first request. On a postback their view state keeps
            // the user's input.
            if (!Page.IsPostBack)
            {
                if (organizationalUnitType == OrganizationalUnitType.Division)
                {
                    using (DbSession.BeginTransaction())
                    {
                        var departments = DbSession.CreateCriteria<OrganizationalUnit>()
                            .Add(Restrictions.Eq("Type", OrganizationalUnitType.Department))
                            .AddOrder(Order.Asc("Name"))
                            .List<OrganizationalUnit>().ToList();
                        foreach (var department in departments)
                        {
                            // The item value is the department Id, which LoadOrganizationalUnit's
                            // SelectedValue and the save step both use.
                            var li = new ListItem(department.Name, department.Id.ToString());
                            ddlDepartment.Items.Add(li);
                        }
                    }
                }
                else
                {
                    pnlDepartment.Visible = false;
                }

                LoadOrganizationalUnit();
                btnSave.Text = string.Format("Save {0}", OrganizationalUnitTypeDisplay());
            }
        }

        #region Events

        protected void SaveOrganizationalUnitHandler(object sender, EventArgs e)
        {
            // Redirects only after a successful save, so when validation fails the page is shown
            // again with its messages.
            if (Page.IsValid)
            {
                SaveOrganizationalUnit();
                Response.Redirect("~/OrganizationalUnits/List.aspx");
            }
        }

        #endregion

        #region Methods

        protected string OrganizationalUnitTypeDisplay()
        {
            return this.organizationalUnitType.Wordify();
        }

        private void LoadOrganizationalUnit()
        {
            if (organizationalUnitId.HasValue)
            {
                using (DbSession.BeginTransaction())
                {
                    var organizationalUnit = DbSession.Get<OrganizationalUnit>(organizationalUnitId);
                    if (organizationalUnit != null)
                    {
                        organizationalUnitType = organizationalUnit.Type;
                        hfOrganizationalUnitId.Value = organizationalUnit.Id.ToString();
                        tbName.Text = organizationalUnit.Name;
                        tbCode.Text = organizationalUnit.Code;
                        tbChiefFirst.Text = organizationalUnit.ChiefFirstName;
                        tbChiefLast.Text = organizationalUnit.ChiefLastName;
                        tbChiefEmail.Text = organizationalUnit.ChiefEmail;
                        if (organizationalUnit.Type == OrganizationalUnitType.Division && organizationalUnit.Parent != null)
                        {
                            ddlDepartment.SelectedValue = organizationalUnit.Parent.Id.ToString();
                        }
                    }
                }
            }

        }

        private void SaveOrganizationalUnit()
        {
            // The unit and any user updates commit together at tx.Commit. An exception before that
            // point means nothing is committed.
            using (var tx = DbSession.BeginTransaction())
            {
                OrganizationalUnit organizationalUnit = null;

                if (organizationalUnitId.HasValue)
                {
                    organizationalUnit = DbSession.Get<OrganizationalUnit>(organizationalUnitId);
                }
                // No id, or one that matches no unit (the form then loaded empty): a new unit.
                if (organizationalUnit == null)
                {
                    organizationalUnit = new OrganizationalUnit();
                    organizationalUnit.Type = organizationalUnitType;
                    organizationalUnit.Active = true;

                    // The parent is set only when the unit is created, so saving an existing
                    // division leaves its department unchanged.
                    if (organizationalUnit.Type == OrganizationalUnitType.Division)
                    {
                        organizationalUnit.Parent = DbSession.Get<OrganizationalUnit>(ddlDepartment.SelectedValue.ToInt());
                    }
                }

                organizationalUnit.Name = tbName.Text;
                organizationalUnit.Code = tbCode.Text;
                organizationalUnit.ChiefFirstName = tbChiefFirst.Text;
                organizationalUnit.ChiefLastName = tbChiefLast.Text;
                organizationalUnit.ChiefEmail = tbChiefEmail.Text;
                DbSession.Save(organizationalUnit);

                // Users hold copies of their department's name, code and chief name, so these are
                // refreshed to match the saved department.
                if (organizationalUnit.Type == OrganizationalUnitType.Department)
                {
                    var users = DbSession.CreateCriteria<User>().Add(Restrictions.Eq("Department.Id", organizationalUnit.Id)).List<User>().ToList();
                    foreach (var user in users)
                    {
                        user.DepartmentName = organizationalUnit.Name;
                        user.DepartmentCode = organizationalUnit.Code;
                        user.DepartmentChief = organizationalUnit.ChiefFullName;
                        DbSession.Save(user);
                    }
                }

                tx.Commit();
            }
        }

        /// <summary>
        /// Expects "Last, First" and splits on ", ". A name without that separator makes the [1]
        /// index throw IndexOutOfRangeException. UniqueResult returns null when nothing matches and
        /// throws when more than one unit matches.
        /// </summary>
        private OrganizationalUnit FindDepartment(string chiefFullName)
        {
            string chiefLastName = chiefFullName.Split(new string[]{", "}, StringSplitOptions.None)[0];
            string chiefFirstName = chiefFullName.Split(new string[]{", "}, StringSplitOptions.None)[1];
            
            OrganizationalUnit department = DbSession.CreateCriteria<OrganizationalUnit>()
                .Add(Restrictions.Eq("ChiefLastName", chiefLastName))
                .Add(Restrictions.Eq("ChiefFirstName", chiefFirstName))
                .UniqueResult<OrganizationalUnit>();

            return department;
        }

        #endregion
    }
}
