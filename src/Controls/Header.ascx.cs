/*
 * Points the header's home link at Default.aspx under the application's web root each time the
 * control loads.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using ZalmeTra.App.Helpers;

namespace ZalmeTra.App.Controls
{
    public partial class Header : GmControl
    {
        protected override void OnLoad(EventArgs e)
        {
            homeLink.NavigateUrl = GetWebRoot() + "/Default.aspx";   
        }
    }
}
