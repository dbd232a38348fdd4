/*
 * Gives the transport licence filter base its licensing provider, licensing-event logger and
 * statistics data sink. Only the server environment and resource provider go to the base
 * constructor. Unlike the mailbox filter, no statistics source is passed here. Each getter returns
 * the stored instance unchanged.
 */
using Common;
using Enterprise.Common;
using Enterprise.Common.Licensing;
using Enterprise.Common.Localizing;
using Enterprise.Common.Logging;
using Enterprise.Licensing;
using Enterprise.Statistics;

namespace BusinessRules.Antivirus.PreprocessFilters
{
    /// <summary>
    /// The licence filter of the transport start, over the licensing component it is given.
    /// </summary>
    public sealed class TransportLicenseFilter : TransportLicenseBasedFilter
    {
        private readonly ILicensingProvider _licensingProvider;
        private readonly IComponentLogger<LicensingEventType> _logger;
        private readonly IComponentDataSink _statisticsDataSink;

        public TransportLicenseFilter(IExchangeServerEnvironment exchangeServerEnvironment, IResourceProvider resourceProvider,
            ILicensingProvider licensingProvider, IComponentLogger<LicensingEventType> logger, IComponentDataSink statisticsDataSink)
            : base(exchangeServerEnvironment, resourceProvider)
        {
            // All three collaborators are checked in one call after the base constructor has taken
            // the environment and resources.
            AdvancedGuard.CheckValuesNotNull(new { licensingProvider, logger, statisticsDataSink });

            _licensingProvider = licensingProvider;
            _logger = logger;
            _statisticsDataSink = statisticsDataSink;
        }

        protected override ILicensingProvider GetLicensingStatusProvider()
        {
            return _licensingProvider;
        }

        protected override IComponentLogger<LicensingEventType> GetLogger()
        {
            return _logger;
        }

        protected override IComponentDataSink GetStatisticsDataSink()
        {
            return _statisticsDataSink;
        }
    }
}
