// Stand-in for WSE 3.0's Microsoft.Web.Services3.Design policy types, which are not served here.
// Used by SecurityHelpers.AuthenticateUser (src/Helpers/SecurityHelpers.cs) to attach a user name and
// password to the AuthenticationService proxy. In the real product these describe how a SOAP message is
// secured (here: a username token sent over HTTPS); in the stand-in they only carry the token to
// WebServicesClientProtocol, which checks it against its own accounts list.
using System.Collections.Generic;

namespace Microsoft.Web.Services3.Design
{
    public class Policy
    {
        public Policy(params PolicyAssertion[] assertions)
        {
            Assertions = new List<PolicyAssertion>(assertions ?? new PolicyAssertion[0]);
        }

        internal IList<PolicyAssertion> Assertions { get; private set; }
    }

    public abstract class PolicyAssertion
    {
    }

    public class UsernameOverTransportAssertion : PolicyAssertion
    {
        public UsernameTokenProvider UsernameTokenProvider { get; set; }

        public string ServiceActor { get; set; }
    }

    public class UsernameTokenProvider
    {
        public UsernameTokenProvider(string userName, string password)
        {
            UserName = userName;
            Password = password;
        }

        internal string UserName { get; private set; }

        internal string Password { get; private set; }
    }
}
