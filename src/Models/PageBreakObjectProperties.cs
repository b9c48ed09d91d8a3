/*
 * Properties type for a page break, which has no settings of its own.
 */
namespace ZalmeTra.App.Models
{
    public class PageBreakObjectProperties : IFormObjectProperties
    {
    }
}
