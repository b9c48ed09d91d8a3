/*
 * Shows a banner naming the current runtime environment on any non-production deployment and hides
 * it in production, taking the label text from the environment value's Wordify result.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZalmeTra.App.Helpers;

namespace ZalmeTra.App.Controls
{
    public partial class EnvironmentBar : UserControl
    {
        protected Panel pnlEnvironmentBar;
        protected Literal ltrMessage;

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (EnvironmentHelper.CurrentRuntimeEnvironmentDisplay() != RuntimeEnvironment.Production)
            {
                pnlEnvironmentBar.Visible = true;
                ltrMessage.Text = string.Format("Northwind Grant Manager {0} Environment", EnvironmentHelper.CurrentRuntimeEnvironmentDisplay().Wordify());
            }
            else
            {
                // Visibility is set in both branches, so production never depends on the panel's
                // default visibility.
                pnlEnvironmentBar.Visible = false;
            }
        }
    }
}
