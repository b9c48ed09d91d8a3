namespace ZalmeTra.App.Forms.Partials
{
    using System;

    using ZalmeTra.App.Helpers;
    using ZalmeTra.App.Models;

    /// <summary>
    /// A partial class to be the view for the 
    /// email address object type.
    /// </summary>
    public partial class EmailAddressView : SingleFieldFormObjectViewBase
    {
        #region Fields

        private EmailAddressObject _viewModel;

        #endregion

        #region Properties

        /// <summary>
        /// Gets/sets the view model.
        /// </summary>
        public EmailAddressObject ViewModel
        {
            get { return this._viewModel; }
            set { this._viewModel = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Sets the object this view is for.
        /// </summary>
        /// <param name="formObject">The object.</param>
        public override void SetFormObject(IFormObject formObject)
        {
            // A form object of any other type is ignored silently, leaving ViewModel null and
            // making the later init and parse throw.
            if (formObject is EmailAddressObject)
            {
                this.ViewModel = (EmailAddressObject)formObject;
            }
        }

        /// <summary>
        /// Parses the submitted value.
        /// </summary>
        /// <returns>The submitted value.</returns>
        public override SubmissionValue ParseSubmittedValue()
        {
            // Reads the raw posted string by field id rather than from the TextBox, so it works
            // even if the control tree was not rebuilt.
            var submissionValue = new SubmissionValue
            {
                Form = this.ViewModel.Form,
                Object = this.ViewModel,
                Field = this.ViewModel.Field,
                StringValue = FormFieldHelper.GetValueByFieldId(
                    this.ViewModel.Field.Id,
                    Request.Form)
            };

            return submissionValue;
        }

        #endregion
    }
}
