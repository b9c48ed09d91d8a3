/*
 * Builds and sends HTML notification emails to applicants, reviewers, delegates, users and the
 * admin group. The notification methods build a subject and body, either from an embedded HTML
 * template with {PLACEHOLDER} replacement or from grant-defined templates rendered by
 * EmailTemplate. Every send ends in the array overload of SendEmail. That overload does nothing
 * when sending is disabled, replaces the recipient and CC list with an override address when one
 * is configured, and adds the admin group as CC unless it is already To or CC. It wraps the body
 * in the Shell.html template and sends it over SMTP on port 25 with configured credentials.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Reflection;
using System.Web;
using ZalmeTra.App.Models;
using System.Configuration;
using System.Net;

namespace ZalmeTra.App.Helpers
{
    public class EmailHelper
    {
        /// <summary>
        /// Sends an email via the configured SMTP server.
        /// </summary>
        public static void SendEmail(string toAddress, string ccAddress, string fromAddress, string subject, string body)
        {
            // A null or empty ccAddress yields an empty array, so the message gets no CC beyond
            // what the array overload adds; SendEmailToReviewer, SendEmailToUser and
            // SendEmailToAdministrator rely on this by passing string.Empty.
            string[] ccAddresses = new string[] { };
            if (ccAddress.IsNotNullOrEmpty()) ccAddresses = new string[] { ccAddress };
            SendEmail(toAddress, ccAddresses, fromAddress, subject, body);
        }

        /// <summary>
        /// Sends an email via the configured SMTP server.
        /// </summary>
        public static void SendEmail(string toAddress, string[] ccAddresses, string fromAddress, string subject, string body)
        {
            // check if web.config settings call for emails to be sent
            if (EnvironmentHelper.SendEmailsEnabled())
            {
                // When SendEmailsEnabled is false the method returns without building a message or
                // reading any SMTP setting; otherwise the message is disposed once sending
                // finishes or throws.
                using (MailMessage mm = new MailMessage())
                {
                    // Built first so it can be compared with To and CC below; a missing
                    // AdminGroupEmailAddress setting makes the MailAddress constructor throw
                    // before anything is sent.
                    MailAddress alwaysCarbonCopy = new MailAddress(ConfigurationManager.AppSettings["AdminGroupEmailAddress"]);
                    // check for password reset TO address first, because if it's null or empty then ToAddressOverride() won't get called
                    if (EnvironmentHelper.ToAddressOverride().IsNullOrEmpty()) mm.To.Add(new MailAddress(toAddress));
                    else mm.To.Add(EnvironmentHelper.ToAddressOverride());
                    // only send to CC address if password reset isn't in test mode
                    if (EnvironmentHelper.ToAddressOverride().IsNullOrEmpty())
                        foreach (var ccAddress in ccAddresses)
                        {
                            // Runs only when no override is set; with an override, that address
                            // becomes both To and CC and the caller's CC list is dropped. A
                            // malformed entry makes MailAddress throw, so no message goes out.
                            mm.CC.Add(new MailAddress(ccAddress));
                        }
                    else
                        // if password reset is in test mode send to ADMIN only
                        mm.CC.Add(EnvironmentHelper.ToAddressOverride());

                    // always CC the admin group
                    if (!mm.To.Contains(alwaysCarbonCopy) && !mm.CC.Contains(alwaysCarbonCopy))
                    {
                        // Contains compares addresses, so the admin group is not duplicated when
                        // it is already the recipient (SendEmailToAdministrator) or already in the
                        // CC list (SendAwardEmail, SendRegretsEmail).
                        mm.CC.Add(alwaysCarbonCopy);
                    }

                    // Every caller in this class passes the admin group address as sender.
                    MailAddress from = new MailAddress(fromAddress);

                    mm.From = from;
                    mm.Subject = subject;

                    // load Shell.html and render with message body
                    mm.Body = GetTemplateText("Shell.html").Replace("{BODY}", body);
                    // Needed because the shell template and the caller bodies are HTML; callers
                    // HTML-encode the names they insert for this reason.
                    mm.IsBodyHtml = true;

                    string smtpServer = ConfigurationManager.AppSettings["SmtpServer"];
                    string smtpLogin = ConfigurationManager.AppSettings["SmtpLogin"];
                    string smtpPassword = ConfigurationManager.AppSettings["SmtpPassword"];

                    // Only the host comes from configuration; the port is fixed at 25. The client
                    // is disposed after the single Send.
                    using (SmtpClient smtp = new SmtpClient(smtpServer, 25))
                    {
                        NetworkCredential cred = new NetworkCredential(smtpLogin, smtpPassword);
                        smtp.Credentials = cred;
                        // Send is synchronous and there is no retry, so SMTP failures propagate to
                        // the caller as exceptions.
                        smtp.Send(mm);
                    }
                }
            }
        }

        /// <summary>
        /// The subject is prefixed with the applicant's full name, for example "Jane Doe: Your
        /// WELVIRIO Application Has Been Submitted".
        /// </summary>
        public static void SendEmailToApplicant(string subject, string body, Submission submission)
        {
            string replyToEmail = ConfigurationManager.AppSettings["AdminGroupEmailAddress"];
            string name = String.Format("{0} {1}", submission.CreatedFor.FirstName, submission.CreatedFor.LastName);
            string wrappedSubject = String.Format("{0}: {1}", name, subject);

            // A delegate submission sends two messages with the same subject. The delegate
            // (CreatedBy) gets the plain body, and the applicant (CreatedFor) gets the body with a
            // note naming the delegate placed first. Each message is CC'd to that user's own grant
            // admin.
            if (submission.SubmittedByDelegate)
            {
                // The delegate's name is encoded because it is inserted into an HTML body.
                string headerRow = String.Format("<p>Submitted by {0} on your behalf.</p>", HttpUtility.HtmlEncode(submission.CreatedBy.FirstNameLastName));
                SendEmail(submission.CreatedBy.Email, submission.CreatedBy.GrantAdminEmail, replyToEmail, wrappedSubject, body);
                SendEmail(submission.CreatedFor.Email, submission.CreatedFor.GrantAdminEmail, replyToEmail, wrappedSubject, headerRow + body);
            }
            else
            {
                SendEmail(submission.CreatedFor.Email, submission.CreatedFor.GrantAdminEmail, replyToEmail, wrappedSubject, body);
            }
        }

        /// <summary>
        /// The reviewer gets no CC beyond the admin group added by SendEmail.
        /// </summary>
        public static void SendEmailToReviewer(string subject, string body, User reviewer)
        {
            string replyToEmail = ConfigurationManager.AppSettings["AdminGroupEmailAddress"];
            SendEmail(reviewer.Email, string.Empty, replyToEmail, subject, body);
        }

        /// <summary>
        /// To and From are both the admin group, so SendEmail's Contains check leaves CC empty
        /// unless an override is set.
        /// </summary>
        public static void SendEmailToAdministrator(string subject, string body)
        {
            string adminEmail = ConfigurationManager.AppSettings["AdminGroupEmailAddress"];
            SendEmail(adminEmail, string.Empty, adminEmail, subject, body);
        }

        public static void SendEmailToUser(string subject, string body, User user)
        {
            string adminEmail = ConfigurationManager.AppSettings["AdminGroupEmailAddress"];
            SendEmail(user.Email, string.Empty, adminEmail, subject, body);
        }

        public static void SendSubmittingEmail(Submission submission)
        {
            string subject = "Your WELVIRIO Application Has Been Submitted";
            // Only {GRANT_NAME} is filled here; the applicant's name reaches the subject through
            // SendEmailToApplicant.
            string body = GetTemplateText("Submitting.html").Replace("{GRANT_NAME}", HttpUtility.HtmlEncode(submission.Form.Grant.Name));

            SendEmailToApplicant(subject, body, submission);
        }

        public static void SendRequestQueueUnlockEmail(User reviewer, Grant grant, Round round)
        {
            string subject = "Request To Unlock WELVIRIO Reviewer Queue";
            // Replace substitutes every occurrence of a placeholder and leaves text alone when the
            // placeholder is absent, so a template may use each one any number of times.
            string body = GetTemplateText("RequestQueueUnlock.html")
                .Replace("{REVIEWER_NAME}", HttpUtility.HtmlEncode(reviewer.FullName))
                .Replace("{ROUND_NUMBER}", round.Number.ToString())
                .Replace("{GRANT_NAME}", HttpUtility.HtmlEncode(grant.Name));

            SendEmailToAdministrator(subject, body);
        }

        public static void SendQueueUnlockedEmail(User reviewer, Grant grant, Round round)
        {
            string subject = "Your WELVIRIO Reviewer Queue Has Been Unlocked";
            string body = GetTemplateText("QueueUnlocked.html")
                .Replace("{ROUND_NUMBER}", round.Number.ToString())
                .Replace("{GRANT_NAME}", HttpUtility.HtmlEncode(grant.Name));

            SendEmailToReviewer(subject, body, reviewer);
        }        

        public static void SendDelegateAssignedEmail(User principalUser, User delegateUser)
        {
            string subject = "Delegate Assigned for WELVIRIO Grant Portal";
            // {APPLICATION_URL} takes the SiteRootAddress setting as is, without encoding.
            string body = GetTemplateText("DelegateAssigned.html")
                .Replace("{DELEGATE_NAME}", HttpUtility.HtmlEncode(delegateUser.FirstNameLastName))
                .Replace("{APPLICATION_URL}", ConfigurationManager.AppSettings["SiteRootAddress"]);

            SendEmailToUser(subject, body, principalUser);
        }

        public static void SendPrincipalAssignedEmail(User delegateUser, User principalUser)
        {
            string subject = "Assigned as Delegate for WELVIRIO Grant Portal";
            string body = GetTemplateText("PrincipalAssigned.html")
                .Replace("{PRINCIPAL_NAME}", HttpUtility.HtmlEncode(principalUser.FirstNameLastName))
                .Replace("{APPLICATION_URL}", ConfigurationManager.AppSettings["SiteRootAddress"]);

            SendEmailToUser(subject, body, delegateUser);
        }

        /// <summary>
        /// Renders the grant's own award subject and body for the applicant. It then builds a CC
        /// list from the grant's Award* flags, adding an address only when its flag is set and the
        /// address is non-empty. For example, AwardToMentor with a mentor email plus AwardToSponsor
        /// with an empty SponsorEmail gives the CC list [mentor, admin group]. The admin group is
        /// added explicitly, so SendEmail's Contains check does not add it a second time.
        /// </summary>
        public static void SendAwardEmail(Grant grant, Submission submission)
        {
            // set up admin carbon copy
            MailAddress alwaysCarbonCopy = new MailAddress(ConfigurationManager.AppSettings["AdminGroupEmailAddress"]);
            // get templates for email subject and body text
            EmailTemplate template = new EmailTemplate(grant.AwardEmailSubject, grant.AwardEmailTemplate);
            // determine subject and body of email using submission data
            string bodySubject = template.RenderSubject(grant.Name, grant.SponsorName, submission.CreatedFor, submission);
            string bodyText = template.RenderBody(grant.Name, grant.SponsorName, submission.CreatedFor, submission);   

            // set up email recipient carbon copies, based on grant configuration
            List<string> ccAddresses = new List<string>();
            if (grant.AwardToDepartmentChief && submission.CreatedFor.Department != null && submission.CreatedFor.Department.ChiefEmail.IsNotNullOrEmpty())
                ccAddresses.Add(submission.CreatedFor.Department.ChiefEmail);
            if (grant.AwardToGrantAdmin && submission.CreatedFor.GrantAdminEmail.IsNotNullOrEmpty())
                ccAddresses.Add(submission.CreatedFor.GrantAdminEmail);
            if (grant.AwardToMentor && submission.CreatedFor.MentorEmail.IsNotNullOrEmpty())
                ccAddresses.Add(submission.CreatedFor.MentorEmail);
            if (grant.AwardToAdminAssistant && submission.CreatedFor.AdminAssistantEmail.IsNotNullOrEmpty())
                ccAddresses.Add(submission.CreatedFor.AdminAssistantEmail);
            if (grant.AwardToSponsor && grant.SponsorEmail.IsNotNullOrEmpty())
                ccAddresses.Add(grant.SponsorEmail);
            // Adds one CC for each of the applicant's thematic centers that has a chief email.
            if (grant.AwardToThematicCenterDirector)
                foreach (var tc in submission.CreatedFor.ThematicCenters)
                    if (tc.ChiefEmail.IsNotNullOrEmpty())
                        ccAddresses.Add(tc.ChiefEmail);
            // Division is null-checked before ChiefEmail is read, in the same way as Department
            // above.
            if (grant.AwardToUnitChief && submission.CreatedFor.Division != null && submission.CreatedFor.Division.ChiefEmail.IsNotNullOrEmpty())
                ccAddresses.Add(submission.CreatedFor.Division.ChiefEmail);
            // CC admin group always
            ccAddresses.Add(alwaysCarbonCopy.Address);

            // send award notification email
            SendEmail(submission.CreatedFor.Email, ccAddresses.ToArray(), alwaysCarbonCopy.Address, bodySubject, bodyText);
        }

        /// <summary>
        /// Mirrors SendAwardEmail, but it is driven by the Regrets* flags and templates and has no
        /// thematic center or unit chief options.
        /// </summary>
        public static void SendRegretsEmail(Grant grant, Submission submission)
        {
            // set up admin carbon copy
            MailAddress alwaysCarbonCopy = new MailAddress(ConfigurationManager.AppSettings["AdminGroupEmailAddress"]);
            // get templates for email subject and body text
            EmailTemplate template = new EmailTemplate(grant.RegretsEmailSubject, grant.RegretsEmailTemplate);
            // determine subject and body of email using submission data
            string bodySubject = template.RenderSubject(grant.Name, grant.SponsorName, submission.CreatedFor, submission);
            string bodyText = template.RenderBody(grant.Name, grant.SponsorName, submission.CreatedFor, submission);

            // set up email recipient carbon copies, based on grant configuration
            List<string> ccAddresses = new List<string>();
            if (grant.RegretsToDepartmentChief && submission.CreatedFor.Department != null && submission.CreatedFor.Department.ChiefEmail.IsNotNullOrEmpty())
                ccAddresses.Add(submission.CreatedFor.Department.ChiefEmail);
            if (grant.RegretsToGrantAdmin && submission.CreatedFor.GrantAdminEmail.IsNotNullOrEmpty())
                ccAddresses.Add(submission.CreatedFor.GrantAdminEmail);
            if (grant.RegretsToMentor && submission.CreatedFor.MentorEmail.IsNotNullOrEmpty())
                ccAddresses.Add(submission.CreatedFor.MentorEmail);
            if (grant.RegretsToAdminAssistant && submission.CreatedFor.AdminAssistantEmail.IsNotNullOrEmpty())
                ccAddresses.Add(submission.CreatedFor.AdminAssistantEmail);
            if (grant.RegretsToSponsor && grant.SponsorEmail.IsNotNullOrEmpty())
                ccAddresses.Add(grant.SponsorEmail);
            // CC admin group always
            ccAddresses.Add(alwaysCarbonCopy.Address);
            
            // send regrets notification email
            SendEmail(submission.CreatedFor.Email, ccAddresses.ToArray(), alwaysCarbonCopy.Address, bodySubject, bodyText);
        }

        /// <summary>
        /// Sends to the reference address stored on the submission value rather than to the
        /// applicant, with no CC except the admin group. The rendered body is followed by a link to
        /// ConfidentialUpload.aspx that carries the value's UploadToken.
        /// </summary>
        public static void SendConfidentialUploadEmail(Grant grant, Submission submission, SubmissionValue value)
        {
            // set up admin carbon copy
            MailAddress alwaysCarbonCopy = new MailAddress(ConfigurationManager.AppSettings["AdminGroupEmailAddress"]);
            // get templates for email subject and body text
            EmailTemplate template = new EmailTemplate(grant.ConfidentialUploadEmailSubject, grant.ConfidentialUploadEmailTemplate);
            // determine subject and body of email using submission data
            string bodySubject = template.RenderSubject(grant.Name, grant.SponsorName, submission.CreatedFor, submission);
            string bodyText = template.RenderBody(grant.Name, grant.SponsorName, submission.CreatedFor, submission);

            // append url for confidential upload
            bodyText += String.Format("<p>Click <a href=\"{0}/ConfidentialUpload.aspx?uploadToken={1}\">here</a> to upload file.</p>", ConfigurationManager.AppSettings["SiteRootAddress"], value.UploadToken);

            SendEmail(value.ReferenceEmail, string.Empty, alwaysCarbonCopy.Address, bodySubject, bodyText);
        }

        /// <summary>
        /// Templates are embedded resources under ZalmeTra.App.EmailTemplates; a wrong name returns
        /// a null stream and the reader throws.
        /// </summary>
        public static string GetTemplateText(string templateName)
        {
            string bodyText = string.Empty;

            // The resource name is the fixed prefix plus templateName, which must match exactly,
            // including the extension; for example "Shell.html" resolves to
            // ZalmeTra.App.EmailTemplates.Shell.html.
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("ZalmeTra.App.EmailTemplates." + templateName))
            {
                // StreamReader decodes as UTF-8 by default and detects a byte order mark if one is
                // present.
                using (StreamReader reader = new StreamReader(stream))
                {
                    bodyText = reader.ReadToEnd();
                }
            }

            return bodyText;
        }
    }
}
