namespace SmartDriveSync.Models
{
    using System;
    using System.Reflection;
    using HockeyApp;
    using SharedCode.Interfaces;

    /// <summary>
    /// A exception reporter implementation for hockeyApp.
    /// </summary>
    public class HockeyAppExceptionReporter : IExceptionReporter
    {
        private readonly IProgramConfiguration programConfiguration;

        /// <summary>
        /// Initializes a new instance of the <see cref="HockeyAppExceptionReporter"/> class.
        /// </summary>
        /// <param name="programConfiguration">
        /// The program configuration.
        /// </param>
        public HockeyAppExceptionReporter(IProgramConfiguration programConfiguration)
        {
            this.programConfiguration = programConfiguration;
        }

        /// <summary>
        /// Reports exceptions.
        /// </summary>
        /// <param name="ex">
        /// Exception instance that should be reported.
        /// </param>
        public void ReportException(Exception ex)
        {
            // The user's SendErrorReport setting is checked first, and nothing is reported when it
            // is off.
            if (!this.programConfiguration.SendErrorReport)
            {
                return;
            }

            // HandleException is looked up by reflection on the runtime type. If no public method
            // of that name is found, the report is skipped silently.
            MethodInfo method = HockeyClient.Current.GetType().GetMethod("HandleException");
            if (method != null)
            {
                method.Invoke(HockeyClient.Current, new object[] { ex });
            }
        }
    }
}
