/*
 * Checks how a station reads its configuration and how CpProcessManager turns process events into
 * end states. The first test loads the configuration with an added duplicate device entry. It then
 * asks the station for file names and device IDs, swaps its step manager and device map, and
 * switches it to the second station configuration. The second test sends events of both kinds
 * through HandleProcessEvent for every station status and compares the system status that comes
 * back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using CpTesterPlatform.CpApplication;
using CpTesterPlatform.CpApplication.Configure;
using CpTesterPlatform.CpApplication.CpApplicationIntrf;
using CpTesterPlatform.CpApplication.Manager;
using CpTesterPlatform.CpCommon;
using CpTesterPlatform.CpTStepFncBase.BaseClass;
using PsKGaudi.Parser.PsCCS;
using Xunit;

namespace CpApplication.Tests
{
    public class StationProcessTests
    {
        /// <summary>
        /// An ITsManager that is not a CpTsManager, used to show that SetMngTStep casts its
        /// argument and throws otherwise.
        /// </summary>
        class OtherTsManager : ITsManager
        {
            public List<CpTsShell> LstTestSteps { get; set; }
            public CpTsShell getTStepByIndex(int nIndexInList) { return null; }
        }

        [Fact]
        public void StationGivesItsFilesAndDevices()
        {
            // Adds a second device entry for "OD.it2" mapped to DMM3. The lookup below then
            // returns the first mapping, DMM1, and prints a duplication warning.
            var app = new CpApplicationManager(TestFiles.Config(x => x.Descendants("DeviceList").First()
                .Add(new XElement("Device", new XAttribute("TestlistID", "OD.it2"), new XAttribute("SysCfgID", "DMM3")))));
            // Sets the print log level before the lookup whose console output is captured.
            UtilTextMessageEdits.PrintLogLevel = CpDefineEnumDebugPrintLogLevel.LOG_BREAK_POINT;
            var stn = app.GetStation(1);

            Assert.Equal("EOL1.CpXv1e", stn.FileName);
            Assert.Equal("9001270003.cnf", stn.DevMapFileName);
            Assert.Equal("PSU1", stn.GetDeviceSystemID("EH.it2"));
            // An ID with no device mapping yields an empty string rather than null.
            Assert.Equal(string.Empty, stn.GetDeviceSystemID("HI.it2"));
            string strId = null;
            string strOut = TestFiles.CaptureConsole(() => strId = stn.GetDeviceSystemID("OD.it2"));
            Assert.Equal("DMM1", strId);
            Assert.Contains("DEVICE DUPLICATION WARNING", strOut);

            var tsMng = new CpTsManager(new PsCCSGaudiFile());
            stn.SetMngTStep(tsMng);
            Assert.Same(tsMng, stn.MngTStep);
            Assert.Throws<InvalidCastException>(() => stn.SetMngTStep(new OtherTsManager()));

            var devMap = new CpStnDevVarMapConfigure();
            stn.DevMapCfg = devMap;
            Assert.Same(devMap, stn.GetDevMapInfo());
            // Switching to the second station configuration changes the file name the station
            // reports.
            stn.SetCnfStation(app.CnfApp.StationConfigure[1]);
            Assert.Equal("EOL2.CpXv2f", stn.FileName);
        }

        [Fact]
        public void ProcessEventsGiveTheirEndStatus()
        {
            var mng = new CpProcessManager();
            var process = new CpProcess(1, null, null);
            mng.CurrentTasks.Add(process);

            // For these station statuses the end system status is set by the station status and
            // ignores the event. Every other status passes the event's own result through.
            var fixedStatus = new Dictionary<CpStationStatus, CpSystemStatus>
            {
                { CpStationStatus.READY, CpSystemStatus.NONE }, { CpStationStatus.STANDBY, CpSystemStatus.STANDBY },
                { CpStationStatus.SETUP, CpSystemStatus.STANDBY }, { CpStationStatus.PAUSED, CpSystemStatus.STANDBY },
            };
            foreach (CpStationStatus stationStatus in Enum.GetValues(typeof(CpStationStatus)))
            {
                // One event carries an end status, FAIL with two step numbers, and the other
                // carries the system status PASS directly.
                var fromEnd = new CpProcessEvent(process, new CpProcessEndStatus(CpSystemStatus.FAIL, 1200, 1030), stationStatus);
                var fromSystem = new CpProcessEvent(process, CpSystemStatus.PASS, stationStatus);

                var endFail = mng.HandleProcessEvent(fromEnd);
                var endPass = mng.HandleProcessEvent(fromSystem);
                Assert.Equal(stationStatus, endFail.StationStatus);
                Assert.Equal(stationStatus, endPass.StationStatus);
                bool bFixed = fixedStatus.TryGetValue(stationStatus, out var sysStatus);
                Assert.Equal(bFixed ? sysStatus : CpSystemStatus.FAIL, endFail.SystemStatus);
                Assert.Equal(bFixed ? sysStatus : CpSystemStatus.PASS, endPass.SystemStatus);
            }

            // Processes are found by station number; a number with no process gives null.
            Assert.Same(process, mng.GetStationProcess(1));
            Assert.Null(mng.GetStationProcess(2));
            // A negative station number is rejected when the process is created.
            Assert.Throws<ArgumentOutOfRangeException>(() => new CpProcess(-1, null, null));
        }
    }
}
