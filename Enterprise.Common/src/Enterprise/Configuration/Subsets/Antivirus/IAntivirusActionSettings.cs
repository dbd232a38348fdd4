namespace Enterprise.Configuration.Subsets.Antivirus
{
    public interface IAntivirusActionSettings
    {
        AntivirusAction Infected { get; }

        AntivirusRestrictedAction Corrupted { get; }

        AntivirusRestrictedAction Protected { get; }

        /// <summary>
        /// Whether a message is copied to the backup storage before it is changed or blocked.
        /// </summary>
        bool SaveOriginalCopyToBackup { get; }
    }
}
