namespace SmartDriveSync.Models
{
	using System.Threading;

	/// <summary>
	/// Realisation of the <see cref="ISetupSplashRemoveNotifier"/> notifier.
	/// </summary>
	public class SetupSplashRemoveNotifier : ISetupSplashRemoveNotifier
	{
		/// <summary>
		/// Sends the notification.
		/// </summary>
		/// <param name="productName">
		/// The event name prefix.
		/// </param>
		public void Notify(string productName)
		{
			// Opens or creates the event "<productName>_SETUPNOTIFYEVENT" and sets it, releasing
			// any process waiting on that name.
			var endEvent = new EventWaitHandle(
				false,
				EventResetMode.ManualReset,
				productName + "_SETUPNOTIFYEVENT");
			endEvent.Set();
			endEvent.Close();
		}
	}
}
