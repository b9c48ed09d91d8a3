/*
 * Holds the width and height settings of a text area field.
 */
namespace ZalmeTra.App.Models
{
    public class TextAreaFieldProperties : IFormFieldProperties
    {
        public int Width { get; set; }
        public int Height { get; set; }
    }
}
