using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;

namespace SmartDriveSync.Models
{
	/// <summary>
	/// the available commands
	/// </summary>
	internal enum RequestType : uint
	{
		NegotiateVersion = 0,
		GetDirectories = 1,
		GetStatus = 2,
		GetContextMenu = 3,
		InvokeContextMenuItem = 4
	}

	/// <summary>
	/// the resulting error codes when incoming messages are... err... erroneous
	/// and some general ones
	/// </summary>
	internal enum ResultCode : byte
	{
		/// <summary>
		/// Result code byte values sent back in replies; these are fixed wire values.
		/// </summary>
		Ok = 0,
		RequestTooShort = 1,
		UnsupportedPacketType = 2,
		DirectoryListEmpty = 3
	}
}
