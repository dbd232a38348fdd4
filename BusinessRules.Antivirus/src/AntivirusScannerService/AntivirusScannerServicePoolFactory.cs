using System;
using System.Linq;
using Configuration.SecurityForExchange.Antivirus;
using Enterprise.Common;
using Enterprise.Common.Logging;
using Enterprise.Common.Patterns.ObjectsPooling;
using Enterprise.ObjectStore;
using Enterprise.Scanning.Antivirus;

namespace BusinessRules.Antivirus.AntivirusScannerService
{
    /// <summary>
    /// Makes the pool of scanner services the processors scan through: one service a processor,
    /// each over the one engine and with the exclusion settings given.
    /// </summary>
    public static class AntivirusScannerServicePoolFactory
    {
        public static IObjectsPool<IAntivirusScannerService> Create(IObjectStore objectStore, IAntivirusEngineFacade antivirusEngineFacade,
            IComponentLogger componentLogger, IAntivirusExclusionSettings3 exclusionSettings)
        {
            AdvancedGuard.CheckValuesNotNull(new { objectStore, antivirusEngineFacade, componentLogger, exclusionSettings });

            return new ObjectsPool<IAntivirusScannerService>(Enumerable.Range(0, Environment.ProcessorCount).Select(index =>
                new AntivirusScannerService(objectStore, antivirusEngineFacade, componentLogger) { ExclusionSettings = exclusionSettings }).ToList());
        }
    }
}
