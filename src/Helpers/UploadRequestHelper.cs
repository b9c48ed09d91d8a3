/*
 * Both methods load this submission's UploadRequest records through the NHibernate session kept in
 * HttpContext.Current.Items, then look at each file-upload object on the form and its matching
 * submission value. A value is pending when SendSeparately is true and its StringValue is empty. A
 * request matches when the field is the same and the reference email is equal, ignoring case.
 * HasUnsentUploadRequests reports whether any pending value has no matching request, and
 * SendUploadRequests emails and records a request for each such value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalmeTra.App.Models;
using NHibernate;
using NHibernate.Criterion;
using System.Web;

namespace ZalmeTra.App.Helpers
{
	public static class UploadRequestHelper
	{
		public static bool HasUnsentUploadRequests(Form form, Submission submission)
		{
			var session = (ISession)HttpContext.Current.Items["NHibernateSession"];
			var requests = session.CreateCriteria<UploadRequest>()
				.Add(Restrictions.Eq("Submission.Id", submission.Id))
				.List<UploadRequest>().ToList();
			foreach (FileUploadObject formObject in form.Objects.Where(x => x is FileUploadObject))
			{
				var value = submission.Values.FirstOrDefault(v => v.Field.Id == formObject.Field.Id);
				if (value != null && value.SendSeparately == true && value.StringValue.IsNullOrEmpty())
				{
					var ur = requests.FirstOrDefault(r => r.Field.Id == value.Field.Id
						&& r.ReferenceEmail.ToLower() == value.ReferenceEmail.ToLower());
					if (ur == null)
						return true;
				}
			}
			return false;
		}

		public static void SendUploadRequests(Form form, Submission submission)
		{
			var session = (ISession)HttpContext.Current.Items["NHibernateSession"];
			var requests = session.CreateCriteria<UploadRequest>()
				.Add(Restrictions.Eq("Submission.Id", submission.Id))
				.List<UploadRequest>().ToList();
			foreach (FileUploadObject formObject in form.Objects.Where(x => x is FileUploadObject))
			{
				var value = submission.Values.FirstOrDefault(v => v.Field.Id == formObject.Field.Id);
				// Unlike the check above, this skips a value with an empty reference email, so no
				// request is created for it and HasUnsentUploadRequests can still report it.
				if (value != null && value.SendSeparately == true && value.StringValue.IsNullOrEmpty() && value.ReferenceEmail.IsNotNullOrEmpty())
				{
					var ur = requests.FirstOrDefault(r => r.Field.Id == value.Field.Id
						&& r.ReferenceEmail.ToLower() == value.ReferenceEmail.ToLower());
					if (ur == null)
					{
						// The email goes out before the request row is saved. Each row is
						// committed in its own transaction, so rows saved earlier in the loop stay
						// stored if a later send or save throws.
						EmailHelper.SendConfidentialUploadEmail(form.Grant, submission, value);

						ur = new UploadRequest();
						ur.Submission = submission;
						ur.Field = value.Field;
						ur.Object = value.Object;
						ur.Form = value.Form;
						ur.ReferenceEmail = value.ReferenceEmail;
						ur.Timestamp = DateTime.Now;
						using (var tx = session.BeginTransaction())
						{
							session.SaveOrUpdate(ur);
							tx.Commit();
						}
					}
				}
			}
		}
	}
}
