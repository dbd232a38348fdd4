using System;
using Enterprise.Common;
using Enterprise.Common.Localizing;

namespace Enterprise.Notifications.Providers
{
    /// <summary>
    /// Adds what every notification may tell: the computer it comes from and the time it is made.
    /// </summary>
    public abstract class CommonInformationEntityProviderBase : EntityProviderBase
    {
        private const string ComputerName = "COMPUTER_NAME";
        private const string CurrentDateTime = "DATE_TIME";

        protected CommonInformationEntityProviderBase(IEntityValueProvider baseProvider, IResourceProvider resourceProvider)
            : base(baseProvider)
        {
            Guard.CheckNotNull(resourceProvider, "resourceProvider");

            RegisterGetProperty(ComputerName, () => Environment.MachineName);
            RegisterGetProperty(CurrentDateTime, () => DateTime.Now.ToString());
        }
    }
}
