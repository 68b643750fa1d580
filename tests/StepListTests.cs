/*
 * Checks CpGvManager, which keeps named variables, and CpTsManager, which builds the step list
 * from a parsed list. The variable tests cover default values, unknown names, the merging of
 * global and local managers, and array elements indexed by number or by variable. The step list
 * tests use the TestLists.Build list of seven steps, 1000 to 1060. They check the step types built
 * for it, lookup by number and index, the run range and its end, the result tables, and the
 * resetting of results and variables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CpTesterPlatform.CpApplication.Manager;
using CpTesterPlatform.CpCommon;
using CpTesterPlatform.CpCommon.ResultLog;
using CpTesterPlatform.CpTStepFncBase.BaseClass;
using CpTesterPlatform.CpTStepFncBase.Interface;
using PsCommon;
using PsKGaudi.Common;
using Xunit;

namespace CpApplication.Tests
{
    public class StepListTests
    {
        /// <summary>
        /// Short name for the plain string format passed to every SetValue call.
        /// </summary>
        const CpStringFormat STRING = CpStringFormat.PsCommon_CpStringFormat_STRING;

        [Fact]
        public void GlobalVariablesStartAtZeroAndTakeValues()
        {
            // Every named variable starts with the raw value "0".
            var gvMng = new CpGvManager(new[] { "&MEWE", "&U" });
            Assert.Equal("0", gvMng.GetValue("&U").RawValue);
            gvMng.SetValue("&U", "12.5", STRING);
            Assert.Equal("12.5", gvMng.GetGvValue("&U").RawValue);
            // Setting an unknown name reports false and adds nothing, so GetGvValue gives null
            // while GetValue throws KeyNotFoundException.
            Assert.False(gvMng.SetGvValue("&X", "1", STRING));
            Assert.Null(gvMng.GetGvValue("&X"));
            Assert.Throws<KeyNotFoundException>(() => gvMng.GetValue("&X"));

            // ModifyData adds a missing key, whereas AddKeyData throws on a key that already
            // exists.
            gvMng.ModifyData("&X", new CpGlbVarBase("3"));
            Assert.Equal("3", gvMng.GetValue("&X").RawValue);
            Assert.Throws<ArgumentException>(() => gvMng.AddKeyData("&X", new CpGlbVarBase("4")));
            // Repeated names collapse, so four names give three variables.
            Assert.Equal(3, new CpGvManager(new[] { "&A", "&B", "&A", "&C" }).Count);
        }

        [Fact]
        public void GlobalWinsOverLocal()
        {
            var gvGlobal = new CpGvManager(new[] { "&MEWE", "&G" });
            var gvLocal = new CpGvManager(new[] { "&G", "&L" });
            gvGlobal.SetValue("&G", "global", STRING);
            gvLocal.SetValue("&G", "local", STRING);
            // The name is trimmed, and when both managers hold it the global value wins. "&L",
            // known only locally, still reads "0".
            Assert.Equal("global", gvGlobal.GetValueWithGlobalLocalAll(gvGlobal, gvLocal, " &G ").RawValue);
            Assert.Equal("0", gvGlobal.GetValueWithGlobalLocalAll(gvGlobal, gvLocal, "&L").RawValue);

            // A value for "&L" lands in the local manager, and the global manager afterwards
            // returns the same object for that name.
            gvGlobal.SetValueWithGlobalLocalAll(gvGlobal, gvLocal, "&L", "5", STRING);
            Assert.Equal("5", gvLocal.GetValue("&L").RawValue);
            Assert.Same(gvLocal.GetValue("&L"), gvGlobal.GetValue("&L"));
            // An empty name writes to "&MEWE".
            gvGlobal.SetValueWithGlobalLocalAll(gvGlobal, gvLocal, "", "7", STRING);
            Assert.Equal("7", gvGlobal.GetValue("&MEWE").RawValue);
        }

        [Fact]
        public void ReadsArrayElements()
        {
            // Splits "ARR[3]" into the array name and the index text; a name without brackets
            // gives false.
            Assert.True(CpGvManager.GetGBArrayValue("ARR[3]", out string strArray, out string strIndex));
            Assert.Equal("ARR", strArray);
            Assert.Equal("3", strIndex);
            Assert.False(CpGvManager.GetGBArrayValue("ARR", out strArray, out strIndex));

            var gvMng = new CpGvManager(new[] { "&U", "&I" });
            // An array is stored under its name followed by "[]", with a list of doubles as its
            // raw value.
            gvMng.AddKeyData("&ARR[]", new CpGlbVarBase("") { RawValue = new List<double> { 1.5, 2.5, 3.5 } });
            gvMng.SetValue("&I", "2", STRING);
            Assert.True(gvMng.GetValueInVar("&U", out object objValue));
            Assert.Equal("0", objValue);
            Assert.True(gvMng.GetValueInVar("&ARR[1]", out objValue));
            Assert.Equal(2.5, objValue);
            // The index may itself be a variable: "&I" holds 2, so element 2, which is 3.5, is
            // returned.
            Assert.True(gvMng.GetValueInVar("&ARR[&I]", out objValue));
            Assert.Equal(3.5, objValue);
            // An unknown array gives false, but an unknown plain name throws.
            Assert.False(gvMng.GetValueInVar("&NONE[1]", out objValue));
            Assert.Throws<KeyNotFoundException>(() => gvMng.GetValueInVar("&NONE", out objValue));
        }

        [Fact]
        public void BuildsTheStepList()
        {
            var tsMng = new CpTsManager(TestLists.Build());
            var steps = tsMng.LstTestSteps;

            Assert.Equal(new[] { 1000, 1010, 1020, 1030, 1040, 1050, 1060 }, steps.Select(x => x.StepNum));
            // Step 1010 becomes a macro whose modules are numbered 1 and 2 and which keeps its own
            // variables, such as "&M2".
            var macro = Assert.IsType<CpTsMacroShell>(steps[1]);
            Assert.Equal(new[] { 1, 2 }, macro.Modules.Select(x => x.StepNum));
            Assert.IsType<ClsRlMeasuring>(macro.Modules[1].ResultLog);
            Assert.Equal("0", macro.MacroGlobalVar.GetValue("&M2").RawValue);
            Assert.IsType<ClsRlMeasuring>(steps[2].ResultLog);
            // Step 1030 gets no measuring log but is a print-out step.
            Assert.IsNotType<ClsRlMeasuring>(steps[3].ResultLog);
            Assert.IsAssignableFrom<IPRINTOUT>(steps[3]);
            Assert.Equal(1000, tsMng.TsTargetStartNum);
            // The run ends at 1050, the step at index 5; without that step the end moves to the
            // last step, 1060.
            Assert.Equal(1050, tsMng.TsTargetEndNum);
            var noBreak = TestLists.Build();
            noBreak.ListTestStep.RemoveAt(5);
            var tsNoBreak = new CpTsManager(noBreak);
            Assert.Equal(1060, tsNoBreak.TsTargetEndNum);
            Assert.False(tsNoBreak.isFinished(0));
            // Giving only a start keeps that end at 1060.
            tsNoBreak.setTsRange(1000);
            Assert.Equal(1060, tsNoBreak.TsTargetEndNum);

            var dtSteps = tsMng.getTStepDataTable();
            // The step table has one column per UiCpDefineEnumGridViewTestStep name and one row
            // per step.
            Assert.Equal(Enum.GetNames(typeof(UiCpDefineEnumGridViewTestStep)), dtSteps.Columns.Cast<System.Data.DataColumn>().Select(x => x.ColumnName));
            Assert.Equal(new object[] { "1020", "MESSEN", "&UBATT", "0", "10" }, dtSteps.Rows[2].ItemArray);
            Assert.Equal(7, dtSteps.Rows.Count);
            Assert.Equal("SETZE", tsMng.getModuleDataTable(macro).Rows[0][(int)UiCpDefineEnumGridViewTestStep.FUNCTION]);
            // A macro's modules get a table of their own, and a null macro gives null.
            Assert.Null(tsMng.getModuleDataTable(null));
        }

        [Fact]
        public void FindsStepsAndRange()
        {
            var tsMng = new CpTsManager(TestLists.Build());
            Assert.Same(tsMng.LstTestSteps[0], tsMng.getTStepInitNum());
            Assert.Same(tsMng.LstTestSteps[2], tsMng.getTStepByNum(1020));
            Assert.Null(tsMng.getTStepByNum(1025));
            Assert.Same(tsMng.LstTestSteps[6], tsMng.getTStepByIndex(6));
            // Index lookups outside the range 0 to 6 give null, and an unknown number gives index
            // -1.
            Assert.Null(tsMng.getTStepByIndex(7));
            Assert.Null(tsMng.getTStepByIndex(-1));
            Assert.Equal(2, tsMng.GetTStepIndexByNum(1020));
            Assert.Equal(-1, tsMng.GetTStepIndexByNum(1025));

            Assert.False(tsMng.isFinished(4));
            // isFinished is true from the end step's index (5 for step 1050) and also for -1.
            Assert.True(tsMng.isFinished(5));
            Assert.True(tsMng.isFinished(-1));
            Assert.True(tsMng.setTsRange(1010, 1030));
            Assert.Equal(1010, tsMng.TsTargetStartNum);
            // After the range 1010 to 1030, index 3 (step 1030) counts as finished; a start-only
            // call then restores the end at 1050.
            Assert.True(tsMng.isFinished(3));
            tsMng.setTsRange(1000);
            Assert.Equal(1050, tsMng.TsTargetEndNum);
        }

        [Fact]
        public void KeepsAndResetsResults()
        {
            var tsMng = new CpTsManager(TestLists.Build());
            // With no recorded results the current result is RESULT_NO_ERROR, and a single error
            // entry turns it into RESULT_ERROR.
            Assert.Equal(TsResult.RESULT_NO_ERROR, tsMng.getCrtTsResult());
            tsMng.DicTsResult[1000] = TsResult.RESULT_NO_ERROR;
            tsMng.DicTsResult[1020] = TsResult.RESULT_ERROR;
            Assert.Equal(TsResult.RESULT_ERROR, tsMng.getCrtTsResult());

            // A true TsResult on the core log counts the step as an error, so all seven are
            // counted.
            tsMng.LstTestSteps.ForEach(x => x.ResultLog.coreLog.TsResult = true);
            Assert.Equal(7, tsMng.GetErrorStepCount());
            // The call reports false, yet it still clears four of the seven flags and leaves 3.
            Assert.False(tsMng.clearTStepActionLog(3));
            Assert.Equal(3, tsMng.GetErrorStepCount());
            // InitTestResult clears every flag and empties DicTsResult.
            Assert.True(tsMng.InitTestResult());
            Assert.Equal(0, tsMng.GetErrorStepCount());
            Assert.Empty(tsMng.DicTsResult);

            var measuring = (ClsRlMeasuring)tsMng.LstTestSteps[2].ResultLog;
            measuring.MeasuredValue = "5";
            measuring.TsMeasuringResult = TsResult.RESULT_NO_ERROR;
            // initTsList resets each measured value to empty and each result to RESULT_NONE_TEST.
            Assert.True(tsMng.initTsList("9001270003", "H"));
            Assert.Equal(string.Empty, measuring.MeasuredValue);
            Assert.Equal(TsResult.RESULT_NONE_TEST, measuring.TsMeasuringResult);

            // Without a variable manager the reset fails; with one, it sets values to an empty
            // string rather than "0".
            Assert.False(tsMng.InitGlobalVariables());
            tsMng.SetMngGv(new CpGvManager(new[] { "&U" }));
            Assert.True(tsMng.InitGlobalVariables());
            Assert.Equal(string.Empty, tsMng.MngGlobalVariable.GetValue("&U").RawValue);
        }

        [Fact]
        public void MakesTheTestListInfo()
        {
            // The fields are joined by ", ". A single test writes "Single Test" and leaves the
            // last two fields blank, while a repeat test writes "Repeat Test" and both values.
            Assert.Equal("P1, V1, H, C1, V2, Q, Single Test, , ", CpTsManager.makeTestListInfo("P1", "V1", "H", "C1", "V2", "Q", false, "3", "1000"));
            Assert.Equal("P1, V1, H, C1, V2, Q, Repeat Test, 3, 1000", CpTsManager.makeTestListInfo("P1", "V1", "H", "C1", "V2", "Q", true, "3", "1000"));
        }
    }
}
