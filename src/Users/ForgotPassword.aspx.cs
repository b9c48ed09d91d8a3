/*
 * Loads the user named by the userId query string into a profile edit form, and on a valid save
 * writes the form back to that user or to a new one. OnPreInit parses the id. OnLoad fetches the
 * entity on every request, but fills the drop-downs and controls only on the first request, so
 * postbacks keep what was posted. Server validators make the grant admin, mentor and password
 * fields required only in some cases. SaveUser copies the controls into the entity, emails newly
 * added principals and delegates unless cbDoNotNotify is checked, then saves and commits in one
 * transaction before the handler redirects to the user list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZalmeTra.App.Helpers;
using ZalmeTra.App.Models;
using NHibernate.Criterion;

namespace ZalmeTra.App.Users
{
	public partial class ForgotPassword : GmPage
	{
		/// <summary>
		/// Stays null when the query string has no userId; SaveUser then creates a new user.
		/// </summary>
		private int? userId;
		/// <summary>
		/// Fetched in OnLoad on every request, postbacks included, so the validators and SaveUser
		/// see the stored values; null for a new user.
		/// </summary>
		private User user;

		protected override void OnPreInit(EventArgs e)
		{
			base.OnPreInit(e);

			if (!string.IsNullOrEmpty(Request.QueryString["userId"]))
			{
				// A non-numeric value such as "abc" makes Convert.ToInt32 throw a FormatException;
				// a missing or empty value leaves userId null.
				this.userId = Convert.ToInt32(Request.QueryString["userId"]);
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			if (this.userId.HasValue)
			{
				// NHibernate's Get returns null when no row has this id, so an unknown id is
				// handled like a new user.
				this.user = DbSession.Get<User>(this.userId);
			}

			if (!Page.IsPostBack)
			{
				// The lists must be filled before LoadUser, because LoadUser selects values in
				// them; on postback view state restores both.
				PopulateLookupLists();
				LoadUser();
			}
		}

		protected void SaveUserHandler(object sender, EventArgs e)
		{
			if (Page.IsValid)
			{
				SaveUser();
				// Runs only after SaveUser has committed; an invalid page skips the save and
				// re-renders with the validator messages.
				Response.Redirect("~/Users/List.aspx");
			}
		}

		protected void DepartmentChiefChanged(object sender, EventArgs e)
		{
			// The selected value is the chief's full name text, which FindDepartment parses. The
			// blank first item only matches a department whose chief names are both empty.
			var department = this.FindDepartment(ddlDepartmentChief.SelectedValue);

			if (department != null)
			{
				tbDepartment.Text = department.Name;
				tbDepartmentCode.Text = department.Code;
			}
		}

		protected void ValidateGrantAdminRequired(object sender, ServerValidateEventArgs e)
		{
			// When cbSelfAdmin is checked, e.IsValid is left at its default of true, so the grant
			// admin field becomes optional.
			if (!this.cbSelfAdmin.Checked)
			{
				if (this.tbGrantAdmin.Text.IsNotNullOrEmpty())
				{
					e.IsValid = true;
				}
				else
				{
					e.IsValid = false;
				}
			}
		}

		protected void ValidateGrantAdminEmailRequired(object sender, ServerValidateEventArgs e)
		{
			if (!this.cbSelfAdmin.Checked)
			{
				if (this.tbGrantAdminEmail.Text.IsNotNullOrEmpty())
				{
					e.IsValid = true;
				}
				else
				{
					e.IsValid = false;
				}
			}
		}

		protected void ValidateGrantAdminPhoneRequired(object sender, ServerValidateEventArgs e)
		{
			if (!this.cbSelfAdmin.Checked)
			{
				if (this.tbGrantAdminPhone.Text.IsNotNullOrEmpty())
				{
					e.IsValid = true;
				}
				else
				{
					e.IsValid = false;
				}
			}
		}

		protected void ValidateMentorRequired(object sender, ServerValidateEventArgs e)
		{
			// Only these two rank values make a mentor required; any other selection leaves the
			// args valid.
			if (this.ddlAcademicRank.SelectedValue == "Research Fellow" || this.ddlAcademicRank.SelectedValue == "Clinical Research Fellow")
			{
				if (this.tbMentor.Text.IsNotNullOrEmpty())
				{
					e.IsValid = true;
				}
				else
				{
					e.IsValid = false;
				}
			}
		}

		protected void ValidateMentorEmailRequired(object sender, ServerValidateEventArgs e)
		{
			if (this.ddlAcademicRank.SelectedValue == "Research Fellow" || this.ddlAcademicRank.SelectedValue == "Clinical Research Fellow")
			{
				if (this.tbMentorEmail.Text.IsNotNullOrEmpty())
				{
					e.IsValid = true;
				}
				else
				{
					e.IsValid = false;
				}
			}
		}

		protected void ValidatePasswordRequired(object sender, ServerValidateEventArgs e)
		{
			// A password is required only for an external user who typed none and has none stored.
			// Example: editing an external user who already has an encrypted password, with the
			// box left blank, passes, and SaveUser keeps the stored password.
			if (ddlExternal.SelectedValue == "Yes" && tbPassword.Text.IsNullOrEmpty() && (user == null || user.EncryptedPassword.IsNullOrEmpty()))
			{
				e.IsValid = false;
			}
			else
			{
				e.IsValid = true;
			}
		}

		protected void SubmissionItemDataBound(object sender, RepeaterItemEventArgs e)
		{
			// Header, footer and separator rows carry no DataItem, so only data rows are filled.
			if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
			{
				var submission = (Submission)e.Item.DataItem;

				var hlApplication = (HyperLink)e.Item.FindControl("hlApplication");
				hlApplication.Text = submission.Form.Grant.Name;
				hlApplication.NavigateUrl = string.Format("~/Applications/View.aspx?submissionId={0}", submission.Id);
				hlApplication.Target = "_blank";

				var ltrStatus = (Literal)e.Item.FindControl("ltrStatus");
				ltrStatus.Text = submission.OverallStatus;
			}
		}

		private void PopulateLookupLists()
		{
			using (DbSession.BeginTransaction())
			{
				// Ranks appear in Position order after a blank first item, which leaves the rank
				// unselected for a new user.
				var items = DbSession.CreateCriteria<AcademicRank>()
                                     .AddOrder(Order.Asc("Position"))
                                     .List<AcademicRank>().ToList();

				ddlAcademicRank.Items.Add(new ListItem());
				foreach (var item in items)
				{
					ddlAcademicRank.Items.Add(item.Name);
				}

				var departments = DbSession.CreateCriteria<Department>()
										   .AddOrder(Order.Asc("ChiefLastName"))
										   .AddOrder(Order.Asc("ChiefFirstName"))
										   .List<Department>().ToList();

				// Each chief's full name serves as both the item text and its value, and
				// FindDepartment later reads that value back.
				ddlDepartmentChief.Items.Add(new ListItem());
				foreach (var dept in departments)
				{
					ddlDepartmentChief.Items.Add(dept.ChiefFullName);
				}
			}
		}

		private void LoadUser()
		{
			using (DbSession.BeginTransaction())
			{
				if (user != null)
				{
					hfUserId.Value = user.Id.ToString();

					tbFirst.Text = user.FirstName;
					tbLast.Text = user.LastName;
					tbEmail.Text = user.Email;
					tbPhone.Text = user.Phone;
					tbDegrees.Text = user.Degrees;

					// A stored rank that matches no listed name is shown as "Other", with its text
					// in tbAcademicRank; SaveUser reverses this mapping.
					if (ddlAcademicRank.Items.FindByValue(user.AcademicRank) == null)
					{
						ddlAcademicRank.SelectedValue = "Other";
						tbAcademicRank.Text = user.AcademicRank;
					}
					else
					{
						ddlAcademicRank.SelectedValue = user.AcademicRank;
					}

					ddlDepartmentChief.SelectedValue = user.DepartmentChief;
					tbDepartment.Text = user.DepartmentName;
					tbDepartmentCode.Text = user.DepartmentCode;

					tbGrantAdmin.Text = user.GrantAdmin;
					tbGrantAdminEmail.Text = user.GrantAdminEmail;
					tbGrantAdminPhone.Text = user.GrantAdminPhone;

					cbSelfAdmin.Checked = user.SelfAdmin;

                    tbMentor.Text = user.Mentor;
                    tbMentorEmail.Text = user.MentorEmail;

					tbAdminAssistant.Text = user.AdminAssistant;
					tbAdminAssistantEmail.Text = user.AdminAssistantEmail;

					dpDelegateFor.Users = user.Principals;
					dpDelegateFor.SubjectUserId = user.Id;

					dpMyDelegates.Users = user.Delegates;
					dpMyDelegates.SubjectUserId = user.Id;

					// The delegates column is hidden for non-applicants; SaveUser rewrites
					// delegates only when the user is or becomes an applicant.
					if (!user.Applicant)
						pnlDelegatesColumn.Attributes.Add("style", "display: none;");

					tbLogin.Text = user.Login;
					ddlExternal.SelectedValue = user.External ? "Yes" : "No";

					cbAdministrator.Checked = user.Administrator;
					cbReviewer.Checked = user.Reviewer;
					// The request box is ticked only when the user is not already a reviewer, the
					// same rule SaveUser applies when writing ReviewerRequested.
					cbReviewerRequested.Checked = !user.Reviewer && user.ReviewerRequested;
					cbApplicant.Checked = user.Applicant;

					hfInterestInReviewing.Value = user.InterestInReviewing ? "Yes" : "No";

					ddlClinicalResearcher.SelectedValue = user.ClinicalResearcher ? "Yes" : "No";

					ddlBasicResearcher.SelectedValue = user.BasicResearcher ? "Yes" : "No";

					if (user.Biosketch.IsNotNullOrEmpty())
					{
						hlBiosketch.Text = user.Biosketch;
						hlBiosketch.NavigateUrl = FileHelper.GetProfileAttachmentUrl(user.Id, "biosketch", user.Biosketch);
						hlBiosketch.Target = "_blank";
						hlBiosketch.Visible = true;
					}

					tbReviewerReasons.Text = user.ReviewerReasons;

					tbSundryFundNumber.Text = user.SundryFundNumber;

					// Written as MM/dd/yyyy, for example 03/07/2021, and read back in SaveUser
					// through ToNullableDateTime.
					tbDateApprovedAsReviewer.Text = user.DateApprovedAsReviewer.HasValue ? user.DateApprovedAsReviewer.Value.ToString("MM/dd/yyyy") : string.Empty;
					// A null rating selects the item whose value is the empty string.
					ddlReviewerRating.SelectedValue = user.ReviewerRating.HasValue ? user.ReviewerRating.Value.ToString() : string.Empty;
					cbReviewerCoChair.Checked = user.ReviewerCoChair;
					tbCommentsAboutReviewer.Text = user.CommentsAboutReviewer;

					cbReviewClaflin.Checked = user.ReviewClaflin;
					cbReviewGoodman.Checked = user.ReviewGoodman;
					cbReviewMartin.Checked = user.ReviewMartin;
					cbReviewMaoPsda.Checked = user.ReviewMaoPsda;
					cbReviewMghMit.Checked = user.ReviewMghMit;
					cbReviewScholars.Checked = user.ReviewScholars;
					cbReviewFmd.Checked = user.ReviewFmd;
					cbReviewTosteson.Checked = user.ReviewTosteson;
                    cbReviewCarreras.Checked = user.ReviewCarreras;
                    cbReviewEllison.Checked = user.ReviewEllison;
                    cbReviewPew.Checked = user.ReviewPew;
                    cbReviewSmith.Checked = user.ReviewSmith;
                    cbReviewDeliberative.Checked = user.ReviewDeliberative;
					cbReviewSacAbstracts.Checked = user.ReviewSacAbstracts;

					// The join fetches load Form and Form.Grant in the same query, so sorting and
					// item binding need no separate load for each row.
					var submissions = DbSession.CreateCriteria<Submission>()
											   .Add(Restrictions.Eq("CreatedFor.Id", user.Id))
											   .SetFetchMode("Form", NHibernate.FetchMode.Join)
											   .SetFetchMode("Form.Grant", NHibernate.FetchMode.Join)
											   .List<Submission>().ToList();

					// Descending on a bool puts open grants first, then newest submissions first
					// within each group.
					var sorted = submissions.OrderByDescending(s => s.Form.Grant.Open).ThenByDescending(s => s.CreatedAt);

					rptSubmissions.DataSource = sorted;
					rptSubmissions.DataBind();

					if (submissions.Count == 0)
					{
						pnlApplicationHistory.Visible = false;
					}
				}
				else
				{
					pnlApplicationHistory.Visible = false;
				}
			}
		}

		private void SaveUser()
		{
			using (var trx = DbSession.BeginTransaction())
			{
				// A user created here starts out active.
				if (user == null)
				{
					user = new User();
					user.Active = true;
				}

                // The snapshot is taken before any field changes, so PrincipalsChanged and
                // DelegatesChanged compare against the state before the edit.
                var previousState = user.Clone();

				user.FirstName = tbFirst.Text;
				user.LastName = tbLast.Text;
				user.Degrees = tbDegrees.Text;
				user.Email = tbEmail.Text;
				user.Phone = tbPhone.Text;

				if (ddlAcademicRank.SelectedValue == "Other")
					user.AcademicRank = tbAcademicRank.Text;
				else
					user.AcademicRank = ddlAcademicRank.SelectedValue;

				// Department fields are written only when the selected chief matches a department;
				// choosing the blank item keeps the earlier values.
				var department = FindDepartment(ddlDepartmentChief.SelectedValue);
				if (department != null)
				{
					user.DepartmentChief = ddlDepartmentChief.SelectedValue;
					user.DepartmentName = tbDepartment.Text;
					user.DepartmentCode = tbDepartmentCode.Text;
				}

				user.GrantAdmin = tbGrantAdmin.Text;
				user.GrantAdminEmail = tbGrantAdminEmail.Text;
				user.GrantAdminPhone = tbGrantAdminPhone.Text;

				user.SelfAdmin = cbSelfAdmin.Checked;

                user.Mentor = tbMentor.Text;
                user.MentorEmail = tbMentorEmail.Text;

				user.AdminAssistant = tbAdminAssistant.Text;
				user.AdminAssistantEmail = tbAdminAssistantEmail.Text;

				// Computed before Principals is replaced; afterwards the comparison would find
				// nothing new to email about.
				var principalsAdded = this.dpDelegateFor.Users.Where(d => !this.user.Principals.Contains(d)).ToList();

				if (!this.cbDoNotNotify.Checked)
				{
					foreach (var pa in principalsAdded)
					{
						EmailHelper.SendDelegateAssignedEmail(pa, this.user);
					}
				}

				user.Principals.Clear();
				user.Principals = dpDelegateFor.Users;

				// user.Applicant still holds the stored value here because it is assigned further
				// down, so delegates are written when the user was an applicant or is becoming
				// one.
				if (user.Applicant || cbApplicant.Checked)
				{
					var delegatesAdded = this.dpMyDelegates.Users.Where(d => !this.user.Delegates.Contains(d)).ToList();

					if (!this.cbDoNotNotify.Checked)
					{
						foreach (var da in delegatesAdded)
						{
							EmailHelper.SendPrincipalAssignedEmail(da, this.user);
						}
					}

					user.Delegates.Clear();
					user.Delegates = dpMyDelegates.Users;
				}

				user.Login = tbLogin.Text;
				user.External = ddlExternal.SelectedValue == "Yes" ? true : false;

				// A blank password box keeps the stored password, and a user who is not external
				// never gets a password set here.
				if (ddlExternal.SelectedValue == "Yes" && tbPassword.Text.IsNotNullOrEmpty())
				{
					user.Password = tbPassword.Text;
				}

				user.Administrator = cbAdministrator.Checked;
				user.Reviewer = cbReviewer.Checked;
				// A reviewer cannot also be flagged as requesting reviewer status.
				user.ReviewerRequested = !cbReviewer.Checked && cbReviewerRequested.Checked;
				user.Applicant = cbApplicant.Checked;

				user.InterestInReviewing = hfInterestInReviewing.Value == "Yes" ? true : false;

				user.ClinicalResearcher = ddlClinicalResearcher.SelectedValue == "Yes" ? true : false;

				user.BasicResearcher = ddlBasicResearcher.SelectedValue == "Yes" ? true : false;

				if (fuBiosketch.HasFile)
				{
					if (user.Id == 0) DbSession.Save(user); // a new user gets its id before its file is filed under it
					user.Biosketch = FileHelper.SaveProfileAttachment(user.Id, "biosketch", fuBiosketch.FileName, fuBiosketch.FileContent);
				}

				user.ReviewerReasons = tbReviewerReasons.Text;

				user.SundryFundNumber = tbSundryFundNumber.Text;

				user.DateApprovedAsReviewer = tbDateApprovedAsReviewer.Text.ToNullableDateTime();
				user.ReviewerRating = ddlReviewerRating.SelectedValue.ToNullableInt();

				user.ReviewerCoChair = cbReviewerCoChair.Checked;
				user.CommentsAboutReviewer = tbCommentsAboutReviewer.Text;

				user.ReviewClaflin = cbReviewClaflin.Checked;
				user.ReviewGoodman = cbReviewGoodman.Checked;
				user.ReviewMartin = cbReviewMartin.Checked;
				user.ReviewMaoPsda = cbReviewMaoPsda.Checked;
				user.ReviewMghMit = cbReviewMghMit.Checked;
				user.ReviewScholars = cbReviewScholars.Checked;
				user.ReviewFmd = cbReviewFmd.Checked;
				user.ReviewTosteson = cbReviewTosteson.Checked;
				user.ReviewCarreras = cbReviewCarreras.Checked;
				user.ReviewEllison = cbReviewEllison.Checked;
				user.ReviewPew = cbReviewPew.Checked;
				user.ReviewSmith = cbReviewSmith.Checked;
                user.ReviewDeliberative = cbReviewDeliberative.Checked;
                user.ReviewSacAbstracts = cbReviewSacAbstracts.Checked;

				// Every save through this form marks the profile complete.
				user.ProfileComplete = true;

				DbSession.Save(user);
				
				// Failures in these two change notices are swallowed so the commit still happens.
				// An exception from the earlier per-person emails leaves the using block without a
				// commit.
				try
				{
					if (user.PrincipalsChanged(previousState))
					{
						if (!this.cbDoNotNotify.Checked)
						{
							EmailHelper.SendEmailToUser("Delegate For List Updated", "Your WELVIRIO grant application delegate for list has been updated.", user);
						}
					}

					if (user.DelegatesChanged(previousState))
					{
						if (!this.cbDoNotNotify.Checked)
						{
							EmailHelper.SendEmailToUser("My Delegates List Updated", "Your WELVIRIO grant application my delegates list has been updated.", user);
						}
					}
				}
				catch { }

				// Nothing is committed until every field, the file and the notices have been
				// handled.
				trx.Commit();
			}
		}

		private Department FindDepartment(string chiefFullName)
		{
			// "Doe, Jane" splits into ["Doe", "Jane"]. A value without ", " gives only a last name
			// and an empty first name, and an empty value gives [""], so both names are empty.
			var parts = chiefFullName.Split(new[] { ", " }, StringSplitOptions.None);

			var chiefLastName = parts.Length >= 1 ? parts[0] : string.Empty;
			var chiefFirstName = parts.Length >= 2 ? parts[1] : string.Empty;

			// UniqueResult returns null when no department matches and throws when several share
			// the same chief names.
			var department = DbSession.CreateCriteria<Department>()
									  .Add(Restrictions.Eq("ChiefLastName", chiefLastName))
									  .Add(Restrictions.Eq("ChiefFirstName", chiefFirstName))
									  .UniqueResult<Department>();

			return department;
		}
	}
}
