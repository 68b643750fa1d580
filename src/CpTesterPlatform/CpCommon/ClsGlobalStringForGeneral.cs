/*
 * Keeps the shared date-time format and the configuration file name, and reads the named global
 * paths out of a path dictionary.
 */
using System.Collections.Generic;

namespace CpTesterPlatform.CpCommon
{
    public static class ClsGlobalStringForGeneral
    {
        /// <summary>
        /// HH gives the hour on a 24-hour clock, and seconds are included.
        /// </summary>
        public const string FORMAT_DATE_TIME = "yyyy-MM-dd HH:mm:ss";
        /// <summary>
        /// A bare file name: the example joins it to the base directory, and a saved configuration
        /// is written under this name in the current directory.
        /// </summary>
        public const string FILE_SYSTEM_CONFIGUE_NAME = "CpSystemConfigure.xml";
    }

    /// <summary> Each path is one GlobalPath entry of the configuration, keyed by its element name. </summary>
    public static class ClsCpGlobalPath
    {
        /// <summary>
        /// Each getter indexes the dictionary directly, so a missing entry throws
        /// KeyNotFoundException rather than returning null.
        /// </summary>
        public static string GetHomePath(Dictionary<string, string> dicPath) { return dicPath["HomePath"]; }
        public static string GetNetrokDrive(Dictionary<string, string> dicPath) { return dicPath["NetworkDrive"]; }
        public static string GetSecurityPath(Dictionary<string, string> dicPath) { return dicPath["SecurityPath"]; }
        public static string GetCnfPath(Dictionary<string, string> dicPath) { return dicPath["CnfPath"]; }
        public static string GetTestlistPath(Dictionary<string, string> dicPath) { return dicPath["TestlistPath"]; }
        public static string GetSaveLogPath(Dictionary<string, string> dicPath) { return dicPath["SaveLogPath"]; }
        public static string GetSaveSystemLogPath(Dictionary<string, string> dicPath) { return dicPath["SaveSystemLogPath"]; }
    }
}
