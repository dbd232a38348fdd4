/*
 * Filters the scanned-object descriptions that a scan context has collected, either by verdict
 * type (infected, suspected, corrupted, protected) or by the action taken on the object (deleted,
 * cleaned). Each public method passes a predicate to GetObjects, which checks its arguments and
 * returns a Where query over context.Objects. The query is deferred, so enumerating it later also
 * sees objects added to the collection after the call. Type and action are tested by separate
 * predicates on separate fields, so one object can show up both in a type query and in an action
 * query.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BusinessRules.Antivirus
{
    public static class AntivirusMessageScanContextExtension
    {
        public static IEnumerable<ScannedObjectDescription> GetInfectedObjects<T>(this IAntivirusMessageScanContext<T, AntivirusScannerService.AntivirusScannerResult> context)
        {
            return GetObjects(context, _ => _.ObjectType == ScannedObjectType.Infected);
        }

        public static IEnumerable<ScannedObjectDescription> GetSuspectedObjects<T>(this IAntivirusMessageScanContext<T, AntivirusScannerService.AntivirusScannerResult> context)
        {
            return GetObjects(context, _ => _.ObjectType == ScannedObjectType.Suspected);
        }

        public static IEnumerable<ScannedObjectDescription> GetCorruptedObjects<T>(this IAntivirusMessageScanContext<T, AntivirusScannerService.AntivirusScannerResult> context)
        {
            return GetObjects(context, _ => _.ObjectType == ScannedObjectType.Corrupted);
        }

        public static IEnumerable<ScannedObjectDescription> GetProtectedObjects<T>(this IAntivirusMessageScanContext<T, AntivirusScannerService.AntivirusScannerResult> context)
        {
            return GetObjects(context, _ => _.ObjectType == ScannedObjectType.Protected);
        }

        public static IEnumerable<ScannedObjectDescription> GetDeletedObjects<T>(this IAntivirusMessageScanContext<T, AntivirusScannerService.AntivirusScannerResult> context)
        {
            // Unlike the four methods above, this one and GetCleanedObjects filter on Action
            // rather than ObjectType.
            return GetObjects(context, _ => _.Action == ScannedObjectAction.Deleted);
        }

        public static IEnumerable<ScannedObjectDescription> GetCleanedObjects<T>(this IAntivirusMessageScanContext<T, AntivirusScannerService.AntivirusScannerResult> context)
        {
            return GetObjects(context, _ => _.Action == ScannedObjectAction.Cleaned);
        }
        /// <summary>
        /// This is not an iterator method, so the null check runs as soon as it is called, while
        /// the predicate runs only when the result is enumerated.
        /// </summary>
        private static IEnumerable<ScannedObjectDescription> GetObjects<T>(IAntivirusMessageScanContext<T, AntivirusScannerService.AntivirusScannerResult> context,
            Predicate<ScannedObjectDescription> predicate)
        {
            Enterprise.Common.AdvancedGuard.CheckValuesNotNull(new { context, predicate });

            // The lambda adapts the Predicate to the Func that Where expects.
            return context.Objects.Where(_ => predicate(_));
        }
    }
}
