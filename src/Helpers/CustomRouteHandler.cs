/*
 * Builds the page compiled from a fixed virtual path for each routed request, and copies every
 * route value into the request's HttpContext.Items.
 */
using System.Web;
using System.Web.Compilation;
using System.Web.Routing;
using System.Web.UI;

namespace ZalmeTra.App.Helpers
{
    public class CustomRouteHandler : IRouteHandler
    {
        public CustomRouteHandler(string virtualPath)
        {
            this.VirtualPath = virtualPath;
        }
        public string VirtualPath
        {
            get;
            private set;
        }

        public IHttpHandler GetHttpHandler(RequestContext requestContext)
        {
            var page = BuildManager.CreateInstanceFromVirtualPath(VirtualPath, typeof(Page)) as IHttpHandler;
            foreach (var pair in requestContext.RouteData.Values)
            {
                // A route value overwrites any existing Items entry with the same key.
                requestContext.HttpContext.Items[pair.Key] = pair.Value;
            }
            return page;
        }
    }
}
