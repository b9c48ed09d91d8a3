/*
 * User control that holds a SeparatorObject as its view model; it adds no behaviour of its own and
 * passes OnLoad straight to the base class.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZalmeTra.App.Models;

namespace ZalmeTra.App.Forms.Partials
{
    public class SeparatorSettings : UserControl
    {
        private SeparatorObject viewModel;
        public SeparatorObject ViewModel
        {
            get { return viewModel; }
            set { viewModel = value; }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }
    }
}
