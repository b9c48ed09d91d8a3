namespace ZalmeTra.App.Models
{
    /// <summary>
    /// Display and visibility flags for a paragraph-text form object, covering the PDF and
    /// rank-sheet outputs.
    /// </summary>
    public class ParagraphTextObjectProperties : IFormObjectProperties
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
