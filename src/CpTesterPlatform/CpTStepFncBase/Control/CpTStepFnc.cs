/*
 * Chooses the shell class for a parsed step and gives steps with an MO a measuring result log;
 * TryCreate wraps the same work in a lazy Try.
 */
using CpTesterPlatform.CpCommon.ResultLog;
using CpTesterPlatform.CpTStepFncBase.BaseClass;
using LanguageExt;
using PsKGaudi.Parser.PsCCSSTDFn;
using static LanguageExt.Prelude;

namespace CpTesterPlatform.CpTStepFncBase.Control
{
    /// <summary> Builds the shell of a parsed step. </summary>
    public static class CpTStepFnc
    {
        public const string PRINTOUT_NAME = "PRINTOUT";
        public const string WARTEN_NAME = "WARTEN";

        public static CpTsShell create(PsCCSStdStep core)
        {
            CpTsShell shell;
            // The module list is checked first, so a step with modules becomes a macro shell even
            // when it is named PRINTOUT or WARTEN.
            if (core.GetModuleList().Count > 0) shell = new CpTsMacroShell(core);
            else if (core.STDIxdalinName == PRINTOUT_NAME) shell = new CpTsPrintOutShell(core);
            else if (core.STDIxdalinName == WARTEN_NAME) shell = new CpTsWartenShell(core);
            else shell = new CpTsShell(core);

            // Any non-empty MO replaces the default ClsRlBase, whatever the shell class.
            if (core.GetMO() != string.Empty) shell.ResultLog = new ClsRlMeasuring();
            return shell;
        }

        public static Try<CpTsShell> TryCreate(PsCCSStdStep core)
        {
            // The Try runs create only when it is evaluated, and an exception from it becomes a
            // failed Try.
            return Try(() => create(core));
        }
    }
}
