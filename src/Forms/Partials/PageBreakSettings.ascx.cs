/*
 * Code-behind for a page-break settings control that only holds the PageBreakObject being edited;
 * its load runs just the base behaviour.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using NHibernate;

using ZalmeTra.App;
using ZalmeTra.App.Models;
using ZalmeTra.App.Helpers;

namespace ZalmeTra.App.Forms.Partials
{
    public partial class PageBreakSettings : UserControl
    {
        private PageBreakObject viewModel;
        public PageBreakObject ViewModel { get { return viewModel; } set { viewModel = value; } }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }
    }
}
