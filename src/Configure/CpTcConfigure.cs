using CpCommon;
using CpTesterPlatform.CpCommon;
using DevExpress.XtraEditors.DXErrorProvider;
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;

namespace CpTesterPlatform.CpApplication.Configure
{
    /// <summary>
    /// Holds a station's test-condition settings: type, version, part numbers, gates, step and
    /// repeat settings, and environment values. It also holds user settings keyed by CfgID and
    /// fail-repeat rules keyed by TTNR. xmlLoadData builds one from an XElement and returns null
    /// when loading fails. XmlSaveData writes the same element and attribute names back. As an
    /// IDXDataErrorInfo, GetPropertyError is asked about one property name at a time. It checks
    /// that property's text and, if the value is bad, sets the error text and clears ValidTcParms.
    /// </summary>
    public class CpTcConfigure : IDXDataErrorInfo
    {
        /// <summary>
        /// One UnitCfg entry. Its four values are read from and written to XML attributes of the
        /// same names, and the entry is keyed by CfgID in UserTestConfigure.
        /// </summary>
        public class UserConfigure
        {
            public string CfgID { set; get; }
            public string Name { set; get; }
            public string Value { set; get; }
            public string Desc { set; get; }
        }
        /// <summary>
        /// One RepeatCondition entry, keyed by TTNR in FailRepeatConfigure. TurnBackTargetStep and
        /// RepeatTime must parse as Int32 when loaded.
        /// </summary>
        public class FailRepeatCondition
        {
            public string TTNR { set; get; }
            public bool FailRepeat { set; get; }
            public int TurnBackTargetStep { set; get; }
            public int RepeatTime { set; get; }
        }
            
            /// <summary>
            /// Starts true and is set false by any failed check in GetPropertyError. Nothing in
            /// this class sets it back to true.
            /// </summary>
            public bool ValidTcParms { set; get; } = true;

            /// <summary>
            /// The constructor, the class's only one, overwrites these initial values. It does not
            /// set Temperature, Humidity, ProductGroup or ProductModel, so those stay empty.
            /// </summary>
            public string TcType { set; get; } = "SIEH";
            public string Version { set; get; } = "1";
            public string TTNR { set; get; } = string.Empty;
            public string P_TTNR { set; get; } = string.Empty;
            public string Variant { set; get; } = "0000";

            public string EFList { set; get; } = "e";
            public string TestCode { set; get; } = string.Empty;
            public string Gate1 { set; get; } = "";
            public string Gate2 { set; get; } = "";
            public string ProductGroup = string.Empty;
            public string ProductModel = string.Empty;
            /// <summary>
            /// Numeric settings are kept as text. GetPropertyError checks StartStep as Int32 and
            /// checks RepeatNum and ResetTime as Int16.
            /// </summary>
            public string StartStep { set; get; } = (1000).ToString();
            public bool RepeatTest { set; get; }
            public string RepeatNum { set; get; } = (10).ToString();
            /// <summary>
            /// As an Int16, ResetTime is limited to 32767. A value such as "40000" fails the check.
            /// </summary>
            public string ResetTime { set; get; } = (3000).ToString();
            public bool WhileControl { set; get; } = true;
            public bool FailStop { set; get; } = true;
            public string FileName { set; get; } = string.Empty;
            public string Phase { set; get; } = string.Empty;
            public string Engine { set; get; } = string.Empty;

            public string Temperature { set; get; } = string.Empty;
            public string Humidity { set; get; } = string.Empty;
            public string Pressure { set; get; } = string.Empty;

            /// <summary>
            /// The constructor replaces both dictionaries with the ones it is given.
            /// </summary>
            public Dictionary<string, UserConfigure> UserTestConfigure { get; set; } = new Dictionary<string, UserConfigure>();

            public Dictionary<string, FailRepeatCondition> FailRepeatConfigure { get; set; } = new Dictionary<string, FailRepeatCondition>();

            
        

