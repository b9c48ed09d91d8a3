namespace ZalmeTra.App.Models
{
    /// <summary>
    /// Drop down settings, serialized to JSON in the object's Properties column, so property names
    /// form the stored format.
    /// </summary>
    public class DropDownObjectProperties : IFormObjectProperties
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
        /// Specifies whether or not this drop down requires a choice selected when submitting the form.
        /// </summary>
        public bool Required { get; set; }
        /// <summary>
        /// Specifies whether or not this drop down will be displayed to partners, or if only administrators can see it.
        /// </summary>
        public bool AdministratorOnly { get; set; }
        /// <summary>
        /// Specifies whether or not this object will be displayed to a partner applicant.
        /// </summary>
        public bool ForPartners { get; set; }
        /// <summary>
        /// Specifies whether or not this drop down should be displayed on the admin rank sheet.
        /// </summary>
        public bool ForRankSheet { get; set; }
        /// <summary>
        /// Specifies whether or not this object's label will be hidden on the PDF of this form.
        /// </summary>
        public bool HideLabelOnPdf { get; set; }
    }
}
