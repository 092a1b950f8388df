// Stand-in for the HockeyApp crash-report SDK, which no registry serves; its crash-report service
// can't be had here either. A plain stand-in: it takes the settings the program makes and sends
// nothing. Not part of the product.
namespace HockeyApp
{
    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// The crash-report client with the calls the program makes: configured once at start, asked
    /// to send stored crashes, and handed exceptions through HandleException.
    /// </summary>
    public sealed class HockeyClient
    {
        private HockeyClient()
        {
        }

        public static HockeyClient Current { get; } = new HockeyClient();

        public HockeyClient Configure(string appId)
        {
            return this;
        }

        public HockeyClient SetContactInfo(string userId, string contactEmail)
        {
            return this;
        }

        public HockeyClient SetExceptionDescriptionLoader(Func<Exception, string> descriptionLoader)
        {
            return this;
        }

        /// <summary>
        /// No crash is stored here, so none is sent: the result is false.
        /// </summary>
        public Task<bool> SendCrashesAsync(bool sendWithoutAsking)
        {
            return Task.FromResult(false);
        }

        /// <summary>
        /// The service can't be reached here, so the exception is not sent.
        /// </summary>
        public void HandleException(Exception exception)
        {
        }
    }
}