        public CpTcConfigure(string strTcType, string strVersion, 
                             string strTTNR, string strPTTNR, string strVariant, string strEFList, string strTestCode,
                             string strGate1, string strGate2,
                             string strStartStep,
                             bool bRepeatTest, string strRepeatNum, string strResetTime, bool bWhileControl, bool bFailStop,
                             string strFileName, 
                             string strEngine, string strPhase, string strPressure,
                             Dictionary<string, UserConfigure> userCfg,
                             Dictionary<string, FailRepeatCondition> failCfg)
        {
            TcType = strTcType;
            Version = strVersion;

            TTNR = strTTNR;
            // An empty P_TTNR falls back to TTNR. For example, TTNR "9001270003" with P_TTNR ""
            // gives "9001270003" for both.
            P_TTNR = strPTTNR == string.Empty ? TTNR : strPTTNR;
            Variant = strVariant;

            EFList = strEFList;
            TestCode = strTestCode;
            Gate1 = strGate1;
            Gate2 = strGate2;
            StartStep = strStartStep;

            RepeatTest = bRepeatTest;
            RepeatNum = strRepeatNum;
            ResetTime = strResetTime;
            WhileControl = bWhileControl;
            FailStop = bFailStop;

            FileName = strFileName;
            Phase = strPhase;
            Engine = strEngine;
            Pressure = strPressure;

            UserTestConfigure = userCfg;
            FailRepeatConfigure = failCfg;
        }


        /// <summary>
        /// Runs at most one check per call, chosen by an exact match on the property name. Any
        /// other name leaves strError empty, so the editor's error text is cleared.
        /// </summary>
        public void GetPropertyError(string propertyName, ErrorInfo info)
        {
            ExceptionHandler.TryAction(() => 
            {
                string strError = string.Empty;
                if (propertyName == "TcType")
                {
                    try
                    {
                        // Enum.Parse is case-sensitive. A numeric string is accepted even if no
                        // member has that value.
                        Enum.Parse(typeof(CpTesterPlatform.CpCommon.TcType), TcType);
                    }
                    catch 
                    {
                        strError = "Wrong test Condition type (ex. MMXX, SIEH)."; ValidTcParms = false;
                    }
                }

                if (propertyName == "Version")
                {
                    // Any whole number from -32768 to 32767 passes. "1.0" or "" throws and marks
                    // the value as invalid.
                    try
                    { Convert.ToInt16(Version); }
                    catch
                    { strError = "Wrong version number. (ex. 1, 22, 99)"; ValidTcParms = false; }
                }
                if (propertyName == "TTNR")
                {
                    // Only the length is checked; the characters themselves are not. "9001270003"
                    // passes, and a 9- or 11-character value fails.
                    if (TTNR.Length != 10) { strError = "TTNR length = 10. (ex. 9001270003)"; ValidTcParms = false; }
                }
                if (propertyName == "P_TTNR")
                {
                    if (P_TTNR.Length != 10) { strError = "P_TTNR length = 10. (ex. 9001270003)"; ValidTcParms = false; }
                }


                if (propertyName == "EFList")
                {
                    try
                    {
                        // The text must be a TcEFList member name or a number; otherwise
                        // Enum.Parse throws.
                        Enum.Parse(typeof(TcEFList), EFList);
                    }
                    catch
                    {
                        strError = "Wrong e/f test list. (ex. e, f)"; ValidTcParms = false;
                    }
                }
                if (propertyName == "TestCode")
                {
                    try
                    {
                        var strTestCode = TestCode;
                    }
                    catch
                    {
                        strError = "Wrong Test Code. (ex. HT, RT, ...)"; ValidTcParms = false;
                    }
                }
                if (propertyName == "Gate1")
                {
                    try
                    {
                        // A value "A|B" is split into "A" and "B", and each part must name a
                        // TcGate member. A trailing "|" yields an empty part, which Enum.Parse
                        // rejects.
                        foreach(string str in Gate1.Split('|'))
                        {
                            Enum.Parse(typeof(TcGate), str);
                        }
                    }
                    catch
                    {
                        strError = "Wrong gate. (ex. H, R, S, T, Q, X or H|Q)"; ValidTcParms = false;
                    }
                }
                if (propertyName == "Gate2")
                {
                    try
                    {
                        // Uses the same per-part rule as Gate1.
                        foreach(string str in Gate2.Split('|'))
                        {
                            Enum.Parse(typeof(TcGate), str);
                        }
                    }
                    catch
                    {
                        strError = "Wrong gate. (ex. H, R, S, T, Q, X or H|Q)"; ValidTcParms = false;
                    }
                }
                
                if (propertyName == "StartStep")
                {
                    // Int32 range; fractions and blanks fail.
                    try
                    { Convert.ToInt32(StartStep); }
                    catch
                    { strError = "Wrong step number. (ex. 1000, 2000)"; ValidTcParms = false; }
                }
                if (propertyName == "RepeatNum")
                {
                    // Int16 range, so "1000" passes and "40000" fails.
                    try
                    { Convert.ToInt16(RepeatNum); }
                    catch
                    { strError = "Wrong number. (ex. 1, 3, 10, 1000)"; ValidTcParms = false; }
                }
                if (propertyName == "ResetTime")
                {
                    try
                    { Convert.ToInt16(ResetTime); }
                    catch
                    { strError = "Wrong time(ms). (ex. 10, 1000, 3000, 5000)"; ValidTcParms = false; }
                }

                // Only the last matching block's message is kept, and at most one block matches,
                // so this is that block's message or empty.
                info.ErrorText = strError;
            }
            );
        }

