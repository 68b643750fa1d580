/*
 * Builds an application manager from a configuration file and prints each station's test-list and
 * device-map paths. It then builds a five-step list in memory, with a WHILE block around two
 * measuring steps. The step manager and the control manager are linked to each other before the
 * control block at step 1000 is looked up. The two measuring results are filled in by hand, the
 * step manager is handed to the first station, and the log is saved, loaded back and printed as
 * header values and rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using CpCommon.ResultLog;
using CpTesterPlatform.CpApplication;
using CpTesterPlatform.CpApplication.Manager;
using CpTesterPlatform.CpCommon;
using CpTesterPlatform.CpCommon.ResultLog;
using CpTesterPlatform.CpLogUtil;
using PsCommon.Enum;
using PsKGaudi.Parser.PsCCS;
using PsKGaudi.Parser.PsCCSSTDFn;

namespace CpExample
{
    /// <summary>
    /// Loads a configuration, runs a small step list through the managers and saves its test log.
    /// Usage: CpExample.exe [configuration file] [log folder]
    /// </summary>
    static class Program
    {
        /// <summary>
        /// Every step gets the same limits, 11.5 to 14.5, so both measured values below fall inside
        /// them; an eFn of 0 is an ordinary step.
        /// </summary>
        static PsCCSStdStep Step(int nStepNum, string strName, string strMO = "", fn eFn = 0)
        {
            return new PsCCSStdStep { StepNum = nStepNum, STDIxdalinName = strName, MO = strMO, FunctionNo = eFn, LowerLimit = "11.5", UpperLimit = "14.5" };
        }

        static void Main(string[] args)
        {
            // Without arguments, the configuration is the standard file name in the program's base
            // directory, and the log folder is CpLog, resolved against the current directory.
            string strConfig = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ClsGlobalStringForGeneral.FILE_SYSTEM_CONFIGUE_NAME);
            string strLogDir = Path.GetFullPath(args.Length > 1 ? args[1] : "CpLog");

            var app = new CpApplicationManager(strConfig);
            foreach (var stn in app.Station)
                Console.WriteLine($"Station {stn.StationId} {stn.Name}: test list {app.GetStnTestListPath(stn.StationId)}, device map {app.GetStnTestListDevMapPath(stn.StationId)}");

            var gaudi = new PsCCSGaudiFile();
            gaudi.TestListInfo.Variant = "0000";
            // Only 1010 and 1020 carry an MO, and the casts below expect their result logs to be
            // ClsRlMeasuring.
            gaudi.ListTestStep = new List<PsCCSStdStep> { Step(1000, "WHILE", "", fn.wh), Step(1010, "MESSEN", "&UBATT"),
                Step(1020, "MESSEN", "&UOUT"), Step(1030, "ENDWHILE", "", fn.endwh), Step(1040, "BREAK") };
            var tsMng = new CpTsManager(gaudi);
            var ctrlMng = new CpTsControlManager();
            // The two managers are linked in both directions before FindControlLink is called.
            ctrlMng.LinkConditionPhrase(tsMng);
            tsMng.CtrlMng = ctrlMng;
            Console.WriteLine($"Steps {tsMng.TsTargetStartNum} to {tsMng.TsTargetEndNum}; control block at 1000: {ctrlMng.FindControlLink(1000).eCommand}");

            var msrBatt = (ClsRlMeasuring)tsMng.getTStepByNum(1010).ResultLog;
            msrBatt.MeasuredValue = "12.1";
            msrBatt.TsMeasuringResult = TsResult.RESULT_NO_ERROR;
            var msrOut = (ClsRlMeasuring)tsMng.getTStepByNum(1020).ResultLog;
            msrOut.MeasuredValue = "13.9";
            msrOut.TsMeasuringResult = TsResult.RESULT_NO_ERROR;
            msrOut.MeasuredDataArray = new List<double> { 0.0, 6.9, 13.9, 13.9 };
            msrOut.SamplingRate = 1000;

            // The step manager goes to the first configured station; an empty station list would
            // throw here.
            var station = app.Station[0];
            station.SetMngTStep(tsMng);
            // The configured SaveLogPath entry, the one ClsCpGlobalPath.GetSaveLogPath reads, is
            // replaced by the folder from the arguments before saving.
            app.CnfApp.AppConfigure.GlobalPathDictionary["SaveLogPath"] = strLogDir;
            // The status is PASS only when the current result is RESULT_NO_ERROR, otherwise FAIL;
            // the saved file's path comes back in strCpLog.
            CpUtilRl.SaveMeasuringLog(app, station, new CpLogHeader { PART_ID = "DEMO1" }, tsMng.getCrtTsResult() == TsResult.RESULT_NO_ERROR ? CpSystemStatus.PASS : CpSystemStatus.FAIL, true, out string strCpLog);
            Console.WriteLine("Saved " + strCpLog);

            // The second argument is the log's name with a .csv extension, so X.CpLog gives X.csv;
            // the header read back comes out through logHdr.
            var dtLog = CpUtilRl.LoadTestLogFromCpLogFile(strCpLog, Path.GetFileNameWithoutExtension(strCpLog) + ".csv", out CpLogHeader logHdr);
            Console.WriteLine($"Part {logHdr.PART_ID}, started {logHdr.ST_TIME}, result {logHdr.RESULT}");
            // The header line lists the measuring-log column names, in the order
            // CpTsShell.CreateMeasuringLogString fills a row.
            Console.WriteLine(string.Join(",", Enum.GetNames(typeof(UiCpDefineEnumGridViewTStepMeasuringLog))));
            foreach (DataRow row in dtLog.Rows)
                Console.WriteLine(string.Join(",", row.ItemArray));
        }
    }
}
