/*
 * Contract that turns a byte count into display text.
 */
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;

namespace SmartDriveSync.Models
{
	public interface IByteUnitsFormatter
	{
		string Format(ulong byteCount);
	}
}
