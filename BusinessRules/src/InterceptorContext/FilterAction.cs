namespace InterceptorContext
{
    /// <summary>
    /// What the Exchange integration does with a message after the rules ran.
    /// </summary>
    public enum FilterAction
    {
        Pass,
        Block,
        Delete,
        DisableScanning
    }
}
