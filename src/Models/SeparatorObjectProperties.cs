/*
 * Properties holder for separator form objects that defines no settings.
 */
namespace ZalmeTra.App.Models
{
    public class SeparatorObjectProperties : IFormObjectProperties
    {
        public SeparatorObjectProperties()
        {
        }
    }
}
