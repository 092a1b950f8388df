/*
 * Holds the account and folder data a user wizard reads and fills: old and new user name,
 * password, paths, used space, and flags for acceptance and clearing.
 */
namespace JalneTia.ConfigWizard.Wizards.Models
{
	public interface IUserWizardData
	{
		bool IsWizardIrrevocablyAccepted { get; set; }

		string OldUserName { get; }

		string UserName { get; set; }

		string Password { get; set; }

		string AccountNameSuffix { get; }

		string SyncFolderPath { get; }

		string UserDataFolderPath { get; }

		ulong UsedSpace { get; set; }

		bool ClearOldSyncDirContents { get; set; }

		string HashedUasAccountId { get; set; }

		bool HasUserChanged { get; }

		bool IsExceedingUsedSpaceLimitToOfferSelectiveSync { get; }
	}
}
