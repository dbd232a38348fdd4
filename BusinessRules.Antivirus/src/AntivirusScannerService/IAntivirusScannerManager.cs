using System.ServiceModel;

namespace BusinessRules.Antivirus.AntivirusScannerService
{
    /// <summary>
    /// Defines interfaces of the AntivirusScannerManager class. 
    /// Represents AV Engine initialization, reloading and error handling functionality
    /// </summary>
    [ServiceContract]
    public interface IAntivirusScannerManager
    {
        /// <summary>
        /// Sets the maximum depth of scanning
        /// </summary>
        /// <param name="maxDepth">New maximum depth of scanning</param>
        [OperationContract]
        void SetMaxDepth(int maxDepth);

        /// <summary>
        /// Reloads the engine
        /// </summary>
        [OperationContract]
        void Reload();

        /// <summary>
        /// Gets loaded bases records count.
        /// </summary>
        /// <returns>Loaded bases records count.</returns>
        [OperationContract]
        int GetRecordsCount();
    }
}
