namespace VelneTra.ExportServiceReference
{
    using System.CodeDom.Compiler;
    using System.ServiceModel;


    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [ServiceContractAttribute(ConfigurationName="ExportServiceReference.IExportResultsService")]
    public interface IExportResultsService
    {
        
        [OperationContractAttribute(Action="http://tempuri.org/IExportResultsService/ExportResults", ReplyAction="http://tempuri.org/IExportResultsService/ExportResultsResponse")]
        bool ExportResults(string data);
    }
}
