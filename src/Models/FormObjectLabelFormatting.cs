/*
 * Three flags for bold, italic and underlined label text.
 */
namespace ZalmeTra.App.Models {
    public class FormObjectLabelFormatting {
        public bool Bold { get; set; }
        public bool Italics { get; set; }
        public bool Underline { get; set; }
    }
}
