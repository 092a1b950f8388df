/*
 * Turns a byte count into a short size label in 1024-based units, trying KB, then MB, then GB, and
 * finally TB. At each unit a two-decimal form is kept if the whole label is at most 8 characters,
 * otherwise a whole-number form if it is at most 6, otherwise the next larger unit is tried. The
 * TB form has no length limit. The decimal separator follows the current culture.
 */
using System.Globalization;

namespace SmartDriveSync.Models
{
    public class ByteUnitsFormatter : IByteUnitsFormatter
    {
        /// <summary>
        /// These are binary multiples: 1 KB is 1024 bytes, 1 MB is 1,048,576 bytes, and so on up to
        /// TB.
        /// </summary>
        private const ulong KbFactor = 1024;
        private const ulong MbFactor = KbFactor * 1024;
        private const ulong GbFactor = MbFactor * 1024;
        private const ulong TbFactor = GbFactor * 1024;

        public string Format(ulong byteCount)
        {
            // Zero gets a fixed label instead of "0.00 KB".
            if (byteCount == 0)
            {
                return "0 KB";
            }

            // first try KB
            double dblCount = byteCount / (double)KbFactor;
            var strFormattedCount = string.Format(CultureInfo.CurrentCulture, "{0:F2} KB", dblCount);

            // Example: 1536 bytes gives 1.5, formatted as "1.50 KB" (7 characters), which is
            // returned here.
            if (strFormattedCount.Length <= 8)
            {
                return strFormattedCount;
            }

            strFormattedCount = string.Format(CultureInfo.CurrentCulture, "{0:F0} KB", dblCount);

            // Example: 512,000 bytes is exactly 500 KB. "500.00 KB" has 9 characters, but "500 KB"
            // has 6 and is returned. Anything that rounds to 1000 KB or more falls through to MB.
            if (strFormattedCount.Length <= 6)
            {
                return strFormattedCount;
            }

            // second try MB
            dblCount = byteCount / (double)MbFactor;
            // Example: 2,000,000 bytes is 1953.125 KB, too long in both KB forms ("1953.13 KB",
            // "1953 KB"), so it becomes "1.91 MB" here.
            strFormattedCount = string.Format(CultureInfo.CurrentCulture, "{0:F2} MB", dblCount);

            if (strFormattedCount.Length <= 8)
            {
                return strFormattedCount;
            }

            strFormattedCount = string.Format(CultureInfo.CurrentCulture, "{0:F0} MB", dblCount);

            if (strFormattedCount.Length <= 6)
            {
                return strFormattedCount;
            }

            // third try GB
            dblCount = byteCount / (double)GbFactor;
            strFormattedCount = string.Format(CultureInfo.CurrentCulture, "{0:F2} GB", dblCount);

            if (strFormattedCount.Length <= 8)
            {
                return strFormattedCount;
            }

            strFormattedCount = string.Format(CultureInfo.CurrentCulture, "{0:F0} GB", dblCount);

            if (strFormattedCount.Length <= 6)
            {
                return strFormattedCount;
            }

            // fourth try TB
            dblCount = byteCount / (double)TbFactor;
            strFormattedCount = string.Format(CultureInfo.CurrentCulture, "{0:F2} TB", dblCount);

            if (strFormattedCount.Length <= 8)
            {
                return strFormattedCount;
            }

            // This is the last resort with no length check, so very large counts give labels such
            // as "2048 TB".
            return string.Format(CultureInfo.CurrentCulture, "{0:F0} TB", dblCount);
        }
    }
}
