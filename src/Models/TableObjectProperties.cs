using System.Collections.Generic;

namespace ZalmeTra.App.Models
{
    /// <summary>
    /// Display and validation settings for a table object, stored as JSON in the object's
    /// Properties column rather than as mapped columns, so renaming a property here changes the
    /// stored JSON shape.
    /// </summary>
    public class TableObjectProperties : IFormObjectProperties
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
        /// Specifies whether or not this table should be required as non-blank when submitting the form.
        /// Will be ignored if the AdministratorOnly flag is set.
        /// </summary>
        public bool Required { get; set; }
        /// <summary>
        /// Specifies whether or not this table will be displayed to partners, or if only administrators can see it.
        /// </summary>
        public bool AdministratorOnly { get; set; }
        /// <summary>
        /// Specifies whether or not this object will be displayed to a partner applicant.
        /// </summary>
        public bool ForPartners { get; set; }
        /// <summary>
        /// Specifies whether or not this table's label should be hidden on the PDF of this form.
        /// Can be useful when the table's column names ARE the labels that you'd otherwise be wanting displayed on the PDF.
        /// </summary>
        public bool HideLabelOnPdf { get; set; }
        /// <summary>
        /// List of columns that will be displayed for this table.
        /// </summary>
        public List<TableObjectColumn> Columns { get; set; }
        /// <summary>
        /// Number of preset rows to be displayed for this table.
        /// </summary>
        public int Rows { get; set; }
    }
}
