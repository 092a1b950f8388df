/*
 * Encrypts and decrypts strings with a key bound to this machine, the current account and a
 * product string. The constructor joins the system volume serial number, the lowercased account
 * name with its domain SID, and the product into a passphrase. It derives 23 bytes from that
 * passphrase and Base64-encodes them, and the UTF-8 bytes of that text are the AES key. Text
 * encrypted here therefore decrypts only under the same volume, account and product string. Both
 * directions return an empty string instead of throwing when anything fails.
 */
using System;
using System.Management;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using NLog;
using JalneTia.PcSync.Logic.Utilities.NativeMethods;

namespace SmartDriveSync.Models
{
    internal class PasswordEncryption
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly string key;
        private readonly string product;

        public PasswordEncryption(string strProduct)
        {
            this.product = strProduct;
            // The three parts are joined with hyphens; an empty account key still leaves its
            // separators in place.
            this.key = GenerateAPassKey(GetSystemVolumeSerialNumber() + "-" + GetAccountKey() + "-" + GetApplicationKey());
        }

        public static string GetSystemVolumeSerialNumber()
        {
            // Uses the drive letter of the system directory, e.g. "C" for C:\Windows\system32.
            return GetVolumeSerialNumber(Environment.SystemDirectory.Substring(0, 1));
        }

        public string Encrypt(string str)
        {
            return Encrypt(str, this.key);
        }

        public string Decrypt(string str)
        {
            return Decrypt(str, this.key);
        }

        /// <summary>
        /// The passphrase serves as both password and salt (its ASCII bytes), hashed with SHA1 over
        /// 5 iterations.
        /// </summary>
        private static string GenerateAPassKey(string passphrase)
        {
            string str1 = passphrase;
            string str2 = passphrase;
            var bytes = Encoding.ASCII.GetBytes(str2);
            var pdb = new PasswordDeriveBytes(str1, bytes, "SHA1", 5);
            // 23 bytes encode to 32 Base64 characters: eight 4-character groups, the last padded
            // with one "=". As UTF-8, those characters give exactly the 32-byte key that a KeySize
            // of 256 bits needs.
            return Convert.ToBase64String(pdb.GetBytes(23));
        }

        private static string Encrypt(string plainStr, string keyString)
        {
            try
            {
                // A 128-bit block makes this Rijndael instance AES. ISO10126 padding fills with
                // random bytes, so encrypting the same text twice can give different results.
                RijndaelManaged symmetricKey = new RijndaelManaged
                {
                    KeySize = 256,
                    BlockSize = 128,
                    Mode = CipherMode.ECB,
                    Padding = PaddingMode.ISO10126
                };

                var key = Encoding.UTF8.GetBytes(keyString);
                symmetricKey.Key = key;
                var plaintext = Encoding.UTF8.GetBytes(plainStr);

                // The plaintext is padded up to the next multiple of 16 bytes, adding a full extra
                // block when already aligned, then Base64-encoded. For example, 5 bytes of text
                // become 16 bytes and 24 characters.
                return Convert.ToBase64String(symmetricKey.CreateEncryptor().TransformFinalBlock(plaintext, 0, plaintext.Length));
            }
            catch (Exception ex)
            {
                Logger.Error(ex + " Exception caught.");
                // Even empty plaintext encrypts to one block, so an empty result from Encrypt
                // always marks a failure.
                return string.Empty;
            }
        }

        private static string Decrypt(string encryptedText, string keyString)
        {
            try
            {
                RijndaelManaged symmetricKey = new RijndaelManaged
                {
                    KeySize = 256,
                    BlockSize = 128,
                    Mode = CipherMode.ECB,
                    Padding = PaddingMode.ISO10126
                };

                var key = Encoding.UTF8.GetBytes(keyString);
                symmetricKey.Key = key;
                var decryptor = symmetricKey.CreateDecryptor();
                // Malformed Base64 or a decryption error ends in the catch below and yields an
                // empty string, the same as decrypting an empty plaintext.
                var ciphertext = Convert.FromBase64CharArray(encryptedText.ToCharArray(), 0, encryptedText.Length);

                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(ciphertext, 0, ciphertext.Length));
            }
            catch (Exception ex)
            {
                Logger.Error(ex + " Exception caught.");
                return string.Empty;
            }
        }

        private static string GetVolumeSerialNumber(string drive)
        {
            try
            {
                // Queries WMI's Win32_LogicalDisk by device id, e.g. "C:"; if the query fails, the
                // native lookup is used instead.
                ManagementObject disk = new ManagementObject("win32_logicaldisk.deviceid=\"" + drive + ":\"");
                return disk.Properties["VolumeSerialNumber"].Value.ToString();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return NativeMethods.GetVolumeSerialNumber(drive);
            }
        }

        private static string GetAccountKey()
        {
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            if (identity != null)
            {
                string str1 = identity.Name.ToLowerInvariant();
                if (identity.User != null)
                {
                    string str2 = identity.User.AccountDomainSid.ToString();
                    return str1 + str2;
                }
            }
            // Empty when there is no identity or no user SID.
            return string.Empty;
        }

        private string GetApplicationKey()
        {
            // This is the product string given to the constructor.
            return this.product;
        }
    }
}
