/*
 * Sets where the Web Forms view engine looks for files. Views and master pages are searched first
 * in the controller's folder ({1}) and then in Shared, in the order listed.
 */
using System.Web.Mvc;

namespace ZalmeTra.App.Helpers
{
    public class GmViewEngine : WebFormViewEngine
    {
        public GmViewEngine()
        {
            this.MasterLocationFormats = new[]
            {
             "~/Views/{1}/{0}.master",
             "~/Views/Shared/{0}.master"
            };

            this.ViewLocationFormats = new[]
            {
                "~/Views/{1}/{0}.aspx",
                "~/Views/{1}/{0}.ascx",
                "~/Views/Shared/{0}.aspx",
                "~/Views/Shared/{0}.ascx"
            };

            // Partial view names gain a leading underscore. For example, partial "Menu" under
            // HomeController is looked for at ~/Views/Home/_Menu.aspx, then _Menu.ascx, before the
            // Shared folder.
            this.PartialViewLocationFormats = new[]
            {
                "~/Views/{1}/_{0}.aspx",
                "~/Views/{1}/_{0}.ascx",
                "~/Views/Shared/_{0}.aspx",
                "~/Views/Shared/_{0}.ascx"
            };
        }
    }
}
