/*
 * Reads an XML configuration file, takes the "ApplicationConfigure" element under "ROOT" into
 * CnfApp, and then builds one CpStnManager for each station configuration in it. The constructor
 * runs these two steps in that order because Construct reads CnfApp.StationConfigure. Calling
 * Construct again rebuilds the station list from scratch. Station lookups search that list by
 * configured id, and test-list paths are formed by appending a station's file name to the
 * test-list folder from the application configuration.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using CpTesterPlatform.CpApplication.Manager;
using CpTesterPlatform.CpApplication.Configure;

using CpTesterPlatform.CpApplication.CpApplicationIntrf;
using CpTesterPlatform.CpCommon;

using PsCommon;
using CpTesterPlatform.CpTStepFncBase.BaseClass;
using PsKGaudi.Common;
using System.Collections.Concurrent;


using StationId = System.Int32;

namespace CpTesterPlatform.CpApplication
{
    public class CpApplicationManager
    {
        #region Configuration Properties
        public CpAppConfigure CnfApp { get; set; }
        public List<CpStnManager> Station { 
            get { return _mVStnMgr; } 
        }        
        #endregion

        #region Local Variables 
        List<CpStnManager> _mVStnMgr = null;

        #endregion
        
        public CpApplicationManager (string strXmlPath)
        {
            _mVStnMgr = new List<CpStnManager>();
            LoadXmlConfig(strXmlPath);
            Construct();
        }

        public void LoadXmlConfig(string strXmlPath)
        {
            // The loaded document is kept in xDoc. When it has no ROOT element the method returns
            // early and CnfApp keeps whatever value it had.
            xDoc = XDocument.Load(strXmlPath);
            XElement Root = xDoc.Element("ROOT");
            if (Root == null) return;

            XElement CpApplicationXmlRoot = Root.Element("ApplicationConfigure");
            CnfApp = CpAppConfigure.xmlLoadData(CpApplicationXmlRoot);
        }
        public void Construct()
        {

            // Replaces the list made by the constructor, so managers from an earlier call are
            // dropped; each new manager only carries its station configuration.
            _mVStnMgr = new List<CpStnManager>();
            //Loop : for Stations
            foreach (CpStnConfigure sConf in CnfApp.StationConfigure)
            {
                CpStnManager mng = new CpStnManager();
                mng.CnfStation = sConf;                

                _mVStnMgr.Add(mng);
            }
        }

        public string GetStnTestListPath(int nStnId)
        {
            // An unknown station id gives null here, which like an empty file name means "no test
            // list"; any other name is appended straight to the test-list folder with no separator
            // added.
            string strFilename = GetStation(nStnId)?.FileName;
            if (string.IsNullOrEmpty(strFilename)) return string.Empty;
            else
                return CnfApp.AppConfigure.GetTestlistPath() + strFilename;

        }

        public string GetStnTestListDevMapPath(int nStnId)
        {
            // Follows the same rules as GetStnTestListPath, but uses the station's device-map file
            // name in the same test-list folder.
            string strFilename = GetStation(nStnId)?.DevMapFileName;
            if (string.IsNullOrEmpty(strFilename)) return string.Empty;
            else
                return CnfApp.AppConfigure.GetTestlistPath() + strFilename;

        }        
        public CpStnManager GetStation(int nStnId)
        {
            // Returns the first station whose configured StationId matches, or null when none
            // does; both path methods above turn that null into an empty path.
            CpStnManager mng = _mVStnMgr.Find(x => x.CnfStation.StationId == nStnId);
            return mng;
        }

        public XDocument xDoc { get; set; }        
    }
}
