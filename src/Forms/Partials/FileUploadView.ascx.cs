/*
 * Renders one file-upload form field in build, view or edit mode and turns the posted controls
 * back into a SubmissionValue. OnInit creates the child controls in phField with IDs made from a
 * prefix plus the field id ("Field", "FileNameField", "SendSeparatelyField", "ReferenceNameField",
 * "ReferenceEmailField"), and ParseSubmittedValue, SaveUploadedFile and GetUnsavedFileStream find
 * them again by those same IDs, so the names must stay in step. On an edit-mode postback, OnLoad
 * finds the controls by type instead, validates them, and sets IsValid, HasInvalidFile and
 * AwaitingFile. The Show* helpers decide which parts appear, based on the acting role and the
 * previously submitted value.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using iTextSharp.text.pdf;
using ZalmeTra.App.Helpers;
using ZalmeTra.App.Models;

namespace ZalmeTra.App.Forms.Partials
{
	public partial class FileUploadView : SingleFieldFormObjectViewBase
	{
		public FileUploadObject ViewModel { get; set; }
		/// <summary>
		/// Set to true in OnLoad when the posted upload is a PDF that PdfReader reports as
		/// encrypted or cannot open. Otherwise it keeps the false set in the constructor.
		/// </summary>
		public bool HasInvalidFile { get; set; }
		/// <summary>
		/// Only set, never cleared, and only for required fields that allow separate sending. It
		/// becomes true when nothing is stored, kept or uploaded and the send-separately box is
		/// checked or was not rendered.
		/// </summary>
		public bool AwaitingFile { get; set; }

		public FileUploadView() : base()
		{
			this.HasInvalidFile = false;
		}

		/// <summary>
		/// Any object that is not a FileUploadObject is ignored and ViewModel keeps its old value.
		/// Almost every other member reads ViewModel, so a FileUploadObject must be passed before
		/// OnInit runs.
		/// </summary>
		public override void SetFormObject(IFormObject formObject)
		{
			if (formObject is FileUploadObject)
				this.ViewModel = (FileUploadObject)formObject;
		}

		/// <summary>
		/// The file name is chosen by precedence: a newly posted file first, then the hidden
		/// saved-name field, then the previous value copied whole. After that, the send-separately
		/// checkbox and the reference text boxes overwrite their parts of the result whenever those
		/// controls were rendered.
		/// </summary>
		public override SubmissionValue ParseSubmittedValue()
		{
			var value = new SubmissionValue();
			value.Form = this.ViewModel.Form;
			value.Object = this.ViewModel;
			value.Field = this.ViewModel.Field;
			var id = this.ViewModel.Field.Id;

			var fileNameInput = (HiddenField)this.phField.FindControl("FileNameField" + id);
			var fileInput = (FileUpload)this.phField.FindControl("Field" + id);

			if (fileInput != null && fileInput.HasFile)
			{
				value.StringValue = fileInput.FileName;
				// Only an administrator uploading to a field that allows separate sending marks
				// the new file as confidential.
				if (this.ViewModel.Properties.CanSendSeparately && this.ActsAsRole == FormObjectUserRole.Administrator)
					value.Confidential = true;
			}
			else
			{
				if (fileNameInput != null && fileNameInput.Value.IsNotNullOrEmpty())
				{
					// The hidden field holds the name of a file saved on an earlier request, so
					// posting without a new file keeps that attachment.
					value.StringValue = fileNameInput.Value;
				}
				else
				{
					if (this.SubmittedValue != null)
					{
						// ShowFileUpload is false for an applicant or delegate when the stored
						// file is confidential, or for any role other than administrator,
						// applicant or delegate. In that case no input was rendered, so the stored
						// value is copied to avoid losing it or its confidential flag.
						if (!this.ShowFileUpload(this.SubmittedValue))
						{
							value.StringValue = this.SubmittedValue.StringValue;
							value.SendSeparately = this.SubmittedValue.SendSeparately;
							value.Confidential = this.SubmittedValue.Confidential;
							value.ReferenceName = this.SubmittedValue.ReferenceName;
							value.ReferenceEmail = this.SubmittedValue.ReferenceEmail;
						}
					}
				}
			}

			// The checkbox exists only when ShowSendSeparately rendered it. While it is checked,
			// an existing non-empty token is reused, so a pending upload keeps one identifier
			// across saves. For example, the first save creates a new Guid and a later save reuses
			// it. When the box is absent, a previous send-separately value still passes its token
			// on.
			var sendSeparatelyInput = (CheckBox)this.phField.FindControl("SendSeparatelyField" + id);
			if (sendSeparatelyInput != null)
			{
				value.SendSeparately = sendSeparatelyInput.Checked;
				if (value.SendSeparately)
				{
					if (this.SubmittedValue == null || this.SubmittedValue.UploadToken == Guid.Empty)
						value.UploadToken = Guid.NewGuid();
					else
						value.UploadToken = this.SubmittedValue.UploadToken;
				}
			}
			else if (this.SubmittedValue != null && this.SubmittedValue.SendSeparately)
				value.UploadToken = this.SubmittedValue.UploadToken;

			// When the reference boxes were rendered, their text replaces any reference details
			// copied from the previous value above. When they were not rendered, the copied
			// details stay.
			var referenceNameInput = (TextBox)this.phField.FindControl("ReferenceNameField" + id);
			if (referenceNameInput != null)
			{
				value.ReferenceName = referenceNameInput.Text;
			}
			var referenceEmailInput = (TextBox)this.phField.FindControl("ReferenceEmailField" + id);
			if (referenceEmailInput != null)
			{
				value.ReferenceEmail = referenceEmailInput.Text;
			}
			return value;
		}

		/// <summary>
		/// Returns FileHelper.SaveAttachment's result for a newly posted file, keyed by submission
		/// id and field id. Returns an empty string when no file was posted or the input was not
		/// rendered.
		/// </summary>
		public string SaveUploadedFile(int submissionId)
		{
			var id = this.ViewModel.Field.Id;
			var input = (FileUpload)this.phField.FindControl("Field" + id);
			if (input != null && input.HasFile)
			{
				return FileHelper.SaveAttachment(submissionId, this.ViewModel.Field.Id, input.FileName, input.FileContent);
			}
			else
				return string.Empty;
		}

		/// <summary>
		/// Hands back the posted stream without saving it. The upload input must have been created
		/// in OnInit for this request.
		/// </summary>
		public System.IO.Stream GetUnsavedFileStream()
		{
			var id = this.ViewModel.Field.Id;
			var input = (FileUpload)this.phField.FindControl("Field" + id);
			return input.FileContent;
		}

		/// <summary>
		/// The child controls are created during Init so they exist before ASP.NET loads the posted
		/// data into them, and their IDs are the same on every request.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			this.CssClasses.Add("object-box");
			this.CssClasses.Add("fileupload-box");

			if (this.Mode == FormObjectMode.Build)
			{
				// Build mode shows a static preview. Its checkbox is plain disabled HTML, so
				// nothing from it is ever posted or parsed.
				var markup = this.ViewModel.Field.FormBuilderMarkup();
				var markupControl = new Literal();
				markupControl.Text = markup;
				this.phField.Controls.Add(markupControl);

				if (this.ViewModel.Properties.CanSendSeparately)
				{
					var confidentialLabelHtml = new Literal();
					confidentialLabelHtml.Text = "<label class=\"checkbox send-separately\">";
					confidentialLabelHtml.Text += "Will Be Uploaded Confidentially";

					var confidentialCheckboxHtml = new Literal();
					confidentialCheckboxHtml.Text = "<input type=\"checkbox\" disabled=\"disabled\" />";

					var confidentialLabelHtmlClosingTag = new Literal();
					confidentialLabelHtmlClosingTag.Text = "</label>";

					this.phField.Controls.Add(confidentialLabelHtml);
					this.phField.Controls.Add(confidentialCheckboxHtml);
					this.phField.Controls.Add(confidentialLabelHtmlClosingTag);
				}
			}
			else if (this.Mode == FormObjectMode.View)
			{
				// The file name comes from the user, so it is HTML-encoded before being shown as
				// link text.
				if (this.ShowDownloadLink(this.SubmittedValue))
				{
					var submissionId = this.SubmittedValue.Submission.Id;
					var fieldId = this.ViewModel.Field.Id;
					var downloadLink = new HyperLink();
					downloadLink.Text = Server.HtmlEncode(this.SubmittedValue.StringValue);
					downloadLink.NavigateUrl = FileHelper.GetAttachmentUrl(submissionId, fieldId, this.SubmittedValue.StringValue);
					downloadLink.Target = "_blank";
					this.phField.Controls.Add(downloadLink);
				}
				if (this.ShowConfidentialNotice(SubmittedValue))
				{
					var confidentialNotice = new Label();
					confidentialNotice.Text = "Sent from Confidential Source";
					this.phField.Controls.Add(confidentialNotice);
				}
				// The view-mode notice is read-only text. A checked send-separately value gets the
				// "error" span class and the "checkbox-field-checked" wrapper, so it stands out.
				if (this.ShowSendSeparately(this.SubmittedValue))
				{
					var sendSeparatelyNoticeLabel = new Literal();
					if (this.SubmittedValue != null && this.SubmittedValue.SendSeparately)
					{
						var sendSeparatelyLabel = string.Format("<span class=\"error\">{0}</span>", "Will Be Uploaded Confidentially");
						var sendSeparatelyHtml = string.Format("<span class=\"checkbox-field-checked\">{0}</span>", sendSeparatelyLabel);
						sendSeparatelyNoticeLabel.Text = sendSeparatelyHtml;
					}
					else
					{
						var sendSeparatelyLabel = string.Format("<span class=\"\">{0}</span>", "Will Be Uploaded Confidentially");
						var sendSeparatelyHtml = string.Format("<span class=\"checkbox-field-unchecked\">{0}</span>", sendSeparatelyLabel);
						sendSeparatelyNoticeLabel.Text = sendSeparatelyHtml;
					}

					this.phField.Controls.Add(sendSeparatelyNoticeLabel);
				}
			}
			else if (this.Mode == FormObjectMode.Edit)
			{
				// The hidden field is always added first, which lets OnLoad find it as the first
				// HiddenField. It is filled only when a download link is shown.
				var fileNameField = new HiddenField();
				fileNameField.ID = "FileNameField" + this.ViewModel.Field.Id;
				this.phField.Controls.Add(fileNameField);

				if (this.ShowDownloadLink(this.SubmittedValue))
				{
					var submissionId = this.SubmittedValue.Submission.Id;
					var fieldId = this.ViewModel.Field.Id;
					fileNameField.Value = this.SubmittedValue.StringValue;
					var downloadLink = new HyperLink();
					downloadLink.Text = Server.HtmlEncode(this.SubmittedValue.StringValue);
					downloadLink.NavigateUrl = FileHelper.GetAttachmentUrl(submissionId, fieldId, this.SubmittedValue.StringValue);
					downloadLink.Target = "_blank";
					downloadLink.CssClass = "download-link";
					this.phField.Controls.Add(downloadLink);
					var removeUploadedFileLinkIcon = new HyperLink();
					removeUploadedFileLinkIcon.ID = "RemoveUploadedFileIcon";
					removeUploadedFileLinkIcon.NavigateUrl = string.Format("~/mvc/Submissions/DeleteAttachment?submissionId={0}&fieldId={1}", submissionId, fieldId);
					removeUploadedFileLinkIcon.CssClass = "icon-remove-sign";
					this.phField.Controls.Add(removeUploadedFileLinkIcon);
					// The ClientIDs of dynamic controls are written into the literals so that
					// client-side markup can address them.
					this.ltrRemoveUploadedFileIconId.Text = removeUploadedFileLinkIcon.ClientID;
				}
				if (this.ShowConfidentialNotice(this.SubmittedValue))
				{
					var confidentialNotice = new Label();
					confidentialNotice.Text = "Sent from Confidential Source";
					this.phField.Controls.Add(confidentialNotice);
				}
				if (this.ShowFileUpload(this.SubmittedValue))
				{
					var fileInput = new FileUpload();
					fileInput.ID = "Field" + this.ViewModel.Field.Id;
					fileInput.Style.Add("width", this.ViewModel.Field.Properties.Width + "px");
					// The allowed formats are only written as an attribute for the browser. The
					// only content check on the server is the PDF lock test in OnLoad.
					fileInput.Attributes.Add("data-file-formats", this.ViewModel.Properties.FileFormats);
					this.phField.Controls.Add(fileInput);
					this.ltrFileInputId.Text = fileInput.ClientID;
				}
					
				if (this.ShowSendSeparately(this.SubmittedValue))
				{
					var sendSeparatelyInput = new CheckBox();
					sendSeparatelyInput.ID = "SendSeparatelyField" + this.ViewModel.Field.Id;
					var sendSeparatelyLabel = new Literal();
					sendSeparatelyLabel.Text = "Will Be Uploaded Confidentially";
					var sendSeparatelyLabelControl = new Label();
					sendSeparatelyLabelControl.AssociatedControlID = sendSeparatelyInput.UniqueID;
					sendSeparatelyLabelControl.CssClass = "checkbox send-separately";
					sendSeparatelyLabelControl.Controls.Add(sendSeparatelyLabel);
					sendSeparatelyLabelControl.Controls.Add(sendSeparatelyInput);

					var referencePanel = new Panel();
					// The reference panel starts hidden. Its ClientID and the checkbox's ClientID
					// are published below.
					referencePanel.Style["display"] = "none";
					var referenceNameInput = new TextBox();
					referenceNameInput.ID = "ReferenceNameField" + this.ViewModel.Field.Id;
					var referenceNameLabel = new Label();
					referenceNameLabel.AssociatedControlID = referenceNameInput.UniqueID;
					referenceNameLabel.Text = "Reference Name";
					var referenceEmailInput = new TextBox();
					referenceEmailInput.ID = "ReferenceEmailField" + this.ViewModel.Field.Id;
					var referenceEmailLabel = new Label();
					referenceEmailLabel.AssociatedControlID = referenceEmailInput.UniqueID;
					referenceEmailLabel.Text = "Reference Email";
					referencePanel.Controls.Add(referenceNameLabel);
					referencePanel.Controls.Add(referenceNameInput);
					referencePanel.Controls.Add(referenceEmailLabel);
					referencePanel.Controls.Add(referenceEmailInput);
					if (this.SubmittedValue != null)
					{
						sendSeparatelyInput.Checked = this.SubmittedValue.SendSeparately;
						referenceNameInput.Text = this.SubmittedValue.ReferenceName;
						referenceEmailInput.Text = this.SubmittedValue.ReferenceEmail;
						// A checkbox that was already checked gets the "error" class, matching the
						// highlight used in view mode.
						if (this.SubmittedValue.SendSeparately)
							sendSeparatelyLabelControl.CssClass += " error";
					}

					this.phField.Controls.Add(sendSeparatelyLabelControl);
					this.phField.Controls.Add(referencePanel);
					this.ltrSendSeparatelyId.Text = sendSeparatelyInput.ClientID;
					this.ltrReferencePanelId.Text = referencePanel.ClientID;
				}
				
			}
		}

		/// <summary>
		/// Controls are looked up by type rather than ID. The first Label is the send-separately
		/// label because the confidential notice needs a stored file name, while the checkbox needs
		/// none, so the two never render together. Inside the panel, the first TextBox is the name
		/// box and the last is the email box, following the order they were added.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			if (this.Page.IsPostBack)
			{
				if (this.Mode == FormObjectMode.Edit)
				{
					HiddenField fileNameInput = this.phField.Controls.Cast<Control>().FirstOrDefault(c => c is HiddenField) as HiddenField;
					FileUpload fileInput = this.phField.Controls.Cast<Control>().FirstOrDefault(c => c is FileUpload) as FileUpload;
					Label sendSeparatelyLabel = this.phField.Controls.Cast<Control>().FirstOrDefault(c => c is Label) as Label;
					CheckBox sendSeparatelyInput = null;
					if (sendSeparatelyLabel != null)
					{
						sendSeparatelyInput = sendSeparatelyLabel.Controls.Cast<Control>().FirstOrDefault(c => c is CheckBox) as CheckBox;
					}
					Panel referencePanel = this.phField.Controls.Cast<Control>().FirstOrDefault(c => c is Panel) as Panel;
					TextBox referenceNameInput = null;
					TextBox referenceEmailInput = null;
					if (referencePanel != null)
					{
						referenceNameInput = referencePanel.Controls.Cast<Control>().FirstOrDefault(c => c is TextBox) as TextBox;
						referenceEmailInput = referencePanel.Controls.Cast<Control>().LastOrDefault(c => c is TextBox) as TextBox;
					}

					if (this.ViewModel.Properties.Required)
					{
						if (this.ViewModel.Properties.Required)
						{
							// A required field passes if any one of these holds: a confidential
							// value is stored, a saved name is kept, a new file is posted, or
							// send-separately is checked.
							if (!((this.SubmittedValue != null && this.SubmittedValue.Confidential)
								|| (fileNameInput != null && fileNameInput.Value.IsNotNullOrEmpty())
								|| (fileInput != null && fileInput.HasFile)
								|| (sendSeparatelyInput != null && sendSeparatelyInput.Checked)
							))
							{
								this.IsValid = false;
								this.CssClasses.Add("object-box-invalid");
							}
						}
						if (this.ViewModel.Properties.CanSendSeparately)
						{
							if (!((this.SubmittedValue != null && this.SubmittedValue.Confidential)
								|| (fileNameInput != null && fileNameInput.Value.IsNotNullOrEmpty())
								|| (fileInput != null && fileInput.HasFile)
								|| (sendSeparatelyInput != null && !sendSeparatelyInput.Checked)
							))
							{
								this.AwaitingFile = true;
							}
						}
					}

					// The secured-PDF check runs for required and optional fields alike. It reads
					// FileBytes, which loads the whole upload into memory.
					if (fileInput != null && fileInput.HasFile && UploadIsLockedPdf(fileInput.FileName, fileInput.FileBytes))
					{
						// Only HasInvalidFile and the alert are set here. IsValid is not changed
						// by this check.
						this.HasInvalidFile = true;
						var invalidPdfMessage = "There is a problem with this PDF. It appears to be marked as a secure file. Please contact <a href=\"mailto:help@grantsoffice.example\">WELVIRIO</a> for assistance.";
						var invalidPdfMessageContainer = new HtmlGenericControl("div");
						invalidPdfMessageContainer.Attributes.Add("class", "alert alert-error");
						invalidPdfMessageContainer.InnerHtml = invalidPdfMessage;
						this.phField.Controls.Add(invalidPdfMessageContainer);
					}
					// Whenever send-separately is checked, both reference boxes must be non-empty,
					// whether or not the field is required.
					if (this.ViewModel.Properties.CanSendSeparately)
					{
						if (sendSeparatelyInput != null && sendSeparatelyInput.Checked
							&& (referenceNameInput == null || referenceNameInput.Text.IsNullOrEmpty()
								|| referenceEmailInput == null || referenceEmailInput.Text.IsNullOrEmpty()))
						{
							this.IsValid = false;
							this.CssClasses.Add("object-box-invalid");
						}
					}
				}
			}
		}

		/// <summary>
		/// Shows the link only when a file name is stored and the file is either not confidential
		/// or the viewer is an administrator.
		/// </summary>
		protected bool ShowDownloadLink(SubmissionValue value)
		{
			if ((value != null && value.StringValue.IsNotNullOrEmpty()))
			{
				if (!value.Confidential)
					return true;
				if (value.Confidential && this.ActsAsRole == FormObjectUserRole.Administrator)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Tells an applicant or delegate that a stored file is confidential. In those cases
		/// ShowDownloadLink is false, so the notice takes the link's place.
		/// </summary>
		protected bool ShowConfidentialNotice(SubmissionValue value)
		{
			if ((value != null && value.StringValue.IsNotNullOrEmpty()))
			{
				if (value.Confidential && (this.ActsAsRole == FormObjectUserRole.Applicant || this.ActsAsRole == FormObjectUserRole.Delegate))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Administrators always get the input. Applicants and delegates get it unless a
		/// confidential file is already stored. Every other role gets none.
		/// </summary>
		protected bool ShowFileUpload(SubmissionValue value)
		{
			if (this.ActsAsRole == FormObjectUserRole.Administrator)
				return true;
			else
			{
				if (this.ActsAsRole == FormObjectUserRole.Applicant || this.ActsAsRole == FormObjectUserRole.Delegate)
				{
					if (value != null && value.StringValue.IsNotNullOrEmpty())
					{
						if (!value.Confidential)
							return true;
					}
					else
					{
						return true;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// The send-separately option disappears once any file name is stored, so it can only be
		/// chosen before a file exists.
		/// </summary>
		protected bool ShowSendSeparately(SubmissionValue fileUploadValue)
		{
			if (this.ViewModel.Properties.CanSendSeparately)
			{
				if (fileUploadValue != null && fileUploadValue.StringValue.IsNotNullOrEmpty())
				{
					return false;
				}
				else
				{
					return true;
				}
			}
			else
				return false;
		}

		/// <summary>
		/// The label is hidden in PDF output when the field asks for that, or when it has no label
		/// text.
		/// </summary>
		protected bool ShowLabel()
		{
			if (this.OutputType == FormObjectOutputType.Pdf && this.ViewModel.Properties.HideLabelOnPdf)
				return false;
			else if (string.IsNullOrEmpty(this.ViewModel.Properties.LabelText))
				return false;
			else
				return true;
		}

		protected string RequiredIndicatorMarkup()
		{
			var markup = string.Empty;
			if (this.ViewModel.Properties.Required)
			{
				markup += "<span class=\"required-indicator\">*</span>";
			}
			return markup;
		}

		/// <summary>
		/// Returns the lowercase strings "true" or "false", ready to use as an attribute value.
		/// </summary>
		protected string RequiredAttributeValue()
		{
			if (this.ViewModel.Properties.Required)
				return "true";
			else
				return "false";	
		}

		/// <summary>
		/// Reports "true" only in view or edit mode with a stored confidential value. Build mode
		/// always gives "false".
		/// </summary>
		protected string ConfidentialValue()
		{
			if ((this.Mode == FormObjectMode.View || this.Mode == FormObjectMode.Edit)
				&& this.SubmittedValue != null && this.SubmittedValue.Confidential)
			{
				return "true";
			}
			else
				return "false";
		}

		protected string InfoTextMarkup()
		{
			if (this.OutputType == FormObjectOutputType.Pdf)
				return string.Empty;
			else
			{
				var markup = string.Empty;
				if (this.ViewModel.Properties.InfoText.IsNotNullOrEmpty())
				{
					// HttpUtility.HtmlEncode also encodes double quotes, so the info text cannot
					// end the data-info-text attribute early.
					var infoTextContents = HttpUtility.HtmlEncode(this.ViewModel.Properties.InfoText);
					markup += "<span class=\"icon-info\" data-info-text=\"" + infoTextContents + "\"></span>";
				}
				return markup;
			}
		}

		/// <summary>
		/// Both style helpers always return an empty string.
		/// </summary>
		protected string ObjectBoxStyles()
		{
			var styles = string.Empty;
			return styles;
		}

		protected string LabelStyles()
		{
			var styles = string.Empty;
			return styles;
		}

		#region PDF Checking

		/// <summary>
		/// Any name containing ".pdf" in any letter case, such as "Plan.PDF", is treated as a PDF.
		/// A file PdfReader cannot parse counts as locked, so corrupt PDFs are rejected the same
		/// way as encrypted ones. Files that are not PDFs always return false.
		/// </summary>
		private bool UploadIsLockedPdf(string filename, byte[] fileBytes)
		{
			if (filename.ToLowerInvariant().Contains(".pdf"))
			{
				try
				{
					var pdf = new PdfReader(fileBytes);
					return pdf.IsEncrypted();
				}
				catch
				{
					return true;
				}
			}
			else
				return false;
		}

		#endregion
	}
}
