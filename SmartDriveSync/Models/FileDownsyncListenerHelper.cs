/*
 * Builds the title and body text of a notice about downloaded files from a count of added files, a
 * count of replaced files and the info of the latest file. The constructor checks its inputs,
 * stores them and then computes both texts once, so the text properties are fixed when
 * construction ends. Each text part reads a format string from the branding service, and picks a
 * singular or plural key by its count.
 */
using SharedCode.Interfaces;
using JalneTia.PcSync.Logic.Sync.ClientAccess.Contracts;

namespace SmartDriveSync.Models
{
	public class FileDownsyncListenerHelper
	{
		private readonly IBranding branding;

		public FileDownsyncListenerHelper(IBranding branding, FileDownsyncInfo latestInfo, ulong addedCount, ulong replacedCount)
		{
			if (null == branding)
			{
				throw new System.ArgumentNullException("branding");
			}
			if (null == latestInfo)
			{
				throw new System.ArgumentNullException("latestInfo");
			}

			this.branding = branding;
			this.LatestInfo = latestInfo;
			this.AddedCount = addedCount;
			this.ReplacedCount = replacedCount;
			// These two calls must follow the assignments above, because the formatters read
			// branding, both counts and LatestInfo.
			this.TitleText = this.FormatTitleText();
			this.BodyText = this.FormatBodyText();
		}

		#region Public properties
		public FileDownsyncInfo LatestInfo { get; private set; }

		public ulong AddedCount { get; private set; }

		public ulong ReplacedCount { get; private set; }

		public string TitleText { get; private set; }

		public string BodyText { get; private set; }
		#endregion Public properties

		#region Private methods
		/// <summary>
		/// A 60-character name with maxLength 50 comes back as its first 50 characters plus "...",
		/// 53 in all. A null text throws on the Length read.
		/// </summary>
		private static string Shorten(string text, int maxLength)
		{
			if (text.Length <= maxLength)
			{
				return text;
			}

			return text.Substring(0, maxLength) + "...";
		}

		private string FormatTitleText()
		{
			string addedText = this.FormatAddedText();
			string replacedText = this.FormatReplacedText();

			// The comma goes in only when both parts are non-empty. With 2 added and 0 replaced,
			// only the added text is returned; with both counts zero, the title is empty.
			if (0 < addedText.Length && 0 < replacedText.Length)
			{
				addedText = addedText + ", ";
			}

			return addedText + replacedText;
		}

		private string FormatBodyText()
		{
			ulong modifiedCount = this.AddedCount + this.ReplacedCount;
			// The singular key is chosen only when the total is exactly 1, for example 1 added and
			// 0 replaced.
			string format = (1 == modifiedCount) ? "NewFilesInfoTextSingle" : "NewFilesInfoText";

			// The body is the total-count line, a newline, and then the latest-file line.
			return string.Format(this.branding.GetBrandingValue<string>(format), modifiedCount) + "\n" + this.FormatLatestText();
		}

		private string FormatAddedText()
		{
			if (0 == this.AddedCount)
			{
				return string.Empty;
			}

			string format = (1 == this.AddedCount) ? "NewFilesInfoAddedSingle" : "NewFilesInfoAdded";

			return string.Format(this.branding.GetBrandingValue<string>(format), this.AddedCount);
		}

		private string FormatReplacedText()
		{
			if (0 == this.ReplacedCount)
			{
				return string.Empty;
			}

			string format = (1 == this.ReplacedCount) ? "NewFilesInfoReplacedSingle" : "NewFilesInfoReplaced";

			return string.Format(this.branding.GetBrandingValue<string>(format), this.ReplacedCount);
		}

		private string FormatLatestText()
		{
			// Any result other than Added gets the replaced wording.
			string format = (FileDownsyncInfo.SyncResult.Added == this.LatestInfo.Result) ? "NewFilesInfoLatestAdded" : "NewFilesInfoLatestReplaced";

			return string.Format(this.branding.GetBrandingValue<string>(format), Shorten(this.LatestInfo.FileName, 50));
		}
		#endregion Private methods
	}
}
