namespace ZalmeTra.App.Forms.Partials
{
    using System.Collections.Generic;

    using ZalmeTra.App.Models;

    /// <summary>
    /// The base class for all form object views that contain one "field"
    /// e.g. text box, radio buttons, and so on.
    /// </summary>
    public abstract class SingleFieldFormObjectViewBase
        : System.Web.UI.UserControl, IFormObjectView
    {
        #region Fields

        /// <summary>
        /// Defaults to the enum's zero value until the hosting page assigns a mode, so assign it
        /// before the control's init runs.
        /// </summary>
        private FormObjectMode _mode;

        private FormObjectOutputType _outputType;

        private FormObjectUserRole _actsAsRole;

        private SubmissionValue _submittedValue;

        private bool _isValid;

        private List<string> _cssClasses;

        #endregion

        #region Properties

        /// <summary>
        /// Gets/sets the mode of the form object.
        /// </summary>
        public FormObjectMode Mode
        {
            get { return this._mode; }
            set { this._mode = value; }
        }

        /// <summary>
        /// Gets/sets the type of the output.
        /// </summary>
        public FormObjectOutputType OutputType
        {
            get { return this._outputType; }
            set { this._outputType = value; }
        }

        /// <summary>
        /// Gets/sets the role the form object acts as.
        /// </summary>
        public FormObjectUserRole ActsAsRole
        {
            get { return this._actsAsRole; }
            set { this._actsAsRole = value; }
        }

        /// <summary>
        /// Gets/sets the submitted value.
        /// </summary>
        /// <remarks>This is normally a set only thing, but we expose the
        /// value from the subclass in case it needs to update it when
        /// the controls have changed, but are still unable to be processed
        /// back into the strings that match the ValueFormats.</remarks>
        public SubmissionValue SubmittedValue
        {
            get { return this._submittedValue; }
            set { this._submittedValue = value; }
        }

        /// <summary>
        /// Gets/sets a flag indicating if the value for this field is valid.
        /// </summary>
        public bool IsValid
        {
            get { return this._isValid; }
            set { this._isValid = value; }
        }

        /// <summary>
        /// Gets/sets the list of CSS classes to apply.
        /// </summary>
        public List<string> CssClasses
        {
            get { return this._cssClasses; }
            set { this._cssClasses = value; }
        }

        /// <summary>
        /// Gets the formatted list of CSS classes,
        /// space delimited.
        /// </summary>
        public string FormattedCssClasses
        {
            get
            {
                // Throws if CssClasses has been set to null; an empty list yields an empty string.
                return string.Join(" ", this.CssClasses.ToArray());
            }
        }

        #endregion

        #region Contructors

        /// <summary>
        /// Initializes the class with the default settings.
        /// </summary>
        public SingleFieldFormObjectViewBase()
        {
            // Fields start valid; subclasses only ever clear this flag on a failed check and
            // nothing here sets it back.
            this.IsValid = true;
            // Created here so subclasses can append classes in OnInit without a null check.
            this.CssClasses = new List<string>();
        }

        #endregion

        #region Interface Routines

        /// <summary>
        /// Must be called before the control initialises, because subclass OnInit reads the view
        /// model straight away.
        /// </summary>
        public abstract void SetFormObject(IFormObject formObject);

        /// <summary>
        /// Builds the value from the posted form; called after postback data is available.
        /// </summary>
        public abstract SubmissionValue ParseSubmittedValue();

        #endregion
    }
}
