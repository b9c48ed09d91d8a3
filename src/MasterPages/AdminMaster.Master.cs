/*
 * Gives pages that use this admin master a GetWebRoot method that delegates to UrlHelpers for the
 * current request.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using ZalmeTra.App.Helpers;

namespace ZalmeTra.App.MasterPages
{
    public class AdminMaster : System.Web.UI.MasterPage
    {
        public string GetWebRoot()
        {
            return UrlHelpers.GetWebRoot(this.Request);
        }
    }
}
