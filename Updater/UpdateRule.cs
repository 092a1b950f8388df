using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;



namespace Updater
{
    /// <summary>
    /// Represents one UpdateRule which has been downloaded from the update url and its json content
    /// </summary>
    public class UpdateRule
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateRule"/> class.
        /// </summary>
        /// <param name="minVersion">The minimum version.</param>
        /// <param name="maxVersion">The maximum version.</param>
        /// <param name="fraction">The fraction. Values between 0.0 and 1.0.
        /// This is a rather fair mechanism to determine whether a device gets an update or not.
        /// Fair means that the probability is linear distributed.
        /// </param>
        /// <param name="version">The version. This version is used to determine whether the update is already present on this device.</param>
        /// <param name="md5Hash">The MD5.</param>
        /// <param name="downloadFilename">The download filename.</param>
        public UpdateRule(Version minVersion, Version maxVersion, double fraction, Version version, string md5Hash, string downloadFilename)
        {
            if (minVersion == null)
            {
                throw new ArgumentNullException("minVersion");
            }
            if (maxVersion == null)
            {
                throw new ArgumentNullException("maxVersion");
            }
            // Both bounds are inclusive: 0.0 and 1.0 are accepted.
            if (fraction < 0.0 || fraction > 1.0)
            {
                throw new ArgumentException("value must be between 0.0 and 1.0", "fraction");
            }
            if (version == null)
            {
                throw new ArgumentNullException("version");
            }
            if (string.IsNullOrEmpty(md5Hash))
            {
                throw new ArgumentException("value must not be null or empty", "md5Hash");
            }
            if (string.IsNullOrEmpty(downloadFilename))
            {
                throw new ArgumentException("value must not be null or empty", "downloadFilename");
            }

            MaxVersion = maxVersion;
            MinVersion = minVersion;
            Fraction = fraction;
            Version = version;
            Md5Hash = md5Hash;
            DownloadFilename = downloadFilename;
        }



        /// <summary>
        /// Gets the minimum version.
        /// </summary>
        /// <value>The minimum version.</value>
        [JsonConverter(typeof(VersionConverter))]
        public Version MinVersion { get; private set; }

        /// <summary>
        /// Gets the maximum version.
        /// </summary>
        /// <value>The maximum version.</value>
        [JsonConverter(typeof(VersionConverter))]
        public Version MaxVersion { get; private set; }

        /// <summary>
        /// Gets the fraction. Values between 0.0 and 1.0. This is a rather fair mechanism to determine whether a device gets an update or not.
        /// Fair means that the probability is linear distributed.
        /// </summary>
        /// <value>The fraction.</value>
        public double Fraction { get; private set; }

        /// <summary>
        /// Gets the version of the update file, in form of major.minor.build.revision.
        /// This version is used to determine whether the update is already present on this device.
        /// </summary>
        /// <value>The version.</value>
        [JsonConverter(typeof(VersionConverter))]
        public Version Version { get; private set; }

        /// <summary>
        /// Gets the MD5 hash.
        /// </summary>
        /// <value>The MD5.</value>
        public string Md5Hash { get; private set; }

        /// <summary>
        /// Gets the name of the download file.
        /// </summary>
        /// <value>The name of the download file.</value>
        public string DownloadFilename { get; private set; }



        /// <summary>
        /// Determines whether this update rule is matching the local update info.
        /// </summary>
        /// <param name="localUpdateInfo">The local update info.</param>
        /// <returns>
        /// 	<c>true</c> if [is matching update info] [the specified testing ID]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsMatching(ILocalUpdateInfo localUpdateInfo)
        {
            // The accepted range is inclusive at both ends. Unspecified components count as lower,
            // so a local version 1.2 is below a MinVersion of 1.2.0.
            if (localUpdateInfo.Version < MinVersion)
            {
                return false;
            }

            if (localUpdateInfo.Version > MaxVersion)
            {
                return false;
            }

            // A rule matches when Id <= Fraction. With uniformly drawn ids, Fraction 0.25 reaches
            // about a quarter of devices, 1.0 reaches all, and 0.0 only an id of exactly 0.
            if (localUpdateInfo.Id > Fraction)
            {
                return false;
            }

            return true;
        }
    }
}
