/*
 * Exposes named WPF styles as properties, all looked up in one resource dictionary built in the
 * constructor. The branded Styles.xaml is loaded, with its URI taken from branding or fixed when
 * running in the designer, and the core Styles.xaml is merged into it. WPF searches a dictionary's
 * own entries before its merged ones. A branded style therefore overrides a core style with the
 * same key, and keys the branding lacks fall back to core.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using SharedCode;
using SharedCode.Interfaces;

namespace SmartDriveSync.Models
{
    public class StyleLocator : DependencyObject
    {
        public StyleLocator(IBranding branding)
        {
            string stylesUri;
            // In the designer, the branding lookup is skipped and a fixed pack URI is used.
            if (!Ide.DesignMode)
            {
                stylesUri = branding.GetBrandingValue<string>("StylesUri");
            }
            else
            {
                stylesUri = "/Branding.deDE.RenveNor;component/Styles.xaml";
            }

            // RelativeOrAbsolute accepts both relative pack URIs like the ones here and absolute
            // ones from branding. Setting Source loads the XAML at once, so an unresolvable URI
            // makes the constructor throw.
            var brandingDictionary = new ResourceDictionary
            {
                Source = new Uri(stylesUri, UriKind.RelativeOrAbsolute),
            };

            var coreStyles = new ResourceDictionary
            {
                Source = new Uri("/CoreBranding;component/Styles.xaml", UriKind.RelativeOrAbsolute),
            };

            brandingDictionary.MergedDictionaries.Add(coreStyles);

            this.BrandingDictionary = brandingDictionary;
        }

        public Style HoverUnderlineStyle
        {
            get
            {
                // The getters do a lookup on every access. A missing key gives null, while a
                // resource of another type under the key throws InvalidCastException.
                return (Style) this.BrandingDictionary["HoverUnderlineStyle"];
            }
        } 
        
        public Style ConfigHeadlineTextStyle
        {
            get
            {
                return (Style) this.BrandingDictionary["ConfigHeadlineTextStyle"];
            }
        }

        public Style ConfigBodyTextStyle
        {
            get
            {
                return (Style) this.BrandingDictionary["ConfigBodyTextStyle"];
            }
        }

        public Style ConfigLabelTextStyle
        {
            get
            {
                return (Style) this.BrandingDictionary["ConfigLabelTextStyle"];
            }
        }

        public Style ConfigRadioTextStyle
        {
            get
            {
                // Each key string must match the key used in the style files; a mismatch silently
                // yields null.
                return (Style)this.BrandingDictionary["ConfigRadioTextStyle"];
            }
        }

        public Style TextStyle
        {
            get
            {
                return (Style) this.BrandingDictionary["TextStyle"];
            }
        }

        public Style InfoCheckBoxStyle
        {
            get
            {
                return (Style) this.BrandingDictionary["InfoCheckBoxStyle"];
            }
        }

        public Style ButtonOkCancelStyle
        {
            get
            {
                return (Style) this.BrandingDictionary["ButtonOkCancelStyle"];
            }
        }

        public Style DocumentViewerStyle
        {
            get
            {
                return (Style) this.BrandingDictionary["DocumentViewerStyle"];
            }
        }

        public Style CustomButton
        {
            get
            {
                return (Style) this.BrandingDictionary["CustomButton"];
            }
        }

        public Style CustomHiddenButton
        {
            get
            {
                return (Style) this.BrandingDictionary["CustomHiddenButton"];
            }
        }

        public Style ProgressBarStyle
        {
            get
            {
                return (Style) this.BrandingDictionary["ProgressBarStyle"];
            }
        }

        public Style TextBoxStyle
        {
            get
            {
                return (Style)this.BrandingDictionary["TextBoxStyle"];
            }
        }

        public Style HelpToolTipStyle
        {
            get
            {
                return (Style)this.BrandingDictionary["HelpToolTipStyle"];
            }
        }

        public Style MessageHeadlineTextStyle
        {
            get
            {
                return (Style)this.BrandingDictionary["MessageHeadlineTextStyle"];
            }
        }

        public Style MessageBodyTextStyle
        {
            get
            {
                return (Style)this.BrandingDictionary["MessageBodyTextStyle"];
            }
        }

        /// <summary>
        /// Set once in the constructor and read by every style getter.
        /// </summary>
        private ResourceDictionary BrandingDictionary { get; set; }
    }
}
