/*
 * Holds the settings of a date form object: label text and formatting, help text, and flags for
 * required input, administrator-only and partner use, the rank sheet, and hiding the label on PDF
 * output.
 */
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace ZalmeTra.App.Models
{
    /// <summary>
    /// Each property wraps its backing field with no validation, so unset booleans read false and
    /// unset strings read null.
    /// </summary>
    public class DateObjectProperties : IFormObjectProperties
    {
        private string labelText;
        public string LabelText { get { return labelText; } set { labelText = value; } }

        private FormObjectLabelFormatting labelFormatting;
        public FormObjectLabelFormatting LabelFormatting { get { return labelFormatting; } set { labelFormatting = value; } }

        private string infoText;
        public string InfoText { get { return infoText; } set { infoText = value; } }

        private bool required;
        public bool Required { get { return required; } set { required = value; } }

        private bool administratorOnly;
        public bool AdministratorOnly { get { return administratorOnly; } set { administratorOnly = value; } }

        private bool forPartners;
        public bool ForPartners { get { return forPartners; } set { forPartners = value; } }

        private bool forRankSheet;
        public bool ForRankSheet { get { return forRankSheet; } set { forRankSheet = value; } }

        private bool hideLabelOnPdf;
        public bool HideLabelOnPdf { get { return hideLabelOnPdf; } set { hideLabelOnPdf = value; } }
    }
}
