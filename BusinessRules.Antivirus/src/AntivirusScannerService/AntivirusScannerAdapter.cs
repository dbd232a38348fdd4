/*
 * Exposes a pool of IAntivirusScannerManager objects as an IScanner: Reload and GetNumberOfRecords
 * hand a lambda to the base class's ExecuteAction or ExecuteFunc, which work with the pool given
 * at construction, while Lock and Unlock have no effect.
 */
using BusinessRules.Scanning;
using Enterprise.Common.Patterns.ObjectsPooling;

namespace BusinessRules.Antivirus.AntivirusScannerService
{
    using Updater.BusinessRules.Interfaces;

    public class AntivirusScannerAdapter : ObjectsPoolAdapterBase<IAntivirusScannerManager>, IScanner
    {
        public AntivirusScannerAdapter(IObjectsPool<IAntivirusScannerManager> objectsPool)
            : base(objectsPool)
        {
        }

        public void Lock()
        {
            //do nothing
        }

        public void Unlock()
        {
            //do nothing
        }

        #region IScanner Members

        public void Reload()
        {
            ExecuteAction(scanner => scanner.Reload());
        }

        public int GetNumberOfRecords()
        {
            return ExecuteFunc(scanner => scanner.GetRecordsCount());
        }

        #endregion
    }
}
