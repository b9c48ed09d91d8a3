/*
 * Base class for user controls that show a form object built from several fields. It holds the
 * view's mode, output type, role, submitted values, validity and CSS classes, and leaves loading
 * the object and parsing submissions to subclasses.
 */
using System.Collections.Generic;
using System.Web.UI;
using ZalmeTra.App.Models;

namespace ZalmeTra.App.Forms.Partials
{
	public abstract class MultipleFieldFormObjectViewBase : UserControl, IFormObjectView
	{
		public FormObjectMode Mode { get; set; }
		public FormObjectOutputType OutputType { get; set; }
		public FormObjectUserRole ActsAsRole { get; set; }
		public List<SubmissionValue> SubmittedValues { get; set; }
		public bool IsValid { get; set; }
		public List<string> CssClasses { get; set; }

		/// <summary>
		/// A new view starts out valid and with empty lists, so callers can add values and classes
		/// without checking for null.
		/// </summary>
		public MultipleFieldFormObjectViewBase()
		{
			IsValid = true;
			SubmittedValues = new List<SubmissionValue>();
			CssClasses = new List<string>();
		}

		public string FormattedCssClasses
		{
			get { return string.Join(" ", CssClasses.ToArray()); }
		}

		public abstract void SetFormObject(IFormObject formObject);
		public abstract List<SubmissionValue> ParseSubmittedValues();

	}
}
