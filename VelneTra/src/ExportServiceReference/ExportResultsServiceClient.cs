/*
 * A WCF client proxy forwards result exports to a remote service through the channel that
 * ClientBase opens. The parameterless constructor reads the endpoint from the
 * ExportResultsServiceAddress app setting and raises the receive limit to int.MaxValue.
 */
namespace VelneTra.ExportServiceReference {
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class ExportResultsServiceClient : System.ServiceModel.ClientBase<VelneTra.ExportServiceReference.IExportResultsService>, VelneTra.ExportServiceReference.IExportResultsService {
        
        /// <summary>
        /// Uses the address in app setting ExportResultsServiceAddress.
        /// </summary>
        public ExportResultsServiceClient() : 
                base(new System.ServiceModel.BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue },
                     new System.ServiceModel.EndpointAddress(System.Configuration.ConfigurationManager.AppSettings["ExportResultsServiceAddress"])) {
        }
        
        public ExportResultsServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }

        /// <summary>
        /// Makes one synchronous call on the channel and passes the service's boolean reply back
        /// unchanged.
        /// </summary>
        public bool ExportResults(string data) {
            return base.Channel.ExportResults(data);
        }
    }
}
