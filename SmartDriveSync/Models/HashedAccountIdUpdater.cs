namespace SmartDriveSync.Models
{
    using System;
    using System.Threading;
    using CommunicationDefinitions.Interfaces;
    using NLog;
    using SharedCode.Interfaces;
    using SmartDriveSync.Interfaces;

    /// <summary>
    /// Realisation of the <see cref="IHashedAccountIdUpdater"/> interface.
    /// </summary>
    public class HashedAccountIdUpdater : IHashedAccountIdUpdater
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly IHashedAccountIdProvider hashedAccountIdProvider;
        private readonly IUserConfiguration userConfiguration;
        private readonly Random random;

        /// <summary>
        /// Initializes a new instance of the <see cref="HashedAccountIdUpdater"/> class.
        /// </summary>
        /// <param name="hashedAccountIdProvider">
        /// The hashed account id provider.
        /// </param>
        /// <param name="userConfiguration">
        /// The user configuration.
        /// </param>
        public HashedAccountIdUpdater(IHashedAccountIdProvider hashedAccountIdProvider, IUserConfiguration userConfiguration)
        {
            if (hashedAccountIdProvider == null)
            {
                throw new ArgumentNullException("hashedAccountIdProvider");
            }

            if (userConfiguration == null)
            {
                throw new ArgumentNullException("userConfiguration");
            }

            this.hashedAccountIdProvider = hashedAccountIdProvider;
            this.userConfiguration = userConfiguration;
            this.random = new Random();
        }

        /// <summary>
        /// Updates the hashed user ID in periodic intervals.
        /// </summary>
        public void Update()
        {
            Logger.Debug("+++");

            // A background thread does not keep the process alive, so a pending retry never delays
            // exit. Each call starts one more thread.
            var thread = new Thread(this.UpdaterThread)
            {
                Name = "HashedAccountIdUpdaterThread",
                IsBackground = true
            };

            thread.Start();
        }

        private void UpdaterThread()
        {
            Logger.Debug("+++");

            // Between failed attempts the thread sleeps Random.Next(3300000, 3900000) ms. Because
            // the upper bound is exclusive, that is 55 minutes up to just under 65.
            while (true)
            {
                // Credentials are read again on every attempt, so a changed login is used on the
                // next try.
                string userHash = this.hashedAccountIdProvider.GetHashedAccountId(
                    this.userConfiguration.UserName, this.userConfiguration.Password);

                // The loop ends after the first non-empty hash is stored. There is no limit on
                // attempts.
                if (!string.IsNullOrEmpty(userHash))
                {
                    this.userConfiguration.HashedUasAccountId = userHash;
                    return;
                }

                // The Thread may only go back to sleep in case the userHash has an invalid value.
                Thread.Sleep(this.random.Next(3300000, 3900000));   // Sleep 55-65 min
            }
        }
    }
}
