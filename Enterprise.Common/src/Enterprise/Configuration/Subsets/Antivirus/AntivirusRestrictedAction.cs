namespace Enterprise.Configuration.Subsets.Antivirus
{
    /// <summary>
    /// What to do with a message holding an object that cannot be scanned (corrupted or password
    /// protected).
    /// </summary>
    public enum AntivirusRestrictedAction
    {
        Pass,
        Block
    }
}
