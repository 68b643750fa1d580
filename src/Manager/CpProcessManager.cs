/*
 * Tracks each station's asynchronous test run as a CpProcess, pairing a station id with its task
 * and the cancellation source that controls it. It also translates station events into the end
 * status reported for a task. A CpProcessEvent carries a process together with station and system
 * status, built either from a finished run's CpProcessEndStatus or from a system status given
 * directly. HandleProcessEvent maps the event's station status to a CpTaskEndStatus without
 * touching CurrentTasks.
 */
using CpTesterPlatform.CpTStepFncBase.BaseClass;
using LanguageExt;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using PsKGaudi.Common;
using CpTesterPlatform.CpCommon;

namespace CpTesterPlatform.CpApplication.Manager
{
    public class CpProcessManager:CpManagerBase
    {
        #region Class Members
       
        public List<CpProcess> CurrentTasks { get; set; }
       
        public bool IsReady { get; set; } = false;

        #endregion
        public CpProcessManager()
        {
            
            CurrentTasks = new List<CpProcess>();
        }
      
        public CpProcess GetStationProcess(int nStationID)
        {
            // Returns the first process registered for the station, or null when CurrentTasks has
            // none for it.
            return CurrentTasks.Find(x => x.StationId == nStationID);
        }

        public CpTaskEndStatus HandleProcessEvent(CpProcessEvent procEvt)
        {   
            // READY reports system status NONE, and STANDBY, SETUP and PAUSED report STANDBY.
            // INITIALIZED, RUNNING, STOPPED and any other status pass both of the event's statuses
            // through unchanged.
            switch (procEvt.StationStatus)
            {
                case CpStationStatus.READY:
                    return new CpTaskEndStatus(CpStationStatus.READY, CpSystemStatus.NONE);
                case CpStationStatus.STANDBY:
                    return new CpTaskEndStatus(CpStationStatus.STANDBY, CpSystemStatus.STANDBY);
                case CpStationStatus.INITIALIZED:
                    return new CpTaskEndStatus(procEvt.StationStatus, procEvt.SystemStatus);
                case CpStationStatus.SETUP:
                    return new CpTaskEndStatus(CpStationStatus.SETUP, CpSystemStatus.STANDBY);
                case CpStationStatus.RUNNING:                    
                   return new CpTaskEndStatus(procEvt.StationStatus, procEvt.SystemStatus);
                case CpStationStatus.PAUSED:
                    return new CpTaskEndStatus(CpStationStatus.PAUSED, CpSystemStatus.STANDBY);
                case CpStationStatus.STOPPED:
                    return new CpTaskEndStatus(procEvt.StationStatus, procEvt.SystemStatus);
                default:
                    return new CpTaskEndStatus(procEvt.StationStatus, procEvt.SystemStatus);
            }
        }
    }

    public class CpProcess
    {
        public int StationId { get; }
        public Task<CpProcessEndStatus> Process { get; private set;  }
        public CancellationTokenSource CancelToken { get; private set; }

        public CpProcess(int nStationId, Task<CpProcessEndStatus> task, CancellationTokenSource token)
        {
            // Station ids start at zero; a negative id is refused before any field is set.
            if (nStationId < 0) throw new ArgumentOutOfRangeException(nameof(nStationId));
            StationId = nStationId;  Process = task; CancelToken = token;

        }
    }

    public class CpProcessEvent : CpTesterPlatform.CpCommon.Interfaces.IObservableEvent
    {
        public CpProcess Process { get; private set; }        
        

        public CpStationStatus StationStatus { get; set; }
        public CpSystemStatus SystemStatus { get; set; }

        public CpProcessEndStatus TestEndStatus { get; set; }

        public CpProcessEvent(CpProcess process, CpProcessEndStatus status, CpStationStatus stationStatus)
        {
            Process = process;
            TestEndStatus = status;
            // The system status is taken from the run's end status, so status must not be null
            // here.
            SystemStatus = TestEndStatus.EndStatus;
            StationStatus = stationStatus;
        }

        /// <summary>
        /// This form leaves TestEndStatus null, so handlers must not read it for events built this
        /// way.
        /// </summary>
        public CpProcessEvent(CpProcess process, CpSystemStatus sysstatus, CpStationStatus stationStatus)
        {
            Process = process;
            SystemStatus = sysstatus;
            StationStatus = stationStatus;
        }
    }

    public class CpProcessEndStatus
    {
        public CpSystemStatus EndStatus { get; set; }
        public long SpentTime { get; set; }
        public int EndStepNum { get; set; }

        public CpProcessEndStatus(CpSystemStatus Status, long Time, int StepNum)
        {
            EndStatus = Status;
            SpentTime = Time;
            EndStepNum = StepNum;
        }
    }

    public class CpTaskEndStatus
    {
        public CpStationStatus StationStatus { get; set; }
        public CpSystemStatus SystemStatus { get; set; }

        public CpTaskEndStatus(CpStationStatus station, CpSystemStatus system)
        {
            StationStatus = station;
            SystemStatus = system;
        }
        
    }
}
