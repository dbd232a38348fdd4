namespace Updater.BusinessRules.Interfaces
{
    /// <summary>
    /// What the updater asks of the scanner after it has changed the bases.
    /// </summary>
    public interface IScanner
    {
        void Reload();

        int GetNumberOfRecords();
    }
}
