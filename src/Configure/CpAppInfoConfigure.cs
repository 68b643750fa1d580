/*
 * Holds application-level settings read from one XML element: the parser API version, the parser
 * and function-execution DLL file names with their build dates, the console log level, and a table
 * of named paths. The private constructor is reached only through xmlLoadData, which parses every
 * element and also sets the process-wide UtilTextMessageEdits.PrintLogLevel as a side effect.
 * XmlSaveData writes the same element names back under a caller-supplied parent, so its output can
 * be read again by xmlLoadData. checkResources confirms that both DLL files exist under the
 * application base directory. The Get...Path methods pass the path table to ClsCpGlobalPath.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Linq;

using CpCommon;
using CpTesterPlatform.CpCommon;

namespace CpTesterPlatform.CpApplication.Configure
{
    /// <summary>
    /// 정당 정보 Configure class 
    /// </summary>
    public class CpAppInfoConfigure
    {
        /// <summary>
        /// Holds the ParserApiVer text; XmlSaveData writes it back under the same element name.
        /// </summary>
        public string Version { get; set; } = string.Empty;
        /// <summary>
        /// Build date parsed from ParserLastBuildDate at load; XmlSaveData does not read it back.
        /// </summary>
        private DateTime m_dtParserLastBuild = new DateTime();
        public string ParserDllFile { get; private set; } = string.Empty;

        private DateTime m_dtFuncExeLastBuild = new DateTime();
        public string FuncExeDllFile { get; private set; } = string.Empty;


        public string LogTail { set; get; } = string.Empty;
        /// <summary>
        /// Starts null and is replaced by the constructor, so instances built by xmlLoadData always
        /// have a dictionary, which may be empty. XmlSaveData and the path getters rely on that.
        /// </summary>
        public Dictionary<string, string> GlobalPathDictionary = null;

        private CpAppInfoConfigure(string strVersion, DateTime dtLastBuildParser, string strParserDllFile,
                                                      DateTime dtLastBuildFuncExe, string strFuncExeDllFile,
                                                      Dictionary<string, string> dicPath)
        {
            Version = strVersion;

            m_dtParserLastBuild = dtLastBuildParser;
            m_dtFuncExeLastBuild = dtLastBuildFuncExe;

            ParserDllFile = strParserDllFile;
            FuncExeDllFile = strFuncExeDllFile;

            GlobalPathDictionary = dicPath;
        }

        /// <summary>
        /// Every scalar element is required. XElement.Element returns null for a missing name, so
        /// reading .Value then throws NullReferenceException, and this method does not catch it.
        /// </summary>
        public static CpAppInfoConfigure xmlLoadData(XElement xelemRoot)
        {
            string strParserApiVer = xelemRoot.Element("ParserApiVer").Value;

            string strParserLastBuildDate = xelemRoot.Element("ParserLastBuildDate").Value;
            // The text must match FORMAT_DATE_TIME exactly; a null provider means the current
            // culture is used. Any mismatch throws FormatException.
            DateTime dtParserLastBuildDate = DateTime.ParseExact(strParserLastBuildDate, 
                                             ClsGlobalStringForGeneral.FORMAT_DATE_TIME, null);

            string strParserApiDll = xelemRoot.Element("ParserApiDll").Value;

            string strFunctionExeLastBuildDate = xelemRoot.Element("FunctionExeLastBuildDate").Value;
            DateTime dtFunctionExeLastBuildDate = DateTime.ParseExact(strFunctionExeLastBuildDate,
                                              ClsGlobalStringForGeneral.FORMAT_DATE_TIME, null);

            string strFunctionExeDll = xelemRoot.Element("FunctionExeDll").Value;


            // Enum.Parse throws on a name that is not a member, so an unknown log level aborts the
            // whole load.
            UtilTextMessageEdits.PrintLogLevel = (CpDefineEnumDebugPrintLogLevel)Enum.Parse(typeof(CpDefineEnumDebugPrintLogLevel), xelemRoot.Element("ShowLogLevel").Value);



            Dictionary<string, string> dicPath = new Dictionary<string, string>();
            // Each child of GlobalPath becomes one entry, keyed by its local element name. If
            // GlobalPath is absent or has no children, the dictionary stays empty.
            foreach (var elemPath in xelemRoot.Elements("GlobalPath").Elements())
            {
                string strPathKey = elemPath.Name.LocalName;
                string strPath    = elemPath.Value;

                // Dictionary.Add throws ArgumentException on a duplicate key, so two children with
                // the same name make the load fail.
                dicPath.Add(strPathKey, strPath);
            }

            return new CpAppInfoConfigure(strParserApiVer, dtParserLastBuildDate, strParserApiDll,
                                                           dtFunctionExeLastBuildDate, strFunctionExeDll,
                                                           dicPath);

        }

        /// <summary>
        /// Appends ParserApiVer, the two date and DLL pairs, ShowLogLevel and GlobalPath to
        /// xmlNodePrt. The element names mirror those read by xmlLoadData, which finds them by
        /// name, so their order does not matter for reloading.
        /// </summary>
        public void XmlSaveData(XmlDocument xmlDoc, ref XmlNode xmlNodePrt)
        {
            XmlNode nodeVersion = xmlDoc.CreateNode(XmlNodeType.Element, "ParserApiVer", "");
            nodeVersion.InnerText = Version;
            xmlNodePrt.AppendChild(nodeVersion);


            XmlNode nodeParserLastBuildDate = xmlDoc.CreateNode(XmlNodeType.Element, "ParserLastBuildDate", "");
            // The saved date is taken from the file under the base directory, as checkResources
            // finds it, not the loaded value. If the file is absent, FileInfo.LastWriteTime
            // reports a fixed placeholder date rather than throwing.
            var dtLastBuildDate = new FileInfo(AppDomain.CurrentDomain.BaseDirectory + ParserDllFile).LastWriteTime;
            nodeParserLastBuildDate.InnerText = dtLastBuildDate.ToString(ClsGlobalStringForGeneral.FORMAT_DATE_TIME);
            xmlNodePrt.AppendChild(nodeParserLastBuildDate);



            XmlNode nodeParserApiDllPath = xmlDoc.CreateNode(XmlNodeType.Element, "ParserApiDll", "");
            nodeParserApiDllPath.InnerText = ParserDllFile;
            xmlNodePrt.AppendChild(nodeParserApiDllPath);



            XmlNode nodeFunctionExeLastBuildDate = xmlDoc.CreateNode(XmlNodeType.Element, "FunctionExeLastBuildDate", "");
            // Like the parser date above, this takes the DLL file's current write time rather than
            // the loaded value.
            var dtFileLastBuildDate = new FileInfo(AppDomain.CurrentDomain.BaseDirectory + FuncExeDllFile).LastWriteTime;
            nodeFunctionExeLastBuildDate.InnerText = dtFileLastBuildDate.ToString(ClsGlobalStringForGeneral.FORMAT_DATE_TIME);
            xmlNodePrt.AppendChild(nodeFunctionExeLastBuildDate);



            XmlNode nodeFunctionExeDllPath = xmlDoc.CreateNode(XmlNodeType.Element, "FunctionExeDll", "");
            nodeFunctionExeDllPath.InnerText = FuncExeDllFile;
            xmlNodePrt.AppendChild(nodeFunctionExeDllPath);

            XmlNode nodeConsoleMessageFlag = xmlDoc.CreateNode(XmlNodeType.Element, "ShowLogLevel", "");
            nodeConsoleMessageFlag.InnerText = UtilTextMessageEdits.PrintLogLevel.ToString();
            xmlNodePrt.AppendChild(nodeConsoleMessageFlag);

            // Each dictionary key is used as an element name. Keys that came from loaded element
            // names are therefore valid XML names again.
            XmlNode nodeGlobalPath = xmlDoc.CreateNode(XmlNodeType.Element, "GlobalPath", "");
            foreach (var kvPath in GlobalPathDictionary)
            {
                XmlNode nodePath = xmlDoc.CreateNode(XmlNodeType.Element, kvPath.Key, "");
                nodePath.InnerText = kvPath.Value;

                nodeGlobalPath.AppendChild(nodePath);
            }
            xmlNodePrt.AppendChild(nodeGlobalPath);
        }


        /// <summary>
        /// Builds each path by concatenating BaseDirectory and the file name without inserting a
        /// separator.
        /// </summary>
        public bool checkResources()
        {
            var tryResult = ExceptionHandler.TryFunc<bool>(() =>
            {
                var strBase = AppDomain.CurrentDomain.BaseDirectory;
                var strCheckPath = (strBase + ParserDllFile);

                // The parser DLL is checked first. If it is missing, a warning box is shown and
                // false is returned, so the function DLL is not checked at all.
                if (!File.Exists(strCheckPath))
                {
                    UtilTextMessageEdits.UtilTextMsgToConsole("Failed to load resource at the application level.", System.ConsoleColor.Red, CpDefineEnumDebugPrintLogLevel.DETAIL);
                    UtilTextMessageBox.UIMessageBoxForWarning("System Configuration file loading Error", string.Format("Failed to Find resource file [{0}].", ParserDllFile));
                    return false;
                }
                else
                {
                    // This check is reached only when the parser DLL exists.
                    strCheckPath = (strBase + FuncExeDllFile);
                    if (!File.Exists(strCheckPath))
                    {
                        UtilTextMessageEdits.UtilTextMsgToConsole("Failed to load resource at the application level.", System.ConsoleColor.Red, CpDefineEnumDebugPrintLogLevel.DETAIL);
                        UtilTextMessageBox.UIMessageBoxForWarning("System Configuration file loading Error", string.Format("Failed to Find resource file [{0}].", FuncExeDllFile));
                        return false;
                    }

                }

                return true;
            }
            );
            // When TryFunc reports failure, for example because the lambda threw, the method
            // returns false, just as it does for a missing file.
            return tryResult.Succeeded ? tryResult.Result : false;
        }



        /// <summary>
        /// This getter and the ones below each hand the loaded GlobalPath table to ClsCpGlobalPath,
        /// which resolves the requested path from it.
        /// </summary>
        public string GetHomePath()
        {
            return ClsCpGlobalPath.GetHomePath(GlobalPathDictionary);
        }

        public string GetNetworkDrivePath()
        {
            return ClsCpGlobalPath.GetNetrokDrive(GlobalPathDictionary);
        }

        public string GetSecurityPath()
        {
            return ClsCpGlobalPath.GetSecurityPath(GlobalPathDictionary);
        }

        public string GetCnfPath()
        {
            return ClsCpGlobalPath.GetCnfPath(GlobalPathDictionary);
        }

        public string GetTestlistPath()
        {
            return ClsCpGlobalPath.GetTestlistPath(GlobalPathDictionary);
        }

        public string GetSaveLogPath()
        {
            return ClsCpGlobalPath.GetSaveLogPath(GlobalPathDictionary);
        }

        public string GetSaveSystemLogPath()
        {
            return ClsCpGlobalPath.GetSaveSystemLogPath(GlobalPathDictionary);
        }
    }
}
