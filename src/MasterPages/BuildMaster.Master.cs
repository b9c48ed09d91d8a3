/*
 * Master page that exposes the site's web root, resolved from the current request, for building
 * links.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using ZalmeTra.App.Helpers;

namespace ZalmeTra.App.MasterPages
{
    public partial class BuildMaster : System.Web.UI.MasterPage
    {
        public string GetWebRoot()
        {
            return UrlHelpers.GetWebRoot(Request);
        }
    }
}
