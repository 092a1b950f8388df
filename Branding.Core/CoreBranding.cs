using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Packaging;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Xps.Packaging;

namespace Branding.Core
{
    /// <summary>
    /// Base of every branding plug-in: keeps the branding's resources by key and hands them out
    /// as the type the caller asks for.
    /// </summary>
    public class CoreBranding
    {
        private readonly Dictionary<string, object> brandingValues = new Dictionary<string, object>();

        /// <summary>
        /// Returns the value under the key as T. An image or icon asked for as ImageSource and an
        /// XPS package (byte[]) asked for as FixedDocument are converted; a missing key, or a value
        /// that is neither T nor convertible to it, gives default(T).
        /// </summary>
        public T GetBrandingValue<T>(string resourceKey)
        {
            object value;
            if (!this.brandingValues.TryGetValue(resourceKey, out value) || value == null)
            {
                return default(T);
            }

            if (value is T)
            {
                return (T)value;
            }

            var converted = ConvertToWpfType(value, typeof(T));
            return converted is T ? (T)converted : default(T);
        }

        /// <summary>
        /// Adds every entry of the resource set; an entry replaces a value with the same key.
        /// </summary>
        protected void AddBrandingResourcesToCore(ResourceSet resourceSet)
        {
            foreach (DictionaryEntry entry in resourceSet)
            {
                this.brandingValues[(string)entry.Key] = entry.Value;
            }
        }

        /// <summary>
        /// Kept out of GetBrandingValue (and not inlined), so WPF is loaded only when an image or a
        /// document is asked for: strings and icons are also read where WPF is missing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static object ConvertToWpfType(object value, Type targetType)
        {
            var icon = value as Icon;
            var image = icon != null ? icon.ToBitmap() : value as Image;
            if (targetType == typeof(ImageSource) && image != null)
            {
                return CreateImageSource(image);
            }

            var bytes = value as byte[];
            if (targetType == typeof(FixedDocument) && bytes != null)
            {
                return CreateFixedDocument(bytes);
            }

            return null;
        }

        private static ImageSource CreateImageSource(Image image)
        {
            using (var stream = new MemoryStream())
            {
                image.Save(stream, ImageFormat.Png);
                stream.Position = 0;

                var bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.StreamSource = stream;
                bitmapImage.EndInit();
                bitmapImage.Freeze();
                return bitmapImage;
            }
        }

        /// <summary>
        /// Opens the XPS package from memory under a new pack URI and returns its first document.
        /// The package stays open, since the document reads its pages from it while shown.
        /// </summary>
        private static FixedDocument CreateFixedDocument(byte[] xps)
        {
            var packageUri = new Uri("memorystream://" + Guid.NewGuid().ToString("N") + ".xps");
            var package = Package.Open(new MemoryStream(xps), FileMode.Open, FileAccess.Read);
            PackageStore.AddPackage(packageUri, package);

            var xpsDocument = new XpsDocument(package, CompressionOption.NotCompressed, packageUri.AbsoluteUri);
            return xpsDocument.GetFixedDocumentSequence().References[0].GetDocument(false);
        }
    }
}
