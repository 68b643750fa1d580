/*
 * Writes a test run's results as a CSV log and as binary measured-data entries, packs them into
 * archive files, and reads both formats back. SaveMeasuringLog is the main path: it builds dated
 * folders and a file name, fills the header's time and result, then calls
 * buildMeasuringLogAsCSVString (through ToCsv) and ExportMeasuringDataAsCompDat (through
 * CreateMeasuringDataAsBinary). It packs the results into a .CpLog file, then moves or removes the
 * loose files. On the way back, LoadTestLogFromReader parses the CSV into a DataTable and a
 * CpLogHeader, and importMeasuringData reads one binary entry. Both sides rely on the column enum
 * UiCpDefineEnumGridViewTStepMeasuringLog and the header enum UiCpDefineEnumTsCsvLogHeader.
 */
using CpCommon;
using CpTesterPlatform.CpTStepFncBase.BaseClass;
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using CpTesterPlatform.CpTStepFncBase.Interface;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using CpTesterPlatform.CpApplication;
using System.Text;
using System.Threading.Tasks;
using CpTesterPlatform.CpApplication.Manager;
using CpTesterPlatform.CpCommon;
using CpTesterPlatform.CpCommon.ResultLog;
using System.Reflection;
using CpCommon.ResultLog;

namespace CpTesterPlatform.CpLogUtil
{
    /// <summary>
    /// Static helpers with no state of their own; files and folders are the only thing shared
    /// between calls, and most public methods catch exceptions and report them through a bool, null
    /// or empty result.
    /// </summary>
    public static class CpUtilRl
    {
        /// <summary>
        /// Used as the part id in file names when the header's PART_ID is an empty string.
        /// </summary>
        public const string PartIDUnknown = "Unknown";

        /// <summary>
        /// Writes one header line per value of UiCpDefineEnumTsCsvLogHeader, taken from the first
        /// column of the row at that value's index, then the column names, then the step rows. The
        /// table's leading rows must therefore hold the header values in enum order, as
        /// buildMeasuringLogAsCSVString adds them.
        /// </summary>
        public static string ToCsv(this DataTable inDataTable, bool inIncludeHeaders = true)
        {
            var resultBuilder = new StringBuilder();

            // LoadTestLogFromReader treats every line up to the closing tag as header text, so the
            // tags must stay on lines of their own.
            resultBuilder.AppendLine($"<LogHeader>");
            foreach (UiCpDefineEnumTsCsvLogHeader logHeaderItems in Enum.GetValues(typeof(UiCpDefineEnumTsCsvLogHeader)))
            {
                var resultLine = string.Format("{0}: {1}", logHeaderItems.ToString(), inDataTable.Rows[(int)logHeaderItems].ItemArray[0].ToString());
                resultBuilder.AppendLine(resultLine);
            }
            resultBuilder.AppendLine("</LogHeader>");

            // LoadTestLogFromReader always skips the first line after the header block, so passing
            // false here would drop the first step row on reload.
            var columnNames = inDataTable.Columns.Cast<DataColumn>().Select(column => column.ColumnName);
            if (inIncludeHeaders)
                resultBuilder.AppendLine(string.Join(",", columnNames));

            int i = 0;
            foreach (DataRow row in inDataTable.Rows)
            {
                // Rows are skipped while their 1-based count is below the number of header enum
                // values, so the leading header rows do not reach the output.
                if ((++i) < (Enum.GetValues(typeof(UiCpDefineEnumTsCsvLogHeader))).Length)
                    continue;

                int iIdx = 0;
                // Only rows whose first field parses as an integer of at least 1000 are written;
                // rows with a non-integer or smaller first field are left out.
                if (int.TryParse(row.ItemArray[0].ToString(), out iIdx))
                {
                    if (iIdx < 1000)
                        continue;

                    // A field holding a comma or a quote is wrapped in quotes, with its own quotes
                    // doubled, so every row holds quotes in pairs on reload.
                    var fields = row.ItemArray.Select(field => field.ToString().WrapInQuotesIfContains(","));
                    resultBuilder.AppendLine(string.Join(",", fields));
                }
            }

            return resultBuilder.ToString();
        }

        /// <summary>
        /// Quotes the string when it contains the search text or a double quote and doubles its
        /// inner quotes, e.g. say "hi" becomes "say ""hi""" in the output; other strings pass
        /// through unchanged.
        /// </summary>
        public static string WrapInQuotesIfContains(this string inString, string inSearchString)
        {
            return inString.Contains(inSearchString) || inString.Contains("\"") ?  "\"" + inString.Replace("\"", "\"\"") + "\"" : inString;
        }

