using System;

namespace CpTesterPlatform.CpCommon
{
    public enum CpDefineEnumDebugPrintLogLevel
    {
        NORMAL,
        ERROR,
        DLV1,
        DLV2,
        DETAIL,
        LOG_BREAK_POINT,
        ForDetailedTestExecutionTracking,
        ForClassProcessesDetails
    }

    public static class UtilTextMessageEdits
    {
        /// <summary> Messages of this level and the levels before it are printed. </summary>
        public static CpDefineEnumDebugPrintLogLevel PrintLogLevel { get; set; } = CpDefineEnumDebugPrintLogLevel.NORMAL;

        public static void UtilTextMsgToConsole(string strText, ConsoleColor color, CpDefineEnumDebugPrintLogLevel level)
        {
            if (level > PrintLogLevel) return;

            Console.ForegroundColor = color;
            Console.WriteLine(strText);
            Console.ResetColor();
        }
    }

    public static class UtilTextMessageBox
    {
        /// <summary> The operator's warning; this library has no window, so it goes to the console. </summary>
        public static void UIMessageBoxForWarning(string strCaption, string strText)
        {
            Console.WriteLine("[{0}] {1}", strCaption, strText);
        }
    }
}
