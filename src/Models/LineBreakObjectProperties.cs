/*
 * Properties type for line-break form objects; it holds no settings.
 */
using ZalmeTra.App.Helpers;
using Newtonsoft.Json;

namespace ZalmeTra.App.Models
{
    public class LineBreakObjectProperties : IFormObjectProperties
    {

    }
}