        /// <summary>
        /// Reads the layout that CreateMeasuringDataAsBinary writes: start and end index stored as
        /// doubles and cast back to long, sampling rate, trigger value, two length-prefixed unit
        /// strings, then doubles until the end of the stream.
        /// </summary>
        private static void ProcessMeasuringDataImport(MemoryStream memStream, string strTrgObj, out List<double> data, out long dStartIndex, out long dEndIndex, out double dDevSamplingRate, out double dTrgValue, out string strXAxisUnit, out string strYAxisUnit)
        {
            List<double> list = new List<double>();
            using (BinaryReader br = new BinaryReader(memStream))
            {
                // The position is reset because a stream just written or unpacked may sit at its
                // end; disposing the reader afterwards also closes the stream.
                br.BaseStream.Position = 0;
                dStartIndex = (long)br.ReadDouble();
                dEndIndex = (long)br.ReadDouble();
                dDevSamplingRate = br.ReadDouble();
                dTrgValue = br.ReadDouble();
                strXAxisUnit = br.ReadString();
                strYAxisUnit = br.ReadString();

                // A trailing tail shorter than eight bytes makes ReadDouble throw, which the
                // public importMeasuringData overloads catch and turn into false.
                while (br.BaseStream.Position < br.BaseStream.Length)
                {
                    list.Add(br.ReadDouble());
                }
            }
            data = list;
        }

        /// <summary>
        /// Reads one named entry from a compressed stream; on a missing entry or any exception it
        /// returns false with zeroed numbers, empty units and null data.
        /// </summary>
        public static bool importMeasuringData(MemoryStream memStream, string strTrgObj, out List<double> data, out long dStartIndex, out long dEndIndex, out double dDevSamplingRate, out double dTrgValue, out string strXAxisUnit, out string strYAxisUnit)
        {
            try
            { 
                MemoryStream memUnzipStream = CpLogCompUtil.OpenCompressWithoutUnzip(memStream, strTrgObj);
                // A null stream means the archive has no entry with the given name.
                if (memUnzipStream == null)
                {
                    dStartIndex = 0;
                    dEndIndex = 0;
                    dDevSamplingRate = 0;
                    dTrgValue = 0;
                    strXAxisUnit = String.Empty;
                    strYAxisUnit = String.Empty;
                    data = null;

                    return false;
                }


                ProcessMeasuringDataImport(memUnzipStream, strTrgObj, out data, out dStartIndex, out dEndIndex, out dDevSamplingRate, out dTrgValue, out strXAxisUnit, out strYAxisUnit);

                return true;
            }
            catch (Exception e)
            {
                UtilTextMessageEdits.UtilTextMsgToConsole(@"Failed to import a measuring log.", ConsoleColor.Red, CpDefineEnumDebugPrintLogLevel.DLV1);
                UtilTextMessageEdits.UtilTextMsgToConsole("\t- Reason : " + e.ToString(), ConsoleColor.White, CpDefineEnumDebugPrintLogLevel.DLV1);
            }
            // Reached only after the catch block, so the out values are set on every failing path.
            dStartIndex = 0;
            dEndIndex = 0;
            dDevSamplingRate = 0;
            dTrgValue = 0;
            strXAxisUnit = String.Empty;
            strYAxisUnit = String.Empty;
            data = null;
            return false;         
        }

        /// <summary>
        /// Same as the stream overload but opens the archive from a file path; a missing file
        /// returns false without logging.
        /// </summary>
        public static bool importMeasuringData(string strPath, string strTrgObj, out List<double> data, out long dStartIndex, out long dEndIndex, out double dDevSamplingRate, out double dTrgValue, out string strXAxisUnit, out string strYAxisUnit)
        {
            try
            {
                if (!File.Exists(strPath))
                {
                    dStartIndex = 0;
                    dEndIndex = 0;
                    dDevSamplingRate = 0;
                    dTrgValue = 0;
                    strXAxisUnit = String.Empty;
                    strYAxisUnit = String.Empty;
                    data = null;

                    return false;
                }

                // This result is not checked for null; a null stream makes the BinaryReader
                // constructor throw, and the catch below reports it as a failed import.
                MemoryStream memStream = CpLogCompUtil.OpenCompressWithoutUnzip(strPath, strTrgObj);
                ProcessMeasuringDataImport(memStream, strTrgObj, out data, out dStartIndex, out dEndIndex, out dDevSamplingRate, out dTrgValue, out strXAxisUnit, out strYAxisUnit);

                return true;
            }
            catch (Exception e)
            {
                UtilTextMessageEdits.UtilTextMsgToConsole(@"Failed to import a measuring log.", ConsoleColor.Red, CpDefineEnumDebugPrintLogLevel.DLV1);
                UtilTextMessageEdits.UtilTextMsgToConsole("\t- Reason : " + e.ToString(), ConsoleColor.White, CpDefineEnumDebugPrintLogLevel.DLV1);
            }
            dStartIndex = 0;
            dEndIndex = 0;
            dDevSamplingRate = 0;
            dTrgValue = 0;
            strXAxisUnit = String.Empty;
            strYAxisUnit = String.Empty;
            data = null;
            return false;
        }

