using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using ZalmeTra.App.Models;
using ZalmeTra.App.Models.Mappings;
using ZalmeTra.App.Helpers;
using NHibernate;
using NHibernate.Criterion;
using Iesi.Collections.Generic;
using System.Collections.Generic;

namespace ZalmeTra.App.ThematicCenters
{
    [AspAuthorize(UserRole.Administrator)]
    public partial class Edit : GmPage
    {
        private int? thematicCenterId;

        protected override void OnPreInit(EventArgs e)
        {
            // Note: We can't utilize NHibernate yet because the HttpModule (NHibernateSessionModule)
            // we are using for that purpose doesn't initialize itself until this event is raised.
            base.OnPreInit(e);

            // Retrieve the thematic Center key specified in the QueryString; if none exists then we're
            // going to assume that they are creating a new Thematic Center
            if (!String.IsNullOrEmpty(Request.QueryString["thematicCenterId"]))
                thematicCenterId = Convert.ToInt32(Request.QueryString["thematicCenterId"]);
            
        }

        protected override void OnLoad(EventArgs e)
        {
            // Only on first load; on postback the controls keep what the user typed instead of
            // being reset from the database.
            if (!Page.IsPostBack)
            {
                LoadThematicCenter();
             }
        }

        protected void SaveThematicCenterHandler(object sender, EventArgs e)
        {
            if (Page.IsValid)
            {
                SaveThematicCenter();
                Response.Redirect("~/ThematicCenters/List.aspx");
            }
        }
        	
        /// <summary>
        /// Utility method to load a ThematicCenter's data into the page's controls
        /// </summary>
        private void LoadThematicCenter()
        {
            if (thematicCenterId.HasValue)
            {
                using (ITransaction tx = DbSession.BeginTransaction())
                {
                    ThematicCenter thematicCenter = DbSession.Get<ThematicCenter>(thematicCenterId);

                    // An unknown id leaves the fields empty, and saving then creates a new center.
                    if (thematicCenter != null)
                    {
                        hfThematicCenterId.Value = thematicCenter.Id.ToString();
                        tbName.Text = thematicCenter.Name;
                    }
                }
            }
        }

        /// <summary>
        /// Utility method to save this ThematicCenter based on the values from the page.
        /// </summary>
        private void SaveThematicCenter()
        {
            using (ITransaction tx = DbSession.BeginTransaction())
            {
                ThematicCenter thematicCenter = null;

                if (thematicCenterId.HasValue)
                {
                    // An id was given in the QueryString, so retrieve the object from the database
                    thematicCenter = DbSession.Get<ThematicCenter>(thematicCenterId);
                }
                if (thematicCenter == null)
                {
                    // None given, or none found: create a new instance of the ThematicCenter objectf
                    thematicCenter = new ThematicCenter();
                    // Only new centers are set active; editing never changes Active.
                    thematicCenter.Active = true;
                }

                // Update its fields
                thematicCenter.Name = tbName.Text;
                // Runs inside the transaction so the insert or update is flushed by the commit.
                DbSession.Save(thematicCenter);
                tx.Commit();
            }
        }

        private ThematicCenter FindThematicCenter(string chiefFullName)
        {
            string lastName;
            string firstName;
            ThematicCenter foundThematicCenter;

            // Expects "Last, First". A name without ", " makes the [1] index throw
            // IndexOutOfRangeException. Any text after a second ", " is ignored.
            lastName = chiefFullName.Split(new string[] { ", " }, StringSplitOptions.None)[0];
            firstName = chiefFullName.Split(new string[] { ", " }, StringSplitOptions.None)[1];

            foundThematicCenter = DbSession.CreateCriteria<ThematicCenter>()
                .Add(Restrictions.Eq("ChiefLastName", lastName))
                .Add(Restrictions.Eq("ChiefFirstName", firstName))
                .UniqueResult<ThematicCenter>();

            return foundThematicCenter;
        }
		
    }
}