        public void GetError(ErrorInfo info)
        {

        }

        /// <summary>
        /// All scalar elements are required, and any exception inside the lambda makes the method
        /// return null.
        /// </summary>
        public static CpTcConfigure xmlLoadData(XElement xelemRoot)
        {
            Func<CpTcConfigure> funcXmlLoadData = () => 
            {
                var strTcType = xelemRoot.Element("Type").Value;
                var strVariant = xelemRoot.Element("Variant").Value;
                var strTtnr = xelemRoot.Element("TTNR").Value;
                var strPTtnr = xelemRoot.Element("P_TTNR").Value;
                var strVersion = xelemRoot.Element("Version").Value;
                var strEfList = xelemRoot.Element("EFList").Value;
                var strTestCode = xelemRoot.Element("TestCode").Value;
                var strGate1 = xelemRoot.Element("Gate1").Value;
                var strGate2 = xelemRoot.Element("Gate2").Value;
                var strStartStep = xelemRoot.Element("StartStep").Value;
                var strRepeatTest = xelemRoot.Element("RepeatTest").Value;
                // Convert.ToBoolean accepts "true" or "false" in any letter case. "1" or "yes"
                // throws, which fails the whole load.
                var bRepeatTest = Convert.ToBoolean(strRepeatTest);

                var strRepeatNum = xelemRoot.Element("RepeatNum").Value;
                var strResetTime = xelemRoot.Element("ResetTime").Value;
                var strWhileControl = xelemRoot.Element("WhileControl").Value;
                var bWhileControl = Convert.ToBoolean(strWhileControl);

                var strFailStop = xelemRoot.Element("FailStop").Value;
                var bFailStop = Convert.ToBoolean(strFailStop);

                var strFileName = xelemRoot.Element("FileName").Value;
                var strEngine = xelemRoot.Element("Engine").Value;
                var strPhase = xelemRoot.Element("Phase").Value;
                var strPressure = xelemRoot.Element("Pressure").Value;

                // Both sections are optional. When a section is absent, its dictionary stays
                // empty.
                XElement xelemUserCfg = xelemRoot.Element("UserConfigure");
                Dictionary<string, UserConfigure> userCfg = new Dictionary<string, UserConfigure>();
                XElement xelemFailRepeat = xelemRoot.Element("FailRepeatConfigure");
                Dictionary<string, FailRepeatCondition> failCfg = new Dictionary<string, FailRepeatCondition>();

                if (xelemUserCfg != null)
                {
                    foreach (var xelemItem in xelemUserCfg.Elements())
                    {
                        // Only UnitCfg children count; other element names are skipped. All four
                        // attributes are required.
                        if (xelemItem.Name == "UnitCfg")
                        {
                            UserConfigure cfgItem = new UserConfigure();
                            cfgItem.CfgID = xelemItem.Attribute("CfgID").Value;
                            cfgItem.Name = xelemItem.Attribute("Name").Value;
                            cfgItem.Value = xelemItem.Attribute("Value").Value;
                            cfgItem.Desc = xelemItem.Attribute("Desc").Value;
                            // A duplicate CfgID makes Add throw, so the whole load returns null.
                            userCfg.Add(cfgItem.CfgID, cfgItem);
                        }
                    }
                }

                if (xelemFailRepeat != null)
                {
                    foreach (var xelemItem in xelemFailRepeat.Elements())
                    {
                        // Only RepeatCondition children are read, and each must carry all four
                        // attributes.
                        if (xelemItem.Name == "RepeatCondition")
                        {
                            FailRepeatCondition failItem = new FailRepeatCondition();
                            failItem.TTNR = xelemItem.Attribute("TTNR").Value;
                            failItem.FailRepeat = Convert.ToBoolean(xelemItem.Attribute("FailRepeat").Value);
                            failItem.TurnBackTargetStep = Convert.ToInt32(xelemItem.Attribute("TurnBackTargetStep").Value);
                            failItem.RepeatTime = Convert.ToInt32(xelemItem.Attribute("RepeatTime").Value);

                            // Keyed by TTNR, so two rules with the same TTNR also make the load
                            // fail.
                            failCfg.Add(failItem.TTNR, failItem);
                        }
                    }
                }
                return new CpTcConfigure(strTcType, strVersion, strTtnr, strPTtnr, strVariant,
                                         strEfList, strTestCode, strGate1, strGate2, strStartStep,
                                         bRepeatTest, strRepeatNum, strResetTime, bWhileControl, bFailStop,
                                         strFileName, strEngine, strPhase, strPressure,
                                         userCfg, failCfg);
            };

            
            // TryFunc's success flag decides the result: the loaded object, or null.
            var tryResult = ExceptionHandler.TryFunc<CpTcConfigure>(() => { return funcXmlLoadData(); });
            return tryResult.Succeeded ? tryResult.Result : null;
        }

