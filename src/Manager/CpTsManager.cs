/*
 * Manages a parsed test list: it wraps each parsed step in a shell, keeps the shells in file
 * order, and answers lookups by step number or list index. The constructor builds the shells,
 * attaches macro modules and sets the run range from step 1000 to the first BREAK step; setTsRange
 * can change that range later. Results are kept in the shells' result logs and in DicTsResult,
 * which the init methods reset. Nearly every method runs inside TryFunc or TryAction and returns a
 * fallback such as null, -1 or true when the wrapped code fails.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using LanguageExt;

using CpCommon;
using PsKGaudi.Parser.PsCCS;
using PsKGaudi.Parser.PsCCSSTDFn;

using CpTesterPlatform.CpCommon;
using CpTesterPlatform.CpTStepFncBase.BaseClass;
using CpTesterPlatform.CpTStepFncBase.Control;

using CpTesterPlatform.CpApplication.CpApplicationIntrf;

using static System.Enum;
using static System.IO.File;
using static System.IO.Path;

using static CpCommon.ExceptionHandler;
using static LanguageExt.Prelude;
using PsCommon;

namespace CpTesterPlatform.CpApplication.Manager
{
    /// <summary>
    /// Repeat-test settings: whether repetition is on, the target and current test counts, and a
    /// reset time; the manager starts with repetition off and all counts zero.
    /// </summary>
    public class CpTsRepeatProperty : ITsRepeatProperty
    {
        public bool UseRepeatTest { get; set; } = false;
        public int RepeatTargetTestNum { get; set; } = 0;
        public int RepeatCrtTestNum { get; set; } = 0;
        public int RepeatResetTime { get; set; } = 0;
        public CpTsRepeatProperty(bool bUseRepeatTest, int nRepeatTargetTestNum, int nRepeatResetTime, int nRepeatCrtTestNum)
        {
            UseRepeatTest = bUseRepeatTest;
            RepeatTargetTestNum = nRepeatTargetTestNum;
            RepeatResetTime = nRepeatResetTime;
            RepeatCrtTestNum = nRepeatCrtTestNum;
        }
    }

    /// <summary>
    /// While-loop control settings; the manager's default instance has control on with a limit of
    /// 10.
    /// </summary>
    public class CpTsWhileLoopProperty : ITsWhileLoopProperty
    {
        public bool UseWhileControl { get; set; } = true;
        public int WhileLoopLimit { get; set; } = 10;
        public CpTsWhileLoopProperty(bool bUseWhileControl, int nWhileLoopLimit)
        {
            UseWhileControl = bUseWhileControl;
            WhileLoopLimit = nWhileLoopLimit;
        }
    }

    public class CpTsManager : CpManagerBase, ITsManager
    {
        /*using not in inteface*/
        private static log4net.ILog logger { get { return CpTesterPlatform.CpCommon.Utilities.Log4NetWrapper.Logger; } }

        public CpGvManager MngGlobalVariable { get; set; } = null;
        public CpTesterPlatform.CpApplication.CpApplicationIntrf.ICbManager MngControlBlock { get; set; } = null;

        /// <summary>
        /// Casts to CpGvManager, so any other IGvManager implementation throws an
        /// InvalidCastException.
        /// </summary>
        public void SetMngGv(CpTesterPlatform.CpApplication.CpApplicationIntrf.IGvManager gvmgr) { this.MngGlobalVariable = (CpGvManager)gvmgr; }
        public CpTesterPlatform.CpApplication.CpApplicationIntrf.IGvManager GetMngGv() { return this.MngGlobalVariable; }

        public string LastLogPath { get; set; } = string.Empty;
        /* Test List and Loop information */
        public int TsWhileLoopCounter { get; set; } = 0;
        public int TsTargetStartNum { get; set; } = 0;
        public int TsTargetEndNum { get; set; } = 0;
        public ITsRepeatProperty RepeatProperty { get; set; } = new CpTsRepeatProperty(false, 0, 0, 0);
        public ITsWhileLoopProperty WhileLoopProperty { get; set; } = new CpTsWhileLoopProperty(true, 10);
        public int TsCurrentNumIndex { get; set; } = 0;
        public bool TsPause { get; set; } = false;
        public string TestListFilePath { get; set; } = string.Empty;
        public PsCCSGaudiFile GaudiReadData { get; set; } = null;
        public List<CpTsShell> LstTestSteps { get; set; } = new List<CpTsShell>();
        /// <summary>
        /// Result per key; getCrtTsResult treats the run as failed if any value is RESULT_ERROR,
        /// and InitTestResult empties it.
        /// </summary>
        public Dictionary<int, TsResult> DicTsResult { get; set; } = new Dictionary<int, TsResult>();
        public ITsCtrlManager CtrlMng { get; set; } = null;

        public object GetTesStepList() { return this.LstTestSteps; }

        public CpTsManager()
        {
        }

        /// <summary>
        /// Builds one shell per parsed step in file order. Macro shells get their own
        /// global-variable manager built from their macro variable array. Each module of a macro
        /// step is created with TryCreate; a module that fails is logged and skipped, so a macro
        /// can hold fewer modules than its parsed step.
        /// </summary>
        public CpTsManager(PsCCSGaudiFile psGaudiReadData)
        {
            GaudiReadData = psGaudiReadData;
            TsPause = false;

            foreach (var core in GaudiReadData.ListTestStep)
            {
                var shell = CpTStepFnc.create(core);
                if (shell is CpTsMacroShell)
                {
                    shell.MacroGlobalVar = new CpGvManager(((CpTsMacroShell)shell).arstrMacroGlobalVar);
                }
                LstTestSteps.Add(shell);

                if (shell is CpTsMacroShell macro)
                {
                    foreach (var module in core.GetModuleList())
                    {
                        match(CpTStepFnc.TryCreate(module),
                                Succ: (CpTsShell v) => macro.addModule(v),
                                Fail: (Exception ex) => logger.Error(
                                                   String.Format("Failed to create module {0} with exception {1}"
                                                   , module, ex)));

                    }
                }
            }
            // Starts at step number 1000, the same number getTStepInitNum looks up.
            TsTargetStartNum = 1000;
            var breakfn =
            LstTestSteps.Find(x => (x.Core.STDIxdalinName == "BREAK"));
            // The end is the number of the first BREAK step; without one it is the number of the
            // last step, or 0 for an empty list.
            TsTargetEndNum = (null != breakfn) ? breakfn.StepNum : LstTestSteps.LastOrDefault()?.StepNum ?? 0;
        }

        /// <summary>
        /// One column per name of the grid-view enum and one row per step, in list order; any
        /// failure returns null instead of a partial table.
        /// </summary>
        public DataTable getTStepDataTable()
        {
            var tryResult = TryFunc<DataTable>(() =>
            {
                var dt = new DataTable();
                foreach (var x in GetNames(typeof(UiCpDefineEnumGridViewTestStep)))
                {
                    dt.Columns.Add(x);
                }

                foreach (var item in LstTestSteps)
                {
                    var result = CpTsShell.GetTStepSgRowValues(item.Core);
                    System.Diagnostics.Debug.Assert(null != result);
                    dt.Rows.Add(result);
                }
                return dt;
            });
            return tryResult.Succeeded ? tryResult.Result : null;
        }
        /// <summary>
        /// Same columns as getTStepDataTable, but the rows come from the modules of the given
        /// step's core, so an empty module list gives a table with columns only.
        /// </summary>
        public DataTable getModuleDataTable(CpTsShell cpTStep)
        {
            var tryResult = TryFunc<DataTable>(() =>
            {
                var dt = new DataTable();
                foreach (var x in GetNames(typeof(UiCpDefineEnumGridViewTestStep)))
                {
                    dt.Columns.Add(x);
                }

                foreach (var item in cpTStep.Core.GetModuleList())
                {
                    var result = CpTsShell.GetTStepSgRowValues(item);
                    System.Diagnostics.Debug.Assert(null != result);
                    dt.Rows.Add(result);
                }
                return dt;
            });
            return tryResult.Succeeded ? tryResult.Result : null;
        }
        /// <summary>
        /// Looks up the step numbered 1000 and returns null when no such step exists; with
        /// duplicate numbers the first in list order wins.
        /// </summary>
        public override CpTsShell getTStepInitNum()
        {
            var tryResult = TryFunc<CpTsShell>(() =>
            {
                int nInitialTStep = 1000;
                var item = LstTestSteps.Where(x => x.Core.StepNum == nInitialTStep).FirstOrDefault();
                return item;
            });
            return tryResult.Succeeded ? tryResult.Result : null;
        }
        public override CpTsShell getTStepByNum(int nStepNum)
        {
            var tryResult = TryFunc<CpTsShell>(() =>
            {
                var item = LstTestSteps.Where(x => x.Core.StepNum == nStepNum).FirstOrDefault();
                return item;
            });
            return tryResult.Succeeded ? tryResult.Result : null;
        }
        /// <summary>
        /// An index past the end returns null directly; a negative index makes the list access
        /// fail, which the wrapper also turns into null.
        /// </summary>
        public override CpTsShell getTStepByIndex(int nIndexInList)
        {
            var tryResult = TryFunc<CpTsShell>(() =>
            {
                if (nIndexInList >= LstTestSteps.Count) return null;
                var item = LstTestSteps[nIndexInList];
                System.Diagnostics.Debug.Assert(item != null);
                return item;
            });
            return tryResult.Succeeded ? tryResult.Result : null;
        }
        /// <summary>
        /// Returns the list position of the first step with this number, or -1 when none matches or
        /// the lookup fails.
        /// </summary>
        public int GetTStepIndexByNum(int nStepNum)
        {
            var tryResult = TryFunc<int>(() =>
            {
                int nIndex = LstTestSteps.FindIndex(x => x.Core.StepNum == nStepNum);
                return nIndex;
            });
            return tryResult.Succeeded ? tryResult.Result : -1;
        }
        /// <summary>
        /// Returns true at or past the last index; otherwise it is true once the step at this index
        /// has reached TsTargetEndNum. E.g. with steps 1000, 1010, 1020 (BREAK), 1030 and end 1020,
        /// index 1 (1010) gives false and index 2 (1020) gives true. A failure also yields true.
        /// </summary>
        public override bool isFinished(int nCrtIndex)
        {
            var tryResult = TryFunc<bool>(() =>
            {
                if (nCrtIndex >= LstTestSteps.Count - 1) return true;
                return (TsTargetEndNum > getTStepByIndex(nCrtIndex).Core.StepNum) ? false : true;
            });
            return tryResult.Succeeded ? tryResult.Result : true;
        }
        /// <summary>
        /// Sets the start number as given; an end of -1 recomputes the default end the same way the
        /// constructor does, and any other value is taken as the end number unchanged.
        /// </summary>
        public bool setTsRange(int nTsNumStart, int nTsNumEnd = -1)
        {
            TryAction(() =>
            {
                TsTargetStartNum = nTsNumStart;
                if (nTsNumEnd == -1) /* Default End of TS Range */
                {
                    var breakfn = LstTestSteps.Find(x => (x.Core.STDIxdalinName == "BREAK"));
                    TsTargetEndNum = (null != breakfn) ? breakfn.StepNum : LstTestSteps.LastOrDefault()?.StepNum ?? 0;
                }
                else TsTargetEndNum = nTsNumEnd;
            });
            return true;
        }
        /// <summary>
        /// An empty dictionary counts as no error; RESULT_EXCEPTION comes back only when the check
        /// itself fails.
        /// </summary>
        public TsResult getCrtTsResult()
        {
            var tryResult = TryFunc<TsResult>(() =>
            {
                bool bTsResult = DicTsResult.ContainsValue(TsResult.RESULT_ERROR);
                return (bTsResult) ? TsResult.RESULT_ERROR : TsResult.RESULT_NO_ERROR;
            });
            return tryResult.Succeeded ? tryResult.Result : TsResult.RESULT_EXCEPTION;
        }
        /// <summary>
        /// Counts steps whose core log flag TsResult is true; -1 signals that the count failed.
        /// </summary>
        public int GetErrorStepCount()
        {
            var tryResult = TryFunc<int>(() =>
            {
                int nErrorStepCount = LstTestSteps.Where(x => x.ResultLog.coreLog.TsResult == true).Count();
                return nErrorStepCount;
            });
            return tryResult.Succeeded ? tryResult.Result : -1;
        }
        public bool InitTestResult()
        {
            // Cleared before the wrapped reset, so the dictionary is empty even if resetting a
            // step log fails partway.
            DicTsResult.Clear();
            return TryAction(() =>
            {
                foreach (var item in LstTestSteps)
                {
                    item.ResultLog.InitResult();
                }
            })
            .Succeeded;
        }
        public bool InitGlobalVariables()
        {
            return TryAction(() =>
            {
                // Every global variable is reset to an empty string in string format; if
                // MngGlobalVariable is not set, the wrapper reports failure.
                foreach (var gv in MngGlobalVariable.Values)
                {
                    gv.Format = CpStringFormat.PsCommon_CpStringFormat_STRING;
                    gv.RawValue = string.Empty;
                }
            })
            .Succeeded;
        }
        public bool initTsList(string strCrtTestListTTNR, string strCrtTestListGate)
        {
            var tryResult = TryFunc<bool>(() =>
            {
                foreach (var item in LstTestSteps)
                {
                    // Only measuring logs are reset, to an empty measured value and
                    // RESULT_NONE_TEST; other log types keep their content.
                    if (item.ResultLog is CpCommon.ResultLog.ClsRlMeasuring)
                    {
                        ((CpCommon.ResultLog.ClsRlMeasuring)item.ResultLog).MeasuredValue = string.Empty;
                        ((CpCommon.ResultLog.ClsRlMeasuring)item.ResultLog).TsMeasuringResult = TsResult.RESULT_NONE_TEST;
                    }
                }
                return true;
            });
            return tryResult.Succeeded ? tryResult.Result : false;
        }
        public bool clearTStepActionLog(int nTsRangeByIndex)
        {
            TryAction(() =>
            {
                foreach (var item in LstTestSteps)
                {
                    // Skips steps whose list position is before the given index, so only the tail
                    // from that index onward is cleared; e.g. with index 2 and steps 1000, 1010,
                    // 1020, only 1020 is cleared. Each position comes from a linear search by
                    // number, so with duplicate numbers the first match's position is used.
                    if (GetTStepIndexByNum(item.Core.StepNum) < nTsRangeByIndex) continue;
                    item.ClearActionLog();
                }
            });
            return false;
        }
        /// <summary>
        /// Joins nine fields with ", ". For a single test the repeat count and reset time become
        /// empty but their separators stay, e.g. "P, V, M, C, CV, CM, Single Test, , ". Returns an
        /// empty string if building the string fails.
        /// </summary>
        public static string makeTestListInfo(string strParentTTNR, string strParentVariant, string strParentMode,
                                             string strChildTTNR, string strChildVariant, string strChildMode,
                                             bool bRepeatTest, string strRepeatNum, string strResetTime)
        {
            var tryResult = TryFunc<string>(() =>
            {
                var strSeparator = ", ";
                var strTestListInfo = strParentTTNR + strSeparator
                                     + strParentVariant + strSeparator
                                     + strParentMode + strSeparator
                                     + strChildTTNR + strSeparator
                                     + strChildVariant + strSeparator
                                     + strChildMode + strSeparator
                                     + ((bRepeatTest) ? "Repeat Test" : "Single Test") + strSeparator
                                     + ((bRepeatTest) ? strRepeatNum : "") + strSeparator
                                     + ((bRepeatTest) ? strResetTime : "");
                return strTestListInfo;
            });
            return tryResult.Succeeded ? tryResult.Result : string.Empty;
        }
    }
}
