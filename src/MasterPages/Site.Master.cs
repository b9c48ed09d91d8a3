/*
 * Returns the application's web root for the current request through UrlHelpers.
 */
using System.Web.UI;
using ZalmeTra.App.Helpers;

namespace ZalmeTra.App.MasterPages
{
	public partial class SiteMaster : MasterPage
	{
		public string GetWebRoot()
		{
	    return UrlHelpers.GetWebRoot(Request);
		}
	}
}
