/*
 * Fills the header's labels with a user's name, contact details, academic rank, department and
 * grant administrator, copying each value from the User property when the control initializes.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZalmeTra.App.Models;

namespace ZalmeTra.App.Controls
{
    public class ApplicationHeader : UserControl
    {
		protected Label lblName;
		protected Label lblEmail;
		protected Label lblPhone;
		protected Label lblAcademicRank;
		protected Label lblDepartment;
		protected Label lblDepartmentChief;
		protected Label lblDepartmentCode;
		protected Label lblGrantAdmin;
		protected Label lblGrantAdminEmail;
		protected Label lblGrantAdminPhone;

		private User user;                
        public User User { get { return user; } set { user = value; } }

        /// <summary>
        /// User is read without a null check, so it must be assigned before initialization runs.
        /// The labels are set before base.OnInit, so handlers of the Init event see them already
        /// filled.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            lblName.Text = User.FullNameAndDegrees;
            lblEmail.Text = User.Email;
            lblPhone.Text = User.Phone;
            lblAcademicRank.Text = User.AcademicRank;

            // With no department, its three labels keep whatever text the markup gave them.
            if(User.Department != null) {
                lblDepartment.Text = User.Department.Name;
                lblDepartmentChief.Text = User.Department.ChiefFullName;
                lblDepartmentCode.Text = User.Department.Code;
            }
            
            lblGrantAdmin.Text = User.GrantAdmin;
            lblGrantAdminEmail.Text = User.GrantAdminEmail;
            lblGrantAdminPhone.Text = User.GrantAdminPhone;

            base.OnInit(e);
        }
    }

}
