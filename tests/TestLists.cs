using System.Collections.Generic;
using PsCommon.Enum;
using PsKGaudi.Parser.PsCCS;
using PsKGaudi.Parser.PsCCSSTDFn;

namespace CpApplication.Tests
{
    /// <summary> Parsed test lists as the parser hands them in. </summary>
    static class TestLists
    {
        public static PsCCSStdStep Step(int nStepNum, string strName, string strMO = "", fn eFn = 0)
        {
            return new PsCCSStdStep { StepNum = nStepNum, STDIxdalinName = strName, MO = strMO, FunctionNo = eFn, LowerLimit = "0", UpperLimit = "10" };
        }

        /// <summary> A WHILE block holding a macro (two modules), a measuring and a print-out step, then BREAK and one more step. </summary>
        public static PsCCSGaudiFile Build()
        {
            var macro = Step(1010, "MACRO");
            macro.MacroGlobalVariables = new[] { "&M1", "&M2" };
            macro.Modules = new List<PsCCSStdStep> { Step(1, "SETZE"), Step(2, "MESSEN", "&M1") };
            var gaudi = new PsCCSGaudiFile();
            gaudi.TestListInfo.Variant = "V1";
            gaudi.ListTestStep = new List<PsCCSStdStep> { Step(1000, "WHILE", "", fn.wh), macro, Step(1020, "MESSEN", "&UBATT"),
                Step(1030, "PRINTOUT"), Step(1040, "ENDWHILE", "", fn.endwh), Step(1050, "BREAK"), Step(1060, "MESSEN", "&IBATT") };
            return gaudi;
        }
    }
}
