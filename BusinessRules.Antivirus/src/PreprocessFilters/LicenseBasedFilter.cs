using System;
using Enterprise.Common.Licensing;
using Enterprise.Licensing;
using Enterprise.Common;
using Enterprise.Common.Logging;
using BusinessRules.Scanning;
using BusinessRules.Scanning.Logging;
using Enterprise.Common.Localizing;
using Common;

namespace BusinessRules.Antivirus.PreprocessFilters
{
    /// <summary>
    /// Base class for Antivirus transport and vsapi filters
    /// </summary>
    public abstract class LicenseBasedFilter<TMessage> : StatisticsAwareFilter<TMessage, AntivirusStatisticsSchema>
        where TMessage : InterceptorContext.IMessage, new()
    {
        /// <summary>
        /// Null is accepted here, because the constructor guard checks only the environment and the
        /// resource provider.
        /// </summary>
        private readonly AntivirusStatisticsElementSource _dataSource;
        private readonly IExchangeServerEnvironment _exchangeServerEnvironment;
        private readonly IResourceProvider _resourceProvider;

        /// <summary>
        /// Returns instance of <see cref="ILicensingProvider"/>
        /// </summary>
        /// <returns>Instance of <see cref="ILicensingProvider"/></returns>
        protected abstract ILicensingProvider GetLicensingStatusProvider();

        /// <summary>
        /// Returns instance of <see cref="IComponentLogger{TEventType}"/> where TEventType equals <see cref="LicensingEventType"/>
        /// </summary>
        /// <returns>Instance of <see cref="IComponentLogger{TEventType}"/></returns>
        protected abstract IComponentLogger<LicensingEventType> GetLogger();

        /// <summary>
        /// Initializes new instance of <see cref="LicenseBasedFilter{TMessage}"/>
        /// </summary>
        /// <param name="dataSource">Source of data that used in statistics</param>
        /// <param name="exchangeServerEnvironment">An <see cref="IExchangeServerEnvironment">environment</see> of the server on which Exchange is running</param>
        /// <param name="resourceProvider">An <see cref="IResourceProvider">object</see> that provides access to resources</param>
        protected LicenseBasedFilter(
            AntivirusStatisticsElementSource dataSource, IExchangeServerEnvironment exchangeServerEnvironment, IResourceProvider resourceProvider)
        {
            // The anonymous object lets the guard report each null argument by its own name;
            // dataSource is an enum value and cannot be null.
            AdvancedGuard.CheckValuesNotNull(new { exchangeServerEnvironment, resourceProvider });
            _dataSource = dataSource;
            _exchangeServerEnvironment = exchangeServerEnvironment;
            _resourceProvider = resourceProvider;
        }

        /// <summary>
        /// Check that license is valid
        /// </summary>
        /// <param name="message">The <see cref="TMessage"/> that must be proceeded</param>
        /// <returns><b>true</b> - message must be skipped; otherwise - <b>false</b></returns>
        protected override bool MustMessageBeSkipped(TMessage message)
        {
            // The licensing status is read again for every message, so a change in licence state
            // takes effect on the next message without a restart.
            var licensingStatusInfo =
                GetLicensingStatusProvider().GetLicensingStatusInfo();

            // A null logger is a broken subclass contract, so it throws here rather than letting
            // the message pass or be skipped unlogged.
            var logger = GetLogger().GetNotNull(() => new ContractViolationException("GetLogger() return null"));
            // The status is logged before the verdict for every message, valid licence or not.
            LicenseLogHelper.WriteToLog(logger, licensingStatusInfo, _resourceProvider);
            // Only a status that is not functional skips the message; such a message is counted
            // with a Disabled verdict and a Pass action.
            return licensingStatusInfo.IsFunctional == false;
        }

        /// <summary>
        /// announce statistics;
        /// </summary>
        protected override AntivirusStatisticsSchema GetStatisticsSchema(TMessage message)
        {
            // Skipped messages are recorded as passed with a Disabled verdict, so they show up in
            // the statistics but not as scanned results.
            return
               new AntivirusStatisticsSchema
               {
                   Source = _dataSource,
                   Verdict = Enterprise.Scanning.Antivirus.AntivirusScanResult.Disabled,
                   Action = InterceptorContext.FilterAction.Pass,
                   Size = (ulong)message.Size
               };
        }
    }

}
