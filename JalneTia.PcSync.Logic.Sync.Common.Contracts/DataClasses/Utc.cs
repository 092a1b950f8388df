/*
 * A UTC instant cut down to whole seconds and stored next to its fixed "yyyy-MM-dd HH:mm:ss" text.
 * Comparison, equality and hashing all use that text, which sorts in time order because every
 * field is zero-padded and has a fixed width. Instances come from a UTC DateTime, from Parse with
 * the exact format, from ParseWidelyTolerant with looser input, or from Unix milliseconds. They
 * convert back to a DateTime, RFC 1123 text or Unix milliseconds.
 */
namespace JalneTia.PcSync.Logic.Sync.Common.Contracts.DataClasses
{
    using System;
    using System.Globalization;

    using NLog;

    public class Utc : IComparable<Utc>, IEquatable<Utc>
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private const string DateTimeFormat = "yyyy-MM-dd HH':'mm':'ss";

        private static readonly DateTime EpochDateTimeUtc = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Static initializers run in the order they appear in the file, so Logger must stay above
        /// these Parse calls.
        /// </summary>
        private static readonly Utc MinValue = Parse("0001-01-01 00:00:00");

        private static readonly Utc MaxValue = Parse("9999-12-31 23:59:59");

        /// <summary>
        /// Always has Kind Utc and no fraction of a second, because the constructor rebuilds it.
        /// </summary>
        private readonly DateTime dateTime;

        /// <summary>
        /// Cached formatted text; CompareTo, Equals, GetHashCode and ToString all work on this
        /// string, not on dateTime.
        /// </summary>
        private readonly string dateTimeString;

        public Utc(DateTime dateTime)
        {
            // Only Kind Utc is accepted; Local and Unspecified values throw instead of being
            // converted.
            if (DateTimeKind.Utc != dateTime.Kind)
            {
                throw new ArgumentException("no UTC kind");
            }

            // Rebuilding from the parts drops milliseconds and smaller units, so 12:00:05.900
            // becomes 12:00:05, and two times that differ by less than a second compare equal.
            this.dateTime = new DateTime(
                dateTime.Year,
                dateTime.Month,
                dateTime.Day,
                dateTime.Hour,
                dateTime.Minute,
                dateTime.Second,
                DateTimeKind.Utc);

            this.dateTimeString = this.dateTime.ToString(DateTimeFormat, CultureInfo.InvariantCulture);
        }

        public static Utc Min
        {
            get { return MinValue; }
        }

        public static Utc Max
        {
            get { return MaxValue; }
        }

        /// <summary>
        /// A null argument counts as absent, so the other argument is returned; the result is null
        /// only when both are null. On a tie, utc1 is returned.
        /// </summary>
        public static Utc MinimumOrNull(Utc utc1, Utc utc2)
        {
            if (null == utc1)
            {
                return utc2;
            }

            if (null == utc2)
            {
                return utc1;
            }

            if (0 < utc1.CompareTo(utc2))
            {
                return utc2;
            }

            return utc1;
        }

        public static Utc Parse(string s)
        {
            if (s == null)
            {
                throw new ArgumentNullException("s");
            }

            try
            {
                // AssumeUniversal with AdjustToUniversal yields Kind Utc, which the constructor
                // needs. The input must match DateTimeFormat exactly.
                var dateTime = DateTime.ParseExact(
                    s,
                    DateTimeFormat,
                    CultureInfo.InvariantCulture,
                    DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);

                return new Utc(dateTime);
            }
            catch (FormatException)
            {
                // The input is logged, then a new FormatException is thrown without the original
                // one attached as its inner exception.
                Logger.Error("s=" + s);
                throw new FormatException("Parse " + s + " failed");
            }
        }

        public static Utc ParseWidelyTolerant(string s)
        {
            if (s == null)
            {
                throw new ArgumentNullException("s");
            }

            try
            {
                // Accepts any form that DateTime.Parse understands in the invariant culture. Text
                // with an offset or a Z is converted to Kind Utc. Text without zone information
                // stays Unspecified, so the constructor throws ArgumentException, which this catch
                // does not handle.
                var dateTime = DateTime.Parse(
                    s,
                    CultureInfo.InvariantCulture,
                    DateTimeStyles.AdjustToUniversal);

                return new Utc(dateTime);
            }
            catch (FormatException)
            {
                Logger.Error("s=" + s);
                throw new FormatException("ParseWidelyTolerant " + s + " failed");
            }
        }

        public static Utc FromUnixTimeMilliSeconds(long milliSeconds)
        {
            // The constructor truncates the result, so 1500 ms gives the epoch plus 1 s; negative
            // values give times before the epoch.
            return new Utc(EpochDateTimeUtc.AddMilliseconds(milliSeconds));
        }

        public int CompareTo(Utc other)
        {
            if (other == null)
            {
                throw new ArgumentNullException("other");
            }

            // Ordinal comparison of the fixed-width text, ordered from year down to second,
            // matches chronological order.
            return string.CompareOrdinal(this.dateTimeString, other.dateTimeString);
        }

        public bool Equals(Utc other)
        {
            if (other == null)
            {
                return false;
            }

            // Values are equal when they fall in the same whole second.
            return this.dateTimeString.Equals(other.dateTimeString);
        }

        public override bool Equals(object other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // The types must match exactly, so an instance of a subclass never equals a plain Utc.
            if (this.GetType() != other.GetType())
            {
                return false;
            }

            return this.Equals(other as Utc);
        }

        public override int GetHashCode()
        {
            return this.dateTimeString.GetHashCode();
        }

        public DateTime ToDateTime()
        {
            return this.dateTime;
        }

        public override string ToString()
        {
            return this.dateTimeString;
        }

        public string ToRfc1123TimeString()
        {
            // The "R" format writes RFC 1123 text ending in GMT.
            return this.dateTime.ToString("R", CultureInfo.InvariantCulture);
        }

        public long ToUnixTimeMilliSeconds()
        {
            // Both times are whole seconds, so the result is always a multiple of 1000.
            return (this.dateTime - EpochDateTimeUtc).Ticks / TimeSpan.TicksPerMillisecond;
        }

        public Utc Add(ulong seconds)
        {
            // A result beyond the largest DateTime makes AddSeconds throw
            // ArgumentOutOfRangeException.
            return new Utc(this.dateTime.AddSeconds(seconds));
        }
    }
}
