namespace Enterprise.Common.Logging
{
    /// <summary>
    /// Writes data as rows of a CSV log.
    /// </summary>
    public interface ICsvDataLogger<in TData>
    {
        void Write(TData data);
    }
}