        /// <summary>
        /// Writes the fields and the UserConfigure and FailRepeatConfigure entries as xmlLoadData
        /// reads them. Failures are logged, and any elements already appended stay in the parent.
        /// </summary>
        public void XmlSaveData(XmlDocument xmlDoc, ref XmlNode xmlNodePrt)
        {
            // Writes elements in a fixed order. Temperature and Humidity are not written.
            try
            {
                XmlNode nodeTcType = xmlDoc.CreateNode(XmlNodeType.Element, "Type", "");
                nodeTcType.InnerText = TcType;
                xmlNodePrt.AppendChild(nodeTcType);

                XmlNode nodeVersion = xmlDoc.CreateNode(XmlNodeType.Element, "Version", "");
                nodeVersion.InnerText = Version;
                xmlNodePrt.AppendChild(nodeVersion);

                XmlNode nodeTtnr = xmlDoc.CreateNode(XmlNodeType.Element, "TTNR", "");
                nodeTtnr.InnerText = TTNR;
                xmlNodePrt.AppendChild(nodeTtnr);

                XmlNode nodeP_Ttnr = xmlDoc.CreateNode(XmlNodeType.Element, "P_TTNR", "");
                nodeP_Ttnr.InnerText = P_TTNR;
                xmlNodePrt.AppendChild(nodeP_Ttnr);

                XmlNode nodeVariant = xmlDoc.CreateNode(XmlNodeType.Element, "Variant", "");
                nodeVariant.InnerText = Variant;
                xmlNodePrt.AppendChild(nodeVariant);

                XmlNode nodeEFList = xmlDoc.CreateNode(XmlNodeType.Element, "EFList", "");
                nodeEFList.InnerText = EFList;
                xmlNodePrt.AppendChild(nodeEFList);

                XmlNode nodeTestCode = xmlDoc.CreateNode(XmlNodeType.Element, "TestCode", "");
                nodeTestCode.InnerText = TestCode;
                xmlNodePrt.AppendChild(nodeTestCode);

                XmlNode nodeGate1 = xmlDoc.CreateNode(XmlNodeType.Element, "Gate1", "");
                nodeGate1.InnerText = Gate1;
                xmlNodePrt.AppendChild(nodeGate1);

                XmlNode nodeGate2 = xmlDoc.CreateNode(XmlNodeType.Element, "Gate2", "");
                nodeGate2.InnerText = Gate2;
                xmlNodePrt.AppendChild(nodeGate2);

                XmlNode nodeStartStep = xmlDoc.CreateNode(XmlNodeType.Element, "StartStep", "");
                nodeStartStep.InnerText = StartStep;
                xmlNodePrt.AppendChild(nodeStartStep);

                XmlNode nodeRepeatTest = xmlDoc.CreateNode(XmlNodeType.Element, "RepeatTest", "");
                nodeRepeatTest.InnerText = RepeatTest.ToString();
                xmlNodePrt.AppendChild(nodeRepeatTest);

                XmlNode nodeRepeatNum = xmlDoc.CreateNode(XmlNodeType.Element, "RepeatNum", "");
                nodeRepeatNum.InnerText = RepeatNum;
                xmlNodePrt.AppendChild(nodeRepeatNum);

                XmlNode nodeResetTime = xmlDoc.CreateNode(XmlNodeType.Element, "ResetTime", "");
                nodeResetTime.InnerText = ResetTime;
                xmlNodePrt.AppendChild(nodeResetTime);

                XmlNode nodeWhileControl = xmlDoc.CreateNode(XmlNodeType.Element, "WhileControl", "");
                nodeWhileControl.InnerText = WhileControl.ToString();
                xmlNodePrt.AppendChild(nodeWhileControl);

                XmlNode nodeFailStop = xmlDoc.CreateNode(XmlNodeType.Element, "FailStop", "");
                nodeFailStop.InnerText = FailStop.ToString();
                xmlNodePrt.AppendChild(nodeFailStop);

                XmlNode nodeFileName = xmlDoc.CreateNode(XmlNodeType.Element, "FileName", "");
                nodeFileName.InnerText = FileName;
                xmlNodePrt.AppendChild(nodeFileName);

                XmlNode nodeEngine = xmlDoc.CreateNode(XmlNodeType.Element, "Engine", "");
                nodeEngine.InnerText = Engine;
                xmlNodePrt.AppendChild(nodeEngine);

                XmlNode nodePhase = xmlDoc.CreateNode(XmlNodeType.Element, "Phase", "");
                nodePhase.InnerText = Phase;
                xmlNodePrt.AppendChild(nodePhase);

                XmlNode nodePressure = xmlDoc.CreateNode(XmlNodeType.Element, "Pressure", "");
                nodePressure.InnerText = Pressure;
                xmlNodePrt.AppendChild(nodePressure);

                // Written even when empty. xmlLoadData then reads the empty section back as an
                // empty dictionary.
                XmlNode nodeUserCfg = xmlDoc.CreateNode(XmlNodeType.Element, "UserConfigure", "");
                foreach (var cfgItem in UserTestConfigure.Values)
                {
                    XmlElement nodeUnitCfg = xmlDoc.CreateElement("UnitCfg");
                    nodeUnitCfg.SetAttribute("CfgID", cfgItem.CfgID);
                    nodeUnitCfg.SetAttribute("Name", cfgItem.Name);
                    nodeUnitCfg.SetAttribute("Value", cfgItem.Value);
                    nodeUnitCfg.SetAttribute("Desc", cfgItem.Desc);
                    nodeUserCfg.AppendChild(nodeUnitCfg);
                }
                xmlNodePrt.AppendChild(nodeUserCfg);

                // Values are written with bool and int ToString, which produces text that the
                // loader's Convert calls parse again.
                XmlNode nodeFailRepeat = xmlDoc.CreateNode(XmlNodeType.Element, "FailRepeatConfigure", "");
                foreach (var failItem in FailRepeatConfigure.Values)
                {
                    XmlElement nodeRepeatCondition = xmlDoc.CreateElement("RepeatCondition");
                    nodeRepeatCondition.SetAttribute("TTNR", failItem.TTNR);
                    nodeRepeatCondition.SetAttribute("FailRepeat", failItem.FailRepeat.ToString());
                    nodeRepeatCondition.SetAttribute("TurnBackTargetStep", failItem.TurnBackTargetStep.ToString());
                    nodeRepeatCondition.SetAttribute("RepeatTime", failItem.RepeatTime.ToString());
                    nodeFailRepeat.AppendChild(nodeRepeatCondition);
                }
                xmlNodePrt.AppendChild(nodeFailRepeat);



            }
            catch (Exception ex)
            {
                // Logs at ERROR level, then writes the full exception text on a second line. The
                // exception is not rethrown.
                UtilTextMessageEdits.UtilTextMsgToConsole("Failed to save the test condition for the tester.", ConsoleColor.Red, CpDefineEnumDebugPrintLogLevel.ERROR);
                UtilTextMessageEdits.UtilTextMsgToConsole(string.Format("\t- Reason : {0}", ex.ToString()), ConsoleColor.White, CpDefineEnumDebugPrintLogLevel.ERROR);
            }
        }
    }
}
