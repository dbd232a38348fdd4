namespace BusinessRules.Antivirus
{
    /// <summary>
    /// Which pipeline a statistics row comes from.
    /// </summary>
    public enum AntivirusStatisticsElementSource
    {
        Transport,
        Mailbox
    }
}
