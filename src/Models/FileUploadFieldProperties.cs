/*
 * Holds the pixel width of a file-upload field, which is serialized as JSON into the field's
 * stored properties.
 */
using Newtonsoft.Json;

namespace ZalmeTra.App.Models
{
    public class FileUploadFieldProperties : IFormFieldProperties
    {
        public int Width { get; set; }
    }
}
