/*
 * Settings control that holds a LineBreakObject view model and adds nothing to the base load step.
 */
using ZalmeTra.App.Models;
using System;
using System.Web.UI;

namespace ZalmeTra.App.Forms.Partials
{
    public class LineBreakSettings : UserControl
    {
        public LineBreakObject ViewModel { get; set; }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }
    }
}
