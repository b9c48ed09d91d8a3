/*
 * Holds the width setting of a drop-down form field.
 */
namespace ZalmeTra.App.Models {
    public class DropDownFieldProperties : IFormFieldProperties {
        public int Width { get; set; }
    }
}
