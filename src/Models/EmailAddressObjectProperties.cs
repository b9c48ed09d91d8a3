/*
 * Settings for an email-address form object: label text and formatting, help text, and flags for
 * required, administrator-only, partner, rank-sheet and PDF label use.
 */
namespace ZalmeTra.App.Models
{
    public class EmailAddressObjectProperties : IFormObjectProperties
    {
        public string LabelText { get; set; }
        public FormObjectLabelFormatting LabelFormatting { get; set; }
        public string InfoText { get; set; }
        public bool Required { get; set; }
        public bool AdministratorOnly { get; set; }
        public bool ForPartners { get; set; }
        public bool ForRankSheet { get; set; }
        public bool HideLabelOnPdf { get; set; }
    }
}
