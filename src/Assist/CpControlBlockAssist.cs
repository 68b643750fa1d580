/*
 * Reads an adapter configuration text file and turns each meaningful line into a configuration
 * object, and separately derives a WZ number from a wiring list. readCpConfirationFile chains
 * readAdapterFile, which filters raw lines, into loadAdapterConfigure, which picks an object type
 * from each line's prefix. Every public method runs its body inside ExceptionHandler.TryFunc and
 * returns a fallback (0 or null) when TryFunc reports failure, so callers must check for those
 * values rather than catch exceptions.
 */
using CpCommon;
using PsCommon;
using PsKGaudi;
using PsKGaudi.Parser.PsCCSSTDFn;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

namespace CpTesterPlatform.CpApplication.Assist
{
    /// <summary> Contact Block 을 관리하는 클래스 </summary>
    public class CpControlBlockAssist
    {
        public static void initCtrBlockAssist()
        {
        }

        /// <summary> PSD 에 명기된 WZ 값을 생성하여 Return.., 만일 미리 정해진 값이 없으면 -1 이 반환됨 </summary>
        public static int CreateWZValue(List<PsCCSStdWiring> lstPsCCSStdWiring)
        {
            // Returns -1 when no wiring has PinAlias "WZ", but 0 when TryFunc reports failure, so
            // a failed conversion and a genuine zero look the same to the caller.
            var result = ExceptionHandler.TryFunc(() =>
            {
                int nWzValue = 0;

                // When several entries carry the alias "WZ", only the first one is used.
                if (lstPsCCSStdWiring.Where(wr => wr.PinAlias == "WZ").Count() > 0)
                {
                    nWzValue = Convert.ToInt32(lstPsCCSStdWiring.Where(wr => wr.PinAlias == "WZ").First().PinPositive);

                    switch (lstPsCCSStdWiring.Where(wr => wr.PinAlias == "WZ").First().ValueType)
                    {
                        case CpSpecDimension.Hex:
                            break;

                        case CpSpecDimension.Kilobyte:
                            // Kilobyte values are scaled by 1000, so a PinPositive of 4 gives
                            // 4000, while Hex values are returned unchanged.
                            nWzValue = nWzValue * 1000;
                            break;

                        default:
                            // Any other value type asserts in debug builds and otherwise returns
                            // the unscaled number.
                            Debug.Assert(false);
                            break;
                    }

                    return nWzValue;
                }
                else
                {
                    return -1;
                }
            });

            return result.Succeeded ? result.Result : 0;
        }

        /// <summary> 파일명을 인자로 받아 Configurating 설정 파일을 읽고, 리스트로 반환 </summary>
        public static List<CpTesterPlatform.CpCommon.CpAdtCnf> readCpConfirationFile(string strFileName, CpTesterPlatform.CpCommon.ControBlockProperty eCtrBlockProperty = CpCommon.ControBlockProperty.VCC_EVCC)
        {
            // The order is fixed: lines are filtered first, then parsed. A null from
            // readAdapterFile reaches loadAdapterConfigure, which returns null for it.
            var result = ExceptionHandler.TryFunc(() =>
            {
                // 파일명으로 Configurating 데이터를 읽어온다.
                ArrayList arStrReadData = readAdapterFile(strFileName);

                // Configurating Data 를 로딩한다.
                List<CpTesterPlatform.CpCommon.CpAdtCnf> lstCpAdtCnf = loadAdapterConfigure(arStrReadData, eCtrBlockProperty);

                CpTesterPlatform.CpCommon.UtilTextMessageEdits.UtilTextMsgToConsole(
                    string.Format("File ({0}) was loaded.", strFileName), ConsoleColor.Green, CpTesterPlatform.CpCommon.CpDefineEnumDebugPrintLogLevel.ForDetailedTestExecutionTracking);

                return lstCpAdtCnf;
            });

            // Null means either the read or the parse failed inside TryFunc.
            return result.Succeeded ? result.Result : null;
        }

