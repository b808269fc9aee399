/*
 * Client proxy for the IService1 contract. It inherits channel creation from ClientBase, and each
 * method passes its arguments unchanged to the channel and returns the service's reply. The
 * constructors decide how the channel is set up: from a named endpoint in configuration,
 * optionally with a different address, or from an explicit binding and address.
 */
namespace BRAVONOR.Service116 {
    
    
    /// <summary>
    /// ClientBase 的包装器。
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    public class Service1Client : System.ServiceModel.ClientBase<IService1>, IService1 {
        
        /// <summary>
        /// Uses the endpoint configured for IService1. If the configuration has none, or has
        /// several such endpoints, construction fails.
        /// </summary>
        public Service1Client() {
        }
        
        public Service1Client(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public Service1Client(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public Service1Client(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public Service1Client(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public int CheckCustomer(string sRenrovelNo, string sVisitId, string sEnterId) {
            return base.Channel.CheckCustomer(sRenrovelNo, sVisitId, sEnterId);
        }
        
        public int ChangeID(string sRenrovelNo, string sVisitId, string sEnterId) {
            return base.Channel.ChangeID(sRenrovelNo, sVisitId, sEnterId);
        }
        
        public string CheckUser(string renrovelNo, string pwd) {
            return base.Channel.CheckUser(renrovelNo, pwd);
        }
        
        public void CheckRecordCount() {
            base.Channel.CheckRecordCount();
        }
        
        public string GetIP(string sRenrovelNo, string sEnterId) {
            return base.Channel.GetIP(sRenrovelNo, sEnterId);
        }
    }
}
