namespace Enterprise.Common
{
    /// <summary>
    /// Zip compression level; the values are the zip writer's own codes.
    /// </summary>
    public enum DeflateOption : byte
    {
        Normal = 0
    }
}
