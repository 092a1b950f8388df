using System;
using System.IO;
using System.Security.Cryptography;
using NLog;



namespace Updater
{
    /// <summary>
    /// Represents the local update info, that is:
    ///  - the local product version, for example "8.17.1.0"
    ///  - a id which has been randomly generated to fairly determine whether an update should be applied
    /// </summary>
    public class LocalUpdateInfo : ILocalUpdateInfo
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// determines whether a fixed id is used instead of a dynamic one
        /// this might be handy for test scenarios
        /// </summary>
        private readonly bool useFixedTestId;



        /// <summary>
        /// Initializes a new instance of the <see cref="LocalUpdateInfo"/> class.
        /// </summary>
        /// <param name="version">The version.</param>
        /// <param name="fixedTestId">The fixed test identifier. Values between 0.0 and 1.0</param> 
        public LocalUpdateInfo(Version version, double? fixedTestId)
        {
            if (version == null)
            {
                throw new ArgumentNullException("version");
            }

            Version = version;

            if (fixedTestId != null)
            {
                useFixedTestId = true;
                Id = fixedTestId.Value;

                Logger.Debug("fixed test id: {0}", fixedTestId);
            }
            else
            {
                useFixedTestId = false;
                Id = CreateRandomValue();

                Logger.Debug("initial id: {0}", Id);
            }
        }



        /// <summary>
        /// Gets the local product version.
        /// </summary>
        /// <value>The version.</value>
        public Version Version { get; private set; }

        /// <summary>
        /// Gets the id. Values between 0.0 and 1.0
        /// </summary>
        /// <value>The id.</value>
        public double Id { get; private set; }



        /// <summary>
        /// Creates the next random id.
        /// </summary>
        public void CreateNextId()
        {
            if (useFixedTestId == false)
            {
                Id = CreateRandomValue();

                Logger.Debug("new id: {0}", Id);
            }
            else
            {
                Logger.Debug("fixed test id: {0}", Id);
            }
        }



        private static double CreateRandomValue()
        {
            var randomGenerator = RandomNumberGenerator.Create();

            var bytes = new byte[4];
            randomGenerator.GetBytes(bytes);

            double randomValue = BitConverter.ToUInt32(bytes, 0);
            return randomValue / uint.MaxValue;
        }
    }
}
