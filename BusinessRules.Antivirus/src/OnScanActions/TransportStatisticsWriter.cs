using Common;
using Enterprise.Common;
using Enterprise.Statistics;

namespace BusinessRules.Antivirus.OnScanActions
{
    /// <summary>
    /// The statistics writer of the transport start, over the data sink it is given.
    /// </summary>
    public sealed class TransportStatisticsWriter : StatisticsWriter
    {
        private readonly IComponentDataSink _statisticsDataSink;

        public TransportStatisticsWriter(IExchangeServerIdentityProvider exchangeServerIdentityProvider, IComponentDataSink statisticsDataSink)
            : base(AntivirusStatisticsElementSource.Transport, exchangeServerIdentityProvider)
        {
            _statisticsDataSink = Guard.GetNotNull(statisticsDataSink, "statisticsDataSink");
        }

        protected override IComponentDataSink GetStatisticsDataSink()
        {
            return _statisticsDataSink;
        }
    }
}
