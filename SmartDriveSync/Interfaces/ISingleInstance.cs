/*
 * Contract for keeping a single running instance per product name, and for waiting on another
 * instance found by its executable name. SystemInstallation.Install calls Cleanup before it copies
 * any files.
 */
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Runtime.ConstrainedExecution;

namespace SmartDriveSync.Interfaces
{
	[SuppressMessage("Microsoft.Interoperability", "CA1404:CallGetLastErrorImmediatelyAfterPInvoke", Justification = "our InitializeAsFirstInstance method would never work then :-))")]
	[SuppressMessage("Microsoft.Reliability", "CA2006:UseSafeHandleToEncapsulateNativeResources", Justification = "DataMarshaller - needs review, including memory allocation - lock used instead!")]

	public interface ISingleInstance
	{
		bool InitializeAsFirstInstance(string productName);
		void Cleanup();
		void WaitForOtherInstanceToTerminate(string foundInstalledProductExeName);
	}
}
