/*
 * Tests loading, validating and saving the application configuration, using the shipped file and
 * variants written by TestFiles. Loading is checked for stations, paths, test conditions and
 * devices, and bad files are checked for exceptions or null sections. Saved sections are loaded
 * back, and the configuration is written to the current directory. Test-condition fields are
 * validated, resources are looked up under the base directory, and a device map is read. Parallel
 * runs are turned off for the assembly because these tests change the print level, the current
 * directory and the console, which the whole process shares.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using CpTesterPlatform.CpApplication;
using CpTesterPlatform.CpApplication.Configure;
using CpTesterPlatform.CpCommon;
using DevExpress.XtraEditors.DXErrorProvider;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CpApplication.Tests
{
    public class ConfigureTests
    {
        [Fact]
        public void LoadsTheShippedConfiguration()
        {
            // The level is raised first, so the assertion below shows that loading resets it to
            // NORMAL.
            UtilTextMessageEdits.PrintLogLevel = CpDefineEnumDebugPrintLogLevel.DETAIL;
            var app = new CpApplicationManager(TestFiles.ShippedConfig);

            // Stations come in configuration order with ids 1 and 2, and an unknown id gives null
            // rather than throwing.
            Assert.Equal(new ushort[] { 1, 2 }, app.Station.Select(s => s.StationId));
            Assert.Equal("Station 2", app.GetStation(2).Name);
            Assert.Null(app.GetStation(9));
            Assert.Equal(@"CpTester\TestList\EOL1.CpXv1e", app.GetStnTestListPath(1));
            Assert.Equal(@"CpTester\TestList\9001270003.cnf", app.GetStnTestListDevMapPath(1));
            Assert.Equal(CpDefineEnumDebugPrintLogLevel.NORMAL, UtilTextMessageEdits.PrintLogLevel);
            Assert.Equal(@"CpTester\Log", app.CnfApp.AppConfigure.GetSaveLogPath());

            var stn1 = app.CnfApp.StationConfigure[0];
            Assert.Equal(StationEnableState.ENABLE, stn1.Enable);
            Assert.Equal("A1", stn1.SEQ_TAG);
            Assert.Equal(StationEnableState.Disable, app.CnfApp.StationConfigure[1].Enable);
            Assert.Equal("9001270003", stn1.TestListCondition.P_TTNR);
            Assert.Equal("12", stn1.TestListCondition.UserTestConfigure["U1"].Value);
            // The fail-repeat settings are keyed by the same ten-digit number as P_TTNR; this one
            // turns back to step 1000.
            Assert.Equal(1000, stn1.TestListCondition.FailRepeatConfigure["9001270003"].TurnBackTargetStep);
            Assert.Equal("PSU1", stn1.DevList[1].DeviceSystemID);
        }

        [Fact]
        public void LoadErrorPaths()
        {
            string strNoRoot = Path.Combine(TestFiles.TempDir(), "noroot.xml");
            File.WriteAllText(strNoRoot, "<OTHER/>");
            // A root without the expected content throws NullReferenceException rather than a
            // configuration error.
            Assert.Throws<NullReferenceException>(() => new CpApplicationManager(strNoRoot));

            // Removing TTNR from the first TcConfigure leaves only that station without a test
            // condition; the second station keeps its own.
            var app = new CpApplicationManager(TestFiles.Config(x => x.Descendants("TcConfigure").First().Element("TTNR").Remove()));
            Assert.Null(app.CnfApp.StationConfigure[0].TestListCondition);
            Assert.NotNull(app.CnfApp.StationConfigure[1].TestListCondition);

            // A build date the loader cannot parse throws FormatException out of the constructor.
            Assert.Throws<FormatException>(() => new CpApplicationManager(
                TestFiles.Config(x => x.Element("ApplicationInfo").Element("ParserLastBuildDate").Value = "01.08.2026")));
        }

        [Fact]
        public void LoadsSystemInfoByXPath()
        {
            var xmlDoc = new XmlDocument();
            xmlDoc.Load(TestFiles.ShippedConfig);
            // The XPath selects the section, and a path that matches no node throws
            // NullReferenceException.
            var sysInfo = CpSysInfoConfigure.xmlLoadData(xmlDoc, "/ROOT/ApplicationConfigure/SystemInfo");

            Assert.Equal("1.0", sysInfo.HardwareVersion);
            Assert.Equal(new DateTime(2026, 8, 1), sysInfo.LastBuildDate);
            Assert.Throws<NullReferenceException>(() => CpSysInfoConfigure.xmlLoadData(xmlDoc, "/ROOT/Missing"));
        }

        [Fact]
        public void SavedSectionsLoadBack()
        {
            var cnfApp = new CpApplicationManager(TestFiles.ShippedConfig).CnfApp;
            var xmlDoc = new XmlDocument();

            XmlNode nodeApp = xmlDoc.CreateElement("ApplicationInfo");
            // The application section is saved and loaded back, and its global path dictionary
            // must come back equal.
            cnfApp.AppConfigure.XmlSaveData(xmlDoc, ref nodeApp);
            var appInfo = CpAppInfoConfigure.xmlLoadData(XElement.Parse(nodeApp.OuterXml));
            Assert.Equal("CpTStepFnc.dll", appInfo.FuncExeDllFile);
            Assert.Equal(cnfApp.AppConfigure.GlobalPathDictionary, appInfo.GlobalPathDictionary);

            XmlNode nodeStn = xmlDoc.CreateElement("Station");
            cnfApp.StationConfigure[0].XmlSaveData(xmlDoc, ref nodeStn);
            // The station node is given the second station's test condition, so P_TTNR and
            // RepeatTest come from that station, not the first.
            XmlNode nodeTc = nodeStn.AppendChild(xmlDoc.CreateElement("TcConfigure"));
            cnfApp.StationConfigure[1].TestListCondition.XmlSaveData(xmlDoc, ref nodeTc);
            // An empty DeviceList element is added, so the station loads with an empty device
            // list.
            nodeStn.AppendChild(xmlDoc.CreateElement("DeviceList"));
            var stn = CpStnConfigure.XmlLoadData(XElement.Parse(nodeStn.OuterXml));

            Assert.Equal("Station 1", stn.Name);
            Assert.Equal(StationEnableState.ENABLE, stn.Enable);
            // SEQ_TAG comes back empty, though the first station loaded with A1.
            Assert.Equal(string.Empty, stn.SEQ_TAG);
            Assert.Equal("9001270005", stn.TestListCondition.P_TTNR);
            Assert.True(stn.TestListCondition.RepeatTest);
            Assert.Empty(stn.DevList);

            XmlNode nodeTcUser = xmlDoc.CreateElement("TcConfigure");
            cnfApp.StationConfigure[0].TestListCondition.XmlSaveData(xmlDoc, ref nodeTcUser);
            // The first station's test condition keeps its user settings and its fail-repeat entry
            // through a save and a load.
            var tcUser = CpTcConfigure.xmlLoadData(XElement.Parse(nodeTcUser.OuterXml));
            Assert.Equal("12", tcUser.UserTestConfigure["U1"].Value);
            Assert.Equal(1000, tcUser.FailRepeatConfigure["9001270003"].TurnBackTargetStep);
        }

        [Fact]
        public void SavesTheSkeletonToTheConfigurationFile()
        {
            string strOldDir = Environment.CurrentDirectory;
            // xmlSaveData writes the fixed file name to the current directory, so the test moves
            // into a temporary folder and moves back in finally.
            Environment.CurrentDirectory = TestFiles.TempDir();
            try
            {
                new CpApplicationManager(TestFiles.ShippedConfig).CnfApp.xmlSaveData();
                var xDoc = XDocument.Load(ClsGlobalStringForGeneral.FILE_SYSTEM_CONFIGUE_NAME);
                Assert.Empty(xDoc.Root.Element("ApplicationConfigure").Elements());
            }
            finally { Environment.CurrentDirectory = strOldDir; }
        }

        [Fact]
        public void ValidatesTestConditionFields()
        {
            var tc = new CpApplicationManager(TestFiles.ShippedConfig).CnfApp.StationConfigure[0].TestListCondition;
            // Each case sets a valid and then an invalid value and checks the error text and the
            // shared ValidTcParms flag; for example, a six-digit TTNR or a RepeatNum of 40000 is
            // rejected.
            var cases = new (string Name, Action<string> Set, string Good, string Bad, string Message)[]
            {
                ("TcType", v => tc.TcType = v, "MMXX", "ABCD", "Wrong test Condition type (ex. MMXX, SIEH)."),
                ("Version", v => tc.Version = v, "22", "", "Wrong version number. (ex. 1, 22, 99)"),
                ("TTNR", v => tc.TTNR = v, "9001270003", "900127", "TTNR length = 10. (ex. 9001270003)"),
                ("P_TTNR", v => tc.P_TTNR = v, "9001270003", "90012700031", "P_TTNR length = 10. (ex. 9001270003)"),
                ("EFList", v => tc.EFList = v, "f", "g", "Wrong e/f test list. (ex. e, f)"),
                ("Gate1", v => tc.Gate1 = v, "H|Q", "", "Wrong gate. (ex. H, R, S, T, Q, X or H|Q)"),
                ("Gate2", v => tc.Gate2 = v, "X", "H|Z", "Wrong gate. (ex. H, R, S, T, Q, X or H|Q)"),
                ("StartStep", v => tc.StartStep = v, "2000", "1k", "Wrong step number. (ex. 1000, 2000)"),
                ("RepeatNum", v => tc.RepeatNum = v, "1000", "40000", "Wrong number. (ex. 1, 3, 10, 1000)"),
                ("ResetTime", v => tc.ResetTime = v, "5000", "40000", "Wrong time(ms). (ex. 10, 1000, 3000, 5000)"),
            };
            foreach (var c in cases)
            {
                var info = new ErrorInfo();
                // The ErrorInfo is reused, so the empty text shows that a good check clears the
                // previous message.
                c.Set(c.Good);
                tc.GetPropertyError(c.Name, info);
                Assert.Equal(string.Empty, info.ErrorText);
                Assert.True(tc.ValidTcParms, c.Name);

                c.Set(c.Bad);
                tc.GetPropertyError(c.Name, info);
                Assert.Equal(c.Message, info.ErrorText);
                Assert.False(tc.ValidTcParms);
                // A failed check leaves ValidTcParms false, so it is set back before the next
                // case's good value is checked.
                tc.ValidTcParms = true;
            }
        }

        [Fact]
        public void ChecksResourcesUnderTheBaseDirectory()
        {
            // A fresh parser file name ensures that no file already in the base directory can make
            // the first check pass.
            string strParserDll = "CpTestParser" + Guid.NewGuid().ToString("N") + ".dll";
            var appInfo = new CpApplicationManager(TestFiles.Config(x =>
            {
                x.Element("ApplicationInfo").Element("ParserApiDll").Value = strParserDll;
                x.Element("ApplicationInfo").Element("FunctionExeDll").Value = "CpApplication.dll";
            })).CnfApp.AppConfigure;
            // The code joins the base directory and the file name as they stand.
            string strParserPath = AppDomain.CurrentDomain.BaseDirectory + strParserDll;
            string strFuncPath = AppDomain.CurrentDomain.BaseDirectory + "CpApplication.dll";
            // The function file is created and deleted only when it is not already there, so an
            // existing file is kept.
            bool bCreateFunc = !File.Exists(strFuncPath);
            try
            {
                File.WriteAllText(strParserPath, "");
                if (bCreateFunc) File.WriteAllText(strFuncPath, "");
                // With both files present the check passes; once the parser file is deleted, it
                // fails and prints the missing name to the console.
                Assert.True(appInfo.checkResources());

                File.Delete(strParserPath);
                bool bResult = true;
                string strOut = TestFiles.CaptureConsole(() => bResult = appInfo.checkResources());
                Assert.False(bResult);
                Assert.Contains($"Failed to Find resource file [{strParserDll}].", strOut);
            }
            finally
            {
                File.Delete(strParserPath);
                if (bCreateFunc) File.Delete(strFuncPath);
            }
            Assert.True(new CpApplicationManager(TestFiles.ShippedConfig).CnfApp.checkResources());
        }

        [Fact]
        public void MapsTestListVariablesToDevices()
        {
            string strPath = Path.Combine(TestFiles.TempDir(), "9001270003.cnf");
            // The variables are written with &amp; in the XML, which the parser turns into a plain
            // &, so the keys are &UBATT and &IBATT.
            File.WriteAllText(strPath, "<TestList><MeasuringDeviceMap>"
                + "<Map><TestListVariable>&amp;UBATT</TestListVariable><DeviceID>PSU1</DeviceID></Map>"
                + "<Map><TestListVariable>&amp;IBATT</TestListVariable><DeviceID>DMM1</DeviceID></Map>"
                + "</MeasuringDeviceMap></TestList>");
            var devMap = CpStnDevVarMapConfigure.XmlLoadData(strPath);

            Assert.Equal("DMM1", devMap.GetDeviceID("&IBATT"));
            // Lookups are case-sensitive, and a missing key throws KeyNotFoundException instead of
            // returning null.
            Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() => devMap.GetDeviceID("&ibatt"));
        }
    }
}
