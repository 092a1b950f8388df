/*
 * Builds the shell-extension deployment component and wires it with new registry, process, file
 * system and JSON services, an install helper and an overlay icon registration verifier. The
 * brand, version and name checked at construction are passed on to that component.
 */
namespace JalneTia.PcSync.Logic.Utilities.Setup
{
    using System;

    using Json;

    using Processes;

    using Utilities.FileSystem;

    public class ExtraComponentFactory : IExtraComponentFactory
    {
        private readonly string brand;

        private readonly string productVersion;

        private readonly string productName;

        public ExtraComponentFactory(string brand, string productVersion, string productName)
        {
            // Empty strings are rejected just like null, each throwing ArgumentNullException.
            if (string.IsNullOrEmpty(brand))
            {
                throw new ArgumentNullException("brand");
            }

            if (string.IsNullOrEmpty(productVersion))
            {
                throw new ArgumentNullException("productVersion");
            }

            if (string.IsNullOrEmpty(productName))
            {
                throw new ArgumentNullException("productName");
            }

            this.brand = brand;
            this.productVersion = productVersion;
            this.productName = productName;
        }

        /// <summary>
        /// Each call creates fresh service instances and a fresh install helper, so returned
        /// components share no service objects.
        /// </summary>
        public IExtraComponent CreateShellExtensionComponent()
        {
            var installHelper = new InstallHelper(new JsonService(), new ProcessService(), new FileSystemService(), this.productName, this.productVersion);
            var verifier = new OverlayIconHandlerRegistrationVerifier(new Utilities.Registry.RegistryService(), new ProcessService());

            return new ShellExtensionDeployment(new Utilities.Registry.RegistryService(), new ProcessService(), new FileSystemService(), installHelper, verifier, this.brand, this.productVersion, this.productName);
        }
    }
}
