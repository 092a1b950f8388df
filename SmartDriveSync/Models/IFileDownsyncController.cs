/*
 * Contract with one parameterless Stop method.
 */
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;

namespace SmartDriveSync.Models
{
	public interface IFileDownsyncController
	{
		void Stop();
	}
}
