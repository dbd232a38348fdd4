/*
 * Forwards scanner management calls to two collaborators: the depth limit goes to the engine
 * facade, and reloading and record counts go to the scanner. Both collaborators are required at
 * construction and kept for the manager's lifetime.
 */
namespace BusinessRules.Antivirus.AntivirusScannerService
{
    public class AntivirusScannerManager : IAntivirusScannerManager
    {
        public AntivirusScannerManager(Enterprise.Scanning.Antivirus.IAntivirusEngineFacade antivirusEngineFacade, 
            Updater.BusinessRules.Interfaces.IScanner scanner)
        {
            Enterprise.Common.AdvancedGuard.CheckValuesNotNull(new { AntivirusEngineFacade = antivirusEngineFacade, Scanner = scanner });
            _antivirusEngineFacade = antivirusEngineFacade;
            _scanner = scanner;
        }

        public void SetMaxDepth(int maxDepth)
        {
            // maxDepth is passed on unchanged; this method does not check its range.
            _antivirusEngineFacade.SetMaxDepth(maxDepth);
        }

        public void Reload()
        {
            _scanner.Reload();
        }

        /// <summary>
        /// The count comes straight from the scanner, so it reflects whatever the scanner reports,
        /// for example after Reload.
        /// </summary>
        public int GetRecordsCount()
        {
            return _scanner.GetNumberOfRecords();
        }

        private readonly Enterprise.Scanning.Antivirus.IAntivirusEngineFacade _antivirusEngineFacade;
        private readonly Updater.BusinessRules.Interfaces.IScanner _scanner;
    }
}
