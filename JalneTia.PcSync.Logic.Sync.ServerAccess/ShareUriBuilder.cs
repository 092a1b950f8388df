/*
 * Turns a share URI returned by the server into the link given to callers by extracting its token
 * and placing it, together with the configured user name, into a format string.
 */
namespace JalneTia.PcSync.Logic.Sync.ServerAccess
{
    using System;

    using JalneTia.Communication.RestFs.Helper;
    using JalneTia.PcSync.Logic.Sync.ServerAccess.Contracts;

    public class ShareUriBuilder : IShareUriBuilder
    {
        #region Fields

        private readonly string format;

        private readonly string userName;

        #endregion

        #region Constructors and Destructors

        public ShareUriBuilder(string format, string userName)
        {
            this.format = format;
            this.userName = userName;
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// builds the share data from the shareUri
        /// </summary>
        public string Build(string shareUri)
        {
            if (string.IsNullOrEmpty(shareUri))
            {
                throw new ArgumentException("invalid param", "shareUri");
            }

            string token = UriHelper.ExtractTokenFromShareUri(shareUri);
            // Placeholder {0} receives the token and {1} the user name; for example, format
            // "{1}/{0}" with token "t1" and user "u" gives "u/t1".
            return string.Format(this.format, token, this.userName);
        }

        #endregion
    }
}
