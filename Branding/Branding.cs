/*
 * Loads this project's resources for the current UI culture into the core branding store, and
 * answers IBranding lookups from that store.
 */
using Branding.Core;
using SharedCode.Interfaces;
using System.Resources;

namespace Branding
{
    public class Branding : CoreBranding, IBranding
    {
        public Branding()
        {
            // The two true arguments let GetResourceSet load the set if it is not cached yet and
            // fall back to parent cultures.
            AddBrandingResourcesToCore(global::Branding.Properties.Resources.ResourceManager.GetResourceSet(
                System.Globalization.CultureInfo.CurrentUICulture, true, true));
        }

        T IBranding.GetBrandingValue<T>(string resourceKey)
        {
            return base.GetBrandingValue<T>(resourceKey);
        }
    }
}
