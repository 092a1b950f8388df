using System.Drawing;
using System.Globalization;
using SharedCode;
using Xunit;

namespace Tests.Branding
{
    public class BrandingContainerTests
    {
        /// <summary>
        /// The program's lookup: the Branding*.dll beside the program, chosen for a culture that
        /// has no branding of its own, falls back to de-DE and answers strings and tray icons;
        /// a key it does not hold gives null.
        /// </summary>
        [Fact]
        public void ActiveBrandingFallsBackToGermanAndAnswersStringsAndIcons()
        {
            var culture = CultureInfo.CurrentCulture;
            try
            {
                CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
                var branding = new BrandingContainer().GetActiveBranding();

                Assert.NotNull(branding);
                Assert.Equal("de-DE", branding.GetBrandingValue<string>("CultureInfo"));
                Assert.Equal("renvenor", branding.GetBrandingValue<string>("TrackingBrand"));
                Assert.Equal(16, branding.GetBrandingValue<Icon>("sync_ok").Width);
                Assert.Null(branding.GetBrandingValue<string>("NoSuchKey"));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }
    }
}
