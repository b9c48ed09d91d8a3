/*
 * Settings object implementing the form-field properties interface that carries a single label
 * string.
 */
using AutoMapper;

namespace ZalmeTra.App.Models
{
	public class CheckboxFieldProperties : IFormFieldProperties 
	{
		public string LabelText { get; set; }
    }
}
