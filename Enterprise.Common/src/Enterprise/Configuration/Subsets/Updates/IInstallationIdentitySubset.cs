/*
 * Settings subset holding the GUID that identifies this installation.
 */
using System;

namespace Enterprise.Configuration.Subsets.Updates
{
    public interface IInstallationIdentitySubset
    {
        Guid InstallationIdentifier { get; }
    }
}
