/*
 * Holds what the user enters in the wizard and remembers the starting user name, so HasUserChanged
 * can tell whether another account was chosen. Before comparing ignoring case, it appends
 * AccountNameSuffix to each name that lacks an '@'. UsedSpace, set after construction, decides
 * through IsExceedingUsedSpaceLimitToOfferSelectiveSync whether selective sync is offered.
 */
using System;

namespace JalneTia.ConfigWizard.Wizards.Models
{
    public class UserWizardData : IUserWizardData
    {
        /// <summary>
        /// 250 × 1024 × 1024 = 262,144,000 bytes, computed as UInt64.
        /// </summary>
        private const UInt64 UsedSpaceLimitToOfferSelectiveSync = 250UL * 1024 * 1024; // 250 MB
        public UserWizardData(string username, string password, string accountNameSuffix, string syncFolderPath, string userDataFolderPath, string hashedUasAccountId)
		{
            IsWizardIrrevocablyAccepted = false;
            // OldUserName keeps the value given here, since its setter is private and nothing in
            // this class changes it; UserName can be edited later.
            OldUserName = username;
            UserName = username;
            Password = password;
            AccountNameSuffix = accountNameSuffix;
            SyncFolderPath = syncFolderPath;
            UserDataFolderPath = userDataFolderPath;
            UsedSpace = 0;
            ClearOldSyncDirContents = false;
            HashedUasAccountId = hashedUasAccountId;
		}

        public bool IsWizardIrrevocablyAccepted { get; set; }

        public string OldUserName { get; private set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public string AccountNameSuffix { get; private set; }

        public string SyncFolderPath { get; private set; }

        public string UserDataFolderPath { get; private set; }

        public UInt64 UsedSpace { get; set; }

        public bool ClearOldSyncDirContents { get; set; }

        public string HashedUasAccountId { get; set; }

        public bool HasUserChanged
        {
            get
            {
                var username = UserName;
                var oldUsername = OldUserName;

                if (!String.IsNullOrEmpty(AccountNameSuffix)) {
                    // add a configured suffix to constructor given username
                    if (username.LastIndexOf('@') < 0) {
                        username += AccountNameSuffix;
                    }

                    // add a configured suffix to username used as connection test login credentials
                    if (oldUsername.LastIndexOf('@') < 0) {
                        oldUsername += AccountNameSuffix;
                    }
                }

                return !String.Equals(username, oldUsername, StringComparison.OrdinalIgnoreCase);
            }
        }

        public bool IsExceedingUsedSpaceLimitToOfferSelectiveSync
        {
            get
            {
                // The check is strictly greater, so exactly 262,144,000 bytes does not exceed the
                // limit.
                return this.UsedSpace > UsedSpaceLimitToOfferSelectiveSync;
            }
        }
    }
}
