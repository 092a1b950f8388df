/*
 * Keeps the user's name, password, last quota and hashed account id in memory and in a per-product
 * key under the current user's registry hive. The constructor loads all four once, if the key
 * exists, and decrypts the password. Each setter updates its field and writes only that value
 * straight back, creating the key if needed. The password is stored only in encrypted form,
 * through a PasswordEncryption built from the product name.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using Microsoft.Win32;
using NLog;
using SharedCode.Interfaces;

namespace SmartDriveSync.Models.Settings
{
	using System.Globalization;

	public class UserConfiguration : IUserConfiguration
	{
	    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		private const string RegNameUserName = "UserName";
		private const string RegNamePassword = "Password";
		private const string RegNameLastQuota = "LastQuota";
		private const string RegNameHashedUasAccountId = "HashedUasAccountId";

		private readonly PasswordEncryption crypt;
		private readonly string regKeyName;

		private string userName;
		private string password;
		private ulong lastQuota;
		private string hashedUasAccountId;

		public UserConfiguration(IApplication application)
		{
			Logger.Info("+++");
			crypt = new PasswordEncryption(application.ProductName);

			// For example, a product named Sync gives the key HKCU\Software\Sync.
			regKeyName = @"Software\" + application.ProductName;

			RegistryKey rk = Registry.CurrentUser.OpenSubKey(regKeyName);
			// Without the key every field keeps its default: null strings and a quota of 0.
			if(rk != null)
			{
				userName = SystemRegistry.GetStringValue(rk, RegNameUserName);
				// A missing password is read as an empty string before it is decrypted.
				password = crypt.Decrypt(SystemRegistry.GetStringValue(rk, RegNamePassword));

                try
                {
                    // The quota is read as text. A missing value parses as 0, and text that is not
                    // a number or is larger than a ulong also gives 0.
                    lastQuota = ulong.Parse(SystemRegistry.GetStringValue(rk, RegNameLastQuota, "0"), CultureInfo.InvariantCulture);
                }
                catch (FormatException)
                {
                    lastQuota = 0;
                }
                catch (OverflowException)
                {
                    lastQuota = 0;
                }

				hashedUasAccountId = SystemRegistry.GetStringValue(rk, RegNameHashedUasAccountId);

				rk.Close();
			}
			Logger.Info("---");
		}

		public string UserName
		{
			get
			{
				return userName;
			}
			set
			{
				Logger.Info("+++");
				userName = value;

				// CreateSubKey opens the key for writing and creates it if it does not exist.
				RegistryKey rk = Registry.CurrentUser.CreateSubKey(regKeyName);
				if(rk != null)
				{
					rk.SetValue(RegNameUserName, userName);
					rk.Close();
				}
				Logger.Info("---");
			}
		}

		public string Password
		{
			get
			{
				return password;
			}
			set
			{
				Logger.Info("+++");
				password = value;

				RegistryKey rk = Registry.CurrentUser.CreateSubKey(regKeyName);
				if(rk != null)
				{
					rk.SetValue(RegNamePassword, crypt.Encrypt(password));
					rk.Close();
				}
				Logger.Info("---");
			}
		}

        public ulong LastQuota
        {
            get
            {
                return lastQuota;
            }
            set
            {
                Logger.Info("+++");
                lastQuota = value;

                RegistryKey rk = Registry.CurrentUser.CreateSubKey(regKeyName);
                if (rk != null)
                {
                    // SetValue stores a ulong as its string form, which matches the string that
                    // the constructor parses.
                    rk.SetValue(RegNameLastQuota, lastQuota);
                    rk.Close();
                }
                Logger.Info("---");
            }
        }

        public string HashedUasAccountId
        {
            get
            {
                return hashedUasAccountId;
            }
            set
            {
                Logger.Info("+++");
                hashedUasAccountId = value;

                RegistryKey rk = Registry.CurrentUser.CreateSubKey(regKeyName);
                if (rk != null)
                {
                    rk.SetValue(RegNameHashedUasAccountId, hashedUasAccountId);
                    rk.Close();
                }
                Logger.Info("---");
            }
        }
    }
}
