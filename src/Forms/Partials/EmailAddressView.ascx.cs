namespace ZalmeTra.App.Forms.Partials
{
    using System;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    using ZalmeTra.App.Helpers;
    using ZalmeTra.App.Models;

    /// <summary>
    /// A partial class to be the view for the 
    /// email address object type.
    /// </summary>
    public partial class EmailAddressView  
    {
        #region Methods

        /// <summary>
        /// The initialization event for the page.
        /// </summary>
        /// <param name="e">The event arguments</param>
        protected override void OnInit(EventArgs e)
        {
            this.CssClasses.Add("object-box");
            this.CssClasses.Add("emailaddress-box");

            // Build, View and Edit are the only modes handled; any other mode adds no control to
            // the placeholder.
            if (this.Mode == FormObjectMode.Build)
            {
                // Builder markup goes out unencoded, as the field itself produces HTML.
                var builderMarkup = this.ViewModel.Field.FormBuilderMarkup();
                var literal = new Literal();
                literal.Text = builderMarkup;
                this.phField.Controls.Add(literal);
            }
            else
            {
                if (this.Mode == FormObjectMode.View)
                {
                    var panel = new Panel();
                    panel.Style.Add(
                        "width",
                        this.ViewModel.Field.Properties.Width.ToString() + "px");

                    if (this.SubmittedValue != null)
                    {
                        var literal = new Literal();
                        // Encoded because this is user-submitted text shown back as markup.
                        literal.Text = Server.HtmlEncode(this.SubmittedValue.StringValue);
                        panel.Controls.Add(literal);
                    }

                    this.phField.Controls.Add(panel);
                    // With no submission the empty panel is still added but the whole placeholder
                    // is hidden.
                    if (this.SubmittedValue == null)
                    {
                        this.phField.Visible = false;
                    }
                }
                else if (this.Mode == FormObjectMode.Edit)
                {
                    var textbox = new TextBox();
                    // The ID ties the TextBox to the posted form key that ParseSubmittedValue
                    // looks up by field id, so both must agree.
                    textbox.ID = "Field" + this.ViewModel.Field.Id;
                    textbox.Style.Add(
                        "width",
                        this.ViewModel.Field.Properties.Width.ToString() + "px");

                    if (this.SubmittedValue != null)
                    {
                        textbox.Text = this.SubmittedValue.StringValue;
                    }

                    // Must be the first control in phField, because OnLoad reads Controls[0] as
                    // the TextBox.
                    this.phField.Controls.Add(textbox);
                }
            }
        }

        /// <summary>
        /// The load page event.
        /// </summary>
        /// <param name="e">The event arguments.</param>
        protected override void OnLoad(EventArgs e)
        {
            if (this.Page.IsPostBack)
            {
                // Only Edit mode has a TextBox; in other modes the cast would fail, so the mode
                // check must stay first.
                if (this.Mode == FormObjectMode.Edit &&
                    this.ViewModel.Properties.Required)
                {
                    if (string.IsNullOrEmpty(((TextBox)this.phField.Controls[0]).Text))
                    {
                        this.IsValid = false;
                        // Added after OnInit, so it is appended to the classes already set there.
                        this.CssClasses.Add("object-box-invalid");
                    }
                }
            }
        }

        /// <summary>
        /// Determines if the label should be displayed or not.
        /// </summary>
        /// <returns>True if it should show the label.</returns>
        protected bool ShowLabel()
        {
            // PDF output may hide the label; an empty label text hides it in every output.
            if (this.OutputType == FormObjectOutputType.Pdf &&
                this.ViewModel.Properties.HideLabelOnPdf)
            {
                return false;
            }
            else if (string.IsNullOrEmpty(this.ViewModel.Properties.LabelText))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Produces the markup for the required flag.
        /// </summary>
        /// <returns>The markup.</returns>
        protected string RequiredIndicatorMarkup()
        {
            string markup = string.Empty;

            if (this.ViewModel.Properties.Required)
            {
                markup += @"<span class=""required-indicator"">*</span>";
            }

            return markup;
        }

        /// <summary>
        /// Returns lowercase text meant to be written into markup as an attribute value.
        /// </summary>
        protected string RequiredAttributeValue()
        {
            if (this.ViewModel.Properties.Required)
                return @"true";

            return @"false";
        }

        /// <summary>
        /// Returns the markup for the information text's icon, and all attributes.
        /// </summary>
        /// <returns>The information text's markup for icons, and attributes.</returns>
        protected string InfoTextMarkup()
        {
            // The info icon is interactive, so it is left out of PDF output.
            if (this.OutputType == FormObjectOutputType.Pdf) return string.Empty;

            string markup = string.Empty;

            if (this.ViewModel.Properties.InfoText.IsNotNullOrEmpty())
            {
                // Encoded so quotes in the text cannot break out of the data attribute.
                var infoText = Server.HtmlEncode(this.ViewModel.Properties.InfoText);
                markup += @"<span class=""icon-info"" data-info-text=""" + infoText + @"""></span>";
            }

            return markup;
        }

        /// <summary>
        /// Produces the styles for the object box.
        /// </summary>
        /// <returns>The markup.</returns>
        protected string ObjectBoxStyles()
        {
            string styles = string.Empty;

            return styles;
        }

        /// <summary>
        /// Produces the styles for the label.
        /// </summary>
        /// <returns>The markup.</returns>
        protected string LabelStyles()
        {
            string styles = string.Empty;

            return styles;
        }

        #endregion
    }
}
