/*
 * Records one page request. The request constructor copies the path, query string, client address
 * and current user, and stamps local server time.
 */
using ZalmeTra.App.Helpers;
using System;
using System.Web;

namespace ZalmeTra.App.Models
{
    public class PageView
    {
        public virtual int Id { get; set; }

        public virtual string Url { get; set; }

        public virtual string Query { get; set; }

        public virtual string IpAddress { get; set; }

        public virtual User User { get; set; }

        public virtual DateTime Timestamp { get; set; }

        public PageView()
        {
        }

        public PageView(HttpRequest request, User currentUser)
        {
            Url = request.Url.AbsolutePath;
            // Uri.Query keeps the leading '?', e.g. "?id=5", and is empty when there is no query.
            Query = request.Url.Query;
            IpAddress = request.UserHostAddress;
            User = currentUser;
            Timestamp = DateTime.Now;
        }
    }
}
