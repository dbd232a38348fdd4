using Enterprise.Common.Localizing;

namespace Enterprise.Licensing
{
    /// <summary>
    /// Why a licence is not functional; each value names its resource string.
    /// </summary>
    public enum InvalidityReason
    {
        [LocalizationId("InvalidityReason_None")]
        None,

        [LocalizationId("InvalidityReason_NoKey")]
        NoKey,

        [LocalizationId("InvalidityReason_EvaluationKeyBlackListed")]
        EvaluationKeyBlackListed,

        [LocalizationId("InvalidityReason_DateTicks")]
        DateTicks,

        [LocalizationId("InvalidityReason_BasesModified")]
        BasesModified
    }
}
