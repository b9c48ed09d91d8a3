namespace ZalmeTra.App.Models
{
    /// <summary>
    /// Layout settings for a text box field. Width is used as a pixel value.
    /// </summary>
    public class TextBoxFieldProperties : IFormFieldProperties
    {
        public int Width { get; set; }
        public string PlaceHolder { get; set; }
    }
}
