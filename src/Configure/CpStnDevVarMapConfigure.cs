using CpCommon;
using CpTesterPlatform.CpApplication.CpApplicationIntrf;
using PsKGaudi.Parser.PsCCSSTDFn;
using System.Collections.Generic;
using System.Xml.Linq;

namespace CpTesterPlatform.CpApplication.Configure
{
    /// <summary>
    /// Holds the variable-to-device maps read from the station XML. Only MeasuringDeviceMap is
    /// filled by XmlLoadData; StimulationDeviceMap stays as the empty dictionary it starts with.
    /// </summary>
    public class CpStnDevVarMapConfigure : IStnDevVarMapConfigure
    {
        // 측정기
        public Dictionary<string, CpTsMsrDevVarMap> MeasuringDeviceMap { get; private set; } = new Dictionary<string, CpTsMsrDevVarMap>();

        // 자극기
        public Dictionary<string, CpTsStmDevVarMap> StimulationDeviceMap { get; private set; } = new Dictionary<string, CpTsStmDevVarMap>();

        // 생성자
        public CpStnDevVarMapConfigure()
        { }

        // Variable 에 맞는 장비 Key 리턴
        public string GetDeviceID(string strVar)
        {
            // Throws KeyNotFoundException when the variable has no entry; the lookup is an exact,
            // case-sensitive key match.
            return MeasuringDeviceMap[strVar].DeviceID;
        }

        // XML 파일로 부터 얻어진 값 대입
        public static CpStnDevVarMapConfigure XmlLoadData(string strFilePath)
        {
            CpStnDevVarMapConfigure cpStnDevVarMap = new CpStnDevVarMapConfigure();
            XDocument xDoc = XDocument.Load(strFilePath);
            // Expects a root element named TestList. If it is missing, xeRoot is null and the next
            // call fails.
            XElement xeRoot = xDoc.Element("TestList");

            // 측정기
            cpStnDevVarMap.MeasuringDeviceMap = CpTsMsrDevVarMap.XmlLoadData(xeRoot.Element("MeasuringDeviceMap"));
            return cpStnDevVarMap;
        }
    }

    // TestList Variable 과 Device Id 를 1:1 대응하여 매핑
    public class CpTsMsrDevVarMap
    {
        // TestList 의 측정 또는 자극용 변수명
        public string TestListVariable { get; set; } = string.Empty;

        // ADT(Adapter) 또는 Platform(모델정보) 에 정해진 장비 우선 순위(SSoMs)
        public string DeviceID { get; set; } = string.Empty;

        // 생성자
        public CpTsMsrDevVarMap(string strVar, string strDevID)
        {
            TestListVariable = strVar;
            DeviceID = strDevID;
        }

        // XML 파일로 부터 얻어진 값 대입
        public static Dictionary<string, CpTsMsrDevVarMap> XmlLoadData(XElement xRoot)
        {
            // 추가
            Dictionary<string, CpTsMsrDevVarMap> dicVarDevId = new Dictionary<string, CpTsMsrDevVarMap>();
            // Each child element of MeasuringDeviceMap is one mapping, whatever its own name. It
            // must contain TestListVariable and DeviceID children, or Value is read on null.
            foreach (XElement deviceMsrElement in xRoot.Elements())
            {
                string strTstListVar = deviceMsrElement.Element("TestListVariable").Value;
                string strDeviceId = deviceMsrElement.Element("DeviceID").Value;

                // Dictionary.Add throws on a repeated variable name, so every TestListVariable
                // must appear once per file; the variable is also the key.
                dicVarDevId.Add(strTstListVar, new CpTsMsrDevVarMap(strTstListVar, strDeviceId));
            }

            return dicVarDevId;
        }
    }

    // TestList Variable 과 Device Id 를 1:1 대응하여 매핑
    public class CpTsStmDevVarMap
    {
        // TestList 의 측정 또는 자극용 변수명
        public string TestListVariable { get; set; } = string.Empty;

        // ADT(Adapter) 또는 Platform(모델정보) 에 정해진 장비 우선 순위(SSoMs)
        public string DeviceID { get; set; } = string.Empty;

        // 생성자
        public CpTsStmDevVarMap(string strVar, string strDevID)
        {
            TestListVariable = strVar;
            DeviceID = strDevID;
        }

        // XML 파일로 부터 얻어진 값 대입
        public static Dictionary<string, CpTsStmDevVarMap> XmlLoadData(XElement xRoot)
        {
            // Returns null rather than an empty dictionary, so callers must not enumerate the
            // result unchecked.
            return null;
        }
    }
}
