namespace Enterprise.Configuration.Subsets.Logging
{
    /// <summary>
    /// The settings of a rolling file log that may change at run time.
    /// </summary>
    public interface ILoggerSettings
    {
        int FileSizeLimitInMb { get; }
        int TotalFileSizeLimitInMb { get; }
        RollCondition RollCondition { get; }
    }
}
