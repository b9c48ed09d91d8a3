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
			
			// The type goes into a virtual path, so separators, wildcards and ".." are rejected with
			// a 400 before LoadControl, as in RenderSettings.
			string viewName = formObject.ObjectType.Replace("Object", "");
			if (viewName.IndexOfAny(new[] { '/', '\\', ':', '?', '#', '*', '%' }) >= 0 || viewName.Contains(".."))
				throw new System.Web.HttpException(400, "Invalid form object type.");

			var control = LoadControl(string.Format("~/Forms/Partials/{0}View.ascx", viewName));
			((IFormObjectView)control).Mode = FormObjectMode.Build;
			((IFormObjectView)control).SetFormObject(formObject);

			Controls.Add(control);
		}
	}
}
