/*
 * Keeps a list of users in a hidden field as JSON between requests and chooses which of two
 * information panels to show. On the first request, OnLoad serializes the users passed through the
 * Users setter into hfUsers. On later requests the Users getter rebuilds the list by loading the
 * User rows whose ids that field holds. UserType decides both the visible panel and the panel
 * title.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using ZalmeTra.App.Helpers;
using ZalmeTra.App.Models;
using NHibernate.Criterion;
using AutoMapper;

namespace ZalmeTra.App.Controls
{
    public partial class DelegationPanel : GmControl
    {
        #region Properties
        
        public string LabelText { get; set; } 
        public string UserType { get; set; }
        public string LoginClientID
        {
            get
            {
                return tbDelegationLogin.ClientID;
            }
        }
        private IList<User> _users = new List<User>();
        /// <summary>
        /// The setter and getter share no storage. A value that is set is read only by OnLoad on a
        /// first request, so it must be assigned before OnLoad runs. The getter always reloads
        /// users from the database by the ids found in hfUsers.
        /// </summary>
        public IList<User> Users
        {
            get
            {
                var users = JsonHelper.Deserialize<List<ViewModels.UserVm>>(hfUsers.Value);
                var userIds = users.Select(u => u.Id.ToInt()).ToList();
                return DbSession.CreateCriteria<User>().Add(Restrictions.In("Id", userIds)).List<User>();
            }
            set
            {
                _users = value;
            }
        }

        public int SubjectUserId { get; set; }

        public bool ReadOnly { get; set; }

        #endregion

        protected override void OnLoad(EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                var vms = _users.Select(u => Mapper.Map<User, ViewModels.UserVm>(u)).ToList();
                hfUsers.Value = JsonHelper.Serialize(vms);

                // Only the exact value "Principal" shows the delegate-for panel. Any other value,
                // null included, shows the my-delegates panel, the same split
                // InformationPanelTitle uses.
                if (this.UserType == "Principal")
                   pnlDelegateForInformation.Visible = true; 
                else
                   pnlMyDelegatesInformation.Visible = true;
            }

            base.OnLoad(e);
        }

        #region Methods

        protected string Id(object item)
        {
            User user = item as User;
            return user.Id.ToString();
        }

        /// <summary>
        /// Repeater binding helper: the item is cast to User and shown as "FullName (Login)".
        /// </summary>
        protected string NameAndLogin(object item)
        {
            User user = item as User;
            return string.Format("{0} ({1})", user.FullName, user.Login);
        }

        protected string InformationPanelTitle()
        {
            if (this.UserType == "Principal")
                return "Delegate For";
            else
                return "My Delegates";
        }

        #endregion
    
    }
}