        /// <summary>
        /// strPath is joined to the file name without a separator, so it must end with one, as the
        /// paths from makeFilePath do.
        /// </summary>
        public static bool exportMeasuringLogAsCSV(string strPath, string strFileName, List<CpTsShell> lstTestSteps, CpLogHeader rlHeader)
        {
            return ExceptionHandler.TryAction(() =>
            {
                string strCSVDatas = buildMeasuringLogAsCSVString(strPath, strFileName, lstTestSteps, rlHeader);
                if (strCSVDatas == string.Empty)
                    throw new InvalidDataException("Failed to build the measuring log.");

                // Make a log path if it is not existed.
                if (!Directory.Exists(strPath))
                    Directory.CreateDirectory(strPath);

                // The file is overwritten if it exists.
                File.WriteAllText(strPath + strFileName, strCSVDatas);
            }).Succeeded;
        }

        /// <summary>
        /// strPath and strFileName are not used in building the text; only the steps and header
        /// feed the table.
        /// </summary>
        public static string buildMeasuringLogAsCSVString(string strPath, string strFileName, List<CpTsShell> lstTestSteps, CpLogHeader rlHeader)
        {
            var csvInstance = ExceptionHandler.TryFunc(() =>
            {
                // One string column per enum name, so every row, header or step, is indexed by the
                // enum's integer values.
                DataTable dtbl = new DataTable();
                foreach (string strColumn in Enum.GetNames(typeof(UiCpDefineEnumGridViewTStepMeasuringLog)))
                {
                    dtbl.Columns.Add(strColumn);
                }
                // These twenty header rows hold one value each in the first column; their order
                // must match UiCpDefineEnumTsCsvLogHeader because ToCsv reads them by that enum's
                // index.
                dtbl.Rows.Add(new object[] { rlHeader.PART_ID });
                dtbl.Rows.Add(new object[] { rlHeader.ST_TIME });
                dtbl.Rows.Add(new object[] { rlHeader.DURATION });
                dtbl.Rows.Add(new object[] { rlHeader.RESULT });
                dtbl.Rows.Add(new object[] { rlHeader.ERROR_CODE });
                dtbl.Rows.Add(new object[] { rlHeader.TESTER });
                dtbl.Rows.Add(new object[] { rlHeader.WORK_POSITION });
                dtbl.Rows.Add(new object[] { rlHeader.CHANNEL });
                dtbl.Rows.Add(new object[] { rlHeader.CP_VERSION });
                dtbl.Rows.Add(new object[] { rlHeader.PATH });
                dtbl.Rows.Add(new object[] { rlHeader.HW_NUMBER });
                dtbl.Rows.Add(new object[] { rlHeader.SW_NUMBER });
                dtbl.Rows.Add(new object[] { rlHeader.CUSTOMER_NUMBER });
                dtbl.Rows.Add(new object[] { rlHeader.PHASE });
                dtbl.Rows.Add(new object[] { rlHeader.ENGINE });
                dtbl.Rows.Add(new object[] { rlHeader.TYPE });
                dtbl.Rows.Add(new object[] { rlHeader.TEMP });
                dtbl.Rows.Add(new object[] { rlHeader.HUM });
                dtbl.Rows.Add(new object[] { rlHeader.CONTROL });
                dtbl.Rows.Add(new object[] { rlHeader.COMMENT });

                // Steps failing IsLoggingTestStep get no row, keeping the CSV to measured,
                // print-out and wait steps that are active.
                foreach (var tsFunc in lstTestSteps)
                {
                    if (!IsLoggingTestStep(tsFunc))
                        continue;

                    // Set Result Log.
                    string[] rowData = tsFunc.CreateMeasuringLogString();

                    // Fixed Measuring elapsed time to TestStep's SpendTime()
                    if (tsFunc is IPRINTOUT && rowData != null)
                        rowData[(int)UiCpDefineEnumGridViewTStepMeasuringLog.SPENT_TIME] = tsFunc.ResultLog.SpendTime.ToString();

                    // A step without a log row is left out.
                    if(rowData != null) dtbl.Rows.Add(rowData);
                }

                return dtbl.ToCsv(true);
            });

            // On any exception an empty string is returned, which exportMeasuringLogAsCSV reports
            // as a failure without writing a file.
            return csvInstance.Succeeded ? csvInstance.Result : string.Empty;
        }

        /// <summary>
        /// Writes each measured step to "&lt;StepNum&gt;.bin" in a folder named after the file,
        /// packs the folder into "&lt;name&gt;.dat" beside it, then clears the folder.
        /// </summary>
        public static bool exportMeasuringDataAsBinary(string strFilePath, string strFileName, List<CpTsShell> lstTestSteps)
        {
            return ExceptionHandler.TryAction(() =>
            {
                // strFilePath must end with a separator, since the name is appended directly.
                string strFolderPath = strFilePath + strFileName + @"\";
                if (!Directory.Exists(strFolderPath))
                    Directory.CreateDirectory(strFolderPath);

                List<Task> taskList = new List<Task>();

                foreach (var tsFunc in lstTestSteps)
                {
                    if (tsFunc == null) continue;

                    ClsRlMeasuring crtMeasuring = tsFunc.ResultLog as ClsRlMeasuring;

                    if (crtMeasuring == null || (crtMeasuring.MeasuredDataArray.Count <= 0)) continue;

                        // One task per step writes its file in parallel; each task captures its
                        // own loop variable.
                        Task task = new Task(() =>
                        {
                            string strFullPath = strFolderPath + tsFunc.Core.StepNum + ".bin";
                            // Each file holds the same layout as an entry of the compressed data.
                            File.WriteAllBytes(strFullPath, CreateMeasuringDataAsBinary(tsFunc).ToArray());
                        });

                        task.Start();
                        taskList.Add(task);
                }
                // Waiting here guarantees all files exist before archiving; an exception in any
                // task comes back through WaitAll and makes the method return false.
                Task.WaitAll(taskList.ToArray());
                // Uses strFilePath + "\" + strFileName, the same folder created above when
                // strFilePath ends with a separator.
                SaveMeasuredDataAsArchiveFile(strFilePath, strFileName);
                CpLogCompUtil.ClearDirectory(strFilePath + "\\" + strFileName);
            }).Succeeded;
        }

