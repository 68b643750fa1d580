/*
 * Per-station manager that exposes the station configuration and derives file names and device
 * identifiers from it. Most read-only members go through CnfStation, so SetCnfStation (or the
 * property) must be set before they are read. The test-step manager and device map are attached
 * separately. GetDeviceSystemID resolves a test-list device alias against the station's device
 * list.
 */
using System;
using System.Data;
using System.Linq;
using CpTesterPlatform.CpApplication.Configure;
using CpTesterPlatform.CpCommon;
using CpTesterPlatform.CpApplication.CpApplicationIntrf;

namespace CpTesterPlatform.CpApplication.Manager
{
    public class CpStnManager : CpManagerBase, IStnManager
    {
        /*using not in inteface*/
        public CpApplicationIntrf.IStnDevVarMapConfigure DevMapCfg { get; set; } = null;
        public CpApplicationIntrf.ITsManager MngTStep { get; set; } = null;
        public int TsCount { get; set; } = 0;
        public int NgCount { get; set; } = 0;
        public CpCommon.CpSystemStatus StationStatus { get; set; } = CpCommon.CpSystemStatus.INI;

        public bool ExtStopState { get; set; } = false;

        public PsCommon.CpSpecControlAction ControlActionStatus { get; set; } = default(PsCommon.CpSpecControlAction);
        /*using in inteface*/
        public UInt16 StationId { get { return CnfStation.StationId; } }
        public string Name { get { return CnfStation.Name; } }
        /// <summary>
        /// Joins the file name, the literal ".CpXv", the version and the EF list; e.g. FileName
        /// "A", Version "2" and EFList "X" give "A.CpXv2X".
        /// </summary>
        public string FileName
        {
            get
            {
                var cfgCond = this.CnfStation.TestListCondition;
                return (cfgCond.FileName + ".CpXv" + cfgCond.Version + cfgCond.EFList);
            }
        }
        public string DevMapFileName
        {
            get
            {
                var cfgCond = this.CnfStation.TestListCondition;
                return (cfgCond.TTNR + ".cnf");
            }
        }
        public CpStnConfigure CnfStation { get; set; } = null;
        public IStnConfigure ICnfStation { get { return this.CnfStation; } }
        public CpTcConfigure CnfTestCondition { get { return this.CnfStation.TestListCondition; } }
        /// <summary>
        /// Both setters cast to the concrete type, so passing any other implementation of the
        /// interface throws an InvalidCastException.
        /// </summary>
        public void SetMngTStep(ITsManager tstep) { this.MngTStep = (CpTsManager)tstep; }
        public void SetCnfStation(IStnConfigure cfg) { this.CnfStation = (CpStnConfigure)cfg; }
        public IStnDevVarMapConfigure GetDevMapInfo() { return DevMapCfg; }



        public CpStnManager() { }
        /// <summary>
        /// Returns an empty string when no device has the alias. With several matches it prints a
        /// console warning and still returns the first match's system ID. The query is re-run by
        /// each Count and by ElementAt.
        /// </summary>
        public string GetDeviceSystemID(string strDeviceAlias)
        {
            /* Inquiry to Device Variable Mapping File */
            var listDevs = CnfStation.DevList.Where(devList => devList.DeviceTestlistAlias == strDeviceAlias).Select(devList => devList.DeviceSystemID);
            if (listDevs.Count() == 0)  return string.Empty;
            else if (listDevs.Count() > 1)  UtilTextMessageEdits.UtilTextMsgToConsole("DEVICE DUPLICATION WARNING", ConsoleColor.Red, CpDefineEnumDebugPrintLogLevel.LOG_BREAK_POINT);
            return listDevs.ElementAt(0);
        }
    }
}
