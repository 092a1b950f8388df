/*
 * Static helpers that read and write booleans, integers and strings in an open registry key. A
 * true boolean is stored as the integer 1, and false is stored by deleting the value.
 */
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using Microsoft.Win32;

namespace SmartDriveSync.Models.Settings
{
	static class SystemRegistry
	{
		internal static bool GetBoolValue(RegistryKey rk, string name)
		{
			return (rk != null) && (GetIntValue(rk, name, 0) != 0);
		}

		internal static bool GetBoolValue(RegistryKey rk, string name, bool defaultValue)
		{
			// A null key reads as false even when defaultValue is true. Otherwise a missing or
			// non-integer value falls back to the default.
			return (rk != null) && (GetIntValue(rk, name, defaultValue ? 1 : 0) != 0);
		}

		internal static void SetBoolValue(RegistryKey rk, string name, bool value)
		{
			if (rk != null)
			{
				if (value == false)
				{
					if (rk.GetValue(name) != null)
					{
						rk.DeleteValue(name);
					}
				}
				else
				{
					rk.SetValue(name, 1);
				}
			}

		}

		/// <summary>
		/// Only a value stored as an int counts, so a string "1" gives the default. The key must
		/// not be null here.
		/// </summary>
		internal static int GetIntValue(RegistryKey rk, string name, int defaultValue)
		{
		    return rk.GetValue(name) is int ? (int) rk.GetValue(name) : defaultValue;
		}

		internal static string GetStringValue(RegistryKey rk, string name)
		{
			// The key must not be null; a missing or non-string value gives an empty string.
			return rk.GetValue(name) as string ?? string.Empty;
		}

		internal static string GetStringValue(RegistryKey rk, string name, string defaultValue)
		{
			return rk.GetValue(name) as string ?? defaultValue;
		}

		internal static void SetStringValue(RegistryKey rk, string name, string value)
		{
			if(rk != null)
			{
				rk.SetValue(name, value);
			}
		}
	}
}
