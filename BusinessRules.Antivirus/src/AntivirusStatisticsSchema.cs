/*
 * One statistics record per scanned message, filled in by StatisticsWriter: the four Key
 * properties (source, server, verdict and filter action) identify the group, and Count and Size
 * are marked as counter and accumulator values.
 */
using System;
using BusinessRules.Antivirus.AntivirusScannerService;
using Enterprise.Scanning.Antivirus;
using Enterprise.Statistics;
using InterceptorContext;

namespace BusinessRules.Antivirus
{
    [Serializable]
    [StatisticsComponent]
    public class AntivirusStatisticsSchema
    {
        [Key]
        public AntivirusStatisticsElementSource Source { get; set; }

        [Key]
        public string ServerIdentifier { get; set; }

        [Key]
        public AntivirusScanResult Verdict { get; set; }

        [Key]
        public FilterAction Action { get; set; }

        [Counter]
        public ulong Count { get; set; }

        [Accumulator]
        public ulong Size { get; set; }
    }
}
