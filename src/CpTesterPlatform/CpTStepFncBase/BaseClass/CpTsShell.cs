using System.Collections.Generic;
using CpTesterPlatform.CpApplication.CpApplicationIntrf;
using CpTesterPlatform.CpCommon;
using CpTesterPlatform.CpCommon.ResultLog;
using CpTesterPlatform.CpTStepFncBase.Interface;
using PsCommon.Enum;
using PsKGaudi.Parser.PsCCSSTDFn;

namespace CpTesterPlatform.CpTStepFncBase.BaseClass
{
    /// <summary> Function number, function type and step number of a step, as the control blocks read them. </summary>
    public class CpTStepProperty
    {
        public fn nFNo { get; set; }
        public FunctionType eFunctionType { get; set; }
        public int nStepNum { get; set; }
    }

    /// <summary> A runnable test step around its parsed step (Core) and its result log. </summary>
    public class CpTsShell
    {
        public PsCCSStdStep Core { get; private set; }
        public int StepNum { get { return Core.StepNum; } }
        public ClsRlBase ResultLog { get; set; } = new ClsRlBase();
        public CpTStepProperty TStepPro { get; private set; }
        public IGvManager MacroGlobalVar { get; set; } = null;
        public TsActivate Activated { get; set; } = TsActivate.ACT;

        public CpTsShell(PsCCSStdStep core)
        {
            Core = core;
            TStepPro = new CpTStepProperty() { nFNo = core.FunctionNo, eFunctionType = core.FunctionType, nStepNum = core.StepNum };
        }

        public void ClearActionLog()
        {
            ResultLog.InitResult();
        }

        /// <summary> One measuring-log row, in the order of UiCpDefineEnumGridViewTStepMeasuringLog. </summary>
        public string[] CreateMeasuringLogString()
        {
            var measuring = ResultLog as ClsRlMeasuring;
            return new string[] { StepNum.ToString(), Core.STDIxdalinName, Core.GetMO(), Core.LowerLimit,
                                  measuring?.MeasuredValue ?? string.Empty, Core.UpperLimit,
                                  measuring?.TsMeasuringResult.ToString() ?? string.Empty,
                                  measuring?.SpendTime.ToString() ?? string.Empty };
        }

        /// <summary> One step-table row, in the order of UiCpDefineEnumGridViewTestStep. </summary>
        public static object[] GetTStepSgRowValues(PsCCSStdStep core)
        {
            return new object[] { core.StepNum, core.STDIxdalinName, core.GetMO(), core.LowerLimit, core.UpperLimit };
        }
    }

    /// <summary> A macro step: its modules run as shells of their own, with the macro's own variables. </summary>
    public class CpTsMacroShell : CpTsShell
    {
        public string[] arstrMacroGlobalVar { get { return Core.MacroGlobalVariables; } }
        public List<CpTsShell> Modules { get; } = new List<CpTsShell>();

        public CpTsMacroShell(PsCCSStdStep core) : base(core) { }

        public void addModule(CpTsShell module)
        {
            Modules.Add(module);
        }
    }

    public class CpTsPrintOutShell : CpTsShell, IPRINTOUT
    {
        public CpTsPrintOutShell(PsCCSStdStep core) : base(core) { }
    }

    public class CpTsWartenShell : CpTsShell, IWARTEN
    {
        public CpTsWartenShell(PsCCSStdStep core) : base(core) { }
    }
}
