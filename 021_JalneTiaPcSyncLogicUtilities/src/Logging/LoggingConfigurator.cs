namespace JalneTia.PcSync.Logic.Utilities.Logging
{
    using System.IO;

    using NLog;
    using NLog.Config;
    using NLog.Targets;

    /// <summary>
    /// Sets up NLog in code for the running phase: a normal program run keeps its log in memory,
    /// install writes the log file, and uninstall writes both the console and the log file. The
    /// log file is "productName_brand.log" in the temp folder, shared by all runs, which append to
    /// it.
    /// </summary>
    public static class LoggingConfigurator
    {
        private const string Layout = "${longdate}|${level:uppercase=true}|${logger}|${message} ${exception:format=tostring}";

        public static void Configure(string productName, string brand, LoggingMode loggingMode)
        {
            var configuration = new LoggingConfiguration();
            if (loggingMode == LoggingMode.Program)
            {
                configuration.AddRule(LogLevel.Debug, LogLevel.Fatal, new MemoryTarget("memory"));
            }
            else
            {
                var fileName = Path.Combine(Path.GetTempPath(), productName + "_" + brand + ".log");
                configuration.AddRule(LogLevel.Debug, LogLevel.Fatal, new FileTarget("file") { FileName = fileName, Layout = Layout });
            }

            if (loggingMode == LoggingMode.Uninstall)
            {
                configuration.AddRule(LogLevel.Debug, LogLevel.Fatal, new ConsoleTarget("console") { Layout = Layout });
            }

            LogManager.Configuration = configuration;
        }
    }
}
