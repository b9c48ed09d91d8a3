/*
 * Login helpers built on the web session. The user's id is kept under "CurrentUserId" and a
 * separate display name under "CurrentUsername". The User entity is loaded through the NHibernate
 * session stored in the request items and cached per request. Credentials are checked against a
 * remote authentication web service using a username token sent over transport.
 */
using System;
using ZalmeTra.App.Models;
using System.Web;
using NHibernate;
using Microsoft.Web.Services3;
using Microsoft.Web.Services3.Security.Tokens;
using Microsoft.Web.Services3.Design;
using System.Security.Cryptography;

namespace ZalmeTra.App.Helpers
{
	public class SecurityHelpers
	{
		public static void SetUsername(System.Web.SessionState.HttpSessionState webSession, string username)
		{
			webSession["CurrentUsername"] = username;
		}

		public static string GetUsername(System.Web.SessionState.HttpSessionState webSession)
		{
			if (webSession["CurrentUsername"] != null) return webSession["CurrentUsername"].ToString();
			return null;
		}

		public static void LoginUser(System.Web.SessionState.HttpSessionState webSession, User user)
		{
			webSession["CurrentUserId"] = user.Id;
		}

		public static void LogoutUser(System.Web.SessionState.HttpSessionState webSession)
		{
			webSession.Remove("CurrentUserId");
		}

		private static ISession DbSession
		{
			get
			{
				// Requires that a session was placed in the current request's items under
				// "NHibernateSession" before any user lookup.
				return (ISession)HttpContext.Current.Items["NHibernateSession"];
			}
		}

		public static User GetLoggedInUser(HttpContext context)
		{
			// Caches the loaded user in request items, so the database is queried at most once per
			// request. Without an id in session, it returns whatever is cached, or null.
			if (context.Session["CurrentUserId"] != null && context.Items["CurrentUser"] == null)
			{
				context.Items["CurrentUser"] = DbSession.Get<User>(context.Session["CurrentUserId"]);
			}

			return context.Items["CurrentUser"] as User;
		}

		/// <summary>
		/// Same caching logic as the HttpContext overload, for callers that hold an
		/// HttpContextBase.
		/// </summary>
		public static User GetLoggedInUser(HttpContextBase context)
		{
			if (context.Session["CurrentUserId"] != null && context.Items["CurrentUser"] == null)
			{
				context.Items["CurrentUser"] = DbSession.Get<User>(context.Session["CurrentUserId"]);
			}

			return context.Items["CurrentUser"] as User;
		}

		public static bool IsLoggedInUser(System.Web.SessionState.HttpSessionState webSession)
		{
			if (webSession["CurrentUserId"] != null) return true;
			return false;
		}

		public static bool AuthenticateUser(string login, string password)
		{
			//Create the AuthenticationService object
			AuthenticationService authService = new AuthenticationService();

			//Create the username token.
			UsernameTokenProvider token = new UsernameTokenProvider(@"corp\" + login, password);

			//Create the policy assertion.
			UsernameOverTransportAssertion p = new UsernameOverTransportAssertion();
			p.UsernameTokenProvider = token;
			p.ServiceActor = "http://auth.example/security/webservicesecurity";

			authService.SetPolicy(new Policy(new PolicyAssertion[] { p }));

			// Any exception from the service call, such as a network failure, is treated as a
			// failed login instead of being propagated.
			try
			{   //Call the webservice 
				if (authService.Authenticate("YOUR_APP_ID"))
				{

					return true;
				}
				else
				{
					return false;
				}
			}
			catch (Exception)
			{
				return false;
			}

		}
	}
}
