/*
 * Reads deployment settings from appSettings and resolves paths to the bin folder and the
 * executing assembly. Each method reads its key again on every call, with no caching.
 * SessionFactory uses BinFolderPath to locate its cached configuration file.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Reflection;
using System.Web;
using ZalmeTra.App.Helpers;

namespace ZalmeTra.App.Helpers
{
    public static class EnvironmentHelper
    {
        public static string BinFolderPath()
        {
            // A console host or test runner has no HttpContext, so the AppDomain base directory is
            // used instead of mapping the virtual path.
            if (HttpContext.Current == null) return AppDomain.CurrentDomain.BaseDirectory;
            return HttpContext.Current.Server.MapPath("~/bin");
        }
        
        public static string MainAssemblyPath()
        {
            // ManifestModule.Name is a bare file name, so it is joined to the bin path with a
            // backslash.
            return BinFolderPath() + "\\" + Assembly.GetExecutingAssembly().ManifestModule.Name;
        }

        /// <summary>
        /// A blank setting falls back to Development. Any other text goes to Enum.Parse, which is
        /// case-sensitive here and throws ArgumentException unless the text names a
        /// RuntimeEnvironment member.
        /// </summary>
        public static RuntimeEnvironment CurrentRuntimeEnvironment()
        {
            string runtimeEnvironment = ConfigurationManager.AppSettings["RuntimeEnvironment"];
            if (runtimeEnvironment.IsNullOrEmpty())
            {
                return RuntimeEnvironment.Development;
            }
            return (RuntimeEnvironment) Enum.Parse(typeof (RuntimeEnvironment), runtimeEnvironment);
        }

        /// <summary>
        /// Follows the same rules as CurrentRuntimeEnvironment but reads its own key, so the
        /// displayed environment can be set apart from RuntimeEnvironment.
        /// </summary>
        public static RuntimeEnvironment CurrentRuntimeEnvironmentDisplay()
        {
            string runtimeEnvironment = ConfigurationManager.AppSettings["RuntimeEnvironmentDisplay"];
            if (runtimeEnvironment.IsNullOrEmpty())
            {
                return RuntimeEnvironment.Development;
            }
            return (RuntimeEnvironment)Enum.Parse(typeof(RuntimeEnvironment), runtimeEnvironment);
        }

        public static bool SendEmailsEnabled()
        {
            string sendEmailsEnabled = ConfigurationManager.AppSettings["SendEmailsEnabled"];
            bool sendEmails = false;
            // bool.TryParse accepts "true" or "false" in any letter case. Other text, such as
            // "yes" or "1", fails and gives false, as a missing key does.
            if (sendEmailsEnabled.IsNotNullOrEmpty() && bool.TryParse(sendEmailsEnabled, out sendEmails))
            {
                return sendEmails;
            }
            return false;
        }

        public static string ToAddressOverride()
        {
            return ConfigurationManager.AppSettings["ToAddressOverride"];
        }

        /// <summary>
        /// For UAT or testing locally, jump straight into
        /// an account.
        /// </summary>
        public static int AutoLoginUserId()
        {            
            // Convert.ToInt32 returns 0 for a missing key and throws FormatException on
            // non-numeric text.
            return Convert.ToInt32(ConfigurationManager.AppSettings["AutoLoginUserId"]);
        }

        /// <summary>
        /// A list (located in the web.config) of test accounts to not be
        /// allowed to login to the environment on the build server.
        /// </summary>
        public static List<string> TestAccounts()
        {
            return ConfigurationManager.AppSettings["TestAccounts"].Split(';').ToList();
        }
    }
}
