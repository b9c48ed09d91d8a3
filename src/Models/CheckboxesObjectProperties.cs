namespace ZalmeTra.App.Models
{
    /// <summary>
    /// Checkbox group settings, serialized to JSON in the object's Properties column, so property
    /// names form the stored format.
    /// </summary>
    public class CheckboxesObjectProperties : IFormObjectProperties
    {
        /// <summary>
        /// Label to be displayed next to this object on the form.
        /// </summary>
        public string LabelText { get; set; }
        /// <summary>
        /// Specifies whether labels should be displayed nex to or above the field.
        /// </summary>
        public FormObjectLabelFormatting LabelFormatting{ get; set; }
        /// <summary>
        /// Additional information to be displayed along with this field on the form in a tooltip.
        /// </summary>
        public string InfoText { get; set; }
        /// <summary>
        /// Specifies whether or not this checkbox group requires at least one option selected for submitting the form.
        /// </summary>
        public bool Required { get; set; }
        /// <summary>
        /// Specifies whether or not this checkbox group will be displayed to partners, or if only administrators can see it.
        /// </summary>
        public bool AdministratorOnly { get; set; }
        /// <summary>
        /// Specifies whether or not this object will be displayed to a partner applicant.
        /// </summary>
        public bool ForPartners { get; set; }
        /// <summary>
        /// Specifies whether or not this object's label will be hidden on the PDF of this form.
        /// </summary>
        public bool HideLabelOnPdf { get; set; }
        /// <summary>
        /// Specifies how many columns should be used to layout the choices.
        /// </summary>
        public int LayoutColumns { get; set; }
    }
}
