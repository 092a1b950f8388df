using System.Security.Cryptography;
using System.Text;
using System;
using System.Globalization;
using System.IO.IsolatedStorage;

namespace UsageInfo
{
    /// <summary>
    /// Helpers for timestamps and hex-encoded hashes used in the tracking URLs.
    /// </summary>
    public static class UtilityFunctions
    {
        /// <summary>
        /// Time minus the first of january in 1970 is the seconds since that date.
        /// </summary>
        public static readonly DateTime Jan1St1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Calculates the milliseconds that passed since midnight the January 1st 1970
        /// </summary>
        /// <returns>Milliseconds</returns>
        public static long GetCurrentMillis ()
        {
            // Example: one second after the 1970 epoch returns 1000; fractions of a millisecond
            // are truncated.
            return (long)(DateTime.UtcNow - Jan1St1970).TotalMilliseconds;
        }

        /// <summary>
        /// Gets the SHA1 hash for a string.
        /// </summary>
        /// <param name="text">Text to get hash for.</param>
        /// <returns>SHA1 hash.</returns>
        public static string GetSHA1Hash(string text)
        {
            SHA1CryptoServiceProvider sha1Hasher = new SHA1CryptoServiceProvider();
            string hashed = string.Empty;

            // ASCII encoding turns each non-ASCII character into '?', so distinct non-ASCII texts
            // can hash the same.
            byte[] array = Encoding.ASCII.GetBytes(text);

            byte[] hashedArray = sha1Hasher.ComputeHash(array);

            foreach (byte item in hashedArray)
            {
                // Each byte becomes two lower-case hex digits, giving a 40-character string for
                // the 20-byte SHA1 hash.
                hashed += item.ToString("x2", CultureInfo.InvariantCulture);
            }

            return hashed;
        }
    }
}
