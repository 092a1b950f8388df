namespace JalneTia.PcSync.Logic.Utilities.Logging
{
    using System.IO;

    using NLog;
    using NLog.Config;
    using NLog.Targets;

    /// <summary>
    /// Sets up NLog in code for the running phase: a normal program run writes
    /// "productName_brand_program.log", install writes "productName_brand.log", and uninstall writes
    /// both the console and that log file. The files are in the temp folder, shared by all runs,
    /// which append to them.
    /// </summary>
    public static class LoggingConfigurator
    {
        private const string Layout = "${longdate}|${level:uppercase=true}|${logger}|${message} ${exception:format=tostring}";

        public static void Configure(string productName, string brand, LoggingMode loggingMode)
        {
            var configuration = new LoggingConfiguration();
            var fileName = Path.Combine(Path.GetTempPath(), productName + "_" + brand + (loggingMode == LoggingMode.Program ? "_program" : string.Empty) + ".log");
            configuration.AddRule(LogLevel.Debug, LogLevel.Fatal, new FileTarget("file") { FileName = fileName, Layout = Layout });

            if (loggingMode == LoggingMode.Uninstall)
            {
                configuration.AddRule(LogLevel.Debug, LogLevel.Fatal, new ConsoleTarget("console") { Layout = Layout });
            }

            LogManager.Configuration = configuration;
        }
    }
}