        /// <summary> Local 자원 Open 하여 파일을 읽는다. </summary>
        public static ArrayList readAdapterFile(string strFileName)
        {
            var result = ExceptionHandler.TryFunc(() =>
            {
                Encoding ecd = Encoding.UTF8;
                System.Diagnostics.Stopwatch sp = new System.Diagnostics.Stopwatch();
                sp.Start();
                string strTmp = string.Empty;
                ArrayList arList = new ArrayList();
                StreamReader sr = new StreamReader(strFileName, ecd);

                while ((strTmp = sr.ReadLine()) != null)
                {
                    // Lines starting with '#' are comments. Only exactly empty lines are dropped,
                    // so a line holding just spaces is kept and later parsed.
                    if (strTmp.StartsWith("#"))
                    {
                        continue;
                    }

                    if (strTmp == string.Empty)
                    {
                        continue;
                    }

                    arList.Add(strTmp);
                }

                // In debug builds at least one of the two markers must be present.
                bool bIsStart = arList.OfType<string>().Any(arg => arg == ":ADAPTER-START");
                bool bIsEnd = arList.OfType<string>().Any(arg => arg == ":ADAPTER-ENDE");
                Debug.Assert(bIsStart || bIsEnd);
                // Remove takes out only the first exact match of each marker, so a second marker
                // or one with trailing spaces stays in the list.
                arList.Remove(":ADAPTER-START");
                arList.Remove(":ADAPTER-ENDE");

                sr.Close();

                sp.Stop();
                string debugConsoleString = string.Format("There were {0} lines. Time = {1}", arList.Count, sp.ElapsedMilliseconds);
                CpCommon.UtilTextMessageEdits.UtilTextMsgToConsole(debugConsoleString, ConsoleColor.Green, CpCommon.CpDefineEnumDebugPrintLogLevel.ForClassProcessesDetails);

                return arList;
            });

            return result.Succeeded ? result.Result : null;
        }

        /// <summary> 읽어들인 데이터로 Configurating 리스트를 만든다. </summary>
        public static List<CpTesterPlatform.CpCommon.CpAdtCnf> loadAdapterConfigure(ArrayList arStrReadData, CpTesterPlatform.CpCommon.ControBlockProperty eCtrBlockProperty = CpCommon.ControBlockProperty.VCC_EVCC)
        {
            var result = ExceptionHandler.TryFunc(() =>
            {
                System.Diagnostics.Stopwatch sp = new System.Diagnostics.Stopwatch();
                sp.Start();

                List<CpTesterPlatform.CpCommon.CpAdtCnf> lstCpAdtCnf = new List<CpCommon.CpAdtCnf>();

                // A null list from a failed read yields null, not an empty list.
                if (arStrReadData == null)
                {
                    return null;
                }

                foreach (string strReadData in arStrReadData)
                {
                    CpTesterPlatform.CpCommon.CpAdtCnf cpAdtCnf = null;

                    // The line prefix picks the type: "MK…" or "SK…" gives a mux unit, "FGN…"
                    // gives an FGN unit, and anything else gives a generic entry built with
                    // eCtrBlockProperty. A line shorter than the prefix being tested makes
                    // Substring throw, so TryFunc fails and the whole load returns null.
                    if (strReadData.Substring(0, "MK".Length).Contains("MK") || strReadData.Substring(0, "SK".Length).Contains("SK"))
                        cpAdtCnf = new CpTesterPlatform.CpCommon.CpAdtMuxUnit(strReadData);
                    else if (strReadData.Substring(0, "FGN".Length).Contains("FGN"))
                        cpAdtCnf = new CpTesterPlatform.CpCommon.CpAdtFgnUnit(strReadData);
                    else
                        cpAdtCnf = new CpTesterPlatform.CpCommon.CpAdtCnf(strReadData, eCtrBlockProperty);

                    lstCpAdtCnf.Add(cpAdtCnf);
                }

                // Each input line yields exactly one configuration object, in the same order as
                // the lines.
                Debug.Assert(arStrReadData.Count == lstCpAdtCnf.Count);

                // The stopwatch is still running here, so the logged time covers the parse loop.
                string strDebFlow = string.Format("There were {0} lines. Time = {1}", arStrReadData.Count, sp.ElapsedMilliseconds);
                CpTesterPlatform.CpCommon.UtilTextMessageEdits.UtilTextMsgToConsole(strDebFlow, ConsoleColor.Green, CpTesterPlatform.CpCommon.CpDefineEnumDebugPrintLogLevel.ForClassProcessesDetails);

                return lstCpAdtCnf;
            });

            return result.Succeeded ? result.Result : null;
        }
    }
}
