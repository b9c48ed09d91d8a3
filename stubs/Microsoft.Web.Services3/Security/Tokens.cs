// Stand-in for WSE 3.0's Microsoft.Web.Services3.Security.Tokens namespace, which is not served here.
// SecurityHelpers.cs and SubmissionsController.cs have `using` lines for it but use nothing in it; the
// real namespace holds the security token classes. This internal marker only makes the namespace exist.
namespace Microsoft.Web.Services3.Security.Tokens
{
    internal static class NamespaceMarker
    {
    }
}
