using Common;
using Enterprise.Common;
using Enterprise.Statistics;

namespace BusinessRules.Antivirus.OnScanActions
{
    /// <summary>
    /// The statistics writer of the mailbox start, over the data sink it is given.
    /// </summary>
    public sealed class MailboxStatisticsWriter : StatisticsWriter
    {
        private readonly IComponentDataSink _statisticsDataSink;

        public MailboxStatisticsWriter(IExchangeServerIdentityProvider exchangeServerIdentityProvider, IComponentDataSink statisticsDataSink)
            : base(AntivirusStatisticsElementSource.Mailbox, exchangeServerIdentityProvider)
        {
            _statisticsDataSink = Guard.GetNotNull(statisticsDataSink, "statisticsDataSink");
        }

        protected override IComponentDataSink GetStatisticsDataSink()
        {
            return _statisticsDataSink;
        }
    }
}
