/*
 * Holds one option of a select list: its text, value, selection flag and an optional group name.
 */
using System.Web.Mvc;
using System.Web.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using NHibernate;
using ZalmeTra.App.Models;
namespace ZalmeTra.App.Helpers
{
	public class SelectListOption
    {
        public SelectListOption(string text, string value) : this(text, value, false, null)
        {
            
        }

        public SelectListOption(string text, string value, bool selected) : this(text, value, selected, null)
        {
            
        }

        public SelectListOption(string text, string value, string optionGroup) : this(text, value, false, optionGroup)
        {

        }

        /// <summary>
        /// The other three constructors all chain here, with Selected defaulting to false and
        /// OptionGroup to null.
        /// </summary>
        public SelectListOption(string text, string value, bool selected, string optionGroup) 
        {
            Text = text;
            Value = value;
            Selected = selected;
            OptionGroup = optionGroup;
        }

        public string Text { get; set; }

        public string Value { get; set; }

        public bool Selected { get; set; }

        public string OptionGroup { get; set; }
    }
}
