/*
 * Picks and fills the settings editor for one form element posted back as JSON. OnLoad
 * deserializes the "formObject" form field and strips "Object" from its type name. It loads the
 * partial control whose file name matches that name, gives the control the element as its
 * ViewModel, and adds the control to the page.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZalmeTra.App.Helpers;
using ZalmeTra.App.Models;

namespace ZalmeTra.App.Forms
{
    public class RenderSettings : System.Web.UI.Page
    {
        protected override void OnLoad(EventArgs e)
        {
            IFormObject formObject = FormObjectHelper.DeserializeFromJson(Request.Form["formObject"]);

            // Every occurrence of "Object" is removed, so an ObjectType of "DateObject" yields
            // "Date" and later the path "~/Forms/Partials/DateSettings.ascx".
            string settingsName = formObject.ObjectType.Replace("Object", "");
            // Names containing path or URL characters or ".." are rejected with HTTP 400 before
            // they are put into a control path.
            if (settingsName.IndexOfAny(new[] { '/', '\\', ':', '?', '#', '*', '%' }) >= 0 || settingsName.Contains(".."))
                throw new HttpException(400, "Invalid form object type.");

            Control control = this.LoadControl(string.Format("~/Forms/Partials/{0}Settings.ascx", settingsName));

            // This check is not part of the else-if chain below, and that chain is still evaluated
            // afterward.
            if (formObject is SingleLineTextObject)
            {
                ((Partials.SingleLineTextSettings)control).ViewModel = (SingleLineTextObject)formObject;
            }

            // Each cast assumes the loaded partial's class matches the element type; a mismatch
            // throws InvalidCastException. A type that matches no branch still gets its control
            // added, but with no ViewModel set.
            if (formObject is DateObject)
            {
                ((Partials.DateSettings)control).ViewModel = (DateObject)formObject;
            }
            else if (formObject is EmailAddressObject)
            {
                ((Partials.EmailAddressSettings)control).ViewModel = (EmailAddressObject)formObject;
            }
            else if (formObject is ParagraphTextObject)
            {
                ((Partials.ParagraphTextSettings)control).ViewModel = (ParagraphTextObject)formObject;
            }
            else if (formObject is CheckboxesObject)
            {
                ((Partials.CheckboxesSettings)control).ViewModel = (CheckboxesObject)formObject;
            }
            else if (formObject is DropDownObject)
            {
                ((Partials.DropDownSettings)control).ViewModel = (DropDownObject)formObject;
            }
            else if (formObject is TableObject)
            {
                ((Partials.TableSettings)control).ViewModel = (TableObject)formObject;
            }
            else if (formObject is FileUploadObject)
            {
                ((Partials.FileUploadSettings)control).ViewModel = (FileUploadObject)formObject;
            }
            else if (formObject is PredefinedTextObject)
            {
                ((Partials.PredefinedTextSettings)control).ViewModel = (PredefinedTextObject)formObject;
            }
            else if (formObject is LineBreakObject)
            {
                ((Partials.LineBreakSettings)control).ViewModel = (LineBreakObject)formObject;
            }
            else if (formObject is PageBreakObject)
            {
                ((Partials.PageBreakSettings)control).ViewModel = (PageBreakObject)formObject;
            }
            else if (formObject is SeparatorObject)
            {
                ((Partials.SeparatorSettings)control).ViewModel = (SeparatorObject)formObject;
            }
            else if (formObject is PdfAnchorObject)
            {
                ((Partials.PdfAnchorSettings)control).ViewModel = (PdfAnchorObject)formObject;
            }

            // The control joins the page only after its ViewModel has been assigned.
            Controls.Add(control);
        }
    }
}
