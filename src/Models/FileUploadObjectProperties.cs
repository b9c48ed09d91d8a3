using ZalmeTra.App.Helpers;

namespace ZalmeTra.App.Models
{
    /// <summary>
    /// Settings for a file upload form object. They are stored as JSON through the object's
    /// PropertiesJson.
    /// </summary>
    public class FileUploadObjectProperties : IFormObjectProperties
    {
        private string labelText;
        private FormObjectLabelFormatting labelFormatting;
        private string infoText;
        private string fileFormats;
        private bool required;
        private bool canSendSeparately;
        private bool administratorOnly;
        private bool forPartners;
        private bool hideLabelOnPdf;

        /// <summary>
        /// Text to be displayed in the file upload label.
        /// </summary>
        public string LabelText
        {
            get { return labelText; }
            set { labelText = value; }
        }

        /// <summary>
        /// Allows for marking up, formatting, hyperlinking text and files, etc. in the <see cref="LabelText"/>.
        /// </summary>
        public FormObjectLabelFormatting LabelFormatting
        {
            get { return labelFormatting; }
            set { labelFormatting = value; }
        }

        /// <summary>
        /// More detailed information or instructions on what to upload into this file upload field.
        /// </summary>
        public string InfoText
        {
            get { return infoText; }
            set { infoText = value; }
        }

        /// <summary>
        /// Comma-separated list of file formats that we are expecting to upload, e.g. PDF or DOC.  Used as a filter when uploading the file.
        /// </summary>
        public string FileFormats
        {
            get { return fileFormats; }
            set { fileFormats = value; }
        }

        /// <summary>
        /// If true, this file upload is required.
        /// </summary>
        public bool Required
        {
            get { return required; }
            set { required = value; }
        }

        /// <summary>
        /// Flag carried with the upload settings. Nothing in this class reads it, so its effect
        /// depends on the code that uses these properties.
        /// </summary>
        public bool CanSendSeparately
        {
            get { return canSendSeparately; }
            set { canSendSeparately = value; }
        }

        /// <summary>
        /// Flag carried with the upload settings. Nothing in this class reads it, so its effect
        /// depends on the code that uses these properties.
        /// </summary>
        public bool AdministratorOnly
        {
            get { return administratorOnly; }
            set { administratorOnly = value; }
        }

        /// <summary>
        /// Flag carried with the upload settings. Nothing in this class reads it, so its effect
        /// depends on the code that uses these properties.
        /// </summary>
        public bool ForPartners
        {
            get { return forPartners; }
            set { forPartners = value; }
        }

        /// <summary>
        /// When true, the label is left out of the PDF output for this upload.
        /// </summary>
        public bool HideLabelOnPdf
        {
            get { return hideLabelOnPdf; }
            set { hideLabelOnPdf = value; }
        }
    }
}
