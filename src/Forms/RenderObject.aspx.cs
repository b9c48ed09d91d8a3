/*
 * Rebuilds a form object from the posted JSON field "formObject" and renders it, in build mode,
 * through the partial view that matches its type.
 */
using System;
using System.Web.UI;
using ZalmeTra.App.Forms.Partials;
using ZalmeTra.App.Helpers;

namespace ZalmeTra.App.Forms
{
	public partial class RenderObject : Page
	{
		protected override void OnLoad(EventArgs e)
		{
			var formObject = FormObjectHelper.DeserializeFromJson(Request.Form["formObject"]);
			
			// Every "Object" in the type name is removed, so a type "TextObject" loads
			// ~/Forms/Partials/TextView.ascx. Mode is set before SetFormObject.
			var control = LoadControl(string.Format("~/Forms/Partials/{0}View.ascx", formObject.ObjectType.Replace("Object", "")));
			((IFormObjectView)control).Mode = FormObjectMode.Build;
			((IFormObjectView)control).SetFormObject(formObject);

			Controls.Add(control);
		}
	}
}
