/*
 * Describes one test station: its ID, name, enable state with an optional sequence tag, its
 * test-condition settings and its list of device bindings. XmlLoadData reads a station element,
 * hands the TcConfigure child to CpTcConfigure.xmlLoadData and each DeviceList child to
 * CpStnDevConfigure.xmlLoadData, then builds the station through the public constructor, which
 * splits the Enable text. XmlSaveData writes StationID, Name and Enable under a parent node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

using DevExpress.XtraEditors.DXErrorProvider;


using CpTesterPlatform.CpCommon;
using CpTesterPlatform.CpApplication.CpApplicationIntrf;





namespace CpTesterPlatform.CpApplication.Configure
{
    /// <summary>
    /// Station Configure 
    /// </summary>
    public class CpStnConfigure : IDXDataErrorInfo, IStnConfigure
    {
        #region IDXDataErrorInfo implementation

        public ushort StationId { get; set; } = 0;
        public string Name { get; set; }


        public StationEnableState Enable { get; set; } = StationEnableState.Disable;
        public string SEQ_TAG { get; set; } = string.Empty;

        /// <summary>
        /// This can be null, because CpTcConfigure.xmlLoadData returns null when it fails.
        /// </summary>
        public CpTcConfigure TestListCondition { private set; get; }      // Test list Condition

        public List<CpStnDevConfigure> DevList { private set; get; }


        public void GetError(ErrorInfo info)
        {
        }

        public void GetPropertyError(string propertyName, ErrorInfo info)
        {
        }


        #endregion


        /// <summary>
        /// strEnable has the form "state" or "state:tag".
        /// </summary>
        public CpStnConfigure(ushort unStationId, string strName, 
                              string strEnable,
                              CpTcConfigure testListCondition, List<CpStnDevConfigure> devList )
        {
            StationId = unStationId;
            Name = strName;

            var enmTestSeqState = StationEnableState.Disable;

            // Splits on ':'. For "x:T1" the first part, upper-cased, is parsed as the state and
            // "T1" becomes SEQ_TAG; any parts after the second are ignored.
            List<string> vecSeqInfo = strEnable.Split(":".ToArray()).ToList();
            // The return value is not checked. On a failed parse, TryParse leaves the enum's zero
            // value in enmTestSeqState.
            Enum.TryParse(vecSeqInfo[0].ToUpper(), out enmTestSeqState);
            // When there is no ':' in the text, SEQ_TAG keeps its empty default.
            if (vecSeqInfo.Count > 1)
                SEQ_TAG = vecSeqInfo[1];


            Enable = enmTestSeqState;

            TestListCondition = testListCondition;
            DevList = devList;
        }

        /// <summary>
        /// StationID, Name, Enable and DeviceList are all required; a missing one throws
        /// NullReferenceException here.
        /// </summary>
        public static CpStnConfigure XmlLoadData(XElement xelemRoot)
        {
            var strId = xelemRoot.Element("StationID").Value;
            // Convert.ToUInt16 accepts only 0 to 65535. Out-of-range or non-numeric text throws.
            var usId = Convert.ToUInt16(strId);
            var strName = xelemRoot.Element("Name").Value;
            var strEnable = xelemRoot.Element("Enable").Value;

            //TestList 관련
            CpTcConfigure tcCfg = CpTcConfigure.xmlLoadData(xelemRoot.Element("TcConfigure"));

            //Device >> ID
            var veceDevList = new List<CpStnDevConfigure>();
            // Every child of DeviceList is read as a device entry, whatever its element name. An
            // empty list gives an empty DevList.
            foreach (var elemDevice in xelemRoot.Element("DeviceList").Elements())
            {
                veceDevList.Add(CpStnDevConfigure.xmlLoadData(elemDevice));
            }

            return new CpStnConfigure(usId, strName, strEnable,
                                    tcCfg, veceDevList);
        }






        public void XmlSaveData(XmlDocument xmlDoc, ref XmlNode xmlNodePrt)
        {
            XmlNode nodeStnID = xmlDoc.CreateNode(XmlNodeType.Element, "StationID", "");
            nodeStnID.InnerText = StationId.ToString();
            xmlNodePrt.AppendChild(nodeStnID);


            XmlNode nodeName = xmlDoc.CreateNode(XmlNodeType.Element, "Name", "");
            nodeName.InnerText = Name;
            xmlNodePrt.AppendChild(nodeName);



            
            // Writes only the enum name held in Enable.
            XmlNode nodeEnable = xmlDoc.CreateNode(XmlNodeType.Element, "Enable", "");
            nodeEnable.InnerText = Enable.ToString();
            xmlNodePrt.AppendChild(nodeEnable);
        }

    }
}
