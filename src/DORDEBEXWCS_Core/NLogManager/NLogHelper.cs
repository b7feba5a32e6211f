/*
 * File logging through NLog, configured in code on first use: a single rule sends every level to a
 * file target in the Log folder under the app base directory.
 */
using NLog;
using NLog.Config;
using NLog.Targets;

namespace DORDEBEXWCS_Core.NLogManager
{
    public static class NLogHelper
    {
        public static string LogPath => Path.Combine(AppContext.BaseDirectory, "Log");

        /// <summary>
        /// The static initializer assigns LogManager.Configuration, so any NLog configuration set
        /// elsewhere is replaced the first time this class is touched.
        /// </summary>
        private static readonly Logger Logger = CreateLogger();

        private static Logger CreateLogger()
        {
            LoggingConfiguration config = new LoggingConfiguration();
            config.AddRuleForAllLevels(new FileTarget("file")
            {
                FileName = Path.Combine(LogPath, "${shortdate}_${level}.log"),
                Layout = "${longdate} ${message} ${exception:format=tostring}"
            });
            LogManager.Configuration = config;
            return LogManager.GetLogger("WCS");
        }

        public static void Info(string message) => Logger.Info(message);

        public static void Error(string message, Exception ex = null) => Logger.Error(ex, message);
    }
}
