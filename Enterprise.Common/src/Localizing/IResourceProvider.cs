namespace Enterprise.Common.Localizing
{
    /// <summary>
    /// Gives the text of a resource string by its id.
    /// </summary>
    public interface IResourceProvider
    {
        string GetString(string id);
    }
}
