/*
 * Contract for an optional component that setup manages. It offers version checks, a hook for
 * normal startup, and install, uninstall and elevation calls that each return an
 * ExtraSetupRerunMode.
 */
using System;

namespace JalneTia.PcSync.Logic.Utilities.Setup
{
    public interface IExtraComponent
    {
        Version GetVerifiedExistingVersion();
        bool HasAcceptableVersionInstalled();
        bool HasLatestVersionInstalled();
        void NormalProgramStartup();
        ExtraSetupRerunMode Install();
        ExtraSetupRerunMode Uninstall();
        ExtraSetupRerunMode IsElevationRequired();
    }
}
