namespace Enterprise.Licensing
{
    /// <summary>
    /// The licensing component's answer: whether the product may work and, if not, why.
    /// </summary>
    public class LicensingStatusInfo
    {
        public bool IsFunctional { get; set; }
        public InvalidityReason InvalidityReason { get; set; }
        public LicenseKeyInfo ActiveKey { get; set; }
    }
}
