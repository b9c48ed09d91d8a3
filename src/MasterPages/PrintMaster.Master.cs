/*
 * Gives pages under this master the web root that UrlHelpers derives from the current request.
 */
using ZalmeTra.App.Helpers;

namespace ZalmeTra.App.MasterPages
{
    public partial class PrintMaster : System.Web.UI.MasterPage
    {
        public string GetWebRoot()
        {
            return UrlHelpers.GetWebRoot(Request);
        }
    }
}
