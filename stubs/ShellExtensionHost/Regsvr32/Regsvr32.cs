// Stand-in for Windows' regsvr32.exe running the shell extension DLL's own DllRegisterServer or
// DllUnregisterServer: the real DLLs are native COM servers that are not in this repo, and there
// is no COM here. It writes, or with /u removes, the registry entries that registration makes for
// the four overlay handlers, the ones OverlayIconHandlerRegistrationVerifier checks. As on
// Windows, a 32-bit DLL on a 64-bit OS is registered under Wow6432Node.
// Usage: regsvr32 [/u] [/s] "dll path"; the exit code is 0 on success.
namespace ShellExtensionHost
{
    using System;
    using System.Linq;
    using System.Reflection;

    using JalneTia.PcSync.Logic.Utilities.Registry;
    using JalneTia.PcSync.Logic.Utilities.Setup;

    public static class Regsvr32
    {
        public static int Main(string[] args)
        {
            var unregister = args.Contains("/u");
            var dllPath = args.Single(argument => argument != "/u" && argument != "/s");
            var registerIn32BitView = Environment.Is64BitOperatingSystem && AssemblyName.GetAssemblyName(dllPath).ProcessorArchitecture == ProcessorArchitecture.X86;
            var software = registerIn32BitView ? ShellExtensionConstants.BaseKeySoftwareWow6432 : ShellExtensionConstants.BaseKeySoftware;
            var classes = registerIn32BitView ? ShellExtensionConstants.BaseKeyClassesWow6432 : ShellExtensionConstants.BaseKeyClasses;
            var approved = software + @"\Microsoft\Windows\CurrentVersion\Shell Extensions\Approved";
            var registry = new RegistryService();

            foreach (var handler in ShellExtensionConstants.IconOverlayHandlers)
            {
                var classKey = classes + @"\" + handler.Key;
                var identifierKey = software + @"\Microsoft\Windows\CurrentVersion\Explorer\ShellIconOverlayIdentifiers\" + handler.Value;
                if (unregister)
                {
                    registry.DeleteSubKeyTree(classKey);
                    registry.DeleteSubKeyTree(identifierKey);
                    registry.DeleteValue(approved, handler.Key);
                }
                else
                {
                    registry.SetStringValue(classKey + @"\InprocServer32", string.Empty, dllPath);
                    registry.SetStringValue(classKey + @"\InprocServer32", "ThreadingModel", "Apartment");
                    registry.SetStringValue(identifierKey, string.Empty, handler.Key);
                    registry.SetStringValue(approved, handler.Key, handler.Value);
                }
            }

            return 0;
        }
    }
}
