/*
 * Declares the WCF service contract a client uses to call a remote service for customer checks, ID
 * changes, user login checks, a record count check and IP lookup, each as a request-reply
 * operation.
 */
namespace BRAVONOR.Service116 {
    /// <remarks/>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="Service116.IService1")]
    public interface IService1 {
        
        /// <summary>
        /// The Action and ReplyAction values must match the service's own contract for messages to
        /// be routed to this operation.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService1/CheckCustomer", ReplyAction="http://tempuri.org/IService1/CheckCustomerResponse")]
        int CheckCustomer(string sRenrovelNo, string sVisitId, string sEnterId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService1/ChangeID", ReplyAction="http://tempuri.org/IService1/ChangeIDResponse")]
        int ChangeID(string sRenrovelNo, string sVisitId, string sEnterId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService1/CheckUser", ReplyAction="http://tempuri.org/IService1/CheckUserResponse")]
        string CheckUser(string renrovelNo, string pwd);

        /// <summary>
        /// Returns nothing, but because it is not marked one-way, the caller still waits for the
        /// reply message.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService1/CheckRecordCount", ReplyAction="http://tempuri.org/IService1/CheckRecordCountResponse")]
        void CheckRecordCount();

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService1/GetIP", ReplyAction="http://tempuri.org/IService1/GetIPResponse")]
        string GetIP(string sRenrovelNo, string sEnterId);
    }
}
