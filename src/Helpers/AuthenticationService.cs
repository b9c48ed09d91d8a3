namespace ZalmeTra.App.Helpers {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.ComponentModel;
    using Microsoft.Web.Services3;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="AuthenticationServiceSoap", Namespace="http://hr.example/services/employee/Authentication/")]
    public class AuthenticationService : Microsoft.Web.Services3.WebServicesClientProtocol {
        private System.Threading.SendOrPostCallback AuthenticateOperationCompleted;
        
        private AuthenticateCompletedEventHandler AuthenticateCompletedEvent;
        
        public AuthenticationService() {
            this.Url = "https://webapi.hr.example/Infra_AuthenticationService";
        }
        
        public event AuthenticateCompletedEventHandler AuthenticateCompleted {
            add {
                this.AuthenticateCompletedEvent += value;
            }
            remove {
                this.AuthenticateCompletedEvent -= value;
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://hr.example/services/employee/Authentication/Authenticate", RequestNamespace="http://hr.example/services/employee/Authentication/", ResponseNamespace="http://hr.example/services/employee/Authentication/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool Authenticate(string ConsumerApplicationID) {
            object[] results = this.Invoke("Authenticate", new object[] {
                        ConsumerApplicationID});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginAuthenticate(string ConsumerApplicationID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("Authenticate", new object[] {
                        ConsumerApplicationID}, callback, asyncState);
        }
        
        public bool EndAuthenticate(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void AuthenticateAsync(string ConsumerApplicationID) {
            this.AuthenticateAsync(ConsumerApplicationID, null);
        }
        
        public void AuthenticateAsync(string ConsumerApplicationID, object userState) {
            if ((this.AuthenticateOperationCompleted == null)) {
                this.AuthenticateOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAuthenticateOperationCompleted);
            }
            this.InvokeAsync("Authenticate", new object[] {
                        ConsumerApplicationID}, this.AuthenticateOperationCompleted, userState);
        }
        
        private void OnAuthenticateOperationCompleted(object arg) {
            if ((this.AuthenticateCompletedEvent != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AuthenticateCompletedEvent(this, new AuthenticateCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class AuthenticateCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal AuthenticateCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public bool Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((bool)(this.results[0]));
            }
        }
    }
}
