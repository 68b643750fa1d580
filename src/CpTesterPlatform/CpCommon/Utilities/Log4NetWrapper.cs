using log4net;
using log4net.Config;

namespace CpTesterPlatform.CpCommon.Utilities
{
    public static class Log4NetWrapper
    {
        /// <summary> A logger that prints to the console. </summary>
        public static ILog Logger { get; } = CreateLogger();

        private static ILog CreateLogger()
        {
            BasicConfigurator.Configure(LogManager.GetRepository(typeof(Log4NetWrapper).Assembly));
            return LogManager.GetLogger(typeof(Log4NetWrapper));
        }
    }
}
