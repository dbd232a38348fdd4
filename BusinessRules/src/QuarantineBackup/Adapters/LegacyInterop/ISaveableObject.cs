using Enterprise.ObjectStore;

namespace QuarantineBackup.Adapters.LegacyInterop
{
    /// <summary>
    /// An object for the backup storage: named properties and the stored content, written by <see cref="Save"/>.
    /// </summary>
    public interface ISaveableObject
    {
        object this[string propertyName] { set; }

        IStoreObject ObjectInStore { set; }

        void Save();
    }
}
