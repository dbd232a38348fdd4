namespace Enterprise.Common.Logging
{
    /// <summary>
    /// Gives the event log category number of a category name.
    /// </summary>
    public interface ICategoryCodeLookup
    {
        short GetCategoryCode(string category);
    }
}
