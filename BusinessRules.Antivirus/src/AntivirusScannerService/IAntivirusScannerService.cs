using System.ServiceModel;

namespace BusinessRules.Antivirus.AntivirusScannerService
{
    /// <summary>
    /// Defines interfaces of the AntivirusScannerService class. 
    /// Represents AV Engine scanning functionality
    /// </summary>
    [ServiceContract]
    public interface IAntivirusScannerService
    {
        /// <summary>
        /// Scans the specified object and returns the results of scanning
        /// </summary>
        /// <param name="scanningParameters">A struct containing parameters of scanning</param>
        /// <returns>Scanning results</returns>
        [OperationContract]
        AntivirusScannerResult Scan(AntivirusScanningParameters scanningParameters);
    }
}
