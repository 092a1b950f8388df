/*
 * Callback contract that receives each new file progress text.
 */
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;

namespace SmartDriveSync.Models
{
	public interface IFileProgressDisplayTextListener
	{
		void FileProgressDisplayTextChanged(string newText);
	}
}
