/*
 * Checks the CpUtilRl routines that write the result log of a step list and read it back. These
 * cover the CSV log with its header, the zipped .dat file holding one .bin entry per step with
 * sampled data, and the unpacking of that archive. They also cover the full SaveMeasuringLog run,
 * which files a .CpLog archive by date and copies the CSV to a MES folder. Every test starts from
 * MeasuredManager, which loads the shared TestLists list and puts measured values into a few of
 * its steps. Files go to fresh folders from TestFiles.TempDir.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using CpCommon.ResultLog;
using CpTesterPlatform.CpApplication;
using CpTesterPlatform.CpApplication.Manager;
using CpTesterPlatform.CpCommon;
using CpTesterPlatform.CpCommon.ResultLog;
using CpTesterPlatform.CpLogUtil;
using CpTesterPlatform.CpTStepFncBase.Control;
using Xunit;

namespace CpApplication.Tests
{
    public class MeasuringLogTests
    {
        /// <summary> The test list with measured values: 1020 = 10 with data, 1030 a print-out step, 1060 = "1,5". </summary>
        static CpTsManager MeasuredManager()
        {
            var tsMng = new CpTsManager(TestLists.Build());
            // In the TestLists order, index 2 is step 1020, index 3 is the print-out step 1030 and
            // index 6 is step 1060.
            var msr = (ClsRlMeasuring)tsMng.LstTestSteps[2].ResultLog;
            msr.MeasuredValue = "10";
            msr.TsMeasuringResult = TsResult.RESULT_NO_ERROR;
            msr.SpendTime = 40;
            // Only this step gets sampled data, with trigger indices, sampling rate, trigger value
            // and axis units; MeasuredDataLoadsBack expects all of them back.
            msr.MeasuredDataArray = new List<double> { 0.5, 1.5, -2 };
            msr.TrgStartIndex = 1; msr.TrgEndIndex = 2; msr.SamplingRate = 1000; msr.TrgValue = 0.7;
            msr.XAxisUnit = "ms"; msr.YAxisUnit = "V";
            // Step 1030 has no measuring log, so only the spent time shared by all result logs is
            // set on it.
            tsMng.LstTestSteps[3].ResultLog.SpendTime = 250;
            ((ClsRlMeasuring)tsMng.LstTestSteps[6].ResultLog).MeasuredValue = "1,5";
            return tsMng;
        }

        [Fact]
        public void CsvLogLoadsBack()
        {
            var tsMng = MeasuredManager();
            // The trailing slash lets strDir + file name form the full path used below to load the
            // file back.
            string strDir = TestFiles.TempDir() + "/";
            var header = new CpLogHeader { PART_ID = "P1", PATH = @"C:\log", COMMENT = "first run" };
            Assert.True(CpUtilRl.exportMeasuringLogAsCSV(strDir, "log.csv", tsMng.LstTestSteps, header));
            // The CSV begins with a <LogHeader> block of "NAME: value" lines, and an unset ST_TIME
            // is written empty; Replace makes the expected text use the platform's line break.
            Assert.StartsWith("<LogHeader>\r\nPART_ID: P1\r\nST_TIME: \r\n".Replace("\r\n", Environment.NewLine),
                              CpUtilRl.buildMeasuringLogAsCSVString(strDir, "log.csv", tsMng.LstTestSteps, header));

            var dtLog = CpUtilRl.LoadTestLogFromFile(strDir + "log.csv", out CpLogHeader hdrRead);
            // Only the logged steps 1020, 1030 and 1060 become rows, in list order.
            Assert.Equal(new[] { "1020", "1030", "1060" }, dtLog.Rows.Cast<System.Data.DataRow>().Select(x => x[0]));
            // The row for 1020 holds the step's list fields plus the measured value "10", the
            // result name and the spent time 40.
            Assert.Equal(new object[] { "1020", "MESSEN", "&UBATT", "0", "10", "10", "RESULT_NO_ERROR", "40" }, dtLog.Rows[0].ItemArray);
            Assert.Equal("250", dtLog.Rows[1][(int)UiCpDefineEnumGridViewTStepMeasuringLog.SPENT_TIME]);
            // The value "1,5" is written with its comma turned into an underscore and wrapped in
            // quotes, and the loader keeps those quotes.
            Assert.Equal("\"1_5\"", dtLog.Rows[2][(int)UiCpDefineEnumGridViewTStepMeasuringLog.VAL]);
            Assert.Equal("P1", hdrRead.PART_ID);
            Assert.Equal(@"C:\log", hdrRead.PATH);
            Assert.Equal("first run", hdrRead.COMMENT);

            // The expected deviation is 0.5 for the measured row and 0 for the print-out row.
            Assert.Equal(0.5, CpUtilRl.GetDeviation(dtLog.Rows[0]));
            Assert.Equal(0, CpUtilRl.GetDeviation(dtLog.Rows[1]));
            // A missing file makes the loader return null rather than throw.
            Assert.Null(CpUtilRl.LoadTestLogFromFile(strDir + "missing.csv", out hdrRead));

            ((ClsRlMeasuring)tsMng.LstTestSteps[6].ResultLog).MeasuredValue = "5\" display";
            // A value with an embedded quote is written CSV style, wrapped in quotes with the
            // inner quote doubled, and read back in that raw form.
            Assert.True(CpUtilRl.exportMeasuringLogAsCSV(strDir, "quote.csv", tsMng.LstTestSteps, header));
            Assert.Equal("\"5\"\" display\"", CpUtilRl.LoadTestLogFromFile(strDir + "quote.csv", out hdrRead).Rows[2][(int)UiCpDefineEnumGridViewTStepMeasuringLog.VAL]);
            // Without a header the export reports false and creates no file.
            Assert.False(CpUtilRl.exportMeasuringLogAsCSV(strDir, "none.csv", tsMng.LstTestSteps, null));
            Assert.False(File.Exists(strDir + "none.csv"));
        }

        [Fact]
        public void LogsOnlyMeasuredActiveSteps()
        {
            var steps = MeasuredManager().LstTestSteps;
            // From the seven steps, only 1020, 1030 and 1060 count as logging steps.
            Assert.Equal(new[] { 1020, 1030, 1060 }, steps.Where(CpUtilRl.IsLoggingTestStep).Select(x => x.StepNum));
            // A lone WARTEN step made with CpTStepFnc.create also counts as a logging step.
            Assert.True(CpUtilRl.IsLoggingTestStep(CpTStepFnc.create(TestLists.Step(1070, "WARTEN"))));
            // Deactivating a step drops it from logging even though it has a measured value.
            steps[2].Activated = TsActivate.NOTACT;
            Assert.False(CpUtilRl.IsLoggingTestStep(steps[2]));
        }

        [Fact]
        public void MeasuredDataLoadsBack()
        {
            var tsMng = MeasuredManager();
            string strDir = TestFiles.TempDir();
            Assert.True(CpUtilRl.ExportMeasuringDataAsCompDat(strDir, "data", tsMng.LstTestSteps));
            string strDat = Path.Combine(strDir, "data.dat");
            // Only 1020 has a MeasuredDataArray, so it is the only .bin entry; 1060 has a value
            // but no samples.
            Assert.Equal(new[] { "1020.bin" }, ZipFile.OpenRead(strDat).Entries.Select(x => x.FullName));

            Assert.True(CpUtilRl.importMeasuringData(strDat, "1020.bin", out var data, out long lStart, out long lEnd,
                out double dRate, out double dTrg, out string strX, out string strY));
            Assert.Equal(new List<double> { 0.5, 1.5, -2 }, data);
            // Compares all six returned values at once as a tuple.
            Assert.Equal((1L, 2L, 1000.0, 0.7, "ms", "V"), (lStart, lEnd, dRate, dTrg, strX, strY));
            // An entry that is not in the archive, or an archive path that does not exist, makes
            // the import return false.
            Assert.False(CpUtilRl.importMeasuringData(strDat, "1060.bin", out data, out lStart, out lEnd, out dRate, out dTrg, out strX, out strY));
            Assert.False(CpUtilRl.importMeasuringData(strDat + ".x", "1020.bin", out data, out lStart, out lEnd, out dRate, out dTrg, out strX, out strY));

            // The stream overload reads the same bytes from memory; a failed read leaves data
            // null.
            var memStream = new MemoryStream(File.ReadAllBytes(strDat));
            Assert.True(CpUtilRl.importMeasuringData(memStream, "1020.bin", out data, out lStart, out lEnd, out dRate, out dTrg, out strX, out strY));
            Assert.Equal(3, data.Count);
            Assert.False(CpUtilRl.importMeasuringData(memStream, "1060.bin", out data, out lStart, out lEnd, out dRate, out dTrg, out strX, out strY));
            Assert.Null(data);
        }

        [Fact]
        public void BinaryDataArchiveUnpacks()
        {
            string strDir = TestFiles.TempDir();
            // The binary export leaves only bin.dat behind, with no "bin" folder.
            Assert.True(CpUtilRl.exportMeasuringDataAsBinary(strDir + "/", "bin", MeasuredManager().LstTestSteps));
            Assert.False(Directory.Exists(Path.Combine(strDir, "bin")));

            // InitMeasuredData unpacks the archive into a folder named after it without the
            // extension.
            CpUtilRl.InitMeasuredData(Path.Combine(strDir, "bin.dat"));
            // The single unpacked entry 1020.bin is expected to be 8 * 7 + 3 + 2 = 61 bytes long.
            Assert.Equal(8 * 7 + 3 + 2, new FileInfo(Path.Combine(strDir, "bin", "1020.bin")).Length);
            Assert.Single(Directory.GetFiles(Path.Combine(strDir, "bin")));
        }

        [Fact]
        public async Task SavesAWholeTestLog()
        {
            string strLogDir = TestFiles.TempDir();
            // Loads the configuration with its SaveLogPath pointed at the temporary folder, so
            // every saved file lands there.
            var app = new CpApplicationManager(TestFiles.Config(x => x.Element("ApplicationInfo").Element("GlobalPath").Element("SaveLogPath").Value = strLogDir));
            var stn = app.GetStation(1);
            stn.SetMngTStep(MeasuredManager());

            // The last argument is the start time as a compact digit string. The file name joins
            // that time, the part id, station fields and the result. The day folder is
            // year/month/day taken from the same string.
            CpUtilRl.SaveMeasuringLog(app, stn, new CpLogHeader { PART_ID = "P1" }, CpSystemStatus.PASS, true, out string strCpLog, "20261213101500");
            string strName = "20261213101500_P1_9001270003_V1_1_PASS";
            string strDayDir = Path.Combine(strLogDir, "2026", "12", "13");
            Assert.True(File.Exists(Path.Combine(strDayDir, strName + ".CpLog")));
            // The day folder holds only the .CpLog archive; the CSV copy goes under MES/Station1
            // with the same date path.
            Assert.Equal(new[] { strName + ".CpLog" }, Directory.GetFiles(strDayDir).Select(Path.GetFileName));
            Assert.True(File.Exists(Path.Combine(strLogDir, "MES", "Station1", "2026", "12", "13", strName + ".csv")));
            using (var archive = ZipFile.OpenRead(strCpLog))
                Assert.Equal(new[] { strName + ".csv", strName + ".dat" }, archive.Entries.Select(x => x.FullName));

            // Reads the CSV straight out of the .CpLog archive; the header's ST_TIME comes back as
            // date and time joined by an underscore.
            var dtLog = CpUtilRl.LoadTestLogFromCpLogFile(strCpLog, strName + ".csv", out CpLogHeader hdrRead);
            Assert.Equal(3, dtLog.Rows.Count);
            Assert.Equal("20261213_101500", hdrRead.ST_TIME);
            Assert.Equal("PASS", hdrRead.RESULT);
            Assert.Null(CpUtilRl.LoadTestLogFromCpLogFile(strCpLog, strName + ".txt", out hdrRead));

            // With an empty header the part id becomes "Unknown", and with the flag false the
            // archive holds a single entry.
            string strAsync = await CpUtilRl.SaveMeasuringLogAsync(app, stn, new CpLogHeader(), CpSystemStatus.FAIL, false, "20261214101500");
            Assert.EndsWith("20261214101500_Unknown_9001270003_V1_1_FAIL.CpLog", strAsync);
            using (var archive = ZipFile.OpenRead(strAsync))
                Assert.Single(archive.Entries);

            // A start time that is not in compact digit form falls back to the current clock, so
            // the folder path carries the current year.
            var dtBefore = DateTime.Now;
            CpUtilRl.SaveMeasuringLog(app, stn, new CpLogHeader(), CpSystemStatus.FAIL, false, out strCpLog, "2026-12-13");
            Assert.Contains(dtBefore.ToString("yyyy"), Path.GetDirectoryName(strCpLog));
            Assert.True(File.Exists(strCpLog));
        }
    }
}
