/*
 * Renders a ListBox's options and wraps them in optgroup elements, using each item's "OptionGroup"
 * attribute as the group label. RenderContents walks the items in order. When it meets a group
 * name it has not seen, it closes the open group and opens a new one. The helper methods write the
 * tags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.Adapters;

namespace ZalmeTra.App.Helpers
{
    public class ListBoxAdapter : WebControlAdapter
    {
        protected override void RenderContents(System.Web.UI.HtmlTextWriter writer)
        {
            var listBox = Control as ListBox;
            string currentGroupName;
            var renderedGroupNames = new List<string>();

            // Groups are opened by first appearance only. For groups A, A, B, A the output is
            // optgroup A with two items, then optgroup B holding B and the later A. Items without
            // a group are written inside whatever group is currently open.
            foreach (ListItem item in listBox.Items)
            {
                if (item.Attributes["OptionGroup"] == null)
                {
                    RenderListItem(item, writer);
                    continue;
                }

                currentGroupName = item.Attributes["OptionGroup"];
                if (renderedGroupNames.Contains(currentGroupName))
                {
                    RenderListItem(item, writer);
                    continue;
                }

                if (renderedGroupNames.Count > 0)
                    RenderOptionGroupEndTag(writer);

                RenderOptionGroupBeginTag(currentGroupName, writer);
                renderedGroupNames.Add(currentGroupName);
                RenderListItem(item, writer);
            }

            // Closes the final group, but only if at least one group was opened.
            if (renderedGroupNames.Count > 0) RenderOptionGroupEndTag(writer);
        }

        private void RenderOptionGroupBeginTag(string name, System.Web.UI.HtmlTextWriter writer)
        {
            writer.WriteBeginTag("optgroup");
            writer.WriteAttribute("label", name);
            writer.Write(System.Web.UI.HtmlTextWriter.TagRightChar);
            writer.WriteLine();
        }

        private void RenderOptionGroupEndTag(System.Web.UI.HtmlTextWriter writer)
        {
            writer.WriteEndTag("optgroup");
            writer.WriteLine();
        }

        private void RenderListItem(ListItem item, System.Web.UI.HtmlTextWriter writer)
        {
            writer.WriteBeginTag("option");
            writer.WriteAttribute("value", item.Value, true);
            if (item.Selected)
                writer.WriteAttribute("selected", "selected", false);

            // Every attribute is copied onto the option, including OptionGroup itself.
            foreach (string key in item.Attributes.Keys)
                writer.WriteAttribute(key, item.Attributes[key]);

            writer.Write('>');
            // The text is HTML-encoded here, and the value is encoded through the true flag above.
            HttpUtility.HtmlEncode(item.Text, writer);
            writer.WriteEndTag("option");
            writer.WriteLine();
        }
    }
}
