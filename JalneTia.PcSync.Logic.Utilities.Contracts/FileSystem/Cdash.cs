/*
 * Holds a 32-byte value in two forms: the raw bytes and 43 characters of URL-safe Base64, in which
 * '+' and '/' become '-' and '_' and the padding is dropped. Each constructor checks its input and
 * sets both forms. ConvertToHex builds a third form, in lowercase hex.
 */
using System;

namespace JalneTia.PcSync.Logic.Utilities.Contracts.FileSystem
{
    public class Cdash
    {
        private readonly byte[] cdashBytes;

        public Cdash(byte[] cdashBytes)
        {
            if (cdashBytes == null)
            {
                throw new ArgumentNullException("cdashBytes");
            }
            if (cdashBytes.Length != 32)
            {
                throw new ArgumentException("invalid cdash bytes count (32 bytes expected)", "cdashBytes");
            }
            this.cdashBytes = cdashBytes;
            // Base64 turns 32 bytes into 44 characters that end in one '=', so trimming leaves
            // exactly the 43 characters that the string constructor requires.
            Cdash64 = Convert.ToBase64String(cdashBytes).Replace('+', '-').Replace('/', '_').TrimEnd('=');
        }

        public Cdash(string cdash64)
        {
            if (cdash64 == null)
            {
                throw new ArgumentNullException("cdash64");
            }
            if (cdash64.Length != 43)
            {
                throw new ArgumentException("invalid cdash64 char count (43 chars expected)", "cdash64");
            }
            try
            {
                // Adding one '=' restores the padded 44-character form, which always decodes to 32
                // bytes.
                cdashBytes = Convert.FromBase64String(cdash64.Replace('-', '+').Replace('_', '/') + "=");
            }
            catch (Exception)
            {
                throw new ArgumentException("invalid cdash64 content", "cdash64");
            }
            Cdash64 = cdash64;
        }

        public byte[] Bytes
        {
            // The getter returns a copy, so callers cannot change the stored bytes through it.
            get { return cdashBytes.Clone() as byte[]; }
        }

        public string Cdash64 { get; }

        public string ConvertToHex()
        {
            var hex = new System.Text.StringBuilder();
            foreach (byte b in cdashBytes)
            {
                // Each byte gives two lowercase digits, so the result is 64 characters.
                hex.Append(b.ToString("x2", System.Globalization.CultureInfo.InvariantCulture));
            }
            return hex.ToString();
        }
    }
}
