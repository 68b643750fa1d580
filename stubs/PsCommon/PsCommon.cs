// Stand-in for the common types of the test-list parser library (PsCommon), which is not served here:
// the format, dimension and function enums that the parsed test list carries.
namespace PsCommon
{
    public enum CpSpecControlAction { }

    public enum CpStringFormat
    {
        PsCommon_CpStringFormat_STRING
    }

    public enum CpSpecDimension
    {
        Hex,
        Kilobyte
    }
}

namespace PsCommon.Enum
{
    /// <summary> Function number of a parsed step; 0 is an ordinary step. </summary>
    public enum fn
    {
        wh = 1,
        endwh,
        re,
        endre,
        If,
        endif
    }

    /// <summary> Branch openers, with the values of their function numbers. </summary>
    public enum eVERZWEIGUNG
    {
        VOID = 0,
        WHILE = fn.wh,
        REPEAT = fn.re,
        IF = fn.If
    }

    public enum FunctionType
    {
        NORMAL_FUNCTION,
        MACRO_FUNCTION
    }
}