        /// <summary>
        /// Builds every measured step's binary entry in memory and writes them as one compressed
        /// "&lt;name&gt;.dat" file, without temporary files on disk.
        /// </summary>
        public static bool ExportMeasuringDataAsCompDat(string strFilePath, string strFileName, List<CpTsShell> lstTestSteps)
        {
            return ExceptionHandler.TryAction(() =>
            {
                // For a path ending in a separator, such as a\b\, GetDirectoryName returns a\b, so
                // the folder itself is created.
                if (!Directory.Exists(strFilePath))
                    Directory.CreateDirectory(Path.GetDirectoryName(strFilePath));

                List<KeyValuePair<string, MemoryStream>> measuredContentList = new List<KeyValuePair<string, MemoryStream>>();
                foreach (var tsFunc in lstTestSteps)
                {
                    if (tsFunc == null) continue;

                    ClsRlMeasuring crtMeasuring = tsFunc.ResultLog as ClsRlMeasuring;

                    if (crtMeasuring == null || (crtMeasuring.MeasuredDataArray.Count <= 0)) continue;

                    // Entry names use the step number, the same names exportMeasuringDataAsBinary
                    // gives its files.
                    string strMemStreamName = tsFunc.Core.StepNum + ".bin";

                    MemoryStream memStream = CreateMeasuringDataAsBinary(tsFunc);
                    if (memStream == null) continue;

                    // Save test log data.
                    measuredContentList.Add(new KeyValuePair<string, MemoryStream>(strMemStreamName, memStream));
                }
                // Steps without measured data add no entry; if none qualify, the list passed here
                // is empty.
                CpLogCompUtil.CompressStream2CompFile(measuredContentList, strFilePath + @"\" + strFileName + ".dat");
            }).Succeeded;
        }

        /// <summary>
        /// Returns null for a null step, a result log that is not ClsRlMeasuring, an empty data
        /// list, or any exception while writing.
        /// </summary>
        public static MemoryStream CreateMeasuringDataAsBinary(CpTsShell tsFunc)
        {
            var memStreamInstance = ExceptionHandler.TryFunc(() =>
            {
                if (tsFunc == null) return null;

                ClsRlMeasuring crtMeasuring = tsFunc.ResultLog as ClsRlMeasuring;

                if (crtMeasuring == null || (crtMeasuring.MeasuredDataArray.Count <= 0)) return null;
                
                List<double> measuringData = crtMeasuring.MeasuredDataArray;

                // The stream is left positioned at its end; ToArray ignores the position, while
                // readers must seek to the start, as ProcessMeasuringDataImport does.
                MemoryStream memStream = new MemoryStream();
                BinaryWriter writer = new BinaryWriter(memStream);

                // Write index data.
                writer.Write((double)crtMeasuring.TrgStartIndex);
                writer.Write((double)crtMeasuring.TrgEndIndex);
                writer.Write(crtMeasuring.SamplingRate);
                writer.Write(crtMeasuring.TrgValue);
                // BinaryWriter prefixes each string with its length, which ReadString relies on; a
                // null unit throws, and the method then returns null.
                writer.Write(crtMeasuring.XAxisUnit);
                writer.Write(crtMeasuring.YAxisUnit);

                for (int i = 0; i < measuringData.Count; i++)
                {
                    writer.Write(measuringData[i]);
                }

                // The writer is not disposed, so the returned stream stays open for the caller.
                return memStream;
            });

            return memStreamInstance.Succeeded ? memStreamInstance.Result : null;
        }

        /// <summary>
        /// Packs the folder strPath\strFile into strPath\strFile.dat; if the folder does not exist,
        /// nothing is written and the result is still success.
        /// </summary>
        public static bool SaveMeasuredDataAsArchiveFile(string strPath, string strFile)
        {
            return ExceptionHandler.TryAction(() =>
            {
                // Zip A Directory into A Cp Log File.
                if (Directory.Exists(strPath + @"\" + strFile))
                {
                    DirectoryInfo di = new DirectoryInfo(strPath + @"\" + strFile);
                    CpLogCompUtil.Compress(di, strPath + @"\" + strFile + ".dat");
                }
            }).Succeeded;
        }

        /// <summary>
        /// A step is logged when its MO string is non-empty or it is an IPRINTOUT or IWARTEN step,
        /// and it is not set to NOTACT.
        /// </summary>
        public static bool IsLoggingTestStep(CpTsShell cpTStep)
        {
            string strMO = cpTStep.Core.GetMO();

            // Only an exactly empty MO string counts as missing; a null value passes this check.
            if (strMO == string.Empty && (!(cpTStep is IPRINTOUT) && !(cpTStep is IWARTEN)))
                return false;

            if (cpTStep.Activated == TsActivate.NOTACT)
                return false;

            return true;
        }

        /// <summary>
        /// For a path dir\name.ext, unpacks dir\name.dat into the folder dir\name\, emptying that
        /// folder first so old entries do not mix with new ones.
        /// </summary>
        public static void InitMeasuredData(string strFilePath)
        {
            string strFileName = Path.GetFileNameWithoutExtension(strFilePath);

            string strDir = Path.GetDirectoryName(strFilePath);
            string strSrcPath = strDir + @"\" + strFileName + ".dat";
            string strDstPath = strDir + @"\" + strFileName + @"\";

            // Clear Directory;
            if (Directory.Exists(strDstPath))
                CpLogCompUtil.ClearDirectory(strDstPath);

            CpLogCompUtil.Decompress(strSrcPath, strDstPath);
        }

        /// <summary>
        /// Holds a single read-only value of any type; GetConvertedValue returns its Result boxed
        /// as object.
        /// </summary>
        public class PropInfoValue<T>
        {
            public T Result { get; }

            public PropInfoValue(T value)
            {
                Result = value;
            }
        }

        /// <summary>
        /// Chooses the conversion by the property type's short name: Double parses the text, String
        /// passes it through, and any other type gives null.
        /// </summary>
        public static object GetConvertedValue(string strValue, PropertyInfo propInfo)
        {
            if (propInfo.PropertyType.Name == "Double")
            {
                double dVal = Convert.ToDouble(strValue);
                PropInfoValue<double> propInfoValue = new PropInfoValue<double>(dVal);
                return propInfoValue.Result;
            }

            if (propInfo.PropertyType.Name == "String")
            {
                PropInfoValue<string> propInfoValue = new PropInfoValue<string>(strValue);
                return propInfoValue.Result;
            }
            return null;
        }

        /// <summary>
        /// Turns commas inside each quoted span into underscores so the later comma split keeps
        /// them in one field; the quotes themselves stay in the field.
        /// </summary>
        private static void ProcLogContents(string sdata, ref DataTable dtMeasuringLogger)
        {
            int idx = 0;

            // Example: for 1000,"a,b",x the pair of quotes is at 5 and 9, the text a,b" becomes
            // a_b", and the split gives 1000, "a_b" and x.
            while (sdata.Substring(idx).Contains("\""))
            {
                int startIdx = sdata.IndexOf('"', idx);
                int endIdx = sdata.IndexOf('"', startIdx + 1);
                idx = endIdx + 1;
                string rpLogContents = sdata.Substring(startIdx + 1, endIdx - startIdx);
                string cgLogContents = rpLogContents.Replace(',', '_');
                sdata = sdata.Replace(rpLogContents, cgLogContents);
            }

            // A field that held a comma or quote written by ToCsv comes back changed, so a save
            // and load round trip is not exact.
            string[] parsedData = sdata.Split(',');

            // Lines with no comma, such as a blank line, add no row.
            if (parsedData.Length > 1)
                dtMeasuringLogger.Rows.Add(parsedData);
        }

        /// <summary>
        /// Sets the CpLogHeader property whose name matches the text before the colon; lines naming
        /// no property are ignored.
        /// </summary>
        private static void ProcLogHdrInfo(string sdata, ref CpLogHeader logHdrRead)
        {
            // The header name is the text before the first colon; the value is split with a limit
            // of 2 so colons inside the value, for example in a path, stay intact, and the space
            // that ToCsv writes after the colon is trimmed.
            string strHeaderType = sdata.Split(':')[0];
            // Matching is by exact, case-sensitive property name.
            PropertyInfo hdrPropInfo = logHdrRead.GetType().GetProperties()
                .Where(x => x.Name == strHeaderType).FirstOrDefault();

            if (hdrPropInfo != null)
            {
                string value = sdata.Split(new[] { ':' }, 2)[1].Trim();

                var returnedData = GetConvertedValue(value, hdrPropInfo);

                // The value is stored as a string, and an empty string when the property type is
                // neither Double nor String.
                if (returnedData != null)
                    hdrPropInfo.SetValue(logHdrRead, returnedData.ToString());
                else
                    hdrPropInfo.SetValue(logHdrRead, string.Empty);
            }
        }

        /// <summary>
        /// Expects the ToCsv layout: header lines with colons up to &lt;/LogHeader&gt;, one
        /// column-name line, then step rows; the header is returned even when the rows fail to
        /// load.
        /// </summary>
        public static DataTable LoadTestLogFromReader(StreamReader stream, out CpLogHeader logHdr)
        {
            DataTable dtMeasuringLogger = new DataTable();

            CpLogHeader logHdrRead = new CpLogHeader();

            // 받은 데이터를 기반으로 dataset 재구성
            var logData = ExceptionHandler.TryFunc(() =>
            {
                foreach (string strColumn in Enum.GetNames(typeof(UiCpDefineEnumGridViewTStepMeasuringLog)))
                {
                    dtMeasuringLogger.Columns.Add(strColumn);
                }

                //Log의 시작을 <LogHeader> 라는 키워드로 알림.
                bool isHeaderEnded = false;

                int rowCounter = 0;
                // Reads line by line, so a header line must sit on a single line.
                while (!stream.EndOfStream)
                {
                    string sdata = stream.ReadLine();
                    // Matching is exact, so the closing tag with extra spaces is treated as an
                    // ordinary line.
                    if (sdata == "</LogHeader>")
                    {
                        isHeaderEnded = true;
                        continue;
                    }

                    // Lines without a colon, such as <LogHeader>, are skipped inside the header
                    // block.
                    if (!isHeaderEnded)
                    {
                        if(sdata.Contains(":")==false)
                            continue;

                        ProcLogHdrInfo(sdata, ref logHdrRead);
                        continue;
                    }

                    // Counts only lines after the header block; the first one is the column-name
                    // line ToCsv writes.
                    ++rowCounter;

                    // Table Header Rejection.
                    if (rowCounter == 1)
                        continue;

                    // The new table gets the same enum columns as the writer, so fields map to
                    // columns by position.
                    ProcLogContents(sdata, ref dtMeasuringLogger);
                }

                return dtMeasuringLogger;
            });

            logHdr = logHdrRead;
            return logData.Result;
        }

        /// <summary>
        /// Reads the named CSV entry from a .CpLog archive and parses it like a plain file.
        /// </summary>
        public static DataTable LoadTestLogFromCpLogFile(string strFilePath, string strTargetFileName, out CpLogHeader logHdr)
        {
            DataTable dtMeasuringLogger = new DataTable();

            MemoryStream cpLogMemStream = CpLogCompUtil.OpenCompressWithoutUnzip(strFilePath, strTargetFileName);
            // An archive without the entry gives no log and no header.
            if (cpLogMemStream == null)
            {
                logHdr = null;
                return null;
            }
            // The reader and memory stream are left open after parsing.
            StreamReader stream = new StreamReader(cpLogMemStream);

            dtMeasuringLogger = CpUtilRl.LoadTestLogFromReader(stream, out logHdr);

            return dtMeasuringLogger;
        }

        /// <summary>
        /// Returns null and a null header when the file cannot be opened or reading throws.
        /// </summary>
        public static DataTable LoadTestLogFromFile(string strFileName, out CpLogHeader logHdr)
        {
            try
            {
                using (StreamReader stream = new StreamReader(strFileName))
                {
                    return CpUtilRl.LoadTestLogFromReader(stream, out logHdr);
                }
            }
            catch (Exception ex)
            {
                UtilTextMessageEdits.UtilTextMsgToConsole(@"Failed to load selected test-list.", ConsoleColor.Red, CpDefineEnumDebugPrintLogLevel.DLV1);
                UtilTextMessageEdits.UtilTextMsgToConsole("\t- Reason : " + ex.ToString(), ConsoleColor.White, CpDefineEnumDebugPrintLogLevel.DLV1);
            }
            logHdr = null;
            return null;
        }

        /// <summary>
        /// Writes the CSV and optional measured data under a dated folder, packs them into
        /// "&lt;name&gt;.CpLog", moves the CSV to the MES folder and deletes the .dat file. It
        /// returns the header and steps, and gives the archive path through strLogPathResult.
        /// </summary>
        public static CpLogData SaveMeasuringLog(
            CpApplicationManager MngApplication, 
            CpStnManager MngStation, 
            CpLogHeader rlHeader,
            CpSystemStatus sysResult,
            bool bMeasuringData, 
            out string strLogPathResult, 
            string givenDateTime = "")
        {
            DateTime dtNow = DateTime.Now;
            // A given time must match yyyyMMddHHmmss, for example 20240131235959; when parsing
            // fails the current time is used.
            if (givenDateTime != string.Empty)
            {
                string dateTimeInputFormat = "yyyyMMddHHmmss";

                if (!DateTime.TryParseExact(givenDateTime, dateTimeInputFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out dtNow))
                {
                    UtilTextMessageEdits.UtilTextMsgToConsole($"Failed to parse the given date time string {{.{givenDateTime}}}.", ConsoleColor.Red, CpDefineEnumDebugPrintLogLevel.DLV1);
                    UtilTextMessageEdits.UtilTextMsgToConsole($"We will use the time as Now.", ConsoleColor.Red, CpDefineEnumDebugPrintLogLevel.DLV1);
                    dtNow = DateTime.Now;
                }
            }

            // With an empty prefix the path is <base>\\yyyy\MM\dd\, the log folder; the MES copy
            // goes to <base>\MES\Station<id>\yyyy\MM\dd\.
            string strFilePath = makeFilePath(MngApplication, dtNow, string.Empty);
            string strFilePath4Mes = makeFilePath(MngApplication, dtNow, $@"MES\Station{MngStation.StationId}");
                
            // The same time feeds the folder and the name, so both agree even across midnight.
            string strFileName = makeFileName(MngStation, rlHeader, sysResult, dtNow);

            string strFilePathResult = strFilePath + strFileName + ".CpLog";
            
            List<string> sourceFileList = new List<string>();

            //Measuring Log 저장하는 데 걸리는 시간 측정.
            Stopwatch sw = new Stopwatch();
            sw.Start();

            // These are set before the CSV is built so the header lines hold this run's start time
            // and result.
            rlHeader.ST_TIME = dtNow.ToString("yyyyMMdd_HHmmss");
            rlHeader.RESULT = sysResult.ToString();

            // The bool results of this call and of saveMeasuringData are not checked; packing
            // proceeds with the listed file names either way.
            saveMeasuringLog(strFilePath, strFileName, MngStation.MngTStep as CpTsManager, MngStation.StationId, rlHeader);

            sourceFileList.Add(strFilePath + strFileName + ".csv");
                
            if (bMeasuringData)
            {
                // Save As Measured Data
                saveMeasuringData(strFilePath, strFileName, (CpTsManager)MngStation.MngTStep, MngStation.StationId);
                sourceFileList.Add(strFilePath + strFileName + ".dat");
            }

            // The .CpLog file bundles the CSV and, if requested, the .dat file, so both must be
            // written before this call.
            CpLogCompUtil.AddFile2CompFile(sourceFileList, strFilePathResult);
            
            // The CSV leaves the log folder only after it is packed; only the .CpLog and the MES
            // copy remain.
            CpLogCompUtil.MoveFile(strFilePath + strFileName + ".csv", strFilePath4Mes + strFileName + ".csv");
            CpLogCompUtil.ClearFile(strFilePath + strFileName + ".dat");

            sw.Stop();
            UtilTextMessageEdits.UtilTextMsgToConsole("Export a log Time : " + sw.ElapsedMilliseconds.ToString(), ConsoleColor.White, CpDefineEnumDebugPrintLogLevel.DLV2);

            strLogPathResult = strFilePathResult;
            
            return new CpLogData()
            {
                LogHeader = rlHeader,
                ResultData = ((CpTsManager)MngStation.MngTStep).LstTestSteps,
            };
        }

        /// <summary>
        /// Runs SaveMeasuringLog on the thread pool and returns only the .CpLog path; the returned
        /// CpLogData is dropped.
        /// </summary>
        public static async Task<string> SaveMeasuringLogAsync(
            CpApplicationManager MngApplication,
            CpStnManager MngStation,
            CpLogHeader rlHeader,
            CpSystemStatus sysResult,
            bool bMeasuringData,
            string givenDateTime = "")
        {
            // An out argument cannot be used inside the lambda directly, so a local receives the
            // path and the lambda returns it.
            string _strLogPathResult = String.Empty;

            return await Task.Run(() =>
            {
                SaveMeasuringLog(MngApplication, MngStation, rlHeader, sysResult, bMeasuringData, out _strLogPathResult, givenDateTime);
                return _strLogPathResult;
            });
        }

        /// <summary>
        /// Builds &lt;yyyyMMddHHmmss&gt;_&lt;part id&gt;_&lt;TTNR&gt;_&lt;variant&gt;_&lt;station
        /// id&gt;_&lt;result&gt;, using PartIDUnknown for an empty part id.
        /// </summary>
        private static string makeFileName(CpStnManager MngStation, CpLogHeader logHeader, CpSystemStatus cpResult, DateTime dtNow)
        {
            string strFileName = string.Empty;

            // Only an empty string is replaced; a null PART_ID gives an empty segment.
            string strPartId = logHeader.PART_ID == String.Empty ? PartIDUnknown : logHeader.PART_ID;

            var ccsInfo = ((CpTsManager)MngStation.MngTStep).GaudiReadData.TestListInfo;

            string cpVariant = $@"{MngStation.CnfTestCondition.TTNR}_{ccsInfo.Variant}";
            strFileName = $@"{dtNow.ToString("yyyyMMddHHmmss")}_{strPartId}_{cpVariant}_{MngStation.StationId}_{cpResult.ToString()}";

            return strFileName;
        }

        /// <summary>
        /// Builds &lt;log path&gt;\&lt;prefix&gt;\yyyy\MM\dd\ with a trailing separator, which the
        /// callers rely on when appending file names.
        /// </summary>
        private static string makeFilePath(CpApplicationManager cpMngApplication, DateTime dtNow, string strFolderPrefix)
        {
            string strFilePath = cpMngApplication.CnfApp.AppConfigure.GetSaveLogPath();

            string strYear = dtNow.ToString("yyyy");
            string strMonth = dtNow.ToString("MM");
            string strDay = dtNow.ToString("dd");
            
            string strPathLocation = $@"{strFilePath}\{strFolderPrefix}\{strYear}\{strMonth}\{strDay}\";

            return strPathLocation;
        }

        /// <summary>
        /// Exports the steps' measured data as &lt;name&gt;.dat in strFilePath.
        /// </summary>
        public static bool saveMeasuringData(string strFilePath, string strFileName,
            CpTsManager tsMng, int nStationID)
        {
            ExceptionHandler.TryResultT<bool> tryResult = ExceptionHandler.TryFunc<bool>(() =>
            {
                // A false result here is only reported on the console; the method still returns
                // true.
                if (!CpUtilRl.ExportMeasuringDataAsCompDat(strFilePath, strFileName, tsMng.LstTestSteps))
                    UtilTextMessageEdits.UtilTextMsgToConsole("Failed to export a log for " + strFilePath, ConsoleColor.Red, CpDefineEnumDebugPrintLogLevel.DLV2);

                // False comes back only when an exception reaches TryFunc.
                return true;
            });

            if (tryResult.HasException)
            {
                UtilTextMessageEdits.UtilTextMsgToConsole("Failed to save a log for this test in " + MethodBase.GetCurrentMethod().DeclaringType.Name, ConsoleColor.Red, CpDefineEnumDebugPrintLogLevel.DLV1);
                UtilTextMessageEdits.UtilTextMsgToConsole("\tReason : " + tryResult.Exception.ToString(), ConsoleColor.White, CpDefineEnumDebugPrintLogLevel.DLV1);

                return false;
            }

            return tryResult.Result;
        }
        
        // Logging All Steps
        public static bool saveMeasuringLog(string strFilePath, string strFileName, CpTsManager tsMng, int nStationID,
            CpLogHeader rlHeader)
        {
            // Same pattern as saveMeasuringData for the CSV: a failed export is logged and true is
            // still returned, and only an exception gives false.
            ExceptionHandler.TryResultT<bool> tryResult = ExceptionHandler.TryFunc<bool>(() =>
            {
                if (!CpUtilRl.exportMeasuringLogAsCSV(strFilePath, strFileName + ".csv", tsMng.LstTestSteps, rlHeader))
                    UtilTextMessageEdits.UtilTextMsgToConsole("Failed to export a log for " + strFileName, ConsoleColor.Red, CpDefineEnumDebugPrintLogLevel.DLV2);

                return true;
            });

            if (tryResult.HasException)
            {
                UtilTextMessageEdits.UtilTextMsgToConsole("Failed to save a log for this test in " + MethodBase.GetCurrentMethod().DeclaringType.Name, ConsoleColor.Red, CpDefineEnumDebugPrintLogLevel.DLV1);
                UtilTextMessageEdits.UtilTextMsgToConsole("\tReason : " + tryResult.Exception.ToString(), ConsoleColor.White, CpDefineEnumDebugPrintLogLevel.DLV1);

                return false;
            }

            return tryResult.Result;
        }

        /// <summary>
        /// Gives the distance of the measured value from the middle of the limits as a fraction of
        /// the limit width, or 0 when a value or limit is not numeric or an exception occurs.
        /// </summary>
        public static double GetDeviation(DataRow dtRow)
        {
            ExceptionHandler.TryResultT<double> tryResult = ExceptionHandler.TryFunc<double>(() =>
            {
                double dResValue = 0;
                double dLowerLimit = 0;
                double dUpperLimit = 0;
                double dMeasuredValue = 0;


                string strLowerLimit = dtRow[(int)UiCpDefineEnumGridViewTStepMeasuringLog.LIM_L].ToString();
                string strUpperLimit = dtRow[(int)UiCpDefineEnumGridViewTStepMeasuringLog.LIM_U].ToString();
                string strMeasuredVal = dtRow[(int)UiCpDefineEnumGridViewTStepMeasuringLog.VAL].ToString();

                // Parsing uses the current culture, so text written under another culture's
                // decimal separator may fail and give 0.
                if (!(double.TryParse(strLowerLimit, out dLowerLimit) && double.TryParse(strUpperLimit, out dUpperLimit))
                    || !(double.TryParse(strMeasuredVal, out dMeasuredValue)))
                {
                    return 0;
                }

                // Example: lower 0, upper 10, value 8 gives |8 - 5| / 10 = 0.3; a value at either
                // limit gives 0.5, and equal limits divide by zero into infinity or NaN without
                // throwing.
                dResValue = Math.Abs((dMeasuredValue) - ((dUpperLimit + dLowerLimit) / 2)) / (dUpperLimit - dLowerLimit);
                return dResValue;
            });

            if (tryResult.HasException)
            {
                UtilTextMessageEdits.UtilTextMsgToConsole("Failed to GetDeviation from Log Files " + MethodBase.GetCurrentMethod().DeclaringType.Name, ConsoleColor.Red, CpDefineEnumDebugPrintLogLevel.DLV1);
                UtilTextMessageEdits.UtilTextMsgToConsole("\tReason : " + tryResult.Exception.ToString(), ConsoleColor.White, CpDefineEnumDebugPrintLogLevel.DLV1);

                return 0;
            }

            return tryResult.Result;
        }
    }
}
