/*
 * Contract for checking overlay icon handler registrations by class id and display name. The first
 * check takes both the 64-bit and the 32-bit binary path, the second one registry root pair and
 * one binary.
 */
namespace JalneTia.PcSync.Logic.Utilities.Setup
{
    public interface IOverlayIconHandlerRegistrationVerifier
    {
        bool VerifyRegistrationForOverlayIconHandler(string guidString, string displayName,
            string destinationPathExisting64, string destinationPathExisting32);

        bool VerifyRegistrationForSingleOverlayIconHandler(string guidString, string displayName, string baseKeySoftware,
            string baseKeyClasses, string binaryPath);
    }
}
