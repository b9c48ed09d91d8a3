using System;
using System.Web;
using System.Web.Configuration;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.Adapters;

namespace ZalmeTra.App.Helpers
{
    /// <summary>
    /// Renders every TextBox. Mono writes a multi-line text after a line break and the indent of
    /// the control it sits in, and the browser posts that indent back; this writes it after one
    /// line break and no indent, as ASP.NET on .NET does.
    /// </summary>
    public class TextBoxAdapter : WebControlAdapter
    {
        protected override void RenderContents(System.Web.UI.HtmlTextWriter writer)
        {
            var textBox = (TextBox)Control;
            if (textBox.TextMode != TextBoxMode.MultiLine)
            {
                base.RenderContents(writer);
                return;
            }
            writer.InnerWriter.Write(Environment.NewLine);
            HttpUtility.HtmlEncode(textBox.Text, writer.InnerWriter);
        }

        /// <summary>
        /// Hands the adapter to every request's browser (set in Global.Application_Start): Mono's
        /// own provider drops the adapters that App_Browsers files name.
        /// </summary>
        public class Provider : HttpCapabilitiesDefaultProvider
        {
            public override HttpBrowserCapabilities GetBrowserCapabilities(HttpRequest request)
            {
                var browser = base.GetBrowserCapabilities(request);
                browser.Adapters[typeof(TextBox)] = typeof(TextBoxAdapter);
                return browser;
            }
        }
    }
}
