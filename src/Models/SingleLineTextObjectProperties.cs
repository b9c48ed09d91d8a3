/*
 * A plain settings holder for a single-line text form object, implementing IFormObjectProperties.
 * It has a label text, a label formatting value, an info text and five boolean flags: Required,
 * AdministratorOnly, ForPartners, ForRankSheet and HideLabelOnPdf. It contains no logic, and each
 * property only reads or writes its private field.
 */
using System;
using System.Web;

namespace ZalmeTra.App.Models
{
    public class SingleLineTextObjectProperties : IFormObjectProperties
    {
        /// <summary>
        /// The string members start as null, so a new instance has no label or info text until one
        /// is assigned.
        /// </summary>
        private String _labelText;
        private FormObjectLabelFormatting _labelFormatting;
        private String _infoText;
        /// <summary>
        /// All five flags start false on a new instance, so every option is off unless it is set
        /// explicitly.
        /// </summary>
        private Boolean _required;
        private Boolean _administratorOnly;
        private Boolean _forPartners;
        private Boolean _forRankSheet;
        private Boolean _hideLabelOnPdf;

        public String LabelText
        {
            get { return this._labelText; }
            set { this._labelText = value; }
        }

        public FormObjectLabelFormatting LabelFormatting
        {
            get { return this._labelFormatting; }
            set { this._labelFormatting = value; }
        }

        public String InfoText
        {
            get { return this._infoText; }
            set { this._infoText = value; }
        }

        public Boolean Required
        {
            get { return this._required; }
            set { this._required = value; }
        }

        public Boolean AdministratorOnly
        {
            get { return this._administratorOnly; }
            set { this._administratorOnly = value; }
        }

        public Boolean ForPartners
        {
            get { return this._forPartners; }
            set { this._forPartners = value; }
        }

        public Boolean ForRankSheet
        {
            get { return this._forRankSheet; }
            set { this._forRankSheet = value; }
        }

        public Boolean HideLabelOnPdf
        {
            get { return this._hideLabelOnPdf; }
            set { this._hideLabelOnPdf = value; }
        }
    }
}
