// Stand-in for WSE 3.0's Microsoft.Web.Services3.WebServicesClientProtocol, which is not served here.
// Used by the wsdl-generated AuthenticationService proxy (src/Helpers/AuthenticationService.cs) that
// SecurityHelpers.AuthenticateUser calls. The real class sends a SOAP request, signed with the policy's
// username token, to the corporate sign-in service at Url. This one never touches the network: it
// answers "Authenticate" itself, true only when the token's user name and password are listed in the
// embedded accounts.txt.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Services.Protocols;
using Microsoft.Web.Services3.Design;

namespace Microsoft.Web.Services3
{
    public class WebServicesClientProtocol
    {
        private static readonly Lazy<Dictionary<string, string>> Accounts =
            new Lazy<Dictionary<string, string>>(LoadAccounts);

        private Policy policy;

        /// <summary>The service address. Kept for the proxy; the stand-in never calls it.</summary>
        public string Url { get; set; }

        public void SetPolicy(Policy policy)
        {
            this.policy = policy;
        }

        protected object[] Invoke(string methodName, object[] parameters)
        {
            if (methodName != "Authenticate")
            {
                throw new NotSupportedException("The stand-in sign-in service only answers Authenticate, not " + methodName + ".");
            }

            var token = policy == null
                ? null
                : policy.Assertions.OfType<UsernameOverTransportAssertion>()
                    .Select(a => a.UsernameTokenProvider)
                    .FirstOrDefault(t => t != null);

            string password;
            bool known = token != null
                && token.UserName != null
                && Accounts.Value.TryGetValue(token.UserName, out password)
                && password == token.Password;
            return new object[] { known };
        }

        protected IAsyncResult BeginInvoke(string methodName, object[] parameters, AsyncCallback callback, object asyncState)
        {
            // Runs the call at once; the returned task is already complete.
            var completion = new TaskCompletionSource<object[]>(asyncState);
            try
            {
                completion.SetResult(Invoke(methodName, parameters));
            }
            catch (Exception e)
            {
                completion.SetException(e);
            }

            if (callback != null)
            {
                callback(completion.Task);
            }
            return completion.Task;
        }

        protected object[] EndInvoke(IAsyncResult asyncResult)
        {
            return ((Task<object[]>)asyncResult).GetAwaiter().GetResult();
        }

        protected void InvokeAsync(string methodName, object[] parameters, SendOrPostCallback callback, object userState)
        {
            object[] results = null;
            Exception error = null;
            try
            {
                results = Invoke(methodName, parameters);
            }
            catch (Exception e)
            {
                error = e;
            }

            if (callback != null)
            {
                // The proxy casts the argument to InvokeCompletedEventArgs, whose only constructor is
                // internal (on .NET Framework and Mono alike), so it is built through reflection.
                var args = (InvokeCompletedEventArgs)Activator.CreateInstance(
                    typeof(InvokeCompletedEventArgs),
                    BindingFlags.Instance | BindingFlags.NonPublic,
                    null,
                    new object[] { results, error, false, userState },
                    null);
                callback(args);
            }
        }

        protected void CancelAsync(object userState)
        {
            // Nothing to cancel: every call completes before it returns.
        }

        private static Dictionary<string, string> LoadAccounts()
        {
            // Windows account names are not case-sensitive; passwords are.
            var accounts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var assembly = typeof(WebServicesClientProtocol).Assembly;
            using (var stream = assembly.GetManifestResourceStream("Microsoft.Web.Services3.accounts.txt"))
            using (var reader = new StreamReader(stream))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Length == 0 || line.StartsWith("#"))
                    {
                        continue;
                    }

                    var parts = line.Split(new[] { '\t' }, 2);
                    if (parts.Length == 2)
                    {
                        accounts[parts[0]] = parts[1];
                    }
                }
            }
            return accounts;
        }
    }
}
