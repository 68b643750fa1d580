using System;
using System.Xml.Linq;

namespace CpTesterPlatform.CpApplication.Configure
{
    /// <summary>
    /// 하나의 station에서 사용하는 device 동일 버전의 device를 여러대 사용 갸능하다 
    ///     단) 각각의 device는 testlist alias가 다른 것을 사용해야 함 
    ///         ex) OD.it2 / EH.it2 / HI.it2 
    /// </summary>
    public class CpStnDevConfigure
    {
        public string DeviceSystemID { private set; get; } = string.Empty;
        public string DeviceTestlistAlias { private set; get; } = string.Empty;


        public CpStnDevConfigure(string strDevAlias, string strDevSysID)
        {
            DeviceTestlistAlias = strDevAlias;
            DeviceSystemID = strDevSysID;
        }

        /// <summary>
        /// Needs both TestlistID and SysCfgID attributes; a missing one throws.
        /// </summary>
        public static CpStnDevConfigure xmlLoadData(XElement xelemRoot)
        {
            var strDevAlias = xelemRoot.Attribute("TestlistID").Value;
            var strDevSysID = xelemRoot.Attribute("SysCfgID").Value;

            return new CpStnDevConfigure(strDevAlias, strDevSysID );

        }



    }

}
