namespace QuarantineBackup.Adapters.LegacyInterop
{
    /// <summary>
    /// The backup storage's client: creates objects to fill and save.
    /// </summary>
    public interface IBackupObjectInserter
    {
        ISaveableObject CreateSaveableObject();
    }
}
